using System.Collections.Generic;
using EvneLin;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks whether the team lands on the selected planet (FormPlanet's, FormGalaxys' or a scanned anomaly's) and shows
/// the planet and the team. Yes lands and opens the planet's map (FormLanding); while the team is on another planet
/// it first offers to leave that one. With an anomaly scanned there, Explore fights the scanned enemy for the scanned
/// reward instead, with the first team slot only (scanSlotLock). The team can be edited here, and more heroes got
/// from the cubes (FormCube), which comes back to FormPlanet with the team edit open.
/// </summary>
public class PopUpQuestionLand : PopUpBase2
{
	public Text txtTitle;
	public Text txtInfo;
	public Button btnExplore;
	public GameObject scanSlotLock;
	public GameObject teamEditObj;
	public Text[] txtTeamSlots;

	private int idStar;
	private int idPlanet;

	private static PopUpQuestionLand _instance;
	public static PopUpQuestionLand instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = Utils.FindSceneObjectsOfTypeAll<PopUpQuestionLand>()[0];
			}
			return _instance;
		}
	}

	public override void Open(Callback_onClose onClose = null, params object[] onClose_params)
	{
		base.Open(onClose, onClose_params);

		if (GUIManager2.formCurrent is FormGalaxys)
		{
			idStar = FormGalaxys.instance.idStarSelect;
			idPlanet = FormGalaxys.instance.idPlanetSelect;
		}
		else
		{
			idStar = FormChapter.idChapterSelect;
			idPlanet = FormPlanet.idPlanetSelect;
		}

		string starId = ConfigManager.GetStarIdByIndex(idStar);
		string planetId = ConfigManager.GetPlanetIdByIndex(idStar, idPlanet);
		JsonData planetData = ConfigManager.DATA_GAMESAVE["galaxy"][starId]["planets"][planetId];
		string bossId = ConfigManager.CONFIG_GALAXY[idStar]["planets"][idPlanet]["boss"].ToString();

		txtTitle.text = "LAND ON " + (idPlanet == 0 ? "THE STAR BOSS OF " + starId : planetId) + "?";
		txtInfo.text = "Defeated: " + planetData["defeatedEnemies"].Count + "/" + planetData["totalEnemies"].ToInt()
			+ "\nBoss: " + ConfigManager.CONFIG_CHARACTERS[bossId]["name"].ToString().ToUpper();

		btnExplore.gameObject.SetActive(false);
		scanSlotLock.SetActive(false);
		teamEditObj.SetActive(false);
		RefreshTeam();
	}

	public void ButtonYes()
	{
		if (FormLanding.GetTeamHeroIndex() < 0)
		{
			PopUpWarning.instance.Show("NO HERO", "Put a hero in your team before landing.");
			OpenEditTeam();
			return;
		}

		string planetId = ConfigManager.GetPlanetIdByIndex(idStar, idPlanet);
		string currentPlanet = ConfigManager.DATA_GAMESAVE["currentPlanet"].ToString();
		if (!string.IsNullOrEmpty(currentPlanet) && currentPlanet != planetId)
		{
			Close();
			PopUpLeavePlanet.instance.isChangePlanet = true;
			PopUpLeavePlanet.instance.Open(null);
			return;
		}

		Close();
		FormLanding.sttChapter = idStar;
		FormLanding.sttPlanet = idPlanet;
		if (GUIManager2.formCurrent is FormGalaxys)
		{
			FormGalaxys.instance.OpenFormLanding();
		}
		else
		{
			ChangeForm(FormLanding.instance, 0);
		}
	}

	public void ButtonExplore()
	{
		int teamHeroIndex = FormLanding.GetTeamHeroIndex();
		if (teamHeroIndex != 0)
		{
			PopUpWarning.instance.Show("NO HERO", "Put a hero in the first team slot to explore the anomaly.");
			OpenEditTeam();
			return;
		}
		string heroId = ConfigManager.DATA_GAMESAVE["teamHeroes"][teamHeroIndex].ToString();
		string enemyId = ConfigManager.DATA_GAMESAVE["TX_scannedEnemy"].ToString();

		GameManager.teamHeroIndex = teamHeroIndex;
		GameManager.isScannedNode = true;
		GameManager.fixedRewards = ConfigManager.DATA_GAMESAVE["TX_scannedItem"];

		// The anomaly is used up once the team explores it
		ConfigManager.DATA_GAMESAVE["TX_location"] = string.Empty;
		ConfigManager.SaveGame();
		Close();

		GUIManager2.instance.StartGame(GameType.Scanned, ConfigManager.bossMapIds.GetRandomELement(), false,
			new HeroStats[] { HeroStats.GetPlayerHeroStats(heroId, GameType.Scanned, enemyId) },
			new HeroStats[] { HeroStats.GetEnemyHeroStats(enemyId, GameType.Scanned, heroId) });
	}

	public void CancelPlanet()
	{
		Close();
	}

	public void OpenEditTeam()
	{
		if (!isOpened)
		{
			Open();
		}
		teamEditObj.SetActive(true);
		RefreshTeam();
	}

	/// <summary>
	/// Puts the next unlocked hero not yet in the team into the slot (and, past the first slot, an empty slot too).
	/// </summary>
	public void OnClickSlot(int slot)
	{
		JsonData team = ConfigManager.DATA_GAMESAVE["teamHeroes"];
		string current = team[slot].ToString();
		if (current == "Locked")
		{
			PopUpWarning.instance.Show("LOCKED", "You can unlock a hero slot by completely conquering a star system.");
			return;
		}
		if (scanSlotLock.activeSelf && slot > 0)
		{
			PopUpWarning.instance.Show("LOCKED", "Only the first hero of the team explores an anomaly.");
			return;
		}

		List<string> choices = new List<string>();
		if (slot > 0)
		{
			choices.Add("Empty");
		}
		for (int i = 0; i < ConfigManager.baseHeroIds.Length; i++)
		{
			string heroId = ConfigManager.baseHeroIds[i];
			if (ConfigManager.DATA_GAMESAVE["bosses"].ContainsKey(heroId) && ConfigManager.DATA_GAMESAVE["bosses"][heroId]["unlocked"].ToBool()
				&& (heroId == current || !team.ContainsString(heroId)))
			{
				choices.Add(heroId);
			}
		}
		if (choices.Count == 0)
		{
			return;
		}

		team[slot] = choices[(choices.IndexOf(current) + 1) % choices.Count];
		ConfigManager.SaveGame();
		RefreshTeam();
	}

	public void RefreshTeam()
	{
		JsonData team = ConfigManager.DATA_GAMESAVE["teamHeroes"];
		for (int i = 0; i < txtTeamSlots.Length && i < team.Count; i++)
		{
			string heroId = team[i].ToString();
			if (heroId.In("Empty", "Locked"))
			{
				txtTeamSlots[i].text = heroId.ToUpper();
			}
			else
			{
				txtTeamSlots[i].text = ConfigManager.CONFIG_CHARACTERS[heroId]["name"].ToString().ToUpper();
			}
		}
	}

	public void ChangeFormCube()
	{
		FormCube.instance.isBackFormPlanet = true;
		ChangeForm(FormCube.instance, 0);
	}
}
