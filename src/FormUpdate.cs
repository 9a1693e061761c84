/*
 * Builds and drives a per-hero screen with three tabs: stat upgrades, emblem equipping, and
 * ranking up by feeding exp items. OnEnable rebuilds everything from ConfigManager's config tables
 * and the DATA_GAMESAVE record of the hero in idHeroActive, then picks the tab in tabOpen and
 * scales the layout to the screen's aspect ratio. State set in one method is read by others:
 * LoadExp sets levelShow, levelHide and expHeroImage.fillAmount, which SelectItemExp and
 * LoadCostUpgrade read. UsingEmblem and UnequipEmblem set emblemHeroUsing, which LoadHeroDetail
 * reads. SelectItemExp sets idItemSelect, itemSelect and amountItem, which UpgradeExp spends.
 * UpdateEmblem must run before an emblem is looked up in emblemList, and LoadTableItemExp must run
 * before any item is selected.
 */
using LitJson;
using EvneLin;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FormUpdate : FormBase2
{
	/// <summary>
	/// Filled on first read of instance and reused after that.
	/// </summary>
	private static FormUpdate _instance;

	/// <summary>
	/// Level worked out from raw exp. The code reads levelHide - levelShow as the fill of the exp
	/// bar, and treats a value of 1 or more as exp that has reached the next level before the hero
	/// is ranked up.
	/// </summary>
	private float levelHide;

	/// <summary>
	/// Current level from GetHeroLevel. It indexes CONFIG_Game["expLevels"], and every branch here
	/// treats 5 as the maximum.
	/// </summary>
	private int levelShow;

	public TweenAlpha buttonSkills_L;

	public TweenAlpha buttonSkills_R;

	public GameObject emblemHideContainer;

	/// <summary>
	/// Key into CONFIG_CHARACTERS and DATA_GAMESAVE["bosses"]. It is static and must be set before
	/// the form is enabled, because OnEnable reads it straight away.
	/// </summary>
	public static string idHeroActive;

	public Hero2DAnim h2a;

	public Image iconEmblemFull;

	public Image iconHeroClass;

	public Text textHeroClass;

	public Text textPower;

	public Text expHeroText;

	public Image expHeroImage;

	public Image starHero;

	public Image expHeroImageFull;

	public GameObject activeHeroDetail;

	public Button buttonHeroDetail;

	public TweenAlpha tableHeroDetail;

	public TweenAlpha tableSkill;

	public Text nameHero;

	public Text healthHero;

	public Text manaHero;

	public Text defenseHero;

	public Text resistanceHero;

	public Text speedHero;

	public Text meleeAttackHero;

	public Text rangeAttackHero;

	public Text critRateHero;

	public Text critDamageHero;

	public Text manaRegen;

	public GameObject upgradeHide;

	public GameObject upgradeActive;

	/// <summary>
	/// Position matters: LoadDataUpgrade binds entries 0 to 5 to Health, Mana, Armor, Resist, Melee
	/// and Spell. LoadHeroDetail reads the same indices, and ClickToUnlock matches requirements
	/// against each entry's GameObject name.
	/// </summary>
	public IndexUpdate[] indexUpdate;

	public GameObject emblemHide;

	public GameObject emblemActive;

	public GameObject emblemUsingObj;

	public GameObject emblemUsingBaseObj;

	public GameObject infoEmblemUsingObj;

	public Image iconItemUsing;

	public Text textLevelItemUsing;

	public Text nameEmblemUsing;

	public Text descEmblemUsing;

	public Text textPercentItemUsing;

	public Text textBaseItemUsing;

	public FactoryObject factoryEmblem;

	/// <summary>
	/// Rebuilt by UpdateEmblem so that the array index equals each emblem's idEmblem, which is how
	/// OnEnable looks up the saved emblem.
	/// </summary>
	public EmblemBase[] emblemList;

	/// <summary>
	/// Null while the hero has no emblem equipped. LoadHeroDetail adds emblem bonuses only when
	/// this is set.
	/// </summary>
	public EmblemBase emblemHeroUsing;

	public ScrollRect scrollEmblems;

	/// <summary>
	/// Index into myItemExp.listComponents of the highlighted exp item, or -1 when none is
	/// selected.
	/// </summary>
	public int idItemSelect;

	/// <summary>
	/// Number of the selected exp item to spend. It is 1 right after a selection, 0 when nothing is
	/// selected, and the buttons, the input field and LoadCostUpgrade keep it between 1 and the
	/// owned count.
	/// </summary>
	public int amountItem;

	public int costUpgrade;

	/// <summary>
	/// Fewest items that fill the current level, as computed by LoadCostUpgrade, which caps
	/// amountItem to it.
	/// </summary>
	public int maxAmountItem;

	/// <summary>
	/// Set while the add or subtract button is held. AutoChangeAmount keeps repeating only while
	/// one of these two flags is true.
	/// </summary>
	public bool isDragButtonAdd;

	public bool isDragButtonSub;

	public GameObject rankHide;

	public GameObject rankActive;

	public GameObject rankUpIcon;

	public Sprite StarActive;

	public Sprite StarNull;

	public Image[] listStarCurrent;

	public Image[] listStarNext;

	public GameObject starMaxObj;

	public GameObject starNotMaxObj;

	public Text textExp;

	public Image expCurrentCore;

	public Image expNextCore;

	public GameObject expFullCore;

	public ListItemIcon itemSelect;

	public InputField inputFieldAmountItem;

	public Text textCostUpgrade;

	public Button buttonUpgrade;

	public GameObject buttonRankUpActive;

	public GameObject buttonRankUpHide;

	public GameObject BGTableItemExp;

	public GameObject BGRankUp;

	public GameObject tableItemExp;

	public GameObject nullItemExp;

	public FactoryObject myItemExp;

	public RectTransform[] classItemExp;

	public GameObject[] classItemExpTitle;

	public RectTransform textNameTableItemExp;

	public RectTransform levelHeroRankObj;

	public RectTransform expHeroRankObj;

	public RectTransform itemSelectHeroRankObj;

	public RectTransform listItemExpObj;

	public RectTransform heroRankObj1;

	public RectTransform heroRankObj2;

	public PopUpUpgradeIndex popUpUpgradeIndex;

	public PopUpRankUp popUpRankUp;

	public RectTransform heroAndEmblemFull;

	public RectTransform IndexHeroObj;

	public TweenPosition tableRight;

	public CardCube[] skillList;

	/// <summary>
	/// Screen aspect mapped so that 4:3 gives 0 and 16:9 gives about 1. OnEnable uses it to
	/// interpolate sizes and positions.
	/// </summary>
	public float rateScreen;

	/// <summary>
	/// True while the skill table is shown. EnableSkill flips it, and other methods call
	/// EnableSkill when it is true in order to close the table.
	/// </summary>
	public bool isTableSkill;

	public bool isFrist;

	private static Dictionary<string, int> arh;

	/// <summary>
	/// Lazily finds the first FormUpdate among all scene objects, inactive ones included judging by
	/// the helper's name, so it can be reached before the form has ever been enabled.
	/// </summary>
	public static FormUpdate instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = Utils.FindSceneObjectsOfTypeAll<FormUpdate>()[0];
			}
			return _instance;
		}
	}

	/// <summary>
	/// Runs each time the form is shown and rebuilds it from save data. The order below matters:
	/// data is loaded first, then the tab is chosen, and layout comes last.
	/// </summary>
	public void OnEnable()
	{
		isDragButtonAdd = false;
		isDragButtonSub = false;
		// Fills the indexUpdate entries before the upgrade tab enables and animates them.
		LoadDataUpgrade();
		LoadTableSkill();
		iconHeroClass.sprite = Resources.Load<Sprite>("Prefabs/GUI2/HeroClass/" + ConfigManager.CONFIG_CHARACTERS[idHeroActive]["type"].ToString());
		textHeroClass.text = ConfigManager.heroClasses[ConfigManager.CONFIG_CHARACTERS[idHeroActive]["type"].ToInt()];
		textPower.text = "Hero Power: " + HeroStats.GetPlayerHeroStats(idHeroActive, GameType.Versus, null).powerRating;
		// Must run before TurnOnRank, whose call to SelectItemExp reads levelShow and
		// expHeroImage.fillAmount.
		LoadExp();
		h2a.Show(idHeroActive, false);
		// Must come before the next check, which indexes the emblemList that this rebuilds.
		UpdateEmblem();
		// The saved "emblem" value is an emblem index stored as text, and an empty string means
		// none. The emblem is re-equipped only if it also has a nonzero entry in equipped.emblems,
		// the same test UpdateEmblem uses to enable equip buttons. Otherwise UnequipEmblem clears
		// the saved value and saves.
		if (ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["emblem"].ToString() != string.Empty && ConfigManager.DATA_GAMESAVE["equipped"]["emblems"][int.Parse(ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["emblem"].ToString())].ToInt() != 0)
		{
			UsingEmblem(emblemList[int.Parse(ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["emblem"].ToString())]);
		}
		else
		{
			UnequipEmblem();
		}
		LoadHeroDetail();
		LoadTableItemExp();
		// SelectItemExp only un-highlights the item at idItemSelect, so every item is reset here
		// and the selection is then cleared. This stops a highlight left over from the last
		// opening.
		for (int i = 0; i < myItemExp.listComponents.Count; i++)
		{
			myItemExp.listComponents[i].GetComponent<ListItemIcon>().activeObj.enabled = false;
			myItemExp.listComponents[i].transform.localScale = Vector3.one;
		}
		idItemSelect = -1;
		// The emblem section appears only after at least one emblem is unlocked. TurnOnEmblem's
		// guard and the rankHide state in the tab methods both read this object's activeSelf.
		if (ConfigManager.GetTotalUnlockedEmblems() > 0)
		{
			emblemHideContainer.SetActive(true);
		}
		else
		{
			emblemHideContainer.SetActive(false);
		}
		// Reopens the last tab: 0 is upgrade, 1 is emblem, and any other value is rank.
		if (tabOpen == 0)
		{
			TurnOnUpgrade();
		}
		else if (tabOpen == 1)
		{
			TurnOnEmblem();
		}
		else
		{
			TurnOnRank();
		}
		// EnableHeroDetail toggles, so calling it while the table is visible closes it. The
		// exception is the rank tab with the rank-up button active, where it does nothing. The
		// skill check below likewise closes an open skill table.
		if (tableHeroDetail.gameObject.activeSelf)
		{
			EnableHeroDetail();
		}
		if (isTableSkill)
		{
			EnableSkill(offTableHeroDetail: false);
		}
		// Example for 1920x1080: 1.7778 - 1.333 = 0.4448, and 0.4448 / 0.444 ≈ 1.0. A 4:3 screen
		// gives 0, screens wider than 16:9 give more than 1, and screens narrower than 4:3 give a
		// negative value.
		rateScreen = (float)Screen.width / (float)Screen.height - 1.333f;
		rateScreen /= 0.444f;
		// Hero and emblem art scales from 0.75 at 4:3 to 1.0 at 16:9.
		float scale = 0.25f * rateScreen + 0.75f;
		heroAndEmblemFull.localScale = new Vector3(scale, scale, 1f);
		scale = 0.2f * rateScreen + 0.8f;
		// Clamped to at most 1 so that screens wider than 16:9 do not enlarge the stat panel. At
		// 4:3 the scale is 0.8.
		IndexHeroObj.localScale = new Vector3(Mathf.Clamp(scale, 0f, 1f), Mathf.Clamp(scale, 0f, 1f), 1f);
		// Shifts both rank objects by -112 at 4:3 and by 0 at 16:9.
		heroRankObj1.localPosition = new Vector3(112f * rateScreen - 112f, heroRankObj1.localPosition.y, heroRankObj1.localPosition.z);
		heroRankObj2.localPosition = new Vector3(112f * rateScreen - 112f, heroRankObj2.localPosition.y, heroRankObj2.localPosition.z);
		expHeroRankObj.localScale = new Vector3(0.9f + 0.1f * Mathf.Clamp(rateScreen, 0f, 1f), 1f, 1f);
		// The item list grows from 636 wide at 4:3 to 878 at 16:9. The class rows below grow from
		// 600 to 815.
		listItemExpObj.sizeDelta = new Vector2(rateScreen * 242f + 636f, listItemExpObj.sizeDelta.y);
		// This sets the world position rather than localPosition. The x value is -400 at 4:3 and
		// -500 at 16:9.
		textNameTableItemExp.position = new Vector3(-100f * rateScreen - 400f, textNameTableItemExp.position.y, textNameTableItemExp.position.z);
		for (int j = 0; j < classItemExp.Length; j++)
		{
			classItemExp[j].sizeDelta = new Vector2(rateScreen * 215f + 600f, classItemExp[j].sizeDelta.y);
		}
		// A rateScreen of 0.6 is an aspect of about 1.6. Wider screens show the equipped-emblem
		// panel and space the skill cards 164 apart, so the third card sits at y = 450 - 328 =
		// 122. Narrower screens hide the panel and use a spacing of 145.
		if (rateScreen > 0.6f)
		{
			emblemUsingObj.SetActive(value: true);
			factoryEmblem.transform.localScale = Vector3.one;
			factoryEmblem.transform.localPosition = new Vector3(370f, factoryEmblem.transform.localPosition.y, factoryEmblem.transform.localPosition.z);
			for (int k = 0; k < skillList.Length; k++)
			{
				skillList[k].transform.localPosition = new Vector3(skillList[k].transform.localPosition.x, 450 - 164 * k, 0f);
			}
		}
		else
		{
			emblemUsingObj.SetActive(value: false);
			factoryEmblem.transform.localPosition = new Vector3(300f, factoryEmblem.transform.localPosition.y, factoryEmblem.transform.localPosition.z);
			for (int l = 0; l < skillList.Length; l++)
			{
				skillList[l].transform.localPosition = new Vector3(skillList[l].transform.localPosition.x, 450 - 145 * l, 0f);
			}
		}
		ConfigManager.MarkScreenEverOpened(ScreenIds.Upgrade);
	}

	/// <summary>
	/// Sets levelHide and levelShow and updates the hero exp bar, the exp text, the rank-up icon
	/// and the star strip. SelectItemExp copies the bar fill into the rank tab's bars.
	/// </summary>
	public void LoadExp()
	{
		levelHide = ConfigManager.GetHeroLevelByExp(ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["exp"].ToFloat());
		levelShow = ConfigManager.GetHeroLevel(idHeroActive);
		rankUpIcon.SetActive(value: false);
		expHeroImageFull.gameObject.SetActive(value: false);
		// expLevels holds cumulative exp thresholds indexed by level. For example, with
		// expLevels[2] = 300, expLevels[3] = 700 and saved exp 500, this gives 200 and the text
		// reads "Exp: 200 / 400".
		float expInLevel = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["exp"].ToFloat() - ConfigManager.CONFIG_Game["expLevels"][levelShow].ToInt();
		if (levelShow < 5)
		{
			// Exp has passed the next threshold but the hero has not ranked up yet, so the bar is
			// shown full together with the rank-up icon.
			if (levelHide - levelShow >= 1f)
			{
				rankUpIcon.SetActive(value: true);
				expHeroImageFull.gameObject.SetActive(value: true);
			}
			// Unity clamps Image.fillAmount to 0 to 1, so a difference of 1 or more shows as
			// exactly 1. The later comparisons against 1 depend on that.
			expHeroImage.fillAmount = levelHide - levelShow;
			expHeroText.text = "Exp: " + Mathf.RoundToInt(expInLevel) + " / " + (ConfigManager.CONFIG_Game["expLevels"][levelShow + 1].ToInt() - ConfigManager.CONFIG_Game["expLevels"][levelShow].ToInt());
		}
		else
		{
			expHeroImageFull.gameObject.SetActive(value: true);
			expHeroImage.fillAmount = 1f;
			expHeroText.text = "MAX";
		}
		expCurrentCore.fillAmount = expHeroImage.fillAmount;
		// Each star takes 40 pixels, so level 3 gives a strip 120 wide.
		starHero.rectTransform.sizeDelta = new Vector2(40 * levelShow, 48f);
	}

	/// <summary>
	/// Shows the upgrade tab and hides the content of the other two. The rank tab's inactive button
	/// is shown only when the emblem section exists. The top bar lock set by popups is released,
	/// the stat rows are enabled and their tweens replayed, and the tutorial is notified.
	/// </summary>
	public void TurnOnUpgrade()
	{
		AnalyticManager.SetScreen(ScreenName.Heroes_Upgrade);
		tabOpen = 0;
		upgradeHide.SetActive(value: false);
		upgradeActive.SetActive(value: true);
		emblemHide.SetActive(value: true);
		emblemActive.SetActive(value: false);
		rankHide.SetActive(emblemHideContainer.activeSelf);
		rankActive.SetActive(value: false);
		TopBar.instance.lockObj.SetActive(value: false);
		for (int i = 0; i < indexUpdate.Length; i++)
		{
			indexUpdate[i].Enable();
			indexUpdate[i].GetComponent<TweenAlpha>().PlayFromStart();
			indexUpdate[i].GetComponent<TweenPosition>().PlayFromStart();
		}
		TutorialManagerGUI.OnFinishAction(TutorialActionGUI.OpenScreenUpgrade);
		TutorialManagerGUI.instance.HandleEvent(TutEventConGUI.Open_UpgradeScreen);
	}

	/// <summary>
	/// Shows the emblem tab. The emblem list is reset to the top and each entry's tweens are
	/// replayed with a stagger.
	/// </summary>
	public void TurnOnEmblem()
	{
		AnalyticManager.SetScreen(ScreenName.Heroes_Emblem);
		// With no emblem unlocked, the method shows a warning and returns without changing tabOpen
		// or any tab state.
		if (!emblemHideContainer.activeSelf)
		{
			PopUpWarning.instance.Show("NO EMBLEM", "You have not unlocked any Emblem yet. Defeat a Planet Boss to get one.", 0f);
			return;
		}
		tabOpen = 1;
		// EnableSkill toggles, so this call closes the skill table when it is open.
		if (isTableSkill)
		{
			EnableSkill(offTableHeroDetail: false);
		}
		upgradeHide.SetActive(value: true);
		upgradeActive.SetActive(value: false);
		emblemHide.SetActive(value: false);
		emblemActive.SetActive(value: true);
		rankHide.SetActive(emblemHideContainer.activeSelf);
		rankActive.SetActive(value: false);
		popUpUpgradeIndex.gameObject.SetActive(value: false);
		TopBar.instance.lockObj.SetActive(value: false);
		scrollEmblems.verticalNormalizedPosition = 1f;
		for (int i = 0; i < emblemList.Length; i++)
		{
			// The delay rises by 0.05 s per entry, so the fifth emblem starts animating at 0.2 s.
			emblemList[i].effectObj.GetComponent<TweenAlpha>().delay = i * 0.05f;
			emblemList[i].effectObj.GetComponent<TweenAlpha>().PlayFromStart();
			emblemList[i].effectObj.GetComponent<TweenPosition>().delay = i * 0.05f;
			emblemList[i].effectObj.GetComponent<TweenPosition>().PlayFromStart();
		}
		emblemUsingBaseObj.GetComponent<TweenScale>().PlayFromStart();
		TutorialManagerGUI.OnFinishAction(TutorialActionGUI.OpenScreenEmblem);
		TutorialManagerGUI.instance.HandleEvent(TutEventConGUI.Open_EmblemScreen);
		ConfigManager.MarkScreenEverOpened(ScreenIds.Emblem);
	}

	/// <summary>
	/// Shows the rank tab. It closes the skill table, replays the entry tweens and then re-selects
	/// an exp item. Unlike the other tabs it does not report an analytics screen.
	/// </summary>
	public void TurnOnRank()
	{
		tabOpen = 2;
		if (isTableSkill)
		{
			EnableSkill(offTableHeroDetail: false);
		}
		upgradeHide.SetActive(value: true);
		upgradeActive.SetActive(value: false);
		emblemHide.SetActive(value: true);
		emblemActive.SetActive(value: false);
		rankHide.SetActive(value: false);
		rankActive.SetActive(value: true);
		popUpUpgradeIndex.gameObject.SetActive(value: false);
		TopBar.instance.lockObj.SetActive(value: false);
		expHeroRankObj.GetComponent<TweenAlpha>().PlayFromStart();
		expHeroRankObj.GetComponent<TweenPosition>().PlayFromStart();
		levelHeroRankObj.GetComponent<TweenAlpha>().PlayFromStart();
		levelHeroRankObj.GetComponent<TweenPosition>().PlayFromStart();
		itemSelectHeroRankObj.GetComponent<TweenAlpha>().PlayFromStart();
		itemSelectHeroRankObj.GetComponent<TweenPosition>().PlayFromStart();
		buttonRankUpHide.GetComponent<TweenAlpha>().PlayFromStart();
		buttonRankUpHide.GetComponent<TweenPosition>().PlayFromStart();
		buttonRankUpActive.GetComponent<TweenAlpha>().PlayFromStart();
		buttonRankUpActive.GetComponent<TweenPosition>().PlayFromStart();
		buttonUpgrade.GetComponent<TweenAlpha>().PlayFromStart();
		buttonUpgrade.GetComponent<TweenPosition>().PlayFromStart();
		// Selects the first visible exp item and sets buttonRankUpActive from the exp bar. It must
		// run before the check below.
		SelectItemExp(-1);
		// When a rank-up is ready, the item table is closed and the hero detail table is forced
		// open. EnableHeroDetail does nothing here because rankActive and buttonRankUpActive are
		// both active, so the following lines open the table directly.
		if (buttonRankUpActive.activeSelf)
		{
			BGRankUp.SetActive(value: true);
			CloseTableItemExp();
			if (!tableHeroDetail.gameObject.activeSelf)
			{
				EnableHeroDetail();
				activeHeroDetail.SetActive(value: true);
				tableHeroDetail.from = 0f;
				tableHeroDetail.to = 1f;
				tableHeroDetail.gameObject.SetActive(value: true);
				tableHeroDetail.PlayFromStart();
			}
		}
		else
		{
			// Otherwise the exp item table opens. OpenTableItemExp closes it again at level 5.
			BGRankUp.SetActive(value: false);
			OpenTableItemExp();
		}
		listItemExpObj.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
	}

	/// <summary>
	/// Spends amountItem of the selected exp item through ConfigManager.UseHeroExpFrag. A false
	/// result is reported as a gold shortage. With no item selected, the item table opens instead.
	/// </summary>
	public void UpgradeExp()
	{
		if (string.IsNullOrEmpty(itemSelect.idItem))
		{
			OpenTableItemExp();
		}
		else if (ConfigManager.UseHeroExpFrag(idHeroActive, itemSelect.idItem, amountItem))
		{
			LoadExp();
			// A full bar means exp reached the next level or the hero is at maximum, and the whole
			// form is rebuilt through OnEnable. Otherwise only the item's count is refreshed. An
			// item used up is hidden, and selection moves to the first visible item.
			if (expHeroImage.fillAmount == 1f)
			{
				OnEnable();
			}
			else
			{
				myItemExp.listComponents[idItemSelect].GetComponent<ListItemIcon>().txtValue.text = "x" + ConfigManager.DATA_GAMESAVE["inventory"]["misc"][itemSelect.idItem].ToInt();
				if (ConfigManager.DATA_GAMESAVE["inventory"]["misc"][itemSelect.idItem].ToInt() <= 0)
				{
					myItemExp.listComponents[idItemSelect].SetActive(value: false);
					SelectItemExp(-1);
				}
				else
				{
					SelectItemExp(idItemSelect);
				}
			}
		}
		else
		{
			PopUpWarning.instance.Show("Not enough gold", "You don't have enough gold for this action!", 0f);
		}
	}

	/// <summary>
	/// Toggles the hero detail table. The toggle is blocked while the rank tab shows an active
	/// rank-up button, which keeps the table open there. Closing the skill table afterwards means
	/// the two panels are never both opened by this method.
	/// </summary>
	public void EnableHeroDetail()
	{
		if (!buttonRankUpActive.activeSelf || !rankActive.activeSelf)
		{
			if (tableHeroDetail.gameObject.activeSelf)
			{
				activeHeroDetail.SetActive(value: false);
				tableHeroDetail.from = 1f;
				tableHeroDetail.to = 0f;
				tableHeroDetail.gameObject.SetActive(value: false);
			}
			else
			{
				activeHeroDetail.SetActive(value: true);
				tableHeroDetail.from = 0f;
				tableHeroDetail.to = 1f;
				tableHeroDetail.gameObject.SetActive(value: true);
			}
			tableHeroDetail.PlayFromStart();

			if (isTableSkill)
			{
				EnableSkill(offTableHeroDetail: false);
			}
		}
	}

	/// <summary>
	/// Toggles the skill table and cross-fades the two skill buttons. When offTableHeroDetail is
	/// true and the detail table is visible, that table is closed first.
	/// </summary>
	public void EnableSkill(bool offTableHeroDetail)
	{
		if (offTableHeroDetail && tableHeroDetail.gameObject.activeSelf)
		{
			EnableHeroDetail();
		}
		if (isTableSkill)
		{
			isTableSkill = false;
			tableSkill.from = 1f;
			tableSkill.to = 0f;
			// Turning raycasts off on the fading table stops it from catching clicks while it is
			// hidden.
			tableSkill.GetComponent<CanvasGroup>().blocksRaycasts = false;
			buttonSkills_L.from = 0f;
			buttonSkills_L.to = 1f;
			buttonSkills_R.from = 1f;
			buttonSkills_R.to = 0f;
		}
		else
		{
			isTableSkill = true;
			tableSkill.from = 0f;
			tableSkill.to = 1f;
			tableSkill.GetComponent<CanvasGroup>().blocksRaycasts = true;
			buttonSkills_L.from = 1f;
			buttonSkills_L.to = 0f;
			buttonSkills_R.from = 0f;
			buttonSkills_R.to = 1f;
			TutorialManagerGUI.OnFinishAction(TutorialActionGUI.OpenSkills);
		}
		buttonSkills_L.gameObject.SetActive(value: true);
		buttonSkills_R.gameObject.SetActive(value: true);
		buttonSkills_L.PlayFromStart();
		buttonSkills_R.PlayFromStart();
		tableSkill.PlayFromStart();
	}

	/// <summary>
	/// Tween end callback. It deactivates the object when alpha reaches 0 and activates it at 1,
	/// and does nothing for any value in between.
	/// </summary>
	public void EndTweenAlpha(CanvasGroup canvasGroup)
	{
		if (canvasGroup.GetComponent<CanvasGroup>().alpha == 0f)
		{
			canvasGroup.gameObject.SetActive(value: false);
		}
		else if (canvasGroup.GetComponent<CanvasGroup>().alpha == 1f)
		{
			canvasGroup.gameObject.SetActive(value: true);
		}
	}

	/// <summary>
	/// Equips an emblem for the active hero. It writes the emblem index to the save, fills the
	/// equipped-emblem panel, marks only this entry as equipped, recomputes stats and power, saves
	/// the game and notifies the tutorial.
	/// </summary>
	public void UsingEmblem(EmblemBase emblem)
	{
		iconEmblemFull.gameObject.SetActive(value: true);
		iconItemUsing.gameObject.SetActive(value: true);
		infoEmblemUsingObj.gameObject.SetActive(value: true);
		emblemHeroUsing = emblem;
		ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["emblem"] = emblem.idEmblem;
		iconItemUsing.sprite = Resources.Load<Sprite>("Prefabs/GUI/Equip/Emblem/FormEmblem/Active/" + emblem.idEmblem);
		nameEmblemUsing.text = ConfigManager.CONFIG_Equips["emblem"][emblem.idEmblem.ToString()]["name"].ToString();
		descEmblemUsing.text = ConfigManager.CONFIG_Equips["emblem"][emblem.idEmblem.ToString()]["desc"].ToString();
		textLevelItemUsing.text = "Lv." + ConfigManager.DATA_GAMESAVE["equipped"]["emblems"][emblem.idEmblem].ToInt();
		textBaseItemUsing.text = emblem.textBaseItem.text;
		textPercentItemUsing.text = emblem.textPercentItem.text;
		iconEmblemFull.sprite = Resources.Load<Sprite>("Prefabs/GUI/Equip/Emblem/FormEmblem/Active/" + emblem.idEmblem);
		// Every entry is reset first, so only one emblem ever shows as equipped.
		for (int i = 0; i < emblemList.Length; i++)
		{
			emblemList[i].textEquipItem.text = "EQUIP";
			emblemList[i].textEquipItem2.text = string.Empty;
			emblemList[i].backgroundItem.color = new Color(0f, 0f, 0f, 0.4f);
		}
		emblem.textEquipItem.text = "EQUIPPED";
		emblem.textEquipItem2.text = "*";
		emblem.backgroundItem.color = new Color(1f, 0.835f, 0.443f, 0.4f);
		// Must run after emblemHeroUsing is set, because LoadHeroDetail reads it to add the emblem
		// bonuses.
		LoadHeroDetail();
		textPower.text = "Hero Power: " + HeroStats.GetPlayerHeroStats(idHeroActive, GameType.Versus, null).powerRating;
		ConfigManager.SaveGame();
		TutorialManagerGUI.OnFinishAction(TutorialActionGUI.EquipEmblem);
	}

	/// <summary>
	/// Removes the hero's emblem. The empty string written to the save is the value OnEnable treats
	/// as no emblem. Stats are then recomputed without bonuses, and the game is saved.
	/// </summary>
	public void UnequipEmblem()
	{
		iconEmblemFull.gameObject.SetActive(value: false);
		iconItemUsing.gameObject.SetActive(value: false);
		infoEmblemUsingObj.gameObject.SetActive(value: false);
		// emblemHeroUsing is null when nothing was equipped, for example on the first opening of
		// the form.
		if (emblemHeroUsing != null)
		{
			emblemHeroUsing.textEquipItem.text = "EQUIP";
			emblemHeroUsing.textEquipItem2.text = string.Empty;
			emblemHeroUsing.backgroundItem.color = new Color(0f, 0f, 0f, 0.4f);
		}
		emblemHeroUsing = null;
		ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["emblem"] = string.Empty;
		LoadHeroDetail();
		ConfigManager.SaveGame();
		textPower.text = "Hero Power: " + HeroStats.GetPlayerHeroStats(idHeroActive, GameType.Versus, null).powerRating;
	}

	/// <summary>
	/// Creates one entry per configured emblem and fills in its icons, its buff values and a text
	/// listing of its stats. Each entry's three equip buttons are wired to UsingEmblem and enabled
	/// only when the emblem is unlocked.
	/// </summary>
	public void UpdateEmblem()
	{
		factoryEmblem.CreateObj(ConfigManager.CONFIG_Equips["emblem"].Count);
		emblemList = new EmblemBase[ConfigManager.CONFIG_Equips["emblem"].Count];
		for (int i = 0; i < ConfigManager.CONFIG_Equips["emblem"].Count; i++)
		{
			emblemList[i] = factoryEmblem.listComponents[i].GetComponent<EmblemBase>();
			emblemList[i].idEmblem = i;
			// Entries are stacked 190 apart from y = 665, so entry 2 sits at 285.
			emblemList[i].transform.localPosition = new Vector3(emblemList[i].transform.localPosition.x, 665 - 190 * i, emblemList[i].transform.localPosition.z);
			emblemList[i].iconItem.sprite = Resources.Load<Sprite>("Prefabs/GUI/Equip/Emblem/FormEmblem/" + i);
			emblemList[i].iconItemBase.sprite = Resources.Load<Sprite>("Prefabs/GUI/Equip/Emblem/FormEmblem/Base_" + i);
			emblemList[i].textBaseItem.text = string.Empty;
			emblemList[i].textPercentItem.text = string.Empty;
			// Emblem config entries are keyed by their index as a string, such as "0" and "1".
			JsonData jsonData = ConfigManager.CONFIG_Equips["emblem"][i.ToString()]["stats"];
			emblemList[i].valueBuff = new float[jsonData.Count];
			for (int j = 0; j < jsonData.Count; j++)
			{
				emblemList[i].valueBuff[j] = jsonData[j].ToFloat();
			}
			// A for loop shares one i across iterations, so each listener captures this
			// per-iteration copy. Capturing emblemList[i] instead would read i only when the
			// button is clicked.
			EmblemBase emblem = emblemList[i];
			// OnEnable calls this method on every opening, so old listeners are removed to avoid
			// equipping an emblem several times per click.
			emblemList[i].buttonEquipItem.GetComponent<Button>().onClick.RemoveAllListeners();
			emblemList[i].buttonEquipItem.GetComponent<Button>().onClick.AddListener(delegate
			{
				UsingEmblem(emblem);
			});
			emblemList[i].buttonEquipItem2.GetComponent<Button>().onClick.RemoveAllListeners();
			emblemList[i].buttonEquipItem2.GetComponent<Button>().onClick.AddListener(delegate
			{
				UsingEmblem(emblem);
			});
			emblemList[i].buttonEquipItem3.GetComponent<Button>().onClick.RemoveAllListeners();
			emblemList[i].buttonEquipItem3.GetComponent<Button>().onClick.AddListener(delegate
			{
				UsingEmblem(emblem);
			});
			// valueBuff is indexed by keyBuff positions, so each emblem's "stats" array must have
			// at least keyBuff.Length entries. Each nonzero buff adds a line with the stat name in
			// one text and the value, such as "5%", in the other. Both texts begin with a newline.
			for (int k = 0; k < GUIManager2.instance.keyBuff.Length; k++)
			{
				if (emblemList[i].valueBuff[k] != 0f)
				{
					emblemList[i].textBaseItem.text = emblemList[i].textBaseItem.text + "\n" + GUIManager2.instance.keyBuff[k];
					emblemList[i].textPercentItem.text = emblemList[i].textPercentItem.text + "\n" + emblemList[i].valueBuff[k] + "%";
				}
			}
			// A nonzero entry in equipped.emblems marks the emblem as unlocked.
			if (ConfigManager.DATA_GAMESAVE["equipped"]["emblems"][i].ToInt() != 0)
			{
				emblemList[i].buttonEquipItem.interactable = true;
				emblemList[i].buttonEquipItem2.interactable = true;
				emblemList[i].buttonEquipItem3.interactable = true;
			}
			else
			{
				emblemList[i].buttonEquipItem.interactable = false;
				emblemList[i].buttonEquipItem2.interactable = false;
				emblemList[i].buttonEquipItem3.interactable = false;
			}
		}
	}

	/// <summary>
	/// Fills the detail table from config base values plus upgrade totals, then appends the
	/// equipped emblem's bonuses in green.
	/// </summary>
	public void LoadHeroDetail()
	{
		nameHero.text = ConfigManager.CONFIG_CHARACTERS[idHeroActive]["name"].ToString();
		// Each stat uses the indexUpdate entry's GameObject name together with the saved combined
		// upgrade level for that stat.
		int health = Mathf.RoundToInt(ConfigManager.GetTotalUpgradeAmount(idHeroActive, indexUpdate[0].name, ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Health"].ToInt()));
		healthHero.text = string.Empty + health;
		int mana = Mathf.RoundToInt(ConfigManager.GetTotalUpgradeAmount(idHeroActive, indexUpdate[1].name, ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Mana"].ToInt()));
		manaHero.text = string.Empty + mana;
		// Converts a fraction to a percentage with one decimal. For example, 0.1234 × 1000 =
		// 123.4, which rounds to 123, and 123 / 10 gives 12.3%.
		defenseHero.text = string.Empty + Mathf.RoundToInt(ConfigManager.GetTotalUpgradeAmount(idHeroActive, indexUpdate[2].name, ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Armor"].ToInt()) * 1000f) / 10f + "%";
		resistanceHero.text = string.Empty + Mathf.RoundToInt(ConfigManager.GetTotalUpgradeAmount(idHeroActive, indexUpdate[3].name, ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Resist"].ToInt()) * 1000f) / 10f + "%";
		speedHero.text = ConfigManager.CONFIG_CHARACTERS[idHeroActive]["MoveSpeed"].ToString();
		// The character's base bonus and the upgrade total are both fractions. For example, 0.2
		// and 0.35 give 20 + 35 = 55.
		int melee = Mathf.RoundToInt(100f * ConfigManager.CONFIG_CHARACTERS[idHeroActive]["meleeBonus"].ToFloat() + ConfigManager.GetTotalUpgradeAmount(idHeroActive, indexUpdate[4].name, ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Melee"].ToInt()) * 100f);
		meleeAttackHero.text = string.Empty + melee;
		int spell = Mathf.RoundToInt(100f * ConfigManager.CONFIG_CHARACTERS[idHeroActive]["spellBonus"].ToFloat() + ConfigManager.GetTotalUpgradeAmount(idHeroActive, indexUpdate[5].name, ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Spell"].ToInt()) * 100f);
		rangeAttackHero.text = string.Empty + spell;
		critRateHero.text = ConfigManager.CONFIG_CHARACTERS[idHeroActive]["CritRate"].ToFloat() * 100f + "%";
		critDamageHero.text = ConfigManager.CONFIG_CHARACTERS[idHeroActive]["CritMult"].ToFloat() * 100f + "%";
		float manaPerSec = ConfigManager.CONFIG_CHARACTERS[idHeroActive]["GenMPPerSec"].ToFloat();
		manaRegen.text = string.Empty + manaPerSec;
		// Health, Mana, Melee, Spell and MPRegen bonuses are shown as a share of the value
		// computed above, so 10 on a health of 500 shows "(+50)". Armor, Resist and the crit
		// bonuses are shown as added percentage points. HPRegen adds nothing, and an unknown key
		// only prints a message.
		for (int i = 0; i < GUIManager2.instance.keyBuff.Length; i++)
		{
			if (!(emblemHeroUsing != null) || !(emblemHeroUsing.valueBuff[i] != 0f))
			{
				continue;
			}
			switch (GUIManager2.instance.keyBuff[i])
			{
			case "Health":
				healthHero.text = healthHero.text + "<color=#5EE833FF> (+" + emblemHeroUsing.valueBuff[i] * health / 100f + ")</color>";
				break;
			case "Mana":
				manaHero.text = manaHero.text + "<color=#5EE833FF> (+" + emblemHeroUsing.valueBuff[i] * mana / 100f + ")</color>";
				break;
			case "Armor":
				defenseHero.text = defenseHero.text + "<color=#5EE833FF> (+" + emblemHeroUsing.valueBuff[i] + "%)</color>";
				break;
			case "Resist":
				resistanceHero.text = resistanceHero.text + "<color=#5EE833FF> (+" + emblemHeroUsing.valueBuff[i] + "%)</color>";
				break;
			case "Melee":
				meleeAttackHero.text = meleeAttackHero.text + "<color=#5EE833FF> (+" + emblemHeroUsing.valueBuff[i] * melee / 100f + ")</color>";
				break;
			case "Spell":
				rangeAttackHero.text = rangeAttackHero.text + "<color=#5EE833FF> (+" + emblemHeroUsing.valueBuff[i] * spell / 100f + ")</color>";
				break;
			case "CritRate":
				critRateHero.text = critRateHero.text + "<color=#5EE833FF> (+" + emblemHeroUsing.valueBuff[i] + "%)</color>";
				break;
			case "CritMult":
				critDamageHero.text = critDamageHero.text + "<color=#5EE833FF> (+" + emblemHeroUsing.valueBuff[i] + "%)</color>";
				break;
			case "HPRegen":
				break;
			case "MPRegen":
				manaRegen.text = manaRegen.text + "<color=#5EE833FF> (+" + emblemHeroUsing.valueBuff[i] * manaPerSec / 100f + ")</color>";
				break;
			default:
				print("FormUpdate: Lỗi kiểu Buff");
				break;
			}
		}
	}

	/// <summary>
	/// The save stores each stat upgrade as one number: tens give the rank and units give the
	/// level, so 23 means rank 2, level 3. valueUpdate uses the same formulas as LoadHeroDetail.
	/// </summary>
	public void LoadDataUpgrade()
	{
		indexUpdate[0].nameKey = "Health";
		indexUpdate[0].rankUpdate = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Health"].ToInt() / 10;
		indexUpdate[0].levelUpdate = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Health"].ToInt() % 10;
		indexUpdate[0].valueUpdate = Mathf.RoundToInt(ConfigManager.GetTotalUpgradeAmount(idHeroActive, indexUpdate[0].name, ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Health"].ToInt()));
		indexUpdate[1].nameKey = "Mana";
		indexUpdate[1].rankUpdate = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Mana"].ToInt() / 10;
		indexUpdate[1].levelUpdate = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Mana"].ToInt() % 10;
		indexUpdate[1].valueUpdate = Mathf.RoundToInt(ConfigManager.GetTotalUpgradeAmount(idHeroActive, indexUpdate[1].name, ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Mana"].ToInt()));
		indexUpdate[2].nameKey = "Armor";
		indexUpdate[2].rankUpdate = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Armor"].ToInt() / 10;
		indexUpdate[2].levelUpdate = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Armor"].ToInt() % 10;
		indexUpdate[2].valueUpdate = Mathf.RoundToInt(ConfigManager.GetTotalUpgradeAmount(idHeroActive, indexUpdate[2].name, ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Armor"].ToInt()) * 1000f) / 10f;
		indexUpdate[3].nameKey = "Resist";
		indexUpdate[3].rankUpdate = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Resist"].ToInt() / 10;
		indexUpdate[3].levelUpdate = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Resist"].ToInt() % 10;
		indexUpdate[3].valueUpdate = Mathf.RoundToInt(ConfigManager.GetTotalUpgradeAmount(idHeroActive, indexUpdate[3].name, ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Resist"].ToInt()) * 1000f) / 10f;
		indexUpdate[4].nameKey = "Melee";
		indexUpdate[4].rankUpdate = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Melee"].ToInt() / 10;
		indexUpdate[4].levelUpdate = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Melee"].ToInt() % 10;
		indexUpdate[4].valueUpdate = Mathf.RoundToInt(100f * ConfigManager.CONFIG_CHARACTERS[idHeroActive]["meleeBonus"].ToFloat() + ConfigManager.GetTotalUpgradeAmount(idHeroActive, indexUpdate[4].name, ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Melee"].ToInt()) * 100f);
		indexUpdate[5].nameKey = "Spell";
		indexUpdate[5].rankUpdate = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Spell"].ToInt() / 10;
		indexUpdate[5].levelUpdate = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Spell"].ToInt() % 10;
		indexUpdate[5].valueUpdate = Mathf.RoundToInt(100f * ConfigManager.CONFIG_CHARACTERS[idHeroActive]["spellBonus"].ToFloat() + ConfigManager.GetTotalUpgradeAmount(idHeroActive, indexUpdate[5].name, ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Spell"].ToInt()) * 100f);
	}

	/// <summary>
	/// Fills one card per skill from the config entries "skill_1", "skill_2" and so on. An unlocked
	/// skill shows its info text. A locked skill shows its required stat upgrades instead.
	/// </summary>
	public void LoadTableSkill()
	{
		for (int i = 0; i < skillList.Length; i++)
		{
			skillList[i].nameCube.text = ConfigManager.CONFIG_CHARACTERS[idHeroActive]["skill_" + (i + 1)]["nameSkill"].ToString();
			if (ConfigManager.CheckUnlockSkill(idHeroActive, i + 1))
			{
				skillList[i].lockObj.SetActive(value: false);
				skillList[i].info.gameObject.SetActive(value: true);
				skillList[i].info.text = ConfigManager.CONFIG_CHARACTERS[idHeroActive]["skill_" + (i + 1)]["info"].ToString();
				continue;
			}
			skillList[i].lockObj.SetActive(value: true);
			skillList[i].info.gameObject.SetActive(value: false);
			for (int j = 0; j < skillList[i].unlockSkill.Length; j++)
			{
				// Requirement rows beyond the number of entries in "unlock" are hidden.
				if (j < ConfigManager.CONFIG_CHARACTERS[idHeroActive]["skill_" + (i + 1)]["unlock"].Count)
				{
					skillList[i].unlockSkill[j].gameObject.SetActive(value: true);
					// Each "unlock" key names a stat, and its value is a combined upgrade level.
					// For example, 34 shows rank "A" and level 4. Tens from 0 to 5 map to D, C, B,
					// A, S and SS, and anything higher only prints a message.
					skillList[i].unlockSkill[j].nameUnlockSkill.text = ConfigManager.CONFIG_CHARACTERS[idHeroActive]["skill_" + (i + 1)]["unlock"].GetKeyByIndex(j);
					int unlockLevel = ConfigManager.CONFIG_CHARACTERS[idHeroActive]["skill_" + (i + 1)]["unlock"][j].ToInt();
					switch (unlockLevel / 10)
					{
					case 0:
						skillList[i].unlockSkill[j].rankUnlockSkill.text = "D";
						break;
					case 1:
						skillList[i].unlockSkill[j].rankUnlockSkill.text = "C";
						break;
					case 2:
						skillList[i].unlockSkill[j].rankUnlockSkill.text = "B";
						break;
					case 3:
						skillList[i].unlockSkill[j].rankUnlockSkill.text = "A";
						break;
					case 4:
						skillList[i].unlockSkill[j].rankUnlockSkill.text = "S";
						break;
					case 5:
						skillList[i].unlockSkill[j].rankUnlockSkill.text = "SS";
						break;
					default:
						print("FormUpdate: Lỗi Level");
						break;
					}
					skillList[i].unlockSkill[j].levelUnlockSkill.text = string.Empty + unlockLevel % 10;
				}
				else
				{
					skillList[i].unlockSkill[j].gameObject.SetActive(value: false);
				}
			}
		}
	}

	/// <summary>
	/// Highlights the stat rows a locked skill needs. It matches each visible requirement's name
	/// against the GameObject names of the indexUpdate entries, so those names must equal the
	/// config keys.
	/// </summary>
	public void ClickToUnlock(CardCube skillUnlock)
	{
		if (!skillUnlock.gameObject.activeSelf)
		{
			return;
		}
		for (int i = 0; i < skillUnlock.unlockSkill.Length; i++)
		{
			for (int j = 0; j < indexUpdate.Length; j++)
			{
				if (skillUnlock.unlockSkill[i].gameObject.activeSelf && skillUnlock.unlockSkill[i].nameUnlockSkill.text == indexUpdate[j].name)
				{
					indexUpdate[j].twn_AlphaEffect.PlayFromStart();
					indexUpdate[j].twn_AlphaEffect.GetComponent<TweenScale>().PlayFromStart();
					indexUpdate[j].twn_AlphaEffect2.PlayFromStart();
				}
			}
		}
	}

	/// <summary>
	/// Locks the top bar while the popup is open. The tab methods and CloseTableItemExp release it.
	/// </summary>
	public void OpenPopUpRankUp()
	{
		TopBar.instance.lockObj.SetActive(value: true);
		popUpRankUp.OpenPopUp();
	}

	public void OpenPopUpUpgradeIndex(IndexUpdate indexUpdate)
	{
		TopBar.instance.lockObj.SetActive(value: true);
		popUpUpgradeIndex.OpenPopUp(indexUpdate);
	}

	/// <summary>
	/// At level 5 there is no exp to add, so the table is closed instead of opened.
	/// </summary>
	public void OpenTableItemExp()
	{
		if (ConfigManager.GetHeroLevel(idHeroActive) == 5)
		{
			CloseTableItemExp();
			return;
		}
		TopBar.instance.lockObj.SetActive(value: true);
		BGTableItemExp.SetActive(value: true);
		tableItemExp.SetActive(value: true);
	}

	public void CloseTableItemExp()
	{
		TopBar.instance.lockObj.SetActive(value: false);
		BGTableItemExp.SetActive(value: false);
		tableItemExp.SetActive(value: false);
	}

	/// <summary>
	/// Creates one icon per "fragExp" config entry. Each icon is grouped under the row for its
	/// class, with 1 to 6 for Fire, Dark, Toxic, Ice, Blood and Electric. Entries without a class
	/// go under the list root and use title 0. A title is shown only when the player owns an item
	/// of that class.
	/// </summary>
	public void LoadTableItemExp()
	{
		myItemExp.CreateObj(ConfigManager.CONFIG_Equips["fragExp"].Count);

		int activeTypes = 0;
		for (int i = 0; i < classItemExpTitle.Length; i++)
		{
			classItemExpTitle[i].SetActive(false);
		}
		for (int j = 0; j < myItemExp.listComponents.Count; j++)
		{
			ListItemIcon item = myItemExp.listComponents[j].GetComponent<ListItemIcon>();
			item.idItem = ConfigManager.CONFIG_Equips["fragExp"].GetKeyByIndex(j);
			if (ConfigManager.CONFIG_Equips["fragExp"][j].ContainsKey("class"))
			{
				item.typeItem = ConfigManager.CONFIG_Equips["fragExp"][j]["class"].ToString();
				// An unknown class only prints a message. The icon keeps its current parent, and
				// no title is shown for it.
				switch (item.typeItem)
				{
				case "Fire":
					item.transform.SetParent(classItemExp[1].transform);
					if (ConfigManager.DATA_GAMESAVE["inventory"]["misc"][item.idItem].ToInt() > 0)
					{
						classItemExpTitle[1].SetActive(true);
						activeTypes++;
					}
					break;
				case "Dark":
					item.transform.SetParent(classItemExp[2].transform);
					if (ConfigManager.DATA_GAMESAVE["inventory"]["misc"][item.idItem].ToInt() > 0)
					{
						classItemExpTitle[2].SetActive(true);
						activeTypes++;
					}
					break;
				case "Toxic":
					item.transform.SetParent(classItemExp[3].transform);
					if (ConfigManager.DATA_GAMESAVE["inventory"]["misc"][item.idItem].ToInt() > 0)
					{
						classItemExpTitle[3].SetActive(true);
						activeTypes++;
					}
					break;
				case "Ice":
					item.transform.SetParent(classItemExp[4].transform);
					if (ConfigManager.DATA_GAMESAVE["inventory"]["misc"][item.idItem].ToInt() > 0)
					{
						classItemExpTitle[4].SetActive(true);
						activeTypes++;
					}
					break;
				case "Blood":
					item.transform.SetParent(classItemExp[5].transform);
					if (ConfigManager.DATA_GAMESAVE["inventory"]["misc"][item.idItem].ToInt() > 0)
					{
						classItemExpTitle[5].SetActive(true);
						activeTypes++;
					}
					break;
				case "Electric":
					item.transform.SetParent(classItemExp[6].transform);
					if (ConfigManager.DATA_GAMESAVE["inventory"]["misc"][item.idItem].ToInt() > 0)
					{
						classItemExpTitle[6].SetActive(true);
						activeTypes++;
					}
					break;
				default:
					print("FormUpdate: Lỗi ClassItemExp");
					break;
				}
			}
			else
			{
				item.typeItem = "Neutral";
				item.transform.SetParent(myItemExp.transform);
				if (ConfigManager.DATA_GAMESAVE["inventory"]["misc"][item.idItem].ToInt() > 0)
				{
					classItemExpTitle[0].SetActive(true);
					activeTypes++;
				}
			}

			// This is set on every pass, so its value after the last item decides it. activeTypes
			// counts owned items, not distinct classes, and the placeholder is shown only when
			// nothing is owned.
			nullItemExp.SetActive(activeTypes == 0);
			item.txtValue.text = "x" + ConfigManager.DATA_GAMESAVE["inventory"]["misc"][item.idItem].ToInt();
			item.imgIcon.sprite = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/" + item.idItem);
			// Items with a count of 0 stay created but hidden. SelectItemExp skips hidden ones
			// when choosing by default.
			myItemExp.listComponents[j].SetActive(
				ConfigManager.DATA_GAMESAVE["inventory"]["misc"][item.idItem].ToInt() > 0);

			// Per-iteration copy, so each button selects its own index.
			int itemIndex = j;
			item.button.onClick.RemoveAllListeners();
			item.button.onClick.AddListener(delegate
			{
				SelectItemExp(itemIndex);
			});
		}
	}

	/// <summary>
	/// Highlights an exp item and refreshes the rank tab: stars, exp bars, rank-up buttons, amount
	/// and cost. Passing -1 picks the first visible item. When none is visible, the selection is
	/// cleared and amountItem becomes 0.
	/// </summary>
	public void SelectItemExp(int idItem)
	{
		if (idItemSelect >= 0)
		{
			myItemExp.listComponents[idItemSelect].GetComponent<ListItemIcon>().activeObj.enabled = false;
			myItemExp.listComponents[idItemSelect].transform.localScale = Vector3.one;
		}
		if (idItem < 0)
		{
			for (int i = 0; i < myItemExp.listComponents.Count; i++)
			{
				if (myItemExp.listComponents[i].activeSelf)
				{
					idItem = i;
					break;
				}
			}
		}
		if (idItem >= 0)
		{
			myItemExp.listComponents[idItem].GetComponent<ListItemIcon>().activeObj.enabled = true;
			// The selected icon is enlarged to 1.15 times its size and amountItem is reset to 1.
			myItemExp.listComponents[idItem].transform.localScale = Vector3.one * 1.15f;
			itemSelect.idItem = myItemExp.listComponents[idItem].GetComponent<ListItemIcon>().idItem;
			itemSelect.typeItem = myItemExp.listComponents[idItem].GetComponent<ListItemIcon>().typeItem;
			itemSelect.imgIcon.enabled = true;
			itemSelect.imgIcon.sprite = myItemExp.listComponents[idItem].GetComponent<ListItemIcon>().imgIcon.sprite;
			amountItem = 1;
		}
		else
		{
			amountItem = 0;
			itemSelect.idItem = string.Empty;
			itemSelect.typeItem = string.Empty;
			itemSelect.imgIcon.enabled = false;
		}
		idItemSelect = idItem;
		if (ConfigManager.GetHeroLevel(idHeroActive) == 5)
		{
			starMaxObj.SetActive(value: true);
			starNotMaxObj.SetActive(value: false);
		}
		else
		{
			starMaxObj.SetActive(value: false);
			starNotMaxObj.SetActive(value: true);
			// For level 2 the current row shows 2 active stars and the next row shows 3.
			for (int j = 0; j < listStarCurrent.Length; j++)
			{
				if (j < ConfigManager.GetHeroLevel(idHeroActive))
				{
					listStarCurrent[j].sprite = StarActive;
				}
				else
				{
					listStarCurrent[j].sprite = StarNull;
				}
				if (j < ConfigManager.GetHeroLevel(idHeroActive) + 1)
				{
					listStarNext[j].sprite = StarActive;
				}
				else
				{
					listStarNext[j].sprite = StarNull;
				}
			}
		}
		expCurrentCore.fillAmount = expHeroImage.fillAmount;
		// Rank-up becomes available when the bar is full below level 5. A full bar also disables
		// the upgrade button, so no more items can be spent.
		if (expCurrentCore.fillAmount >= 1f && levelShow < 5)
		{
			buttonRankUpHide.SetActive(value: false);
			buttonRankUpActive.SetActive(value: true);
		}
		else
		{
			buttonRankUpHide.SetActive(value: true);
			buttonRankUpActive.SetActive(value: false);
		}
		buttonUpgrade.interactable = (expCurrentCore.fillAmount < 1f);
		BGRankUp.SetActive(expCurrentCore.fillAmount == 1f);
		if (string.IsNullOrEmpty(itemSelect.idItem))
		{
			expNextCore.fillAmount = 0f;
			if (levelShow < 5)
			{
				float expInLevel = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["exp"].ToFloat() - ConfigManager.CONFIG_Game["expLevels"][levelShow].ToInt();
				textExp.text = string.Concat(Mathf.RoundToInt(expInLevel), "/", ConfigManager.CONFIG_Game["expLevels"][levelShow + 1].ToInt() - ConfigManager.CONFIG_Game["expLevels"][levelShow].ToInt());
			}
			else
			{
				textExp.text = "MAX";
			}
			itemSelect.imgIcon.enabled = false;
			inputFieldAmountItem.text = string.Empty;
			textCostUpgrade.text = string.Empty;
		}
		else
		{
			// An item whose class matches the hero's class uses addExpClass instead of addExp. The
			// comparison is against the class text on screen in upper case, so it only matches if
			// the heroClasses strings are upper case.
			costUpgrade = amountItem * ConfigManager.CONFIG_Equips["fragExp"][itemSelect.idItem]["useCost"].ToInt();
			float addExp = amountItem * ConfigManager.CONFIG_Equips["fragExp"][itemSelect.idItem]["addExp"].ToInt();
			if (ConfigManager.CONFIG_Equips["fragExp"][itemSelect.idItem].ContainsKey("class") && ConfigManager.CONFIG_Equips["fragExp"][itemSelect.idItem]["class"].ToString().ToUpper() == textHeroClass.text)
			{
				addExp = amountItem * ConfigManager.CONFIG_Equips["fragExp"][itemSelect.idItem]["addExpClass"].ToFloat();
			}
			float expInLevel = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["exp"].ToFloat() - ConfigManager.CONFIG_Game["expLevels"][levelShow].ToInt();
			if (levelShow < 5)
			{
				float expToNextLevel = ConfigManager.CONFIG_Game["expLevels"][levelShow + 1].ToInt() - ConfigManager.CONFIG_Game["expLevels"][levelShow].ToInt();
				// Projected fill. For example, a fill of 0.5 plus 100 exp out of 400 gives 0.75.
				expNextCore.fillAmount = expHeroImage.fillAmount + addExp / expToNextLevel;
				textExp.text = Mathf.RoundToInt(expInLevel) + " + <color=#fbd151>" + addExp + "</color>/" + expToNextLevel;
			}
			else
			{
				expNextCore.fillAmount = 1f;
				textExp.text = "MAX";
			}
			itemSelect.imgIcon.enabled = true;
			itemSelect.imgIcon.sprite = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/" + itemSelect.idItem);
			inputFieldAmountItem.text = string.Empty + amountItem;
			textCostUpgrade.text = string.Empty + costUpgrade;
		}
		if (levelShow == 5)
		{
			expFullCore.gameObject.SetActive(value: true);
		}
		else
		{
			expFullCore.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Never goes below 1 while an item is selected.
	/// </summary>
	public void ButtonSubAmountItem()
	{
		if (!string.IsNullOrEmpty(itemSelect.idItem) && amountItem > 1)
		{
			amountItem--;
			LoadCostUpgrade();
		}
	}

	/// <summary>
	/// Never goes above the owned count. LoadCostUpgrade may then lower it to maxAmountItem.
	/// </summary>
	public void ButtonAddAmountItem()
	{
		if (!string.IsNullOrEmpty(itemSelect.idItem) && amountItem < ConfigManager.DATA_GAMESAVE["inventory"]["misc"][itemSelect.idItem].ToInt())
		{
			amountItem++;
			LoadCostUpgrade();
		}
	}

	/// <summary>
	/// Text that fails to parse becomes 0, which the clamp raises to 1.
	/// </summary>
	public void InputFieldEdit()
	{
		int parsedAmount;
		int.TryParse(inputFieldAmountItem.text, out parsedAmount);
		amountItem = Mathf.Clamp(parsedAmount, 1, ConfigManager.DATA_GAMESAVE["inventory"]["misc"][itemSelect.idItem].ToInt());
		LoadCostUpgrade();
	}

	/// <summary>
	/// Caps amountItem at the fewest items that fill the level, then updates the field, the cost
	/// and the projected exp. For example, 250 exp remaining at 100 per item gives a cap of
	/// ceil(2.5) = 3, and the cap is never less than 1.
	/// </summary>
	public void LoadCostUpgrade()
	{
		float expInLevel = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["exp"].ToFloat() - ConfigManager.CONFIG_Game["expLevels"][levelShow].ToInt();
		float expToNextLevel = ConfigManager.CONFIG_Game["expLevels"][levelShow + 1].ToInt() - ConfigManager.CONFIG_Game["expLevels"][levelShow].ToInt();
		maxAmountItem = Mathf.CeilToInt((expToNextLevel - expInLevel) / ((ConfigManager.CONFIG_Equips["fragExp"][itemSelect.idItem].ContainsKey("class") && ConfigManager.CONFIG_Equips["fragExp"][itemSelect.idItem]["class"].ToString().ToUpper() == textHeroClass.text) ? ConfigManager.CONFIG_Equips["fragExp"][itemSelect.idItem]["addExpClass"].ToFloat() : ConfigManager.CONFIG_Equips["fragExp"][itemSelect.idItem]["addExp"].ToInt()));
		if (maxAmountItem < 1)
		{
			maxAmountItem = 1;
		}
		if (amountItem > maxAmountItem)
		{
			amountItem = maxAmountItem;
		}
		inputFieldAmountItem.text = string.Empty + amountItem;
		costUpgrade = amountItem * ConfigManager.CONFIG_Equips["fragExp"][itemSelect.idItem]["useCost"].ToInt();
		textCostUpgrade.text = string.Empty + costUpgrade;
		float addExp = amountItem * ConfigManager.CONFIG_Equips["fragExp"][itemSelect.idItem]["addExp"].ToInt();
		if (ConfigManager.CONFIG_Equips["fragExp"][itemSelect.idItem].ContainsKey("class") && ConfigManager.CONFIG_Equips["fragExp"][itemSelect.idItem]["class"].ToString().ToUpper() == textHeroClass.text)
		{
			addExp = amountItem * ConfigManager.CONFIG_Equips["fragExp"][itemSelect.idItem]["addExpClass"].ToFloat();
		}
		if (levelShow < 5)
		{
			expNextCore.fillAmount = expHeroImage.fillAmount + addExp / expToNextLevel;
			textExp.text = Mathf.RoundToInt(expInLevel) + " + <color=#fbd151>" + addExp + "</color>/" + expToNextLevel;
		}
		else
		{
			expNextCore.fillAmount = 1f;
			textExp.text = "MAX";
		}
	}

	/// <summary>
	/// Starts auto-repeat for a held add or subtract button. Exactly one of the two flags is set.
	/// </summary>
	public void BeginDragFormUpgrade(bool isButtonAdd)
	{
		isDragButtonAdd = isButtonAdd;
		isDragButtonSub = !isButtonAdd;
		StartCoroutine(AutoChangeAmount());
	}

	/// <summary>
	/// Stopping all coroutines on this component ends the repeat chain, and clearing the flags
	/// stops any step already waiting.
	/// </summary>
	public void EndDragFormUpgrade()
	{
		isDragButtonAdd = false;
		isDragButtonSub = false;
		StopAllCoroutines();
	}

	/// <summary>
	/// Waits 0.15 s, applies one step, and starts itself again while the flag holds, giving about 6
	/// steps a second.
	/// </summary>
	private IEnumerator AutoChangeAmount()
	{
		yield return new WaitForSeconds(0.15f);
		if (isDragButtonAdd)
		{
			ButtonAddAmountItem();
			StartCoroutine(AutoChangeAmount());
		}
		else if (isDragButtonSub)
		{
			ButtonSubAmountItem();
			StartCoroutine(AutoChangeAmount());
		}
	}
}
