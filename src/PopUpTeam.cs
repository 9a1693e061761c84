/*
 * Team screen shown over the galaxy view. It draws the selected hero's upgrades, level stars and
 * experience, the equipped emblem slots, and the team's class wheel and class link bar, plus a
 * landing or landed header for the queued or saved planet. Open works out from the saved
 * currentPlanet whether team swapping is allowed, refreshes the galaxy form's hero slots, and
 * calls Refresh only once a hero index is selected. Refresh sets charId, which GetItemDataAt and
 * OnClickClass then read. Most state lives in ConfigManager.DATA_GAMESAVE and is shared with the
 * galaxy form through GUIManager.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;
using EvneLin;

public class PopUpTeam : PopUpBase {
	public Image imgPlanetShadow;
	public Text txtTotalEnemies;
	public Text txtTotalTeamMembers;

	public Image imgPlanet;

	public RectTransform teamTitleBar, classBar;
	public Text txtTitle;

	public ListBase listClassPiecesPlayer;
	public ListBase listClassPiecesEnemy;

	public Color colorStarOn, colorStarOff;
	public Image[] imgStars;

	public Text txtExp;
	public ProgressBar progExp;

	public GameObject[] itemSelectBGs;
	public PopUpReplaceItem popUpReplaceItem;

	public Text[] txtItemBGs;
	public ListBase listTeamItems;

	public Text txtWarning;

	public Image txtBack;
	public Image txtDone;

	// class bar links & nodes
	public Text txtClassBonuses;
	public Sprite spriteClassLinkSmall, spriteClassLinkBig;
	public Sprite spriteClassNodeInactive, spriteClassNodeUnlinked, spriteClassNodeActive;
	public Image[] classNodes, classLinks;

	public ShowTempTooltip stt_TrueForm, stt_Passive;

	public ListBase listUpgrade;

	/// <summary>
	/// Base hero id of the selected hero, set at the start of Refresh. GetItemDataAt and
	/// OnClickClass read it, so they rely on Refresh having run first.
	/// </summary>
	string charId;
	private string debugCode = "5552223334441111";
	/// <summary>
	/// Item-slot clicks append their slot index here, up to the length of debugCode. Open clears it
	/// and Close compares it with debugCode.
	/// </summary>
	private string enteredCode = string.Empty;

	/// <summary>
	/// Fractional level from ConfigManager.GetHeroLevel: the whole part is the number of lit stars
	/// and the fraction is the progress towards the next level.
	/// </summary>
	public float heroLevel;

	public GameObject btnUnlockTrueForm;


	#region events
	/// <summary>
	/// Ignored while the replace-item pop-up is open. An empty slot shows the how-to-find tooltip
	/// and a LOCKED slot shows the how-to-unlock tooltip; an equipped slot shows nothing here.
	/// Every accepted click, whatever the slot holds, also adds to the code sequence.
	/// </summary>
	public void OnClickItemBG (int index) {
		if (popUpReplaceItem.isOpened) {
			return;
		}
		string itemId = ConfigManager.DATA_GAMESAVE["equipped"]["equipSlots"][index].ToString();
		if (string.IsNullOrEmpty (itemId)) {
			GUIManager.instance.ShowSimpleTooltip ("You can find emblems to <color=#00ffff>equip</color> heroes by defeating" +
				" bosses.", txtItemBGs[index].transform.position, null, true, -1f, 1);
		} else if (itemId == "LOCKED") {
			GUIManager.instance.ShowSimpleTooltip ("You can <color=#00ffff>unlock</color> an item slot each" +
				"\ncompletely conquered star system.", txtItemBGs[index].transform.position, null, true, -1f, 1);
		}

		// The index's decimal digits are appended. Once the string reaches debugCode's length,
		// further clicks are dropped, so a wrong start keeps Close's equality check from matching
		// until the next Open.
		if (enteredCode.Length < debugCode.Length) {
			enteredCode += index;
		}
	}

	/// <summary>
	/// A null or empty message hides the label; any other message is shown upper-cased.
	/// </summary>
	public void ShowWarning (string message) {
		if (!string.IsNullOrEmpty (message)) {
			txtWarning.text = message.ToUpper ();
			txtWarning.gameObject.SetActive (true);
		} else {
			txtWarning.gameObject.SetActive (false);
		}
	}
	#endregion

	/// <summary>
	/// Counts team heroes per class type, skipping Empty and Locked entries and counting Empty ones
	/// as open slots. Nodes are then filled in class order, one per hero, in its class colour. A
	/// link between two heroes of the same class is big and class-coloured, and a link where the
	/// class changes is small and white. Example: counts [2,0,1] light nodes 0 and 1 with big link
	/// 0, then node 2 with small white link 1.
	/// </summary>
	public void RefreshClasses () {
		int availableSlots = 0;
		JsonData teamHeroes = ConfigManager.DATA_GAMESAVE["teamHeroes"];
		// Indexed by each hero's CONFIG_CHARACTERS type, so every team hero's type must be below
		// heroClasses.Length.
		int[] classCounts = new int[ConfigManager.heroClasses.Length];
		for (int i = 0; i < teamHeroes.Count; i++) {
			if (!teamHeroes[i].ToString().In("Empty", "Locked")) {
				classCounts[ConfigManager.CONFIG_CHARACTERS[teamHeroes[i].ToString()]["type"].ToInt()]++;
			} else if (teamHeroes[i].ToString() == "Empty") {
				availableSlots++;
			}
		}

		int n = 0;
		txtClassBonuses.text = string.Empty;
		for (int c = 0; c < classCounts.Length; c++) {
			if (classCounts[c] > 0) {
				for (int k = 0; k < classCounts[c]; k++) {
					classNodes[n].color = ConfigManager.instance.heroColors[c];
					classNodes[n].sprite = spriteClassNodeActive;
					if (k > 0) {
						classLinks[n-1].color = classNodes[n].color;
						classLinks[n-1].sprite = spriteClassLinkBig;
					} else if (n > 0) {
						classLinks[n-1].color = Color.white;
						classLinks[n-1].sprite = spriteClassLinkSmall;
					}
					n++;
				}

				// A class adds a bonus line only with two or more members, at 5% per member; three
				// of one class reads +15%.
				if (classCounts[c] > 1) {
					txtClassBonuses.text += ConfigManager.debuffTypes[c] + " +" + (classCounts[c]*5) + "%\n";
				}
			}
		}

		// Leftover nodes are white. The first availableSlots of them show the unlinked sprite for
		// Empty team slots and the rest show the inactive sprite, all joined by small white links.
		// classNodes must hold at least one node per counted hero, or the fill loop above indexes
		// past its end.
		if (n < classNodes.Length) {
			for (int i = n; i < classNodes.Length; i++) {
				classNodes[i].color = Color.white;
				if (availableSlots > 0) {
					classNodes[i].sprite = spriteClassNodeUnlinked;
					availableSlots--;
				} else {
					classNodes[i].sprite = spriteClassNodeInactive;
				}
				if (i > 0) {
					classLinks[i-1].color = classNodes[i].color;
					classLinks[i-1].sprite = spriteClassLinkSmall;
				}
			}
		}
	}
	
	int _selectedUpgradeIndex = -1;
	/// <summary>
	/// Setting this closes the previously open upgrade row, if any, and opens the new one; -1 means
	/// no row is open. Any other value must be a valid index into listUpgrade.items.
	/// </summary>
	public int selectedUpgradeIndex {
		get {
			return _selectedUpgradeIndex;
		}
		set {
			if (_selectedUpgradeIndex >= 0) {
				listUpgrade.items[_selectedUpgradeIndex].GetComponent<ListItemUpgrade>().CloseUpgrade();
			}
			_selectedUpgradeIndex = value;
			if (_selectedUpgradeIndex >= 0) {
				listUpgrade.items[_selectedUpgradeIndex].GetComponent<ListItemUpgrade>().OpenUpgrade();
			}
		}
	}
	
	/// <summary>
	/// Gives each upgrade row its position in listUpgrade. This is the same index used by
	/// selectedUpgradeIndex and by Refresh when it renders upgrade i.
	/// </summary>
	protected override void Awake () {
		base.Awake ();

		for (int i = 0; i < listUpgrade.items.Count; i++) {
			listUpgrade.items[i].GetComponent<ListItemUpgrade>().index = i;
		}
	}
	
	/// <summary>
	/// Defaults the galaxy form's hero slot to the first slot when none is selected.
	/// </summary>
	protected override void Start () {
		base.Start ();
		
		if (GUIManager.instance.formGalaxy.selectedHeroSlot < 0) {
			GUIManager.instance.formGalaxy.selectedHeroSlot = 0;
		}
	}
	
	/// <summary>
	/// False while the save has a currentPlanet, meaning the team has landed; recomputed on every
	/// Open.
	/// </summary>
	public bool teamSwapAvailable = true;
	/// <summary>
	/// Swap availability and its warning are decided before base.Open. A queued landing then swaps
	/// Back for Done and replaces any landed warning with the pre-landing notice.
	/// </summary>
	public override void Open () {
		string message = null;

		if (!string.IsNullOrEmpty (ConfigManager.DATA_GAMESAVE["currentPlanet"].ToString())) {
			message = "The team has landed, cannot swap members now.";
			teamSwapAvailable = false;
		} else {
			teamSwapAvailable = true;
		}

		base.Open ();
		GUIManager.instance.formGalaxy.ShowGalaxyModel(false);
		GUIManager.instance.ZoomTo(zoomRect, 0.3f);

		if (GUIManager.instance.formGalaxy.isQueuedOpenPlanet) {
			txtBack.gameObject.SetActive(false);
			txtDone.gameObject.SetActive(true);

			message = "Team member swapping will be unavailable after landing.";
		} else {
			txtBack.gameObject.SetActive(true);
			txtDone.gameObject.SetActive(false);
		}

		// refresh hero view
		if (GUIManager.instance.formGalaxy.selectedHeroSlot >= 0) {
			// Assigning the current value back makes the property's setter run again for the same
			// slot.
			GUIManager.instance.formGalaxy.selectedHeroSlot = GUIManager.instance.formGalaxy.selectedHeroSlot;
		}

		GUIManager.instance.formGalaxy.RefreshHeroSlots();
		ShowWarning (message);

		// Refresh indexes baseHeroIds with selectedHeroIndex, so it runs only when a hero is
		// selected.
		if (GUIManager.instance.formGalaxy.selectedHeroIndex >= 0) {
			Refresh();
		}

		// Each opening starts the code sequence afresh.
		enteredCode = string.Empty;
	}

	/// <summary>
	/// Restores the galaxy model and continues a queued landing by reopening the selected planet.
	/// If the recorded item-slot sequence equals debugCode, it also reports an analytics event and
	/// opens the debug login form.
	/// </summary>
	public override void Close () {
		base.Close ();

		GUIManager.instance.formGalaxy.ShowGalaxyModel(true);

		if (GUIManager.instance.formGalaxy.isQueuedOpenPlanet) {
			GUIManager.instance.formGalaxy.OnClickPlanet(GUIManager.instance.formGalaxy.selectedPlanetIndex);
		}

		if (enteredCode.Equals(debugCode)) {
			Singleton<GoogleAnalyticManager>.Instance.ReportEvent (EventCategory.DebugSecretUsed, string.Empty);
			GUIManager.instance.formDebugLogin.Open();
		}
	}

	/// <summary>
	/// Escape is consumed only while the upgrade view is open: the first press closes an open
	/// upgrade row, and a later press closes the upgrade pop-up. Any other key, and Escape in other
	/// cases, goes to the base handler.
	/// </summary>
	public override bool ProcessKey (KeyCode key) {
		switch (key) {
		case KeyCode.Escape:
			if (GUIManager.instance.formGalaxy.isUpgadeOpened) {
				if (selectedUpgradeIndex >= 0) {
					listUpgrade.items[selectedUpgradeIndex].GetComponent<ListItemUpgrade>().CloseUpgrade();
					selectedUpgradeIndex = -1;
					AudioManager.instance.OnButtonClick();
					return true;
				} else {
					GUIManager.instance.formGalaxy.OpenPopUpUpgrade(false);
					AudioManager.instance.OnButtonClick();
					return true;
				}
			}
			break;
		}

		return base.ProcessKey (key);
	}

	/// <summary>
	/// Rebuilds the whole hero view for selectedHeroIndex: upgrade rows, emblem slots, stars and
	/// experience, the planet header and the player's class wheel.
	/// </summary>
	public void Refresh () {
		charId = ConfigManager.baseHeroIds[GUIManager.instance.formGalaxy.selectedHeroIndex];

		JsonData upgradeData = new JsonData();
		// One row is rendered per CONFIG_Upgrades entry, so listUpgrade needs at least that many
		// items.
		for (int i = 0; i < ConfigManager.CONFIG_Upgrades.Count; i++) {
			upgradeData.Add(GetItemDataAt (i));
			
			listUpgrade.items[i].RenderItem(upgradeData[i]);
		}

		RenderTeamItems ();

		// EXP Bar
		heroLevel = ConfigManager.GetHeroLevel(charId);
		// Stars below the whole level are lit and the bar shows the fraction. Example: heroLevel
		// 2.4 lights stars 0 and 1 and fills the bar to 0.4.
		for (int i = 0; i < imgStars.Length; i++) {
			imgStars[i].color = i < Mathf.FloorToInt (heroLevel) ? colorStarOn : colorStarOff;
		}
		progExp.progress = (heroLevel - Mathf.Floor (heroLevel));
		progExp.PlayAnimFill ();

		// Below the last expLevels entry, the text shows experience gained within the level out of
		// the gap to the next threshold. Example: thresholds 100 and 250 for levels 2 and 3 with
		// heroLevel 2.4 give a gap of 150 and EXP 60/150. At the top level the text is blank.
		if (Mathf.FloorToInt (heroLevel) < ConfigManager.CONFIG_Game["expLevels"].Count - 1) {
			int levelExpDiff = ConfigManager.CONFIG_Game["expLevels"][(int)heroLevel + 1].ToInt () - 
				ConfigManager.CONFIG_Game["expLevels"][(int)heroLevel].ToInt ();
			int currentExp = Mathf.FloorToInt (progExp.progress * levelExpDiff);
			txtExp.text = "EXP " + currentExp + "/" + levelExpDiff;
		} else {
			txtExp.text = string.Empty;
		}

		// class location info
		string planet = ConfigManager.DATA_GAMESAVE["currentPlanet"].ToString();

		// Three header layouts. A queued landing reads the planet name and enemy total from the
		// galaxy form's selection. A saved landing reads them from the save and CONFIG_GALAXY.
		// With neither, the header and enemy wheel are hidden and the class bar grows by the title
		// bar's height plus one to fill the gap.
		if (GUIManager.instance.formGalaxy.isQueuedOpenPlanet) {
			planet = GUIManager.instance.formGalaxy.txtSPTitle.text;
			JsonData planetData = ConfigManager.CONFIG_GALAXY[GUIManager.instance.formGalaxy.selectedSystemIndex]["planets"][planet];
			
			teamTitleBar.gameObject.SetActive (true);
			classBar.sizeDelta = new Vector2 (classBar.sizeDelta.x, 180);
			classBar.anchoredPosition = new Vector2 (0, -teamTitleBar.sizeDelta.y - 1);

			txtTitle.text = "PREPARE FOR LANDING ON <color=#00ffff>" + planet + "</color>";
			listClassPiecesEnemy.transform.parent.gameObject.SetActive (true);
			listClassPiecesEnemy.RenderList (GUIManager.instance.formGalaxy.listClassPieces.listData, true);

			listClassPiecesPlayer.transform.parent.GetComponent<RectTransform> ().anchoredPosition = new Vector2(-98, 10);
			listClassPiecesPlayer.transform.parent.localScale = Vector3.one * 0.8f;

			imgPlanet.sprite = Resources.Load<Sprite> ("Prefabs/GUI/Galaxy/PlanetIcons/" + planetData["type"].ToString());
			// Planet index 0 of the selected system is drawn as the system's boss star: enlarged,
			// with no shadow and a SYSTEM BOSS suffix.
			if (GUIManager.instance.formGalaxy.selectedPlanetIndex == 0) {
				imgPlanet.transform.localScale = Vector3.one * 2;
				imgPlanetShadow.gameObject.SetActive (false);
				txtTitle.text += " STAR\n<color=yellow>SYSTEM BOSS</color>";
			} else {
				imgPlanet.transform.localScale = Vector3.one * 0.5f;
				imgPlanetShadow.gameObject.SetActive (true);
			}

			txtTotalEnemies.text = GUIManager.instance.formGalaxy.txtSPTotal.text;
		} else if (!string.IsNullOrEmpty(planet)) {
			string star = ConfigManager.DATA_GAMESAVE["currentStarSystem"].ToString();
			JsonData planetData = ConfigManager.CONFIG_GALAXY[star]["planets"][planet];
			teamTitleBar.gameObject.SetActive (true);
			classBar.sizeDelta = new Vector2 (classBar.sizeDelta.x, 180);
			classBar.anchoredPosition = new Vector2 (0, -teamTitleBar.sizeDelta.y - 1);

			txtTitle.text = "LANDED ON <color=#00ffff>" + planet.ToUpper() + "</color>";
			listClassPiecesEnemy.transform.parent.gameObject.SetActive (true);
			listClassPiecesEnemy.RenderList (GUIManager.instance.formGalaxy.GetEnemyClassWheelData (
				star,
				ConfigManager.DATA_GAMESAVE["currentPlanet"].ToString()), true);

			listClassPiecesPlayer.transform.parent.GetComponent<RectTransform> ().anchoredPosition = new Vector2(-98, 10);
			listClassPiecesPlayer.transform.parent.localScale = Vector3.one * 0.8f;

			imgPlanet.sprite = Resources.Load<Sprite> ("Prefabs/GUI/Galaxy/PlanetIcons/" + planetData["type"].ToString());
			// A landed planet whose name equals its star system's name is treated as the system
			// boss.
			if (star.Equals(planet)) {
				imgPlanet.transform.localScale = Vector3.one * 2;
				imgPlanetShadow.gameObject.SetActive (false);
				txtTitle.text += " STAR\n<color=yellow>SYSTEM BOSS</color>";
			} else {
				imgPlanet.transform.localScale = Vector3.one * 0.5f;
				imgPlanetShadow.gameObject.SetActive (true);
			}

			txtTotalEnemies.text = planetData["totalEnemies"].ToInt().ToString ();
		} else {
			teamTitleBar.gameObject.SetActive (false);
			listClassPiecesEnemy.transform.parent.gameObject.SetActive (false);
			classBar.sizeDelta = new Vector2 (classBar.sizeDelta.x, 180 + teamTitleBar.sizeDelta.y + 1);
			classBar.anchoredPosition = Vector2.zero;

			listClassPiecesPlayer.transform.parent.GetComponent<RectTransform> ().anchoredPosition = new Vector2(0, 10);
			listClassPiecesPlayer.transform.parent.localScale = Vector3.one;
		}

		// Builds one wheel entry per classOrder position. Its value is the number of team heroes
		// of that class, not counting Empty or Locked entries.
		int totalTeamMembers = 0;
		int[] classCounts = new int[ConfigManager.classOrder.Count];
		for (int i = 0; i < ConfigManager.DATA_GAMESAVE["teamHeroes"].Count; i++) {
			string teamHeroId = ConfigManager.DATA_GAMESAVE["teamHeroes"][i].ToString();
			if (!teamHeroId.In("Empty", "Locked")) {
				classCounts[ConfigManager.CONFIG_CHARACTERS[teamHeroId]["type"].ToInt()]++;
				totalTeamMembers++;
			}
		}

		txtTotalTeamMembers.text = totalTeamMembers.ToString();
		JsonData classPieceData = JsonMapper.ToObject("[]");
		for (int i = 0; i < ConfigManager.classOrder.Count; i++) {
			JsonData data = new JsonData ();
			data ["index"] = i;
			data ["label"] = ConfigManager.heroClasses [ConfigManager.classOrder [i]];
			data ["heroClass"] = ConfigManager.classOrder [i];
			data ["value"] = classCounts[ConfigManager.classOrder [i]];
			classPieceData.Add (data);
		}
		listClassPiecesPlayer.RenderList (classPieceData, true);
	}

	/// <summary>
	/// For each owned emblem (value above zero in equipped.emblems), checks whether a slot already
	/// holds it, and otherwise places it in the first empty slot. The first emblem that finds
	/// neither stops the scan. The slots are then drawn and the replace pop-up opens for that
	/// emblem, while later emblems wait for a later call.
	/// </summary>
	public void RenderTeamItems () {
		string equipToReplace = null;
		for (int i = 0; i < ConfigManager.DATA_GAMESAVE["equipped"]["emblems"].Count; i++) {
			if (ConfigManager.DATA_GAMESAVE["equipped"]["emblems"][i].ToInt () > 0) {
				string emblemId = ConfigManager.DATA_GAMESAVE["equipped"]["emblems"].GetKeyByIndex (i);
				bool found = false;
				for (int j = 0; j < ConfigManager.DATA_GAMESAVE["equipped"]["equipSlots"].Count; j++) {
					if (ConfigManager.DATA_GAMESAVE["equipped"]["equipSlots"][j].ToString() == emblemId) {
						found = true;
						break;
					} else if (string.IsNullOrEmpty (ConfigManager.DATA_GAMESAVE["equipped"]["equipSlots"][j].ToString()) && !ConfigManager.DATA_GAMESAVE["equipped"]["equipSlots"].ContainsString (emblemId)) {
						ConfigManager.DATA_GAMESAVE["equipped"]["equipSlots"][j] = emblemId;
						found = true;
						break;
					}
				}

				// if it is not in any slot, need to put to a slot
				// open popup to ask
				if (!found) {
					equipToReplace = emblemId;
					break;
				}
			}
		}

		if (!string.IsNullOrEmpty (equipToReplace)) {
			ActualRenderTeamItems ();
			popUpReplaceItem.emblemId = equipToReplace;
			popUpReplaceItem.Open ();
		} else {
			ActualRenderTeamItems ();
		}
	}

	public void OnClickCancelReplace () {

	}

	public void OnClickAcceptReplace () {
	}

	/// <summary>
	/// LOCKED slots show that label on their background and other slots clear it. Each filled slot
	/// adds a list entry with its upper-cased name, id and emblem value as quantity. The entry's
	/// index counts filled slots only, so empty and locked slots leave no gaps in listTeamItems.
	/// txtItemBGs must cover every equip slot.
	/// </summary>
	private void ActualRenderTeamItems () {
		JsonData dataArr = JsonMapper.ToObject ("[]");

		int itemIdx = 0;
		for (int j = 0; j < ConfigManager.DATA_GAMESAVE["equipped"]["equipSlots"].Count; j++) {
			string itemId = ConfigManager.DATA_GAMESAVE["equipped"]["equipSlots"][j].ToString();
			if (itemId == "LOCKED") {
				txtItemBGs[j].text = itemId;
			} else {
				txtItemBGs[j].text = string.Empty;
				if (!string.IsNullOrEmpty (itemId)) {
					JsonData data = new JsonData ();
					data ["label"] = ConfigManager.CONFIG_Equips ["emblem"] [itemId] ["name"].ToString().ToUpper();
					data ["id"] = itemId; 
					data ["index"] = itemIdx;
					data ["quantity"] = ConfigManager.DATA_GAMESAVE ["equipped"] ["emblems"] [itemId].ToInt();
					dataArr.Add (data);
					itemIdx++;
				}
			}
		}

		listTeamItems.RenderList (dataArr, false);
	}

	/// <summary>
	/// index is the position in listTeamItems, not the slot number. Each stat line adds (level - 1)
	/// to the base stat, doubled for Health: a Health base of 10 at level 3 reads 14%. With the
	/// replace pop-up open, the text fills its old-item panel and only the matching selection
	/// background is shown; otherwise it goes into a tooltip at the item's image.
	/// </summary>
	public void OnClickTeamEquip (int index) {
		string itemId = listTeamItems.items[index].itemData["id"].ToString();
		JsonData itemData = ConfigManager.CONFIG_Equips["emblem"][itemId];
		int currentLv = ConfigManager.DATA_GAMESAVE["equipped"]["emblems"][itemId].ToInt();
		Dictionary<string, int> stats = ConfigManager.GetEmblemStats(itemId);
		
		string statText = string.Empty;
		bool equipSelected = itemId == ConfigManager.DATA_GAMESAVE["bosses"][ConfigManager.baseHeroIds[GUIManager.instance.formGalaxy.selectedHeroIndex]]["emblem"].ToString();

		if (popUpReplaceItem.isOpened) {
			equipSelected = false;
		}

		foreach (KeyValuePair<string, int> row in stats) {
			statText += (statText.Length == 0 ? string.Empty : "\n") + (popUpReplaceItem.isOpened ? string.Empty : "\t") +
				(row.Key == "Crit Power" ? "CRIT PWR" : row.Key.ToUpper ()) + " \t<color=#00DDFF>" + 
				(row.Value + (currentLv - 1) * (row.Key == "Health"? 2 : 1)) + "%</color>";
		}

		if (popUpReplaceItem.isOpened) {
			popUpReplaceItem.imgIconOld.sprite = listTeamItems.items[index].GetComponent<ListItemTeamEquip>().imgIcon.sprite;
			popUpReplaceItem.emblemIdOld = itemId;
			popUpReplaceItem.indexOld = index;

			popUpReplaceItem.txtTooltipOld.text = "<color=#00ffff>" + itemData["name"].ToString().ToUpper()
				+ "</color>\n<size=35><color=yellow>LEVEL " + currentLv.ToString("D2") + "</color>\n" + statText + "</size>";

			for (int i = 0; i < itemSelectBGs.Length; i++) {
				itemSelectBGs[i].SetActive(i == index);
			}
		} else {
			GUIManager.instance.ShowSimpleTooltip (
				"<color=#00ffff>" + itemData["name"].ToString().ToUpper() + "</color> - "
				+ itemData["desc"].ToString ().ToUpper () + "\n<color=yellow>LEVEL " + currentLv.ToString ("D2") + "</color>\n<size=25>" + statText + "</size>" + 
				"\n<color=#00ffff><i>Drag this into a hero slot to equip.</i></color>", 
				listTeamItems.items[index].transform.Find("Image").position);
		}

	}

	#region upgrade gems
	/// <summary>
	/// Builds the row data for charId's upgrade i: level, key, name and rank (level / 10). Below
	/// level 50 it adds the current total, the gain at the next level, the gold and reputation
	/// cost, and the success chance; at 50 or above it shows MAX at zero cost. Percentage stats are
	/// scaled by 1000, or by 100 for Melee and Spell, while Health and Mana are shown unscaled.
	/// </summary>
	public JsonData GetItemDataAt (int i) {
		JsonData data = new JsonData ();

		int level = ConfigManager.DATA_GAMESAVE["bosses"][charId]["upgrades"][i].ToInt ();
		data ["level"] = level; 

		string key = ConfigManager.CONFIG_Upgrades.GetKeyByIndex (i);
		data ["id"] = key;
		data ["label"] = key.ToUpper ();
		data ["name"] = ConfigManager.CONFIG_Upgrades[i]["name"].ToString();
		// Levels 0 to 9 are rank 0, so level 49 is rank 4.
		data ["rank"] = level / 10;

		string heroId = ConfigManager.baseHeroIds[GUIManager.instance.formGalaxy.selectedHeroIndex];
		JsonData charData = ConfigManager.DATA_GAMESAVE["bosses"][heroId];
		JsonData characterData = ConfigManager.CONFIG_CHARACTERS[heroId];

		// if not max level yet
		if (level < 50) {
			data["desc"] = "Upgrade: " + ConfigManager.CONFIG_Upgrades[i]["desc"].ToString() + "?";

			// if % value
			bool isPercNumber = !key.In("Health", "Mana");
			if (isPercNumber) {
				float mult = 1000;
				if (key.In("Melee", "Spell")) {
					mult = 100;
				}
				// Example: a total of 0.0234 for a percentage key other than Melee or Spell shows
				// as 23.
				data["incr"] = "<color=#C9C9C9>" + Mathf.RoundToInt (ConfigManager.GetTotalUpgradeAmount (heroId, key, level) * mult) + "</color> +" + Mathf.RoundToInt (ConfigManager.GetAddedUpgradeAmount (heroId, key, level + 1) * mult);
				data["value"] = Mathf.RoundToInt (ConfigManager.GetTotalUpgradeAmount (heroId, key, level) * mult).ToString();
			} else {
				data["incr"] = "<color=#C9C9C9>" + Mathf.RoundToInt (ConfigManager.GetTotalUpgradeAmount (heroId, key, level)) + "</color> +" + Mathf.RoundToInt (ConfigManager.GetAddedUpgradeAmount (heroId, key, level + 1));
				data["value"] = Mathf.RoundToInt (ConfigManager.GetTotalUpgradeAmount (heroId, key, level)).ToString();
			}

			data["gold"] = (float)Utils.GetUpgradeGold (level + 1, ConfigManager.upgradePriceBase, ConfigManager.upgradePriceRate);
			// Reputation is the gold cost times upgradeRepPerGold, rounded.
			data["rep"] = Mathf.RoundToInt(data["gold"].ToFloat() * ConfigManager.upgradeRepPerGold);

			// Indexed by rank, so upgradeSuccessChance needs an entry for each of ranks 0 to 4.
			data["chance"] = ConfigManager.upgradeSuccessChance[level/10];
		} else {
			data["desc"] = ConfigManager.CONFIG_Upgrades[i]["desc"].ToString() + ".";
			data["incr"] = "MAX";
			data["gold"] = 0;
			data["rep"] = 0;

			bool isPercNumber = !key.In("Health", "Mana");
			if (isPercNumber) {
				float mult = 1000;
				if (key.In("Melee", "Spell")) {
					mult = 100;
				}
				data["value"] = Mathf.RoundToInt (ConfigManager.GetTotalUpgradeAmount (heroId, key, level) * mult).ToString();
			} else {
				data["value"] = Mathf.RoundToInt (ConfigManager.GetTotalUpgradeAmount (heroId, key, level)).ToString();
			}
		}
		return data;
	}

	#endregion

	/// <summary>
	/// Picks the tooltip by the galaxy form's lock label (LOCKED, SELECTED or LANDED); any other
	/// text shows nothing.
	/// </summary>
	public void OnClickBGDisabled () {
		if (GUIManager.instance.formGalaxy.txtSelectLock.text == "LOCKED") {
			GUIManager.instance.ShowSimpleTooltip (
				"You can <color=#00ffff>unlock</color> this hero by rolling <color=#00ffff>CUBE</color>s.", 
				GUIManager.instance.formGalaxy.txtSelectLock.transform.position + new Vector3 (50, -10, 0), null, true, -1f, 0);
		} else if (GUIManager.instance.formGalaxy.txtSelectLock.text == "SELECTED") {
			GUIManager.instance.ShowSimpleTooltip (
				"This hero is already selected in a different slot.", 
				GUIManager.instance.formGalaxy.txtSelectLock.transform.position + new Vector3 (50, -10, 0), null, true, -1f, 0);
		} else if (GUIManager.instance.formGalaxy.txtSelectLock.text == "LANDED") {
			GUIManager.instance.ShowSimpleTooltip (
				"You can only swap team members <color=yellow>before</color> landing.", 
				GUIManager.instance.formGalaxy.txtSelectLock.transform.position + new Vector3 (50, -10, 0), null, true, -1f, 0);
		}
	}

	public void OnClickClass () {
		int classType = ConfigManager.CONFIG_CHARACTERS[charId]["type"].ToInt();
		Debug.Log ("charId " + charId + " class Index " + classType);
		// The ttd tag carries the class type number of charId from the last Refresh into the
		// tooltip.
		GUIManager.instance.ShowSimpleTooltip ("<color=#00ffff>CLASS</color>\n<size=26>" + ConfigManager.GetClassString () + "</size>" + 
		                                       "\n<ttd=CD" + classType + "/>", GUIManager.instance.formGalaxy.imgClass.transform.position + new Vector3 (-60, -20, 0), null, true, -1f, 0);
	}

	public void OnClickUnlockTrueForm () {
		// The 2-diamond price in this question is repeated as totalCost in OnAnswerUnlockTrueForm,
		// so the two must change together.
		GUIManager.instance.popUpMisc.ShowPopUp("UNLOCK TRUE FORM", "Do you want to unlock this hero\'s true form with 2 diamonds?", OnAnswerUnlockTrueForm, false);
	}
	
	/// <summary>
	/// On yes with at least 2 diamonds, it deducts them and hides the unlock button. It then marks
	/// the selected hero's isTransUnlocked in the save, saves, and updates the galaxy form's awaken
	/// status before the success pop-up. With too few diamonds it shows a notice instead, and on no
	/// it does nothing.
	/// </summary>
	void OnAnswerUnlockTrueForm (bool answer) {
		if (answer) {
			int totalCost = 2;
			if (ConfigManager.DATA_GAMESAVE ["diamond"].ToInt () >= totalCost) {
				ConfigManager.AddCurrency (CurrencyType.diamond, -totalCost, false);
				btnUnlockTrueForm.SetActive (false);
				string charId = ConfigManager.baseHeroIds [GUIManager.instance.formGalaxy.selectedHeroIndex];
				ConfigManager.DATA_GAMESAVE ["bosses"] [charId] ["isTransUnlocked"] = true;

				ConfigManager.SaveGame ();

				GUIManager.instance.formGalaxy.SetAwakenStatus (charId, true);
				GUIManager.instance.popUpMisc.ShowPopUp("AWAKENED", "Congratulations!\nYour hero is now <color=yellow>AWAKEN</color>!", null, true);
			} else {
				GUIManager.instance.popUpMisc.ShowPopUp("NOT ENOUGH DIAMOND", "You don\'t have enough diamond.", null, true);
			}
		}
	}
}
