/*
 * Drives one planet's landing map. OnEnable settles the planet from the save or from the static
 * indices, loads the map, rebuilds the planet's enemy list, places the team and selects its node.
 * RefreshNodes then sets each line's state and marks the reachable enemies, reading the save's
 * currentPath, pastLinks and currentDefeatedEnemies. Clicks go through ClickToNode, and StartFight
 * writes the chosen node into the save and GameManager's static settings before GUIManager2 starts
 * the fight.
 */
using EvneLin;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The map of the planet the team landed on: the planet's PlanetMap prefab
/// (Resources "Prefabs/GUI/Galaxy/MapTest/<system>_<planet>") with its nodes, the lines between them as this landing
/// and earlier ones went, and the team's place. Opening it lands on the planet sttChapter/sttPlanet unless the save
/// already has a current planet, which it shows instead. A click on a node selects it and tells about it; a second
/// click on an enemy next to the team's place starts the galaxy fight against it. The fight's end (GameManager)
/// saves the win through ConfigManager.SetWinCurrentNode, which moves the team there.
/// </summary>
public class FormLanding : FormBase2
{
	public static int sttChapter;
	public static int sttPlanet;
	public static Node[] nodeListAll;

	public Transform mapContainer;
	public Text txtPlanetName;
	public Text txtProgress;
	public Text txtNodeInfo;
	public RectTransform playerMark;
	public RectTransform selectMark;

	public PlanetMap currentMap;
	// The loaded prefab: its nodes outlive this scene, so the fight's hero stats keep them.
	private PlanetMap mapPattern;
	private JsonData planetData;
	private Node nodeSelect;

	private static FormLanding _instance;
	public static FormLanding instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = Utils.FindSceneObjectsOfTypeAll<FormLanding>()[0];
			}
			return _instance;
		}
	}

	public void OnEnable()
	{
		string starId = ConfigManager.DATA_GAMESAVE["currentStarSystem"].ToString();
		string planetId = ConfigManager.DATA_GAMESAVE["currentPlanet"].ToString();
		// A saved planet wins over the static indices. Without one, the indices pick the planet,
		// and the team's place and fought node are reset, so the team starts on the map's first
		// node.
		if (!string.IsNullOrEmpty(planetId))
		{
			sttChapter = ConfigManager.GetStarIndexById(starId);
			sttPlanet = ConfigManager.GetPlanetIndexById(starId, planetId);
		}
		else
		{
			starId = ConfigManager.GetStarIdByIndex(sttChapter);
			planetId = ConfigManager.GetPlanetIdByIndex(sttChapter, sttPlanet);
			ConfigManager.DATA_GAMESAVE["currentStarSystem"] = starId;
			ConfigManager.DATA_GAMESAVE["currentPlanet"] = planetId;
			ConfigManager.DATA_GAMESAVE["playerLocation"] = string.Empty;
			ConfigManager.DATA_GAMESAVE["currentNodeId"] = string.Empty;
			ConfigManager.DATA_GAMESAVE["currentNodeDefeated"] = false;
		}

		// Keeps the chapter and planet forms on this planet, so going back lands on it.
		FormChapter.idChapterSelect = sttChapter;
		FormPlanet.idPlanetSelect = sttPlanet;
		backForm = FormPlanet.instance;

		// planetData must be read before LoadMap, which hands it to the new map instance.
		planetData = ConfigManager.DATA_GAMESAVE["galaxy"][starId]["planets"][planetId];
		// Planet index 0 is titled as the star's boss planet.
		txtPlanetName.text = sttPlanet == 0 ? "STAR BOSS - " + starId : planetId;

		LoadMap();

		// The enemies to defeat for conquering the planet
		JsonData enemies = JsonMapper.ToObject("[]");
		// Rebuilt on every opening from the prefab's nodes with a hero, so the total in
		// txtProgress follows the prefab.
		for (int i = 0; i < mapPattern.nodes.Length; i++)
		{
			if (!string.IsNullOrEmpty(mapPattern.nodes[i].heroId))
			{
				enemies.Add(mapPattern.nodes[i].name);
			}
		}
		planetData["enemies"] = enemies;

		if (string.IsNullOrEmpty(ConfigManager.DATA_GAMESAVE["playerLocation"].ToString()))
		{
			ConfigManager.DATA_GAMESAVE["playerLocation"] = nodeListAll[0].name;
		}
		ConfigManager.SaveGame();

		currentMap.Render();
		RefreshNodes();

		// Cleared so the next click only selects the team's node and never starts a fight.
		nodeSelect = null;
		ClickToNode(GetNodeByName(ConfigManager.DATA_GAMESAVE["playerLocation"].ToString()));
	}

	private void LoadMap()
	{
		if (currentMap != null)
		{
			Destroy(currentMap.gameObject);
		}
		// The prefab is found by the two indices, for example chapter 2 and planet 1 load "2_1".
		mapPattern = Resources.Load<GameObject>("Prefabs/GUI/Galaxy/MapTest/" + sttChapter + "_" + sttPlanet).GetComponent<PlanetMap>();
		currentMap = Instantiate(mapPattern.gameObject, mapContainer).GetComponent<PlanetMap>();
		currentMap.name = mapPattern.name;
		currentMap.transform.localPosition = Vector3.zero;
		currentMap.transform.localScale = Vector3.one;
		currentMap.planetData = planetData;

		Node[] nodes = currentMap.GetComponentsInChildren<Node>();
		nodeListAll = new Node[nodes.Length];
		for (int i = 0; i < nodes.Length; i++)
		{
			// Each node is stored at its own id, so the ids must run 0 to count-1 without repeats;
			// a gap leaves a null entry.
			nodeListAll[nodes[i].id] = nodes[i];
		}
		// Lines are drawn only once every node sits at its index.
		for (int i = 0; i < nodeListAll.Length; i++)
		{
			nodeListAll[i].DrawLineNode();
		}
	}

	private Node GetNodeByName(string nodeName)
	{
		for (int i = 0; i < nodeListAll.Length; i++)
		{
			if (nodeListAll[i].name == nodeName)
			{
				return nodeListAll[i];
			}
		}
		// A name not on this map, such as a place left from another planet, falls back to node 0.
		return nodeListAll[0];
	}

	private GalaxyEnemyNode GetPatternNode(Node node)
	{
		// Matched by name against the prefab's nodes; null when no node has that name.
		for (int i = 0; i < mapPattern.nodes.Length; i++)
		{
			if (mapPattern.nodes[i].name == node.objNode.name)
			{
				return mapPattern.nodes[i];
			}
		}
		return null;
	}

	// An enemy right after the team's place, not yet defeated on this landing
	private bool IsReachable(Node node)
	{
		Node location = GetNodeByName(ConfigManager.DATA_GAMESAVE["playerLocation"].ToString());
		// For example, node B is reachable when it has a hero, is listed in the place's nextNodes
		// and is not in currentDefeatedEnemies.
		return !string.IsNullOrEmpty(node.objNode.heroId)
			&& System.Array.IndexOf(location.objNode.nextNodes, node.objNode) >= 0
			&& !planetData["currentDefeatedEnemies"].ContainsString(node.name);
	}

	public void RefreshNodes()
	{
		Node location = GetNodeByName(ConfigManager.DATA_GAMESAVE["playerLocation"].ToString());
		playerMark.position = location.transform.position;

		int nextCount = 0;
		for (int i = 0; i < nodeListAll.Length; i++)
		{
			if (IsReachable(nodeListAll[i]))
			{
				nextCount++;
			}
			for (int j = 0; j < nodeListAll[i].lineNode.Length; j++)
			{
				LineNode line = nodeListAll[i].lineNode[j];
				// Links are named "start:end" by node names, the form the save's path lists hold.
				string link = nodeListAll[line.idStart].name + ":" + nodeListAll[line.idEnd].name;
				// The first matching case wins: taken this landing 1, open to fight 0, walked on
				// an earlier landing 3, else 2.
				if (planetData["currentPath"].ContainsString(link))
				{
					line.SetState(1);
				}
				else if (line.idStart == location.id && IsReachable(nodeListAll[line.idEnd]))
				{
					line.SetState(0);
				}
				else if (planetData["pastLinks"].ContainsString(link))
				{
					line.SetState(3);
				}
				else
				{
					line.SetState(2);
				}
			}
		}

		// One effect per reachable node; the second pass must use the same test so every created
		// effect gets a place.
		currentMap.effectNextNode.CreateObj(nextCount);
		int effectIndex = 0;
		for (int i = 0; i < nodeListAll.Length; i++)
		{
			if (IsReachable(nodeListAll[i]))
			{
				currentMap.effectNextNode.listComponents[effectIndex].transform.position = nodeListAll[i].transform.position;
				effectIndex++;
			}
		}

		// For example "Defeated: 3/7" over "This landing: 1".
		txtProgress.text = "Defeated: " + planetData["defeatedEnemies"].Count + "/" + planetData["enemies"].Count
			+ "\nThis landing: " + planetData["currentDefeatedEnemies"].Count;
	}

	public void ClickToNode(Node node)
	{
		// A first click on a node only selects it; a second click on the selected node fights, and
		// only if it is reachable.
		if (node != nodeSelect)
		{
			nodeSelect = node;
			selectMark.position = node.transform.position;
			ShowNodeInfo(node);
		}
		else if (IsReachable(node))
		{
			StartFight(node);
		}
	}

	private void ShowNodeInfo(Node node)
	{
		GalaxyEnemyNode enemy = GetPatternNode(node);
		if (string.IsNullOrEmpty(enemy.heroId))
		{
			txtNodeInfo.text = "LANDING ZONE";
			return;
		}

		string status;
		if (planetData["currentDefeatedEnemies"].ContainsString(node.name))
		{
			status = "DEFEATED";
		}
		else if (IsReachable(node))
		{
			status = "Tap again to fight!";
		}
		else
		{
			status = "Defeat the enemies on the way to reach it.";
		}
		HeroStats stats = HeroStats.GetEnemyHeroStats(enemy.heroId, GameType.Galaxy, null, enemy);
		// A star boss is labelled as such even when it is also a planet boss.
		txtNodeInfo.text = (enemy.isSystemBoss ? "STAR BOSS\n" : (enemy.isBoss ? "BOSS\n" : string.Empty))
			+ ConfigManager.CONFIG_CHARACTERS[enemy.heroId]["name"].ToString().ToUpper()
			+ "\nLevel " + enemy.level + " - Power " + stats.powerRating
			+ "\n" + status;
	}

	private void StartFight(Node node)
	{
		int teamHeroIndex = GetTeamHeroIndex();
		if (teamHeroIndex < 0)
		{
			PopUpWarning.instance.Show("NO HERO", "Put a hero in your team before fighting.");
			return;
		}
		string heroId = ConfigManager.DATA_GAMESAVE["teamHeroes"][teamHeroIndex].ToString();
		GalaxyEnemyNode enemy = GetPatternNode(node);

		// Saved before the fight, so the win that GameManager saves knows which node to move the
		// team to.
		ConfigManager.DATA_GAMESAVE["currentNodeId"] = node.name;
		ConfigManager.DATA_GAMESAVE["currentNodeDefeated"] = false;
		ConfigManager.SaveGame();

		// These settings are static and keep what an earlier match set, so every one the galaxy
		// fight reads is set here.
		GameManager.teamHeroIndex = teamHeroIndex;
		GameManager.aiLevel = enemy.aiLevel;
		GameManager.aiExpLevel = enemy.level;
		GameManager.aiUpgradeLevel = enemy.upgrade;
		GameManager.aiPowerMult = enemy.powerMult;
		GameManager.isGalaxyAwaken = enemy.isAwaken;
		GameManager.isPlanetBoss = enemy.isBoss;
		GameManager.isSystemBoss = enemy.isSystemBoss;
		GameManager.isScannedNode = false;
		// Cleared so the fight pays no rewards an earlier match left.
		GameManager.fixedRewards = null;

		GUIManager2.instance.StartGame(GameType.Galaxy, ConfigManager.bossMapIds.GetRandomELement(), false,
			new HeroStats[] { HeroStats.GetPlayerHeroStats(heroId, GameType.Galaxy, enemy.heroId) },
			new HeroStats[] { HeroStats.GetEnemyHeroStats(enemy.heroId, GameType.Galaxy, heroId, enemy) });
	}

	/// <summary>
	/// The team slot of the hero who fights: the first slot holding a hero, -1 when the team has none.
	/// </summary>
	public static int GetTeamHeroIndex()
	{
		JsonData team = ConfigManager.DATA_GAMESAVE["teamHeroes"];
		for (int i = 0; i < team.Count; i++)
		{
			// For example ["Locked", "Empty", "hero"] returns 2.
			if (!team[i].ToString().In("Empty", "Locked"))
			{
				return i;
			}
		}
		return -1;
	}

	public void OpenPopUpLeavePlanet()
	{
		PopUpLeavePlanet.instance.isChangePlanet = false;
		PopUpLeavePlanet.instance.Open(null);
	}
}
