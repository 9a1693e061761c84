/*
 * Runs one match of the "Main Ingame" scene. The menus fill the static match settings (game type,
 * map, hero stats of both teams, AI tuning, galaxy flags) and load the scene; Awake reads the
 * map layout from CONFIG_Game["fight"] and the lanes from CONFIG_Game["heights"], and Start
 * spawns both fighters from Resources "Prefabs/Characters/<heroId>", gives the player's fighter
 * to the CharController (or to a second AIController when the player only watches), gives the
 * enemy an AIController and starts the match after a short intro. Update watches for a fallen fighter: a tag team sends in
 * its next hero, a fallen galaxy player first gets the revive pop-up, and otherwise SetWin ends
 * the match, records it and pays the rewards through ConfigManager, then loads the next scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : BaseGameObject
{
	public static GameManager instance;

	// Set by the menus before "Main Ingame" loads.
	public static GameType gameType;
	public static string mapId;
	public static bool isTutorial;
	public static bool isTagTeam;
	public static HeroStats char0stats;
	public static HeroStats char1stats;
	public static HeroStats[] tagTeam0HeroStats;
	public static HeroStats[] tagTeam1HeroStats;
	public static int versusGameIndex = 1;
	public static List<string> versusHeroIds;
	public static float char0Handicap = 1f;
	public static float char1Handicap = 1f;
	/// <summary>
	/// -1 for a match the player fights; 0 or more while the player only watches two AI fighters,
	/// counting the watched matches, each on the next map of ConfigManager.fullMapIds.
	/// </summary>
	public static int currentIntroMapIndex = -1;
	public static bool isPlanetBoss;
	public static bool isSystemBoss;
	public static bool isScannedNode;
	/// <summary>
	/// Index into the saved teamHeroes of the hero the player fights with; -1 takes the first.
	/// </summary>
	public static int teamHeroIndex = -1;
	/// <summary>
	/// The enemy's power rating, which scales galaxy gold; -1 until the enemy is known.
	/// </summary>
	public static int aiPowerRating = -1;
	public static float aiPowerMult = 1f;
	public static int aiUpgradeLevel;
	public static int aiExpLevel;
	/// <summary>
	/// Row of CONFIG_AI["DifLevel"] for the enemy AI; -1 uses the enemy hero's level.
	/// </summary>
	public static int aiLevel = -1;
	public static int aiLevelAdd;
	public static bool isGalaxyAwaken;
	public static bool isGalaxySonicBlastUnlocked;
	/// <summary>
	/// AI permissions: -1 keeps the AI's own setting, 0 forbids and 1 allows.
	/// </summary>
	public static int canKnockdown = -1;
	public static int canUseHeavy = -1;
	public static int canDefMultiKnockdown = -1;
	public static int canUseMultiKnockdown = -1;
	public static int canUseShield = -1;
	public static int canUseSkill1 = -1;
	public static int canUseSkill2 = -1;
	public static int canUseSkill3 = -1;
	/// <summary>
	/// The match as the first UI generation's menus (GUIManager, FormGalaxy) set it: the heroes by id, the story's stage
	/// level, the galaxy node's system and planet, and the system boss's buff status (1 strengthened, 0 debuffed, -1
	/// weakened). This version's fight reads the stats and flags above instead.
	/// </summary>
	public static string char0Id;
	public static string char1Id;
	public static bool isMultiplayer;
	public static bool forceNoEmblem;
	public static float stageLevel;
	public static string tutId;
	public static string selectedStarSystem;
	public static int selectedStarSystemIndex;
	public static string selectedPlanet;
	public static int systemBossStatus = 1;
	/// <summary>
	/// Items (id to amount) given on top of the gold when the player wins.
	/// </summary>
	public static JsonData fixedRewards;
	public static TutorialActionGUI onGoingTutActionGUI;
	public static string onGoingTutIdGUI;
	public static string lastGameLoserId;
	public static int lastGameLoserTeam = -1;
	/// <summary>
	/// Raised by a lost match so the menu offers a sale; the sale pop-up lowers it.
	/// </summary>
	public static bool showSalePopUp;

	// The fight's layout, read from CONFIG_Game when the scene wakes.
	public static bool isGameStarted;
	public static float mapWidth;
	public static float mapHeight;
	public static float maxCharDistance;
	public static float minCamSize;
	public static float maxCamSize;
	public static float[] heights;
	public static float height0;
	public static float height1;
	public static float height2;
	/// <summary>
	/// Lane borders for a touch's y: at or below hitZoneLevel0 is lane 0, up to hitZoneLevel1 lane
	/// 1, above it lane 2. The lane a fighter moved into is widened by zoneEnlarge on both sides.
	/// </summary>
	public static float hitZoneLevel0;
	public static float hitZoneLevel1;
	static float zoneEnlarge;

	public CharController charCtrl;
	public PopUpReviveAP popUpReviveAP;
	public UIPowerMult uiPowerMult;
	public Camera camPIP;
	public GameObject objWarningPIP;
	public Transform projectileContainer;
	public GameObject btnDebugMenu;
	public Shader shaderGrayscale;
	public Shader shaderStandard;

	[NonSerialized] public BaseCharacter char0;
	[NonSerialized] public BaseCharacter char1;
	/// <summary>
	/// aiCtrl drives the enemy; aiCtrl2 drives the player's fighter only while the player watches.
	/// </summary>
	[NonSerialized] public AIController aiCtrl;
	[NonSerialized] public AIController aiCtrl2;
	public bool isPaused;

	HeroStats[][] teams;
	int[] teamIndexes;
	bool isWatching;
	bool isGameOver;
	bool isSwapping;
	bool isReviving;
	float slowTimeScale = 1f;
	Coroutine slowMotionRoutine;
	float startDistance;
	float introTime;
	float resultTime;
	float tagDelay;

	protected override void Awake()
	{
		base.Awake();
		instance = this;
		isGameStarted = false;
		Time.timeScale = 1f;

		// The fight needs the loaded config; without it the game starts from the loading scene.
		if (!BufferManager.loaded)
		{
			SceneManager.LoadScene(0);
			return;
		}

		JsonData fight = ConfigManager.CONFIG_Game["fight"];
		mapWidth = fight["mapWidth"].ToFloat();
		mapHeight = fight["mapHeight"].ToFloat();
		maxCharDistance = fight["maxCharDistance"].ToFloat();
		minCamSize = fight["minCamSize"].ToFloat();
		maxCamSize = fight["maxCamSize"].ToFloat();
		zoneEnlarge = fight["zoneEnlarge"].ToFloat();
		startDistance = fight["startDistance"].ToFloat();
		introTime = fight["introTime"].ToFloat();
		resultTime = fight["resultTime"].ToFloat();
		tagDelay = fight["tagDelay"].ToFloat();
		// The lanes are the heights ConfigManager.GetClosestHeight snaps to.
		JsonData lanes = ConfigManager.CONFIG_Game["heights"];
		heights = new float[lanes.Count];
		for (int i = 0; i < heights.Length; i++)
		{
			heights[i] = lanes[i].ToFloat();
		}
		height0 = heights[0];
		height1 = heights[1];
		height2 = heights[2];
		EnlargeZone0();

		aiCtrl = gameObject.AddComponent<AIController>();
		aiCtrl2 = gameObject.AddComponent<AIController>();
		aiCtrl.enabled = false;
		aiCtrl2.enabled = false;
		// The pad controller waits for its fighter.
		charCtrl.enabled = false;
		camPIP.gameObject.SetActive(false);
		objWarningPIP.gameObject.SetActive(false);
		btnDebugMenu.SetActive(ConfigManager.isLoggedInDebug);
		popUpReviveAP.gameObject.SetActive(false);
		uiPowerMult.Hide();
	}

	protected override void Start()
	{
		base.Start();
		if (!BufferManager.loaded)
			return;
		SceneLoadingBar.Show(false);
		StartCoroutine(StartMatch());
	}

	protected override void Update()
	{
		base.Update();
		if (!isGameStarted || isGameOver || isSwapping)
			return;

		if (char0.isDead)
		{
			if (!isReviving)
				OnFighterDown(0);
			return;
		}
		if (isReviving)
		{
			// The player's fighter stands again, so the frozen time of the revive offer ends.
			isReviving = false;
			StopSlowMotion();
		}
		if (char1.isDead)
			OnFighterDown(1);
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
			isGameStarted = false;
			Time.timeScale = 1f;
		}
	}

	public override bool ProcessKey(KeyCode key)
	{
		if (key == KeyCode.Escape && !isGameOver)
		{
			SetPause(!isPaused);
			return true;
		}
		return base.ProcessKey(key);
	}

	/// <summary>
	/// Stops the match's time while paused; slow motion resumes with it.
	/// </summary>
	public void SetPause(bool pause)
	{
		isPaused = pause;
		ApplyTimeScale();
		Debug.Log(isPaused ? "GAME PAUSED" : "GAME RESUMED");
	}

	/// <summary>
	/// Leaves the match from the pause menu for the main menu; the player's side loses it.
	/// </summary>
	public void OnClickQuit()
	{
		if (isGameOver || char1 == null)
			return;
		isPaused = false;
		currentIntroMapIndex = -1;
		SetWin(char1);
	}

	#region MATCH
	IEnumerator StartMatch()
	{
		isWatching = currentIntroMapIndex >= 0;
		if (isWatching)
			mapId = ConfigManager.fullMapIds[currentIntroMapIndex % ConfigManager.fullMapIds.Length];
		if (!string.IsNullOrEmpty(mapId))
			Instantiate(Resources.Load<GameObject>("Prefabs/Maps/" + mapId));

		PrepareTeams();
		teamIndexes = new int[2];
		char0 = SpawnFighter(teams[0][0], 0, -startDistance / 2f);
		char1 = SpawnFighter(teams[1][0], 1, startDistance / 2f);
		char0.bcEnemy = char1;
		char1.bcEnemy = char0;

		// The fighters' own Start runs before they spawn.
		yield return null;
		char0.Spawn();
		char1.Spawn();
		if (isGalaxyAwaken)
			char1.DoTransformation(false, true);
		SetControls();

		Debug.Log("MATCH " + gameType + " on " + mapId + ": " + teams[0][0].heroId + " (PR " + teams[0][0].powerRating + ") vs " + teams[1][0].heroId + " (PR " + teams[1][0].powerRating + ")");
		yield return new WaitForSeconds(introTime);
		isGameStarted = true;
		Debug.Log("FIGHT!");
	}

	/// <summary>
	/// Builds both teams from the menus' hero stats; a side the menus left empty gets the player's
	/// team hero, or an opponent (the next versus hero, else a random one), and handicaps and the
	/// AI power multiplier are applied on top.
	/// </summary>
	void PrepareTeams()
	{
		// Generated enemy stats in galaxy mode would need a map node, so they use training rules.
		GameType statsType = gameType == GameType.Galaxy ? GameType.Training : gameType;
		HeroStats[] team0 = isTagTeam && tagTeam0HeroStats != null ? tagTeam0HeroStats : null;
		HeroStats[] team1 = isTagTeam && tagTeam1HeroStats != null ? tagTeam1HeroStats : null;
		if (team0 == null && char0stats != null)
			team0 = new HeroStats[] { char0stats };
		if (team1 == null && char1stats != null)
			team1 = new HeroStats[] { char1stats };

		string heroId0 = team0 != null ? team0[0].heroId : (isWatching ? ConfigManager.GetRandomHeroId() : GetPlayerHeroId());
		string heroId1 = team1 != null ? team1[0].heroId : GetEnemyHeroId(heroId0);
		if (team0 == null)
		{
			team0 = new HeroStats[] { isWatching ? HeroStats.GetMaxHeroStats(heroId0, statsType, heroId1) : HeroStats.GetPlayerHeroStats(heroId0, statsType, heroId1) };
		}
		if (team1 == null)
		{
			HeroStats enemyStats;
			if (isWatching)
				enemyStats = HeroStats.GetMaxHeroStats(heroId1, statsType, heroId0);
			else if (aiExpLevel > 0 || aiUpgradeLevel > 0)
				enemyStats = HeroStats.GetLinearHeroStats(heroId1, statsType, heroId0, null, versusGameIndex, aiExpLevel, aiUpgradeLevel);
			else
				enemyStats = HeroStats.GetEnemyHeroStats(heroId1, statsType, heroId0, null, versusGameIndex);
			team1 = new HeroStats[] { enemyStats };
		}

		// Galaxy enemies carry their node's power multiplier already.
		float team1Mult = char1Handicap * (gameType == GameType.Galaxy ? 1f : aiPowerMult);
		ApplyMult(team0, char0Handicap);
		ApplyMult(team1, team1Mult);
		if (aiPowerRating < 0)
			aiPowerRating = team1[0].powerRating;
		teams = new HeroStats[][] { team0, team1 };
	}

	void ApplyMult(HeroStats[] team, float mult)
	{
		if (mult == 1f)
			return;
		foreach (HeroStats stats in team)
		{
			stats.statAddedMult += mult - 1f;
			stats.CalcStats();
		}
	}

	string GetPlayerHeroId()
	{
		if (ConfigManager.DATA_GAMESAVE.ContainsKey("teamHeroes") && ConfigManager.DATA_GAMESAVE["teamHeroes"].Count > 0)
		{
			JsonData teamHeroes = ConfigManager.DATA_GAMESAVE["teamHeroes"];
			return teamHeroes[Mathf.Clamp(teamHeroIndex, 0, teamHeroes.Count - 1)].ToString();
		}
		foreach (string heroId in ConfigManager.baseHeroIds)
		{
			if (ConfigManager.IsHeroUnlocked(heroId))
				return heroId;
		}
		return ConfigManager.baseHeroIds[0];
	}

	string GetEnemyHeroId(string playerHeroId)
	{
		if (gameType == GameType.Versus)
		{
			if (versusHeroIds == null)
				InitVersusHeroIds();
			return versusHeroIds[(versusGameIndex - 1) % versusHeroIds.Count];
		}
		return ConfigManager.GetRandomHeroId(playerHeroId);
	}

	/// <summary>
	/// Shuffles every hero into the order the opponents of a versus run come in.
	/// </summary>
	public static void InitVersusHeroIds()
	{
		versusHeroIds = new List<string>(ConfigManager.baseHeroIds);
		for (int i = versusHeroIds.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			string swap = versusHeroIds[i];
			versusHeroIds[i] = versusHeroIds[j];
			versusHeroIds[j] = swap;
		}
	}

	/// <summary>
	/// The fighter keeps the clone's name, so two fighters of the same hero share it.
	/// </summary>
	BaseCharacter SpawnFighter(HeroStats stats, int team, float x)
	{
		GameObject obj = Instantiate(Resources.Load<GameObject>("Prefabs/Characters/" + stats.heroId), new Vector3(x, height0, 0f), Quaternion.identity);
		BaseCharacter bc = obj.GetComponent<BaseCharacter>();
		bc.teamId = team;
		bc.isPlayer = team == 0 && !isWatching;
		bc.heroStats = stats;
		return bc;
	}

	/// <summary>
	/// The enemy always gets aiCtrl; the player's fighter gets the pads, or aiCtrl2 when watching.
	/// </summary>
	void SetControls()
	{
		int difLevel = aiLevel >= 0 ? aiLevel : teams[1][teamIndexes[1]].heroLevel;
		aiCtrl.targetBC = char1;
		aiCtrl.ApplyDifLevel(difLevel, false);
		aiCtrl.InitAI(true);
		if (canKnockdown >= 0) aiCtrl.canKnockdown = canKnockdown == 1;
		if (canUseHeavy >= 0) aiCtrl.canUseHeavy = canUseHeavy == 1;
		if (canDefMultiKnockdown >= 0) aiCtrl.canDefMultiKnockdown = canDefMultiKnockdown == 1;
		if (canUseMultiKnockdown >= 0) aiCtrl.canUseMultiKnockdown = canUseMultiKnockdown == 1;
		if (canUseShield >= 0) aiCtrl.canUseShield = canUseShield == 1;
		if (canUseSkill1 >= 0) aiCtrl.canUseSkill1 = canUseSkill1 == 1;
		if (canUseSkill2 >= 0) aiCtrl.canUseSkill2 = canUseSkill2 == 1;
		if (canUseSkill3 >= 0) aiCtrl.canUseSkill3 = canUseSkill3 == 1;
		aiCtrl.canUseSonicBlast = isWatching || isGalaxySonicBlastUnlocked;
		aiCtrl.enabled = true;
		char1.myAI = aiCtrl;

		if (isWatching)
		{
			aiCtrl2.targetBC = char0;
			aiCtrl2.ApplyDifLevel(difLevel, true);
			aiCtrl2.InitAI(true);
			aiCtrl2.canUseSonicBlast = true;
			aiCtrl2.enabled = true;
			char0.myAI = aiCtrl2;
			charCtrl.enabled = false;
		}
		else
		{
			aiCtrl2.targetBC = null;
			aiCtrl2.enabled = false;
			charCtrl.targetBC = char0;
			charCtrl.enabled = true;
			// Lock icons follow the fighter's skills, as far as the pad has lock icons.
			bool[] unlocked = new bool[] { char0.canSkill0, char0.canSkill1, char0.canSkill2 };
			for (int i = 0; i < unlocked.Length && i < charCtrl.skillLocks.Length; i++)
			{
				charCtrl.SetSkillUnlock(i, unlocked[i]);
			}
		}
	}

	/// <summary>
	/// A fallen fighter is replaced by its team's next hero; a fallen galaxy player is offered a
	/// revive once; otherwise the other side wins.
	/// </summary>
	void OnFighterDown(int team)
	{
		if (teamIndexes[team] + 1 < teams[team].Length)
		{
			isSwapping = true;
			StartCoroutine(TagIn(team));
			return;
		}
		if (team == 0 && gameType == GameType.Galaxy && !isWatching && !popUpReviveAP.used)
		{
			isReviving = true;
			popUpReviveAP.Open();
			return;
		}
		SetWin(team == 0 ? char1 : char0);
	}

	IEnumerator TagIn(int team)
	{
		BaseCharacter fallen = team == 0 ? char0 : char1;
		BaseCharacter enemy = fallen.bcEnemy;
		Debug.Log("TAG OUT " + fallen.heroStats.heroId + " (team " + team + ")");
		yield return new WaitForSeconds(tagDelay);

		teamIndexes[team]++;
		float x = Mathf.Clamp(enemy.transform.position.x + (team == 0 ? -startDistance : startDistance), -mapWidth / 2f, mapWidth / 2f);
		BaseCharacter bc = SpawnFighter(teams[team][teamIndexes[team]], team, x);
		bc.bcEnemy = enemy;
		enemy.bcEnemy = bc;
		if (team == 0)
			char0 = bc;
		else
			char1 = bc;
		Destroy(fallen.gameObject);

		yield return null;
		bc.Spawn();
		SetControls();
		Debug.Log("TAG IN " + bc.heroStats.heroId + " (team " + team + ")");
		isSwapping = false;
	}

	/// <summary>
	/// Ends the match once: stops the fighters' control, records the result, pays the player's
	/// rewards and leaves for the next scene after the result time.
	/// </summary>
	public void SetWin(BaseCharacter winner)
	{
		if (isGameOver)
			return;
		isGameOver = true;
		isGameStarted = false;
		isReviving = false;
		StopSlowMotion();
		charCtrl.enabled = false;
		aiCtrl.enabled = false;
		aiCtrl2.enabled = false;

		BaseCharacter loser = winner == char0 ? char1 : char0;
		bool isPlayerWin = winner.teamId == 0;
		lastGameLoserId = loser.heroStats.heroId;
		lastGameLoserTeam = loser.teamId;
		Debug.Log("MATCH OVER: " + winner.heroStats.heroId + " (team " + winner.teamId + ") beats " + loser.heroStats.heroId + (isWatching ? string.Empty : (isPlayerWin ? " - YOU WIN" : " - YOU LOSE")));

		StartCoroutine(EndMatch(isPlayerWin));
		if (!isWatching)
			RecordMatch(isPlayerWin);
	}

	void RecordMatch(bool isPlayerWin)
	{
		JsonData save = ConfigManager.DATA_GAMESAVE;
		for (int i = 0; i <= teamIndexes[0]; i++)
		{
			string heroId = teams[0][i].heroId;
			if (save["bosses"].ContainsKey(heroId))
				save["bosses"][heroId].AddOrSetInt("timesPlayed", 1);
		}
		for (int i = 0; i <= teamIndexes[1]; i++)
		{
			string heroId = teams[1][i].heroId;
			if (!isPlayerWin || !save["bosses"].ContainsKey(heroId))
				continue;
			if (!save["bosses"][heroId].ContainsKey("winsAgainst"))
				save["bosses"][heroId]["winsAgainst"] = new JsonData();
			save["bosses"][heroId]["winsAgainst"].AddOrSetInt(gameType.ToString(), 1);
		}

		switch (gameType)
		{
			case GameType.Galaxy:
			case GameType.Scanned:
				if (isPlayerWin)
					PayGalaxyWin();
				break;
			case GameType.Versus:
				save.AddOrSetInt("versusPlays", 1);
				ConfigManager.UpdateAchievement(Achievement.achievementPlayVersus);
				if (isPlayerWin)
				{
					save.AddOrSetInt("versusWins", 1);
					// The versus score is the most rounds won in one run, as the versus leaderboard ranks it.
					if (versusGameIndex > save["versusScore"].ToInt())
					{
						save["versusScore"] = versusGameIndex;
						MPLeaderboard.SetScore(LeaderboardType.versus, versusGameIndex);
					}
					ConfigManager.UpdateAchievement(Achievement.achievementWinVersus);
					ConfigManager.UpdateAchievement(Achievement.achievementSurvival);
					PayGold(ItemSource.Versus);
					ConfigManager.AddAccountExp(AccountExpType.winFight, 0);
				}
				break;
			case GameType.Arena:
				SaveArenaHealth();
				FirebaseMP.EndGame(isPlayerWin ? 1 : 0, Mathf.RoundToInt(100f * GetHealthPerc(char0)), Mathf.RoundToInt(100f * GetHealthPerc(char1)));
				if (isPlayerWin)
					ConfigManager.AddAccountExp(AccountExpType.winFight, 0);
				break;
		}

		if (!isPlayerWin)
			showSalePopUp = true;
		ConfigManager.SaveGame();
	}

	/// <summary>
	/// A won map node is marked defeated and saved as the player's new place (a scanned node is
	/// not on the map); a system boss counts as killed; then gold, fixed rewards and account exp.
	/// </summary>
	void PayGalaxyWin()
	{
		JsonData save = ConfigManager.DATA_GAMESAVE;
		bool isScanned = isScannedNode || gameType == GameType.Scanned;
		// Read before the win is saved: a won boss node leaves the planet.
		string starId = save["currentStarSystem"].ToString();
		if (!isScanned)
		{
			save["currentNodeDefeated"] = true;
			ConfigManager.SetWinCurrentNode();
		}
		if (isSystemBoss)
		{
			save["galaxy"][starId]["finalBossKilled"] = true;
			ConfigManager.UpdateAchievement(Achievement.achievementStarBoss);
		}
		int enemyIndex = Array.IndexOf(ConfigManager.baseHeroIds, teams[1][0].heroId);
		if (enemyIndex >= 0)
			ConfigManager.UpdateAchievement(Achievement.achievementDefeatHero, enemyIndex);

		ItemSource source = isScanned ? ItemSource.ScanAP : ItemSource.GalaxyNode;
		PayGold(source);
		if (fixedRewards != null && fixedRewards.Count > 0)
			ConfigManager.AddItemsToInventory(fixedRewards, source);
		ConfigManager.AddAccountExp(AccountExpType.winFight, isSystemBoss ? 2 : (isPlanetBoss ? 1 : 0));
	}

	/// <summary>
	/// Gold grows with the enemy's power: rewardGalaxyMinGold plus rewardGalaxyMaxGold times its
	/// share of maxAIPowerRating.
	/// </summary>
	void PayGold(ItemSource source)
	{
		float perc = Mathf.Clamp01((float)aiPowerRating / ConfigManager.maxAIPowerRating);
		int gold = Mathf.CeilToInt(ConfigManager.rewardGalaxyMinGold + ConfigManager.rewardGalaxyMaxGold * perc);
		ConfigManager.AddCurrency(CurrencyType.gold, gold, true, source);
		Debug.Log("REWARD: " + gold + " gold");
	}

	/// <summary>
	/// Arena heroes keep the health they ended with: the fallen ones 0, the last one its share.
	/// </summary>
	void SaveArenaHealth()
	{
		string key = "health" + (isTagTeam ? "Team" : "Solo");
		for (int i = 0; i <= teamIndexes[0]; i++)
		{
			string heroId = teams[0][i].heroId;
			if (!ConfigManager.DATA_GAMESAVE["bosses"].ContainsKey(heroId))
				continue;
			float perc = i < teamIndexes[0] ? 0f : GetHealthPerc(char0);
			JsonData boss = ConfigManager.DATA_GAMESAVE["bosses"][heroId];
			if (!boss.ContainsKey("arena"))
				boss["arena"] = new JsonData();
			boss["arena"][key] = (double)perc;
		}
	}

	float GetHealthPerc(BaseCharacter bc)
	{
		if (bc.isDead)
			return 0f;
		return Mathf.Clamp01(bc.health / bc.maxHealth);
	}

	/// <summary>
	/// After the result time a watched match moves on to the next map, a won versus match to the
	/// next opponent, and every other match back to the main menu.
	/// </summary>
	IEnumerator EndMatch(bool isPlayerWin)
	{
		yield return new WaitForSecondsRealtime(resultTime);
		Time.timeScale = 1f;
		if (currentIntroMapIndex >= 0)
		{
			currentIntroMapIndex++;
			SceneManager.LoadScene("Main Ingame");
		}
		else if (gameType == GameType.Versus && isPlayerWin)
		{
			versusGameIndex++;
			char1stats = null;
			SceneManager.LoadScene("Main Ingame");
		}
		else
		{
			SceneManager.LoadScene("Main Menu");
		}
	}
	#endregion

	#region TIME
	/// <summary>
	/// Runs the game at timeScale for duration seconds of real time; a newer call replaces the
	/// running one.
	/// </summary>
	public void PlaySlowMotionEffect(float timeScale, float duration)
	{
		if (slowMotionRoutine != null)
			StopCoroutine(slowMotionRoutine);
		slowMotionRoutine = StartCoroutine(SlowMotion(timeScale, duration));
	}

	IEnumerator SlowMotion(float timeScale, float duration)
	{
		slowTimeScale = timeScale;
		ApplyTimeScale();
		yield return new WaitForSecondsRealtime(duration);
		slowMotionRoutine = null;
		slowTimeScale = 1f;
		ApplyTimeScale();
	}

	void StopSlowMotion()
	{
		if (slowMotionRoutine != null)
			StopCoroutine(slowMotionRoutine);
		slowMotionRoutine = null;
		slowTimeScale = 1f;
		ApplyTimeScale();
	}

	void ApplyTimeScale()
	{
		Time.timeScale = isPaused ? 0f : slowTimeScale;
	}
	#endregion

	#region ZONES
	static void SetZones(float enlarge0, float enlarge1)
	{
		hitZoneLevel0 = (height0 + height1) / 2f + enlarge0;
		hitZoneLevel1 = (height1 + height2) / 2f + enlarge1;
	}

	/// <summary>
	/// Widens the lowest lane upward, so a touch near its border keeps the fighter there.
	/// </summary>
	public static void EnlargeZone0()
	{
		SetZones(zoneEnlarge, 0f);
	}

	public static void EnlargeZone1()
	{
		SetZones(-zoneEnlarge, zoneEnlarge);
	}

	public static void EnlargeZone2()
	{
		SetZones(0f, -zoneEnlarge);
	}
	#endregion
}
