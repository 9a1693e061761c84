/*
 * Runs the arena screen for solo and team ranked seasons. OnEnable lays out the UI for the
 * screen's aspect ratio, reads the player's rank and saved hero picks from
 * ConfigManager.DATA_GAMESAVE, builds the hero, item and reward lists, and then starts a
 * one-second CountdownTime loop that updates the stage timers and the hero rest timers. Match
 * fetches arena members asynchronously, builds the member rows and hands the grouped lists to
 * RenderLists; OnUpdate repeats this and also redraws the active buffs. A hero swap needs both a
 * card choice and a slot choice, held in idCardSelected and idSlotSelected, and closing the edit
 * popup after the first member load stores the new picks. Items are chosen in OnSelectItem and
 * spent in OnUseItem, and their counts are kept in invData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Firebase.Extensions;

public class FormArena : FormBase2
{
    /// <summary>
    /// idCardSelected uses -2 to mean no hero card is chosen, and idSlotSelected uses -1 to mean no
    /// slot is chosen. rankStage holds the last ArenaState cast to int, and most button handlers
    /// read it.
    /// </summary>
    public int sttUser, rankID, rankLevel, rankStage, idCardSelected, idSlotSelected, goldCost;
    /// <summary>
    /// Layout factor computed in OnEnable from the aspect ratio. Every position and size formula in
    /// the class reuses it.
    /// </summary>
    public float rateScreen;
    /// <summary>
    /// Arena item key picked in OnSelectItem and waiting for a target. Null or a single space means
    /// nothing is pending.
    /// </summary>
    string selectedItemId;
    /// <summary>
    /// One-based page of the battle log on show. RenderLog keeps it between 1 and the page count.
    /// </summary>
    public int pageActive;

    public Image imgRank;
    public Text txtRankName;
    public Image imgStage;
    public Text txtPreparing, txtOngoing, txtCaculating, txtCost;

    public CardHero cardSolo;
    public CardHero[] myTeam;
    public Transform teamObj;
    public Image buttonChangeHero, buttonEditTeam, buttonEditTeamSolo, buttonDone;
    public RectTransform seasonProcess, contentHeroUnlock;
    public CardHero cardAddHero;
    public CardHero[] listAllHero;

    public GameObject tableUser;
    public RectTransform scrollTableUser;

	public GameObject popUp_cardSolo, popUp_cardTeam, popUpEditTeam;

    public GameObject popUp_Revive;
    public CardHero cardHeroRevive;

    public FactoryObject listUser2;
    /// <summary>
    /// Member rows taken from listUser2 and built in Match. The field is null until then and again
    /// after Close.
    /// </summary>
    public CardUser[] listUser3;
    public FactoryObject listHero;
    /// <summary>
    /// Member tables, indexed the same way as the grouped lists passed to RenderLists. Table 0 gets
    /// the promotion cap, table 1 the retention cap and table 2 no cap.
    /// </summary>
    public TableArena[] tableListUsers;

    public Text textGoldCost;
    public Button buttonFight, buttonArenaRank;

    public GameObject tableRight, tableRightPopUp, popUpItem, BG_popUpItem;
    public TweenPosition twn_PositionArrow, twn_TableLeftPopUpItem;
    public GameObject btnDonePopUpItem;
    public Sprite defautItemBuff;
    public Image[] listItemBuff;
    /// <summary>
    /// Fill images paired by index with listItemBuff and timeListItemBuff. RenderListItemBuff uses
    /// them to show how much buff time is left.
    /// </summary>
    public Image[] countdownItemDebuff;
    public Text[] timeListItemBuff;

    /// <summary>
    /// Gold price of a revive. OpenPopupRevive replaces it from FirebaseMP.flatRankConfig each time
    /// the popup opens.
    /// </summary>
    private int reviveCost = 80;

    public FactoryObject listMyItem;

    public FactoryObject factoryLog;
    public GameObject popUp_LogArena;
    public ScrollRect scrollLog;

    /// <summary>
    /// Pager labels. Slot 0 is enabled only when a previous page exists and slot 6 only when a next
    /// page exists. Slots 1 to 5 hold page numbers, and RenderLog parses their text.
    /// </summary>
    public Text[] textPage;
    public GameObject activePage;
    /// <summary>
    /// Retry counter for Match, used when a member entry comes back without a user id. OnEnable
    /// resets it to zero, and Match stops retrying after five attempts.
    /// </summary>
    public int countMatch;

    public ParticleSystem effectRevivedSolo, effectRevivedTeam;

    /// <summary>
    /// True from OnEnable until the first successful member load in Match. While it is true,
    /// CountdownTime skips the stage update and ClosePopUpEditTeam writes nothing to the save or
    /// FirebaseMP.
    /// </summary>
    public bool isFirst;
    /// <summary>
    /// Inventory node of the selected rank type, read from DATA_GAMESAVE in OnEnable.
    /// LoadAmountItem, OnUseItem, OnSelectItem and ClearInventory read and change item counts
    /// through it.
    /// </summary>
    private JsonData invData;

    /// <summary>
    /// Battle log entries loaded by OpenLogArena. The field is null when the load faulted.
    /// </summary>
    public List<ArenaLogEntry> listLogs;

    static FormArena _instance;
    /// <summary>
    /// Finds the scene's FormArena on first access through EvneLin.Utils.FindSceneObjectsOfTypeAll
    /// and caches the first result in _instance.
    /// </summary>
    public static FormArena instance
    {
        get
        {
            if (_instance == null)
                _instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<FormArena>()[0];

            return _instance;
        }
    }

    /// <summary>
    /// Row of the local player, found by user id in RenderLists.
    /// </summary>
    public CardUser myCardUser;
    public Text txtReviveCost;
    /// <summary>
    /// Rebuilds the whole screen each time the object is enabled. The order matters because later
    /// steps read fields set by earlier ones: the rank comes from the stats first, listAllHero must
    /// exist before the hero slots and CountdownDie use it, and invData must be set before
    /// LoadAmountItem.
    /// </summary>
    public void OnEnable()
    {
        TutorialManagerGUI.OnFinishAction(TutorialActionGUI.OpenScreenArenaSolo);
        if (!PopUpLoading.instance.gameObject.activeSelf)
            PopUpLoading.instance.gameObject.SetActive(true);

        // Maps width/height to a layout rate. An aspect of 1.333 gives 0 and about 1.777 gives 1.
        // So a 1920x1080 screen gives 1.0, a 2400x1080 screen (2.22) gives about 2.0, and anything
        // narrower than 1.333 gives a negative value.
        rateScreen = ((float)Screen.width / Screen.height - 1.333f) / 0.444f;
        // Team scale grows linearly from 0.775 at rate 0 to 1 at rate 1. It is clamped at 1, so
        // wider screens keep full size.
        float Scale = Mathf.Clamp(0.225f * rateScreen + 0.775f, 0f, 1f);

        teamObj.localScale = new Vector3(Scale, Scale, Scale);
        // Only rates above 1 shift the team left. At rate 2 the shift is (2-1)/0.876*90, about 103
        // units. ReviveHero repeats this same shift when it places the team revive effect.
        if (rateScreen > 1f)
            teamObj.position = new Vector3( - (rateScreen - 1f) / 0.876f * 90f, teamObj.position.y, teamObj.position.z);

        // Button widths follow 240*rate+480, which gives 480 at rate 0 and 720 at rate 1, with no
        // clamp above that.
        buttonChangeHero.rectTransform.sizeDelta = new Vector2(240f * rateScreen + 480f, buttonChangeHero.rectTransform.sizeDelta.y);
        buttonEditTeam.rectTransform.sizeDelta = new Vector2(240f * rateScreen + 480f, buttonEditTeam.rectTransform.sizeDelta.y);
        buttonDone.rectTransform.sizeDelta = new Vector2(240f * rateScreen + 480f, buttonDone.rectTransform.sizeDelta.y);

        cardSolo.imageHero.rectTransform.localPosition = new Vector3(100f * rateScreen + 30f, cardSolo.imageHero.rectTransform.localPosition.y, cardSolo.imageHero.rectTransform.localPosition.z);
        buttonFight.transform.localPosition = new Vector3(210f * rateScreen + 579f, buttonFight.transform.localPosition.y, buttonFight.transform.localPosition.z);
        seasonProcess.localPosition = new Vector3(80f * rateScreen + 70f, seasonProcess.localPosition.y, seasonProcess.localPosition.z);
        contentHeroUnlock.sizeDelta = new Vector2(242f * rateScreen + 860f, contentHeroUnlock.sizeDelta.y);

        effectRevivedSolo.transform.localPosition = new Vector3( - 424f - 145f * rateScreen, effectRevivedSolo.transform.localPosition.y, effectRevivedSolo.transform.localPosition.z);

        scrollTableUser.localPosition = new Vector3(rateScreen * 239f + 338f, scrollTableUser.localPosition.y, scrollTableUser.localPosition.z);
        // The item popup parts use the rate clamped to 0..1, so they stop moving once the rate
        // passes 1.
        BG_popUpItem.transform.localPosition = new Vector3(35f - 246f * Mathf.Clamp(rateScreen, 0f, 1f), BG_popUpItem.transform.localPosition.y, BG_popUpItem.transform.localPosition.z);
        twn_PositionArrow.transform.localPosition = new Vector3(46f - 246f * Mathf.Clamp(rateScreen, 0f, 1f), twn_PositionArrow.transform.localPosition.y, twn_PositionArrow.transform.localPosition.z);
        // The arrow tween's from and to points sit 20 units apart around the same clamped offset.
        // This keeps the bounce the same size at any width.
        twn_PositionArrow.from = new Vector3(56f - 246f * Mathf.Clamp(rateScreen, 0f, 1f), -132f, 0f);
        twn_PositionArrow.to = new Vector3(36f - 246f * Mathf.Clamp(rateScreen, 0f, 1f), -132f, 0f);
        btnDonePopUpItem.transform.localPosition = new Vector3(155f - 220f * Mathf.Clamp(rateScreen, 0f, 1f), btnDonePopUpItem.transform.localPosition.y, btnDonePopUpItem.transform.localPosition.z);
        // Each table widens from 890 at rate 0 to 1115 at rate 1. Its reward group moves with it
        // by up to 220.
        for (int i = 0; i < tableListUsers.Length; i++)
        {
            tableListUsers[i].imagBase.rectTransform.sizeDelta = new Vector2(225f * Mathf.Clamp(rateScreen, 0f, 1f) + 890f, tableListUsers[i].imagBase.rectTransform.sizeDelta.y);
            tableListUsers[i].GetComponent<RectTransform>().sizeDelta = new Vector2(225f * Mathf.Clamp(rateScreen, 0f, 1f) + 890f, tableListUsers[i].GetComponent<RectTransform>().sizeDelta.y);
            tableListUsers[i].listReward.localPosition = new Vector3(220f * Mathf.Clamp(rateScreen, 0f, 1f), tableListUsers[i].listReward.localPosition.y, tableListUsers[i].listReward.localPosition.z);
        }
        // Per-opening reset. isFirst re-arms the first-load behaviour in Match, countMatch
        // restarts the retry budget, and both selection ids return to their no-selection values
        // before the popups are closed.
        isFirst = true;
        selectedItemId = null;
        countMatch = 0;
        idCardSelected = -2;
        idSlotSelected = -1;
        // These closes run while isFirst is true. So ClosePopUpEditTeam only reparents the cards
        // here and stores nothing.
        ClosePopUpItem();
        ClosePopUpEditTeam();
        CloseLogArena();

        buttonFight.interactable = true;
        
        // Clears the highlight and restores scale 1 on team slots 0, 1 and 2, which
        // SetActiveSlotHero reads from myTeam.
        SetActiveSlotHero(0, false);
        SetActiveSlotHero(1, false);
        SetActiveSlotHero(2, false);

        // Timer labels start dimmed and empty. CountdownTime fills in and brightens the current
        // stage once the first member load has finished.
        txtPreparing.text = "Preparing: ";
        txtPreparing.SetAlpha(0.3f);
        txtOngoing.text = "Ongoing: ";
        txtOngoing.SetAlpha(0.3f);
        txtCaculating.text = "Caculating: ";
        txtCaculating.SetAlpha(0.3f);

        // GetRankIndex returns a pair. Index 0 is the rank group used to index
        // CONFIG_Arena["rank"], and index 1 is the level within it, shown one-based as a Roman
        // numeral, so level 2 reads III.
        int[] rank;
        if (FirebaseMP.selectedRankType == ArenaRankType.solo)
        {
            rank = FirebaseMP.myUser.soloStats.GetRankIndex();
        }
        else
        {
            rank = FirebaseMP.myUser.teamStats.GetRankIndex();
        }
        rankID = rank[0];
        rankLevel = rank[1];

        txtRankName.text = ConfigManager.CONFIG_Arena["rank"].GetKeyByIndex(rankID) + " " + (rankLevel + 1).ToRoman();
        // The sprite path uses the rank key followed by the zero-based level number, whereas the
        // label above uses the one-based Roman numeral.
        imgRank.sprite = Resources.Load<Sprite>("Prefabs/GUI2/Rank/SampleSize/" + ConfigManager.CONFIG_Arena["rank"].GetKeyByIndex(rankID) + rankLevel);
        Debug.Log("?????" + rankID + "_" + ConfigManager.CONFIG_Arena["rank"].GetKeyByIndex(rankID) + rankLevel);

		// Only the tab, the card popup and the change-hero button of the selected rank type stay
		// visible.
		if (FirebaseMP.selectedRankType == ArenaRankType.solo) {
			tabObject [0].SetActive (true);
			tabObject [1].SetActive (false);
			popUp_cardSolo.SetActive (true);
			popUp_cardTeam.SetActive (false);
			buttonChangeHero.gameObject.SetActive (true);
		} else {
			tabObject [0].SetActive (false);
			tabObject [1].SetActive (true);
			popUp_cardSolo.SetActive (false);
			popUp_cardTeam.SetActive (true);
			buttonChangeHero.gameObject.SetActive (false);
		}	
		
        // One item card is made per entry of CONFIG_Equips["arena"], in config order.
        // LoadAmountItem later reads invData by the same index, so the inventory must list items
        // in that order.
        listMyItem.CreateObj(ConfigManager.CONFIG_Equips["arena"].Count);
        for (int i = 0; i < listMyItem.listComponents.Count; i++)
        {
            // Copy of the loop index for the click listener. Capturing i directly would give every
            // listener the loop's final value.
            int card = i;
            listMyItem.listComponents[i].GetComponent<CardCube>().idCard = i;
            listMyItem.listComponents[i].GetComponent<CardCube>().idCube = ConfigManager.CONFIG_Equips["arena"].GetKeyByIndex(i);
            listMyItem.listComponents[i].GetComponent<CardCube>().nameCube.text = ConfigManager.CONFIG_Equips["arena"][i]["name"].ToString();
			// The target type adds a coloured suffix to the item name. Any other target value
			// leaves the name unchanged.
			switch (ConfigManager.CONFIG_Equips["arena"][i]["target"].ToString()) 
			{
			case "self":
				listMyItem.listComponents[i].GetComponent<CardCube>().nameCube.text += "<color=#FFD570> - To self</color>";
				break;
			case "other":
				listMyItem.listComponents[i].GetComponent<CardCube>().nameCube.text += "<color=#FFD570> - To others</color>";
				break;
			case "currentPos":
				listMyItem.listComponents[i].GetComponent<CardCube>().nameCube.text += "<color=#FFD570> - Current position</color>";
				break;
			}
			
            listMyItem.listComponents[i].GetComponent<CardCube>().info.text = ConfigManager.CONFIG_Equips["arena"][i]["desc"].ToString();
            listMyItem.listComponents[i].GetComponent<CardCube>().imageCube.sprite = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/" + ConfigManager.CONFIG_Equips["arena"].GetKeyByIndex(i));
            listMyItem.listComponents[i].GetComponent<CardCube>().button.onClick.RemoveAllListeners();
            listMyItem.listComponents[i].GetComponent<CardCube>().button.onClick.AddListener(() =>
            {
                OnSelectItem(ConfigManager.CONFIG_Equips["arena"].GetKeyByIndex(card));
            });
            // Item card widths clamp the rate to 1..3. At rate 1 or below, the base is 725 wide
            // and the two text areas are 528 wide.
            listMyItem.listComponents[i].GetComponent<CardCube>().imageBase.rectTransform.sizeDelta = new Vector2(230f * Mathf.Clamp(rateScreen, 1f, 3f) + 495f, listMyItem.listComponents[i].GetComponent<CardCube>().imageBase.rectTransform.sizeDelta.y);
            listMyItem.listComponents[i].GetComponent<CardCube>().info.rectTransform.sizeDelta = new Vector2(228f * Mathf.Clamp(rateScreen, 1f, 3f) + 300f, listMyItem.listComponents[i].GetComponent<CardCube>().info.rectTransform.sizeDelta.y);
            listMyItem.listComponents[i].GetComponent<CardCube>().nameCube.rectTransform.sizeDelta = new Vector2(228f * Mathf.Clamp(rateScreen, 1f, 3f) + 300f, listMyItem.listComponents[i].GetComponent<CardCube>().nameCube.rectTransform.sizeDelta.y);
        }
        
        // Keeps only the heroes from GUIManager2.listHerosRareUp that the save marks as unlocked,
        // in that list's order. The first entries become the default picks below.
        List<string> listHerosRareUp = new List<string>();
        for (int i = 0; i < GUIManager2.listHerosRareUp.Count; i++)
			if (ConfigManager.DATA_GAMESAVE["bosses"][GUIManager2.listHerosRareUp[i]]["unlocked"].ToBool())
			{
                listHerosRareUp.Add(GUIManager2.listHerosRareUp[i]);
            }
        // One card per unlocked hero. Its idCard is the index into listAllHero that
        // ClickToCardHero and ApplyChangeHero use.
        listHero.CreateObj(listHerosRareUp.Count);
        listAllHero = new CardHero[listHerosRareUp.Count];

        for (int i = 0; i < listHerosRareUp.Count; i++)
        {
            listAllHero[i] = listHero.listComponents[i].GetComponent<CardHero>();
            listAllHero[i].idCard = i;
            listAllHero[i].idHero = listHerosRareUp[i];
            listAllHero[i].background.sprite = Resources.Load<Sprite>("Prefabs/GUI2/HeroRare/" + ConfigManager.CONFIG_CHARACTERS[listAllHero[i].idHero]["rare"].ToString());
            listAllHero[i].frame.sprite = Resources.Load<Sprite>("Prefabs/GUI2/HeroRare/" + ConfigManager.CONFIG_CHARACTERS[listAllHero[i].idHero]["rare"].ToString() + "Frame");
            listAllHero[i].imageHero.sprite = ConfigManager.GetHeroSprite(listAllHero[i].idHero, HeroSprite.Portrait);
            listAllHero[i].classHero.sprite = Resources.Load<Sprite>("Prefabs/GUI2/HeroClass/" + ConfigManager.CONFIG_CHARACTERS[listAllHero[i].idHero]["type"].ToInt());
            listAllHero[i].powerUp.text = HeroStats.GetPlayerHeroStats(listAllHero[i].idHero, GameType.Versus).powerRating + "";
            // The star strip is 40 wide per hero level, so a level 3 hero shows a 120-wide strip.
            listAllHero[i].star.rectTransform.sizeDelta = new Vector2(40 * ConfigManager.GetHeroLevel(listAllHero[i].idHero), 48);
            // The attention icon shows when the level computed from experience is above the stored
            // level.
            if ((int)ConfigManager.GetHeroLevelByExp(listHerosRareUp[i]) > ConfigManager.GetHeroLevel(listHerosRareUp[i]))
            {
                listAllHero[i].icon_Attention.SetActive(true);
            } else
            {
                listAllHero[i].icon_Attention.SetActive(false);
            }


            // Local copy so each listener refers to its own card. A Toggle change selects the
            // hero, and the card's button opens the revive popup.
            CardHero card = listAllHero[i];
            listAllHero[i].GetComponent<Toggle>().onValueChanged.AddListener((a) => ClickToCardHero(card));
            listAllHero[i].button.GetComponent<Button>().onClick.AddListener(() => OpenPopupRevive(card));
        }
        // Keeps the add-hero card after all the hero cards in layout order.
        cardAddHero.transform.SetAsLastSibling();

        // All lock overlays are cleared first. The team or solo setup below then locks only the
        // heroes currently placed.
        for (int i = 0; i < listAllHero.Length; i++)
        {
            listAllHero[i].lockObject.SetActive(false);
        }

        if (FirebaseMP.selectedRankType == ArenaRankType.team)
        {
            // If any saved team slot is empty, all three slots are replaced with the first three
            // unlocked heroes, both in the save and in id_Hero. This needs at least three entries
            // in listHerosRareUp.
            string[] id_Hero = ConfigManager.DATA_GAMESAVE["arena"]["heroes"].ToArrayString();
            for (int i = 0; i < id_Hero.Length; i++)
            {
                if (string.IsNullOrEmpty(id_Hero[i]))
                {
                    ConfigManager.DATA_GAMESAVE["arena"]["heroes"][0] = listHerosRareUp[0];
                    ConfigManager.DATA_GAMESAVE["arena"]["heroes"][1] = listHerosRareUp[1];
                    ConfigManager.DATA_GAMESAVE["arena"]["heroes"][2] = listHerosRareUp[2];
                    id_Hero[0] = listHerosRareUp[0];
                    id_Hero[1] = listHerosRareUp[1];
                    id_Hero[2] = listHerosRareUp[2];
                }
            }
            // Each slot gets its index as idCard and is filled from the save. Its hero card is
            // then locked so the same hero cannot be picked twice.
            for (int i = 0; i < id_Hero.Length; i++)
            {
                myTeam[i].idCard = i;
                SetHeroSlotTeam(i, id_Hero[i]);
                On_Off_CardHero(myTeam[i].idHero, false);
            }
            // The team is sent to FirebaseMP every time the screen opens, not only when it
            // changes.
            FirebaseMP.SetTeam(new string[] { id_Hero[0], id_Hero[1], id_Hero[2] });
        } else
        {
            // With no saved solo hero, the first unlocked hero becomes the default and is written
            // into the save.
            if (string.IsNullOrEmpty(ConfigManager.DATA_GAMESAVE["arena"]["heroSolo"].ToString()))
            {
                ConfigManager.DATA_GAMESAVE["arena"]["heroSolo"] = listHerosRareUp[0];
            }
            string id_Hero = ConfigManager.DATA_GAMESAVE["arena"]["heroSolo"].ToString();
            // In solo mode SetHeroSlotTeam fills cardSolo whatever the slot index, so the -1
            // passed here is not read.
            SetHeroSlotTeam(-1, id_Hero);
            On_Off_CardHero(cardSolo.idHero, false);
            FirebaseMP.SetTeam(new string[] { id_Hero });
        }

        // Open All Table
        CountdownDie();
        // Tables 0 and 2 are re-enabled on every opening, because the rank checks below may have
        // hidden them on an earlier visit.
        tableListUsers[0].gameObject.SetActive(true);
        tableListUsers[0].frameTableObj.gameObject.SetActive(true);
        tableListUsers[2].gameObject.SetActive(true);
        tableListUsers[2].frameTableObj.gameObject.SetActive(true);

        // Rank group 4 at level 2 shows no table 0.
        if (rankLevel == 2)
		{
            if (rankID == 4)
            {
                tableListUsers[0].gameObject.SetActive(false);
                tableListUsers[0].frameTableObj.gameObject.SetActive(false);
                tableListUsers[0].maxUser = ConfigManager.CONFIG_Arena["rank"][FirebaseMP.GetRankIndex(14)[0]]["promotion"][FirebaseMP.GetRankIndex(14)[1]].ToInt();
            }
        }
        // Table 0 is capped at the config's promotion count and table 1 at its retention count for
        // this rank and level. Table 2 gets -1, and its label shows only a count with no cap.
        tableListUsers[0].maxUser = ConfigManager.CONFIG_Arena["rank"][rankID]["promotion"][rankLevel].ToInt();
        tableListUsers[1].maxUser = ConfigManager.CONFIG_Arena["rank"][rankID]["retention"][rankLevel].ToInt();
        tableListUsers[2].maxUser = -1;
        tableListUsers[0].amountUser.text = "0/" + tableListUsers[0].maxUser;
        tableListUsers[1].amountUser.text = "0/" + tableListUsers[1].maxUser;
        tableListUsers[2].amountUser.text = "0";


        // Rank group 0 at level 0 shows no table 2.
        if (rankLevel == 0)
        {
            if (rankID == 0)
            {
                tableListUsers[2].gameObject.SetActive(false);
                tableListUsers[2].frameTableObj.gameObject.SetActive(false);
            }
        }
        
        // Chooses the Solo or Team reward block in the rank config, and the matching reputation
        // icon.
        string rankType = string.Empty;
        if (FirebaseMP.selectedRankType == ArenaRankType.solo)
        {
            rankType = "Solo";

            tableListUsers[0].iconRep.sprite = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/frag_destiny");
            tableListUsers[1].iconRep.sprite = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/frag_destiny");
            tableListUsers[2].iconRep.sprite = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/frag_destiny");
        } else
        {
            rankType = "Team";

            tableListUsers[0].iconRep.sprite = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/glory");
            tableListUsers[1].iconRep.sprite = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/glory");
            tableListUsers[2].iconRep.sprite = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/glory");
        }
        // Reward layout is [rank][type][level][resource][column]. Resource 0 fills gold, 1 diamond
        // and 2 the reputation item; column 2 goes to table 0, column 1 to table 1 and column 0 to
        // table 2. OnFinishArena reads these same columns according to the reward result.
        tableListUsers[0].txtGold.text = "" + ConfigManager.CONFIG_Arena["rank"][rankID][rankType][rankLevel][0][2].ToInt(); //coin
        tableListUsers[1].txtGold.text = "" + ConfigManager.CONFIG_Arena["rank"][rankID][rankType][rankLevel][0][1].ToInt();
        tableListUsers[2].txtGold.text = "" + ConfigManager.CONFIG_Arena["rank"][rankID][rankType][rankLevel][0][0].ToInt();
        tableListUsers[0].txtDiamond.text = "" + ConfigManager.CONFIG_Arena["rank"][rankID][rankType][rankLevel][1][2].ToInt();
        tableListUsers[1].txtDiamond.text = "" + ConfigManager.CONFIG_Arena["rank"][rankID][rankType][rankLevel][1][1].ToInt();
        tableListUsers[2].txtDiamond.text = "" + ConfigManager.CONFIG_Arena["rank"][rankID][rankType][rankLevel][1][0].ToInt();
        tableListUsers[0].txtRep.text = "" + ConfigManager.CONFIG_Arena["rank"][rankID][rankType][rankLevel][2][2].ToInt();
        tableListUsers[1].txtRep.text = "" + ConfigManager.CONFIG_Arena["rank"][rankID][rankType][rankLevel][2][1].ToInt();
        tableListUsers[2].txtRep.text = "" + ConfigManager.CONFIG_Arena["rank"][rankID][rankType][rankLevel][2][0].ToInt();


        // invData is a JsonData node inside DATA_GAMESAVE. Assigning through it in ClearInventory,
        // OnUseItem and OnSelectItem therefore changes the save data directly.
        invData = ConfigManager.DATA_GAMESAVE["arena"][FirebaseMP.selectedRankType.ToString()]["inventory"];
        LoadAmountItem();

        // Clears both return flags on FormCube once this screen is open again.
        if (FormCube.instance.isBackFormPlanet || FormCube.instance.isBackFormArena)
        {
            FormCube.instance.isBackFormPlanet = false;
            FormCube.instance.isBackFormArena = false;
        }

        // Starts the timer loop, which schedules its own next tick every second for as long as
        // this object stays active.
        StartCoroutine(CountdownTime());
    }

    /// <summary>
    /// Each tick waits one second and schedules the next tick before any early exit. It then
    /// redraws the row highlights, the stage timers and the hero rest timers. Scheduling first
    /// keeps the loop alive even when isOpened is false or the stage is past sum.
    /// </summary>
    IEnumerator CountdownTime()
    {
        yield return new WaitForSeconds(1);
        StartCoroutine(CountdownTime());
        if (!isOpened || rankStage > (int)ArenaState.sum)
            yield break;

        // Re-marks the local player's row by user id. listUser3 is null until Match builds the
        // rows, and again after Close.
        for (int i = 0; listUser3 != null && i < listUser3.Length; i++)
		{
			if (listUser3[i].idAccount == FirebaseMP.myUser.userId)
			{
				listUser3[i].lineBoder.gameObject.SetActive (true);
                listUser3[i].baseUser.color = new Color(109f / 255f, 209f / 255f, 1f, 1);
            } else
			{
				listUser3[i].lineBoder.gameObject.SetActive (false);
                listUser3[i].baseUser.color = new Color(97f / 255f, 119f / 255f, 140f / 255f, 0.1f);
            }
		}

		// Stage timers wait until the first member load has cleared isFirst and an arena exists.
		// ReloadStage updates rankStage here, and may itself call Match when the stage moves from
		// prep to going.
		if (!isFirst && FirebaseMP.myArena != null && ReloadStage())
        {
            buttonArenaRank.interactable = true;

            // countdown is reassigned in each stage case below. This first value is only kept when
            // rankStage matches none of the cases.
            TimeSpan countdown = FirebaseMP.myArena.endTime - FirebaseMP.GetServerTime();
            switch (rankStage)
            {
                case (int)ArenaState.prep:
                    imgStage.fillAmount = 0.14f;
                    // In prep, the first label counts down to goingTime. The ongoing label shows
                    // the fixed length of the going phase, sumTime minus goingTime.
                    countdown = FirebaseMP.myArena.goingTime - FirebaseMP.GetServerTime();
                    txtPreparing.text = "Preparing: " + countdown.Days + "d " + countdown.Hours + "h " + countdown.Minutes + "m " + countdown.Seconds + "s ";
                    txtPreparing.SetAlpha(1);
                    countdown = FirebaseMP.myArena.sumTime - FirebaseMP.myArena.goingTime;
                    txtOngoing.text = "Ongoing: " + countdown.Days + "d " + countdown.Hours + "h " + countdown.Minutes + "m " + countdown.Seconds + "s ";
                    txtOngoing.SetAlpha(0.3f);
                    // The calculating length comes from config minutes, so 90 becomes 1h 30m 0s.
                    // Only hours, minutes and seconds are printed.
                    countdown = TimeSpan.FromMinutes(ConfigManager.CONFIG_Arena["time"]["sum"].ToFloat());
                    txtCaculating.text = "Caculating: " + countdown.Hours + "h " + countdown.Minutes + "m " + countdown.Seconds + "s ";
                    txtCaculating.SetAlpha(0.3f);
                break;
                case (int)ArenaState.going:
                    imgStage.fillAmount = 0.59f;
                    countdown = FirebaseMP.myArena.sumTime - FirebaseMP.GetServerTime();
                    txtPreparing.text = "Preparing: 0h 0m 0s";
                    txtPreparing.SetAlpha(0.3f);
                    txtOngoing.text = "Ongoing: " + countdown.Days + "d " + countdown.Hours + "h " + countdown.Minutes + "m " + countdown.Seconds + "s ";
                    txtOngoing.SetAlpha(1);
                    countdown = TimeSpan.FromMinutes(ConfigManager.CONFIG_Arena["time"]["sum"].ToFloat());
                    txtCaculating.text = "Caculating: " + countdown.Hours + "h " + countdown.Minutes + "m " + countdown.Seconds + "s ";
                    txtCaculating.SetAlpha(0.3f);
                break;
                case (int)ArenaState.sum:
                    imgStage.fillAmount = 1;
                    countdown = FirebaseMP.myArena.endTime - FirebaseMP.GetServerTime();
                    txtPreparing.text = "Preparing: 0h 0m 0s";
                    txtPreparing.SetAlpha(0.3f);
                    txtOngoing.text = "Ongoing: 0d 0h 0m 0s";
                    txtOngoing.SetAlpha(0.3f);
                    txtCaculating.text = "Caculating: " + countdown.Hours + "h " + countdown.Minutes + "m " + countdown.Seconds + "s ";
                    txtCaculating.SetAlpha(1);
                    // The rank button turns off in the last two seconds of the sum stage. Because
                    // each tick re-enables it first, it is back on in every other case.
                    if (countdown.TotalSeconds <= 2)
                        buttonArenaRank.interactable = false;
                break;
            }
        }
        // Rest timers are refreshed on every tick, including ticks where the stage block was
        // skipped.
        CountdownDie();
    }

    /// <summary>
    /// Refreshes the dead or rested state of the placed heroes and of every hero card, using the
    /// Solo or Team health and countdown keys. A hero with health at or below 0 stays dark, with a
    /// remaining-time label, until server time passes its countdown, which the save stores as
    /// DateTime ticks. After that, and for any living hero, health is written back to 1 in the
    /// save.
    /// </summary>
    public void CountdownDie()
    {
        string rankType = string.Empty;
        CardHero[] cardheros;
        if (FirebaseMP.selectedRankType == ArenaRankType.solo)
        {
            rankType = "Solo";
            cardheros = new CardHero[] { cardSolo };
        } else
        {
            rankType = "Team";
            cardheros = myTeam;
        }
        
        for (int i = 0; i < cardheros.Length; i++)
        {
            if (ConfigManager.DATA_GAMESAVE["bosses"][cardheros[i].idHero]["arena"]["health" + rankType].ToFloat() <= 0)
            {
                DateTime timeCountdown = new DateTime(ConfigManager.DATA_GAMESAVE["bosses"][cardheros[i].idHero]["arena"]["countdown" + rankType].ToLong());
                if (FirebaseMP.GetServerTime() <= timeCountdown)
                {
                    cardheros[i].diedObj.SetActive(true);
                    cardheros[i].imageHero.color = Color.black;
                    TimeSpan countdown = timeCountdown - FirebaseMP.GetServerTime();
                    // Shows hours, minutes and seconds left, with the unit letters in grey. A
                    // countdown 2h 5m ahead shows 2h 5m 0s.
                    cardheros[i].timeCountDown.text = countdown.Hours + "<color=#747474>h</color> " + countdown.Minutes + "<color=#747474>m</color> " + countdown.Seconds + "<color=#747474>s</color> ";
                } else
                {
                    cardheros[i].diedObj.SetActive(false);
                    cardheros[i].imageHero.color = Color.white;
                    ConfigManager.DATA_GAMESAVE["bosses"][cardheros[i].idHero]["arena"]["health" + rankType] = 1;
                }
            } else
            {
                cardheros[i].diedObj.SetActive(false);
                cardheros[i].imageHero.color = Color.white;
                ConfigManager.DATA_GAMESAVE["bosses"][cardheros[i].idHero]["arena"]["health" + rankType] = 1;
            }
            // The bar reads the save after the writes above, so a rested hero shows a full bar.
            cardheros[i].healthBar.fillAmount = ConfigManager.DATA_GAMESAVE["bosses"][cardheros[i].idHero]["arena"]["health" + rankType].ToFloat();
        }

        // Applies the same rules to every card in the hero list, so the picker shows which heroes
        // are still resting.
        for (int i = 0; i < listAllHero.Length; i++)
        {
            if (ConfigManager.DATA_GAMESAVE["bosses"][listAllHero[i].idHero]["arena"]["health" + rankType].ToFloat() <= 0)
            {
                DateTime timeCountdown = new DateTime(ConfigManager.DATA_GAMESAVE["bosses"][listAllHero[i].idHero]["arena"]["countdown" + rankType].ToLong());
                if (FirebaseMP.GetServerTime() <= timeCountdown) {
                    listAllHero[i].diedObj.SetActive(true);
                    listAllHero[i].imageHero.color = Color.black;
                    TimeSpan countdown = timeCountdown - FirebaseMP.GetServerTime();
                    listAllHero[i].timeCountDown.text = countdown.Hours + "<color=#747474>h</color> " + countdown.Minutes + "<color=#747474>m</color> " + countdown.Seconds + "<color=#747474>s</color> ";
                } else
                {
                    listAllHero[i].diedObj.SetActive(false);
                    listAllHero[i].imageHero.color = Color.white;
                    ConfigManager.DATA_GAMESAVE["bosses"][listAllHero[i].idHero]["arena"]["health" + rankType] = 1;
                }
            } else
            {
                listAllHero[i].diedObj.SetActive(false);
                listAllHero[i].imageHero.color = Color.white;
                ConfigManager.DATA_GAMESAVE["bosses"][listAllHero[i].idHero]["arena"]["health" + rankType] = 1;
            }
            listAllHero[i].healthBar.fillAmount = ConfigManager.DATA_GAMESAVE["bosses"][listAllHero[i].idHero]["arena"]["health" + rankType].ToFloat();
        }
        // The solo edit button shows only in solo mode and only while the solo hero's health is
        // above 0.
        buttonEditTeamSolo.gameObject.SetActive(FirebaseMP.selectedRankType == ArenaRankType.solo && ConfigManager.DATA_GAMESAVE["bosses"][cardSolo.idHero]["arena"]["healthSolo"].ToFloat() > 0);
    }

    /// <summary>
    /// Sets the bars and dead overlays of every hero card straight from the save for the given key
    /// suffix. Unlike CountdownDie, it neither updates the timers nor writes health back.
    /// </summary>
    public void ReloadCardHero(string modeArena)
    {
        for (int i = 0; i < listAllHero.Length; i++)
        {
            listAllHero[i].healthBar.fillAmount = ConfigManager.DATA_GAMESAVE["bosses"][listAllHero[i].idHero]["arena"]["health" + modeArena].ToFloat();
            if (ConfigManager.DATA_GAMESAVE["bosses"][listAllHero[i].idHero]["arena"]["health" + modeArena].ToFloat() > 0)
            {
                listAllHero[i].diedObj.SetActive(false);
                listAllHero[i].imageHero.color = Color.white;
            } else
            {
                listAllHero[i].diedObj.SetActive(true);
                listAllHero[i].imageHero.color = Color.black;
            }
        }
    }

    /// <summary>
    /// Fills a displayed slot with a hero's art, class icon, stars, name and power rating. Team
    /// mode uses myTeam[idSlot] with the column portrait and rarity background, so idSlot must then
    /// be a valid slot index. Solo mode always fills cardSolo with the full-body sprite. Only the
    /// display and idHero change, not the save.
    /// </summary>
    public void SetHeroSlotTeam(int idSlot, string idHero)
    {
        CardHero card = cardSolo;
        if (FirebaseMP.selectedRankType == ArenaRankType.team)
            card = myTeam[idSlot];

        card.idHero = idHero;
        if (FirebaseMP.selectedRankType == ArenaRankType.team)
        {
            card.background.sprite = Resources.Load<Sprite>("Prefabs/GUI2/HeroRare/QL_" + ConfigManager.CONFIG_CHARACTERS[idHero]["rare"].ToString());
            card.imageHero.sprite = ConfigManager.GetHeroSprite(idHero, HeroSprite.ColumnPortrait);
        } else
        {
            card.imageHero.sprite = ConfigManager.GetHeroSprite(idHero, HeroSprite.Full);
        }
        card.classHero.sprite = Resources.Load<Sprite>("Prefabs/GUI2/HeroClass/" + ConfigManager.CONFIG_CHARACTERS[idHero]["type"].ToInt());
        card.star.rectTransform.sizeDelta = new Vector2(40 * ConfigManager.GetHeroLevel(idHero), 48);
        card.nameHero.text = ConfigManager.CONFIG_CHARACTERS[idHero]["name"].ToString();
        card.powerUp.text = HeroStats.GetPlayerHeroStats(idHero, GameType.Versus).powerRating + "";

        if ((int)ConfigManager.GetHeroLevelByExp(idHero) > ConfigManager.GetHeroLevel(idHero))
        {
            card.icon_Attention.SetActive(true);
        } else
        {
            card.icon_Attention.SetActive(false);
        }
    }

	/// <summary>
	/// Handles a tap on a hero in the picker. In team mode only the tapped card stays highlighted.
	/// The swap runs at once in solo mode, or in team mode when a slot is already selected;
	/// otherwise the card waits in idCardSelected for ClickToSlotHero.
	/// </summary>
	public void ClickToCardHero(CardHero card)
	{
		if (FirebaseMP.selectedRankType == ArenaRankType.team)
		{
			for (int i = 0; i < listAllHero.Length; i++)
			{
				SetActiveCardHero(i, false);
			}
			SetActiveCardHero(card.idCard, true);
		}
        idCardSelected = card.idCard;
        if (idSlotSelected != -1 || FirebaseMP.selectedRankType == ArenaRankType.solo)
           ApplyChangeHero();
    }

    /// <summary>
    /// Handles a tap on a placed slot. It opens the edit popup if it is closed, moves the highlight
    /// to this slot and brings it to the front in team mode, records the slot, and swaps if a hero
    /// card was picked first. Nothing happens once rankStage is past sum.
    /// </summary>
    public void ClickToSlotHero(CardHero card)
	{
        if (rankStage <= (int)ArenaState.sum)
        {
            if (!popUpEditTeam.activeSelf)
                OpenPopUpEditTeam();

            if (FirebaseMP.selectedRankType == ArenaRankType.team)
            {
                SetActiveSlotHero(idSlotSelected, false);
                SetActiveSlotHero(card.idCard, true);

                card.transform.SetAsLastSibling();
            }

            idSlotSelected = card.idCard;
            if (idCardSelected != -2)
                ApplyChangeHero();
        }
    }

	/// <summary>
	/// Swaps the hero in the selected slot for the selected card's hero. The outgoing hero's card
	/// is unlocked, the incoming one's is locked, the slot is redrawn and death states are
	/// refreshed. idCardSelected must index listAllHero, and in team mode idSlotSelected must index
	/// myTeam. Only the card selection is cleared, so the slot stays selected and another tap
	/// replaces the same slot.
	/// </summary>
	void ApplyChangeHero(){
		CardHero card;
		if (FirebaseMP.selectedRankType == ArenaRankType.solo)
			card = cardSolo;
		else
			card = myTeam[idSlotSelected];
		
		On_Off_CardHero (card.idHero, true);
		On_Off_CardHero (listAllHero[idCardSelected].idHero, false);
		
		SetHeroSlotTeam(idSlotSelected, listAllHero[idCardSelected].idHero);

        CountdownDie();
        idCardSelected = -2;
		for (int i = 0; i < listAllHero.Length; i++)
		{
			SetActiveCardHero (i, false);
		}
        TutorialManagerGUI.OnFinishAction(TutorialActionGUI.EquipSecondHeroSlot);
    }

	public void ChangeFormCube()
	{
        // OnEnable clears this flag when this screen opens again.
        FormCube.instance.isBackFormArena = true;

        ChangeForm(FormCube.instance, 0);
	}

	/// <summary>
	/// status true hides the lock overlay on every card with this hero id, making the hero
	/// pickable. false shows the overlay, marking the hero as in use.
	/// </summary>
	void On_Off_CardHero(string nameHero, bool status){
		for (int i = 0; i < listAllHero.Length; i++) {
			if (listAllHero[i].idHero == nameHero)
            {
                listAllHero[i].lockObject.SetActive(!status);
            }
		}
	}

	/// <summary>
	/// Index -1 means no slot and is ignored. A highlighted slot shows its active frame and is
	/// scaled to 1.06.
	/// </summary>
	void SetActiveSlotHero(int idCard, bool status){
		if (idCard != -1) {
			myTeam [idCard].activeObj.gameObject.SetActive(status);
			if (status) {
				myTeam [idCard].transform.localScale = new Vector3 (1.06f, 1.06f, 1.06f);
			} else {
				myTeam [idCard].transform.localScale = Vector3.one;
			}
		}
	}

	/// <summary>
	/// Ignores the no-selection values -2 and -1.
	/// </summary>
	void SetActiveCardHero(int idCard, bool status){
		if (idCard != -2 && idCard != -1)
        {
            listAllHero[idCard].activeObj.SetActive(status);
        }    
	}

	/// <summary>
	/// Opens the edit popup with no slot selected and the top bar locked, and refreshes the rest
	/// timers. It also moves the placed cards into the popup's card area so they appear with the
	/// popup. Does nothing once the stage is past sum.
	/// </summary>
	public void OpenPopUpEditTeam()
	{
        if (rankStage <= (int)ArenaState.sum)
        {
            TopBar.instance.lockObj.SetActive(true);
            CountdownDie();
            SetActiveSlotHero(idSlotSelected, false);
            idSlotSelected = -1;
            popUpEditTeam.SetActive(true);

            if (FirebaseMP.selectedRankType == ArenaRankType.team)
            {
                teamObj.SetParent(popUp_cardTeam.transform);
                for (int i = 0; i < myTeam.Length; i++)
                {
                    myTeam[i].transform.SetParent(teamObj);
                }
            } else
            {
                cardSolo.transform.SetParent(popUp_cardSolo.transform);
            }
        }
	}

	/// <summary>
	/// Reverses OpenPopUpEditTeam: clears the slot selection and moves the cards back under the tab
	/// objects. After the first member load, it also stores the displayed heroes in the save and
	/// sends them to FirebaseMP.SetTeam.
	/// </summary>
	public void ClosePopUpEditTeam()
	{
        TopBar.instance.lockObj.SetActive(false);
        SetActiveSlotHero(idSlotSelected, false);
        idSlotSelected = -1;
        popUpEditTeam.SetActive(false);
		if (FirebaseMP.selectedRankType == ArenaRankType.team)
		{
			teamObj.SetParent(tabObject[1].transform);
			for (int i = 0; i < myTeam.Length; i++)
			{
				myTeam [i].transform.SetParent (teamObj);

                if (!isFirst) ConfigManager.DATA_GAMESAVE["arena"]["heroes"][i] = myTeam[i].idHero;
			}
            if (!isFirst) FirebaseMP.SetTeam(new string[] { ConfigManager.DATA_GAMESAVE["arena"]["heroes"][0].ToString(), ConfigManager.DATA_GAMESAVE["arena"]["heroes"][1].ToString(), ConfigManager.DATA_GAMESAVE["arena"]["heroes"][2].ToString() });
		}
        else
        {
            cardSolo.transform.SetParent(tabObject[0].transform);
            if (!isFirst) ConfigManager.DATA_GAMESAVE["arena"]["heroSolo"] = cardSolo.idHero;
            if (!isFirst) FirebaseMP.SetTeam(new string[] { cardSolo.idHero });
        }
    }

	/// <summary>
	/// Opens the item popup. Rows that cannot be targeted are covered: a row with a buff showing, a
	/// row with all three debuff icons showing, and the local player's row, which is marked by its
	/// border. Every debuff slot frame is shown. Once the stage is past sum, only the analytics
	/// screen name changes.
	/// </summary>
	public void OpenPopUpItem()
	{
        AnalyticManager.SetScreen(FirebaseMP.selectedRankType == ArenaRankType.solo ? ScreenName.ScreenArenaItemSolo : ScreenName.ScreenArenaItemTeam);

        if (rankStage <= (int)ArenaState.sum)
        {
            tableUser.transform.SetParent(tableRight.transform);
            if (rateScreen < 1f)
                twn_TableLeftPopUpItem.PlayReverse();

            for (int i = 0; i < listUser3.Length; i++)
            {
                if (listUser3[i].itemBuff.activeSelf || (listUser3[i].itemDebuff[0].gameObject.activeSelf && listUser3[i].itemDebuff[1].gameObject.activeSelf && listUser3[i].itemDebuff[2].gameObject.activeSelf))
                {
                    listUser3[i].hideObj.gameObject.SetActive(true);
                }
                if (listUser3[i].lineBoder.gameObject.activeSelf)
                {
                    listUser3[i].hideObj.gameObject.SetActive(true);
                }
            }

            // Open Debuff Slot
            for (int i = 0; i < listUser3.Length; i++)
            {
                for (int j = 0; j < listUser3[i].itemDebuffBase.Length; j++)
                {
                    listUser3[i].itemDebuffBase[j].gameObject.SetActive(true);
                }
            }

            popUpItem.SetActive(true);
            TopBar.instance.lockObj.SetActive(true);

            TutorialManagerGUI.OnFinishAction(TutorialActionGUI.OpenArenaItem);
        }
	}

	/// <summary>
	/// Closes the item popup and leaves targeting mode. It uncovers all rows and hides the debuff
	/// slot frames that hold no debuff, reversing what OpenPopUpItem showed. It also runs from
	/// OnEnable before any rows exist, so listUser3 is checked for null.
	/// </summary>
	public void ClosePopUpItem()
	{
        TopBar.instance.lockObj.SetActive(false);
        AnalyticManager.SetScreen(FirebaseMP.selectedRankType == ArenaRankType.solo ? ScreenName.Arena_Solo : ScreenName.Arena_Team);

        twn_PositionArrow.enabled = false;
        tableUser.transform.SetParent(tableRight.transform);

        for (int i = 0; listUser3 != null && i < listUser3.Length; i++)
        {
            listUser3[i].hideObj.gameObject.SetActive(false);

            for (int j = 0; j < listUser3[i].itemDebuffBase.Length; j++)
            {
                if (!listUser3[i].itemDebuff[j].gameObject.activeSelf)
                    listUser3[i].itemDebuffBase[j].gameObject.SetActive(false);
            }
        }

        popUpItem.SetActive(false);

        TutorialManagerGUI.OnFinishAction(TutorialActionGUI.CloseArenaItem);
    }

    public void ChangeFormArenaRank()
    {
        PopUpArenaRank.instance.Open();
    }

    /// <summary>
    /// Shows the log popup with a loading overlay and all seven pager labels hidden. It then loads
    /// the entries asynchronously and continues on the main thread; a faulted load leaves listLogs
    /// null and an empty list.
    /// </summary>
    public void OpenLogArena()
    {
        TopBar.instance.lockObj.SetActive(true);

        popUp_LogArena.SetActive(true);
        PopUpLoading.instance.gameObject.SetActive(true);
        factoryLog.gameObject.SetActive(false);
        for (int i = 0; i < 7; i++)
            textPage[i].gameObject.SetActive(false);

        FirebaseMP.myArena.GenLog().ContinueWithOnMainThread((Task<List<ArenaLogEntry>> taskLog) =>
        {
            PopUpLoading.instance.gameObject.SetActive(false);

            factoryLog.gameObject.SetActive(true);
            listLogs = taskLog.IsFaulted ? null : taskLog.Result;

            // Phan trang
            pageActive = 1;
            if (listLogs != null)
            {
                // The second pager label is set to the page count and passed to RenderLog, which
                // parses it. The log therefore opens on its last page, scrolled to the bottom; 45
                // entries open on page 3.
                textPage[pageActive].text = "" + ((listLogs.Count - 1) / 20 + 1);
                RenderLog(textPage[pageActive]);

                scrollLog.verticalNormalizedPosition = 0;
            } else
            {
                factoryLog.CreateObj(0);
            }
        });
    }

    /// <summary>
    /// Moves to the page named by a pager label: a back or next label steps by one, and any other
    /// label is parsed as a page number. It then redraws the pager window and fills up to 20
    /// entries. An empty list still gives one page, because (0-1)/20 is 0 in integer division.
    /// </summary>
    public void RenderLog(Text pageText)
    {
        // Gán số lượng Page
        int amountPage = (listLogs.Count - 1) / 20 + 1;

        // Chuyển đổi giữa ex: pageText.text = "<",  ">",  "" + i;
        if (pageText.text == "<")
        {
            pageActive = pageActive - 1;
        } else if (pageText.text == ">")
        {
            pageActive = pageActive + 1;
        } else
        {
            // int.Parse throws on text that is not a number, so only the step and numbered labels
            // can be passed here.
            pageActive = int.Parse(pageText.text);
        }
        // Clamping keeps back at page 1 and next at the last page. It also holds the parsed count
        // from OpenLogArena in range.
        pageActive = Mathf.Clamp(pageActive, 1, amountPage);

        // Lock, UnLock Next Page, Back Page
        textPage[0].GetComponent<Button>().interactable = (pageActive > 1);
        // Each step button is interactable only when a page exists in its direction.
        textPage[6].GetComponent<Button>().interactable = (pageActive < amountPage);
        
        // Render Page
        if (amountPage <= 5)
        {
            // With up to five pages, there is one label per page and the marker sits on the active
            // page's label.
            for (int i = 1; i <= amountPage; i++)
            {
                textPage[i].gameObject.SetActive(true);
                textPage[i].text = "" + i;
            }
            activePage.transform.SetParent(textPage[pageActive].transform);
            activePage.transform.localPosition = Vector3.zero;
        } else
        {
            // With more than five pages, a five-label window is shown: pages 1 to 5 near the
            // start, the last five near the end, and otherwise the active page on the middle
            // label.
            if (pageActive <= 3)
            {
                for (int i = 1; i <= 5; i++)
                {
                    textPage[i].gameObject.SetActive(true);
                    textPage[i].text = "" + i;
                }
                activePage.transform.SetParent(textPage[pageActive].transform);
                activePage.transform.localPosition = Vector3.zero;
            }
            else if (pageActive >= amountPage - 2)
            {
                // With 10 pages on page 9, the labels read 6 to 10 and the marker goes to slot
                // 9-10+5 = 4, the label showing 9.
                for (int i = 1; i <= 5; i++)
                {
                    textPage[i].gameObject.SetActive(true);
                    textPage[i].text = "" + (amountPage - 5 + i);
                }
                activePage.transform.SetParent(textPage[pageActive - amountPage + 5].transform);
                activePage.transform.localPosition = Vector3.zero;
            }
            else
            {
                // On page 5 of 10, the labels read 3 to 7 and the marker sits on slot 3.
                for (int i = 1; i <= 5; i++)
                {
                    textPage[i].gameObject.SetActive(true);
                    textPage[i].text = "" + (pageActive - 3 + i);
                }
                activePage.transform.SetParent(textPage[3].transform);
                activePage.transform.localPosition = Vector3.zero;
            }
        }

        if (listLogs != null)
        {
            // Entries for page p start at 20*(p-1), and the last page holds the rest. For example,
            // 45 entries put 5 on page 3, starting from index 40.
            int indexStart = 20 * (pageActive - 1);
            if (pageActive == amountPage)
            {
                factoryLog.CreateObj(listLogs.Count - 20 * (amountPage - 1));
            } else
            {
                factoryLog.CreateObj(20);
            }
            // The loop stops at the first inactive component, so only the entries created for this
            // page are filled.
            for (int i = 0; i < factoryLog.listComponents.Count && factoryLog.listComponents[i].activeSelf; i++)
            {
                
                // Log times are converted to local time and shown as MM/dd-HH:mm.
                DateTime time = listLogs[indexStart + i].time.ToLocalTime();
                string dayStart = time.Month.ToString("d2") + "/" + time.Day.ToString("d2") + "-" + time.Hour.ToString("d2") + ":" + time.Minute.ToString("d2");
                factoryLog.listComponents[i].GetComponent<CardCube>().amount.text = dayStart;

                string textInfo = string.Empty;
                // The action key names an arena item in CONFIG_Equips, and the actor and target
                // ids are turned into names through the arena's member list.
                JsonData itemInfo = ConfigManager.CONFIG_Equips["arena"][listLogs[indexStart + i].action];
                string actor = string.IsNullOrEmpty(listLogs[indexStart + i].actor) ? string.Empty : FirebaseMP.myArena.aMembers.Find(x => x.userId == listLogs[indexStart + i].actor).name;
                string target = string.IsNullOrEmpty(listLogs[indexStart + i].target) ? string.Empty : FirebaseMP.myArena.aMembers.Find(x => x.userId == listLogs[indexStart + i].target).name;
                string item = string.IsNullOrEmpty(listLogs[indexStart + i].action) ? string.Empty : itemInfo["name"].ToString();

                // The message is built in parts. A currentPos action hides the actor behind a
                // generic warning, and an entry with no actor reads as the item exploding. Damage
                // is added only when above 0, and the target only when present. With actor, item
                // and target set and zero damage, it reads actor used item on target.
                if (!string.IsNullOrEmpty(actor))
                    if (listLogs[indexStart + i].targetType == ArenaBuffTarget.currentPos.ToString())
                    {
                        textInfo += "Watch out! Someone used ";
                    }
                    else
                    {
                        textInfo += "<color=white>" + actor + "</color>" + " used ";
                    }
                if (!string.IsNullOrEmpty(item))
                    textInfo += "<color=#69cbff>" + item + "</color>";
                if (string.IsNullOrEmpty(actor))
                {
                    textInfo += " exploded";
                }
                if (listLogs[indexStart + i].damage > 0)
                {
                    textInfo += " for " + listLogs[indexStart + i].damage;
                }
                if (!string.IsNullOrEmpty(target))
                    textInfo += " on <color=white>" + target + "</color>";

                // The end time is added only for entries that have an actor and an end time later
                // than the default DateTime.
                if (!string.IsNullOrEmpty(actor))
                    if (listLogs[indexStart + i].endTime > default(DateTime))
                    {
                        DateTime endTime = listLogs[indexStart + i].endTime.ToLocalTime();
                        textInfo += ", lasts till " + endTime.Month.ToString("d2") + "/" + endTime.Day.ToString("d2") + "-" + endTime.Hour.ToString("d2") + ":" + endTime.Minute.ToString("d2");
                    }
                textInfo += ".";

                factoryLog.listComponents[i].GetComponent<CardCube>().info.text = textInfo;
            }
        } else
        {
            factoryLog.CreateObj(0);
        }
    }

    /// <summary>
    /// Hides the log popup and unlocks the top bar. The loaded entries stay in listLogs.
    /// </summary>
    public void CloseLogArena()
    {
        TopBar.instance.lockObj.SetActive(false);
        popUp_LogArena.SetActive(false);
    }

    /// <summary>
    /// Runs the checks before matchmaking. In the prep and sum stages it flashes that timer label
    /// and stops, and a resting solo hero or any resting team member shows a warning instead. Only
    /// when every check passes does the find-match popup open.
    /// </summary>
    public void OnClickStartGame()
    {
        TutorialManagerGUI.OnFinishAction(TutorialActionGUI.FightArenaSolo);
        if (rankStage == (int)ArenaState.prep)
        {
            txtPreparing.GetComponent<TweenColor>().PlayFromStart();
            return;
        }
        if (rankStage == (int)ArenaState.sum)
        {
            txtCaculating.GetComponent<TweenColor>().PlayFromStart();
            return;
        }

        if (FirebaseMP.selectedRankType == ArenaRankType.solo)
        {
            if (ConfigManager.DATA_GAMESAVE["bosses"][cardSolo.idHero]["arena"]["healthSolo"].ToFloat() <= 0)
            {
                PopUpWarning.instance.Show("Arena Notice!", "Defeated Hero need to get some rest for fully recover before continue fighting.", 0, true);
                return;
            }
        }
        else
        {
            foreach (var item in myTeam)
            {
                if (ConfigManager.DATA_GAMESAVE["bosses"][item.idHero]["arena"]["healthTeam"].ToFloat() <= 0)
                {
                    PopUpWarning.instance.Show("Arena Notice!", "All team members have to be fully recover before continue fighting.", 0, true);
                    return;
                }
            }
        }

		PopUpFindMatch.instance.Open();
    }

    /// <summary>
    /// Fetches the members of the selected arena and continues on the main thread, skipping
    /// everything if the screen was closed meanwhile. On the first load, or when there are more
    /// members than rows, it rebuilds the rows and, during prep, resets all heroes' arena health.
    /// It then renders the lists, zeroes item counts when the arena id changed, stores the id and
    /// saves. Exceptions are logged and not rethrown.
    /// </summary>
    public void Match()
    {
        if (!gameObject.activeSelf)
            return;

        Debug.Log("???Match");
        FirebaseMP.instance.GetArenaMembers(FirebaseMP.selectedRankType).ContinueWithOnMainThread(task =>
        {
            if (!gameObject.activeSelf)
                return;

            try
            {
                if (task.Result != null)
                {
                    foreach (var item in FirebaseMP.myArena.aMembers)
                    {
                        if (item == null || String.IsNullOrEmpty(item.userId))
                        {
                            Debug.Log("???countMatch:" + countMatch);
                            // countMatch resets only in OnEnable, so all Match calls during one
                            // visit share the five retries.
                            if (countMatch < 5)
                            {
                                countMatch++;
                                Match();
                            } else
                            {
                                ConfigManager.ShowToast("Network Lag");
                                Debug.LogError("ERROR: CANNOT GET ARENA MEMBERS");
                            }
                            return;
                        }
                    }

                    if (isFirst && FirebaseMP.selectedRankType == ArenaRankType.solo)
                        TutorialManagerGUI.instance.HandleEvent(TutEventConGUI.Open_ArenaScreen);


                    // Rows are rebuilt only on the first load or when the member count grew. A
                    // smaller member count keeps the existing rows.
                    if (isFirst || listUser3 == null || listUser3.Length < FirebaseMP.myArena.aMembers.Count)
                    {
                        listUser2.CreateObj(FirebaseMP.myArena.aMembers.Count);
                        listUser3 = new CardUser[FirebaseMP.myArena.aMembers.Count];

                        
                        for (int i = 0; i < listUser3.Length; i++)
                        {
                            listUser3[i] = listUser2.listComponents[i].GetComponent<CardUser>();
                            // Captured copy of i, so each row's click passes its own card to
                            // OnUseItem.
                            int cardIndex = i;

                            // Row sizes use the rate clamped to 0..1, the same range the tables
                            // use.
                            float Rate = Mathf.Clamp(rateScreen, 0f, 1f);

                            listUser3[i].baseUser.rectTransform.sizeDelta = new Vector2(221f * Rate + 890f, listUser3[i].baseUser.rectTransform.sizeDelta.y);
                            listUser3[i].listDebuff.localPosition = new Vector3(145f * Rate, listUser3[i].listDebuff.localPosition.y, listUser3[i].listDebuff.localPosition.z);
                            listUser3[i].rankPointUser.rectTransform.localPosition = new Vector3(194f * Rate + 275f, listUser3[i].rankPointUser.rectTransform.localPosition.y, listUser3[i].rankPointUser.rectTransform.localPosition.z);
                            listUser3[i].lineObj.rectTransform.sizeDelta = new Vector2(300f * Rate + 756f, listUser3[i].lineObj.rectTransform.sizeDelta.y);
                            listUser3[i].boderObj.rectTransform.sizeDelta = new Vector2(221f * Rate + 891f, listUser3[i].boderObj.rectTransform.sizeDelta.y);
                            listUser3[i].hideObj.sizeDelta = new Vector2(221f * Rate + 891f, listUser3[i].hideObj.sizeDelta.y);

                            // Clicking a row spends the pending item on that player. OnUseItem
                            // returns at once if no item is pending.
                            listUser3[i].baseUser.GetComponent<Button>().onClick.AddListener(() => 
                            {
                                OnUseItem(listUser3[cardIndex]);
                            });
                        }
                        PopUpLoading.instance.gameObject.SetActive(false);

                        // ReloadStage sets rankStage before the prep check below. On a move from
                        // prep to going, it also calls Match again.
                        ReloadStage();
                        if (rankStage == (int)ArenaState.prep)
                        {
                            // During prep, every boss in the save gets full solo and team arena
                            // health.
                            for (int i = 0; i < ConfigManager.DATA_GAMESAVE["bosses"].Count; i++)
                            {
                                ConfigManager.DATA_GAMESAVE["bosses"][i]["arena"] ["healthSolo"] = 1;
                                ConfigManager.DATA_GAMESAVE["bosses"][i]["arena"]["healthTeam"] = 1;
                            }
                        }
                    }
                    Debug.Log("??? RenderLists User" + FirebaseMP.myArena.aMembers.Count);
                    RenderLists(task.Result);

                    // Only the first load scrolls the list to the player's row, after a short
                    // delay.
                    if (isFirst)
                        StartCoroutine(DelayScroll());

                    isFirst = false;

                    // A changed arena id zeroes this rank type's saved item counts before the new
                    // id is stored.
                    if (ConfigManager.DATA_GAMESAVE["arena"][FirebaseMP.selectedRankType.ToString()]["arenaId"].ToString() != FirebaseMP.myArena.arenaId)
                        ClearInventory();

                    ConfigManager.DATA_GAMESAVE["arena"][FirebaseMP.selectedRankType.ToString()]["arenaId"] = FirebaseMP.myArena.arenaId;

                    ConfigManager.SaveGame();
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }
        });
    }

    /// <summary>
    /// Waits 0.3 seconds, then scrolls the member list to the player's row. Rows 0 to 2 scroll to
    /// the top, the last three to the bottom, and the others to (Length - i - 3)/(Length - 5). With
    /// 20 rows and the player at 10, that is 7/15, about 0.47.
    /// </summary>
    IEnumerator DelayScroll()
    {
        yield return new WaitForSeconds(0.3f);
        for (int i = 0; i < listUser3.Length; i++)
        {
            if (listUser3[i].idAccount == FirebaseMP.myUser.userId)
            {
                if (i < 3)
                {
                    tableUser.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
                }
                else if (i > listUser3.Length - 4)
                {
                    tableUser.GetComponent<ScrollRect>().verticalNormalizedPosition = 0;
                } else
                {
                    tableUser.GetComponent<ScrollRect>().verticalNormalizedPosition = (float)(listUser3.Length - i - 3) / (listUser3.Length - 5);
                }
            }
        }
    }

    /// <summary>
    /// Sets every item count in invData to 0 and redraws the item cards.
    /// </summary>
    void ClearInventory()
    {
        for (int i = 0; i < invData.Count; i++)
        {
            invData[i] = 0;
        }
        LoadAmountItem();
    }

    /// <summary>
    /// Moves every row under table 2 in order, then calls each table's RenderList with its list and
    /// the number of members already handled. With lists of 5 and 8, the second table starts at 5
    /// and the third at 13. Null lists are skipped and do not advance the offset. Finally it marks
    /// the local player's row and stores it in myCardUser.
    /// </summary>
    public void RenderLists(List<ArenaMember>[] listsData) {
        
        if (listUser3 == null)
            return;

        for (int i = 0; i < listUser3.Length; i++)
        {
            listUser3[i].transform.SetParent(tableListUsers[2].transform);
            listUser3[i].transform.SetAsLastSibling();
        }

        int totalMember = 0;
        for (int i = 0; i < listsData.Length; i++)
		{
            if (listsData[i] != null)
            {
                tableListUsers[i].RenderList(listsData[i], totalMember);
                totalMember += listsData[i].Count;
            }
        }

        for (int i = 0; i < listUser3.Length; i++)
        {

            if (listUser3[i].idAccount == FirebaseMP.myUser.userId)
            {
                listUser3[i].lineBoder.gameObject.SetActive(true);
                listUser3[i].baseUser.color = new Color(109f / 255f, 209f / 255f, 1f, 1);
                myCardUser = listUser3[i];
            }
            else
            {
                listUser3[i].lineBoder.gameObject.SetActive(false);
                listUser3[i].baseUser.color = new Color(97f / 255f, 119f / 255f, 140f / 255f, 0.1f);
            }
        }
    }

    /// <summary>
    /// Refresh entry point while the screen is active: reloads the members and redraws the active
    /// buffs.
    /// </summary>
    public void OnUpdate()
    {
        if (!gameObject.activeSelf)
            return;

        Match();
        RenderListItemBuff();
    }

    /// <summary>
    /// Resets every buff slot to the default icon, then fills one slot per positive buff of the
    /// local member, in dictionary order. spirit shows its remaining uses out of 3. Other buffs
    /// with an end time show whole minutes left and a fill of seconds left over the config
    /// duration, so 15 of 30 minutes gives 900/1800 = 0.5. Expired buffs keep their icon but show
    /// no text or fill.
    /// </summary>
    public void RenderListItemBuff()
    {
        Dictionary<string, ArenaBuff> listBuff = FirebaseMP.GetMyArenaMember().positiveBuffs;

        for (int i = 0; i < listItemBuff.Length; i++)
        {
            listItemBuff[i].sprite = defautItemBuff;
            timeListItemBuff[i].text = string.Empty;
            countdownItemDebuff[i].fillAmount = 0;
        }

        if (listBuff != null)
        {
            int icon = 0;
            foreach (var item in listBuff)
            {
                Debug.Log("??Buff" + item.Key);
                listItemBuff[icon].sprite = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/" + item.Key);

                if (listBuff[item.Key].endTime != default(DateTime))
                {
                    if (item.Key == "spirit")
                    {
                        timeListItemBuff[icon].text = listBuff[item.Key].timesLeft + "/3";
                    } else
                    {
                        TimeSpan timeDown = listBuff[item.Key].endTime - FirebaseMP.GetServerTime();
                        if (timeDown.TotalSeconds >= 0)
                        {
                            timeListItemBuff[icon].text = (int)timeDown.TotalMinutes + "m";
                            if (ConfigManager.CONFIG_Equips["arena"].ContainsKey(item.Key) && ConfigManager.CONFIG_Equips["arena"][item.Key]["duration"].ToInt() != 0)
                            {
                                countdownItemDebuff[icon].fillAmount = (float)timeDown.TotalSeconds / (ConfigManager.CONFIG_Equips["arena"][item.Key]["duration"].ToInt() * 60);
                            }
                        }
                    }
                }
                icon++;
            }
        }
    }
    /// <summary>
    /// Leaves the screen and warns the player that the account was used elsewhere.
    /// </summary>
    public void OnLogKicked()
    {
        TopBar.instance.BackForm();
        PopUpWarning.instance.Show("Report Compromised Account",
            "It looks like someone else might be using your account.", 0, true);
    }

    /// <summary>
    /// Shows the loading overlay while the arena end is processed. OnFinishArena hides it.
    /// </summary>
    public void OnClientFinishArena()
    {
        PopUpLoading.instance.gameObject.SetActive(true);
    }

    /// <summary>
    /// Leaves the screen if it is open, works out which rank's rewards apply, grants them, shows
    /// the season-end popup and claims the reward on FirebaseMP. reward 0 uses the rank index one
    /// below the current one and column 2. reward 2 uses one above and column 0. Any other value
    /// uses the current rank and column 1.
    /// </summary>
    public void OnFinishArena(int reward, int oldRank, bool isExpired)
    {
        if (instance.gameObject.activeSelf)
            TopBar.instance.BackForm();

        PopUpLoading.instance.gameObject.SetActive(false);
        int[] oldRankID = FirebaseMP.GetRankIndex(oldRank);
        int[] newRankID, currentRankID;
        string rankTypeString;
        if (FirebaseMP.selectedRankType == ArenaRankType.solo)
        {
            newRankID = FirebaseMP.GetRankIndex(FirebaseMP.myUser.soloStats.rank);
            currentRankID = FirebaseMP.GetRankIndex(FirebaseMP.myUser.soloStats.rank);
            rankTypeString = "Solo";

            if (reward == 0)
            {
                newRankID = FirebaseMP.GetRankIndex(FirebaseMP.myUser.soloStats.rank - 1);
            } else if (reward == 2)
            {
                newRankID = FirebaseMP.GetRankIndex(FirebaseMP.myUser.soloStats.rank + 1);
            }
        } else
        {
            newRankID = FirebaseMP.GetRankIndex(FirebaseMP.myUser.teamStats.rank);
            currentRankID = FirebaseMP.GetRankIndex(FirebaseMP.myUser.teamStats.rank);
            rankTypeString = "Team";

            if (reward == 0)
            {
                newRankID = FirebaseMP.GetRankIndex(FirebaseMP.myUser.teamStats.rank - 1);
            } else if (reward == 2)
            {
                newRankID = FirebaseMP.GetRankIndex(FirebaseMP.myUser.teamStats.rank + 1);
            }
        }
        JsonData inventoryReward = JsonMapper.ToObject("[]");
        // Each key in the rank's reward block must be a CurrencyType name, because Enum.Parse
        // throws on any other key. Only entries with a quantity above 0 are listed and granted.
        for (int i = 0; i < ConfigManager.CONFIG_Arena["rank"][newRankID[0]][rankTypeString][newRankID[1]].Count; i++)
        {
            int quantity = 0;
            JsonData rewardItem = new JsonData();
            rewardItem["icon"] = ConfigManager.CONFIG_Arena["rank"][newRankID[0]][rankTypeString][newRankID[1]].GetKeyByIndex(i);
            Debug.Log("????" + newRankID[0] + "-" + newRankID[1]);
            if (reward == 0) {
                quantity = ConfigManager.CONFIG_Arena["rank"][newRankID[0]][rankTypeString][newRankID[1]][i][2].ToInt();
                rewardItem["value"] = "x" + quantity;
            } else if (reward == 2)
            {
                quantity = ConfigManager.CONFIG_Arena["rank"][newRankID[0]][rankTypeString][newRankID[1]][i][0].ToInt();
                rewardItem["value"] = "x" + quantity;
            } else
            {
                quantity = ConfigManager.CONFIG_Arena["rank"][newRankID[0]][rankTypeString][newRankID[1]][i][1].ToInt();
                rewardItem["value"] = "x" + quantity;
            }
            if (quantity > 0) {
                inventoryReward.Add(rewardItem);
                CurrencyType currencyType = (CurrencyType)Enum.Parse(typeof(CurrencyType), ConfigManager.CONFIG_Arena["rank"][newRankID[0]][rankTypeString][newRankID[1]].GetKeyByIndex(i));
                ConfigManager.AddCurrency(currencyType, quantity, true, ItemSource.ArenaSeason);
            }
        }
        // The popup shows the old rank's name and sprite key next to the current rank's name and
        // sprite key. The sprite keys are built the same way as the rank image in OnEnable.
        string nameRank = ConfigManager.CONFIG_Arena["rank"].GetKeyByIndex(oldRankID[0]) + " " + (oldRankID[1] + 1).ToRoman();
        PopUpCongratulationArenaEnd.instance.Show(inventoryReward, nameRank, ConfigManager.CONFIG_Arena["rank"].GetKeyByIndex(oldRankID[0]) + oldRankID[1], FirebaseMP.GetCurrentArenaStats().GetRankName(), ConfigManager.CONFIG_Arena["rank"].GetKeyByIndex(currentRankID[0]) + currentRankID[1], reward, 0, isExpired: isExpired);
        TopBar.instance.RefreshResource();

        FirebaseMP.ClaimReward(FirebaseMP.selectedRankType);
    }

    /// <summary>
    /// Spends the pending item on the clicked player, or on the local player when cardUser is null.
    /// It leaves targeting mode, shows loading and asks the arena to add the buff. On success the
    /// count drops by one, a log entry is added and the members reload; otherwise a warning shows.
    /// In both cases the counts and buffs are redrawn and the selection is cleared.
    /// </summary>
    public void OnUseItem(CardUser cardUser)
    {
        Debug.Log("???41_" + selectedItemId);
        if (String.IsNullOrEmpty(selectedItemId) || selectedItemId == " ")
            return;

        string idUser;
        if (cardUser != null)
        {
            idUser = cardUser.idAccount;
        } else
        {
            idUser = FirebaseMP.myUser.userId;
        }
        Debug.Log("???4 Click to User");
        PopUpLoading.instance.gameObject.SetActive(true);
        tableUser.transform.SetParent(tableRight.transform);
        twn_PositionArrow.enabled = false;
        // A row click comes from targeting mode, where OnSelectItem may have slid the left table
        // forward.
        if (cardUser != null)
            twn_TableLeftPopUpItem.PlayReverse();

        FirebaseMP.myArena.AddBuffToMember(idUser, selectedItemId).ContinueWithOnMainThread(task =>
        {
            if (task.Result)
            {
                Debug.Log("??Su dung Item" + selectedItemId);
                invData[selectedItemId] = invData[selectedItemId].ToInt() - 1;
                FirebaseMP.myArena.AddLog(selectedItemId, FirebaseMP.myUser.userId, idUser, 0);
                Match();
            } else
            {
                PopUpWarning.instance.Show("Duplicate Item", "You can't use this item at this time.", 0, true);
            }

            LoadAmountItem();
            RenderListItemBuff();
            selectedItemId = null;
            PopUpLoading.instance.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Starts using an item, but is ignored during prep and when the item's count is 0. The config
    /// target chooses the path: self spends the item at once through OnUseItem(null), and other
    /// stores the id and waits for a row click. currentPos places a trap at the player's position
    /// and costs one item only on success. Enum.Parse throws if the target is not an
    /// ArenaBuffTarget name.
    /// </summary>
    public void OnSelectItem(string idItem)
    {
        if (rankStage == (int)ArenaState.prep)
            return;

        Debug.Log("???1" + invData.GetIndexByKey(idItem) + "_" + idItem + "_" + invData[idItem].ToInt());
        if (invData[idItem].ToInt() > 0)
        {
            Debug.Log("???12");
            JsonData itemInfo = ConfigManager.CONFIG_Equips["arena"][idItem];
            ArenaBuffTarget arenaTarget = (ArenaBuffTarget)Enum.Parse(typeof(ArenaBuffTarget), itemInfo["target"].ToString());
            Debug.Log("???13" + itemInfo["target"].ToString() + "-" + arenaTarget.ToString());
            switch (arenaTarget)
            {
                case ArenaBuffTarget.self:
                    Debug.Log("???2 self" + idItem);
                    selectedItemId = idItem;
                    OnUseItem(null);
                    break;
                case ArenaBuffTarget.other:
                    Debug.Log("???2 other" + idItem);
                    selectedItemId = idItem;
                    // Enters targeting mode: the member table moves into the popup and the arrow
                    // tween runs. On screens below rate 1, the left table also slides out.
                    tableUser.transform.SetParent(tableRightPopUp.transform);
                    twn_PositionArrow.enabled = true;
                    if (rateScreen < 1f)
                        twn_TableLeftPopUpItem.PlayForward();

                    break;
                case ArenaBuffTarget.currentPos:
                    Debug.Log("???2 currentPos");
                    PopUpLoading.instance.gameObject.SetActive(true);
                    FirebaseMP.AddTrapToMyPos(idItem).ContinueWithOnMainThread(task =>
                    {
                        Debug.Log("???3 Use Trap");
                        if (task.Result)
                        {
                            invData[idItem] = invData[idItem].ToInt() - 1;
                            FirebaseMP.myArena.AddLog(idItem, FirebaseMP.myUser.userId, string.Empty, 0);
                        }
                        Match();
                        LoadAmountItem();
                        PopUpLoading.instance.gameObject.SetActive(false);
                    });
                    break;
            }

        }
    }

    /// <summary>
    /// Shows each item count as x followed by the number and disables cards with none left. invData
    /// is read by index, which matches the order of the item cards built in OnEnable.
    /// </summary>
    public void LoadAmountItem()
    {
        for (int i = 0; i < listMyItem.listComponents.Count; i++)
        {
            listMyItem.listComponents[i].GetComponent<CardCube>().amount.text = "x" + invData[i].ToInt();
            listMyItem.listComponents[i].GetComponent<CardCube>().button.interactable = invData[i].ToInt() > 0;
        }
    }

    /// <summary>
    /// Copies the arena's state into rankStage. When the state moves from prep to going, Match runs
    /// first to reload the members. It returns true in every case.
    /// </summary>
    public bool ReloadStage()
    {
        if (rankStage == (int)ArenaState.prep && FirebaseMP.myArena.GetState() == ArenaState.going)
            Match();

        rankStage = (int)FirebaseMP.myArena.GetState();
        return true;
    }

    /// <summary>
    /// Fills the revive popup from the clicked hero card, with the cost taken from the rank config
    /// for the current arena rank. diedObj and healthBar are taken from the clicked card itself, so
    /// the popup card refers to the list card's objects.
    /// </summary>
    public void OpenPopupRevive(CardHero cardHero)
    {
        TopBar.instance.lockObj.SetActive(true);
        reviveCost = FirebaseMP.flatRankConfig[FirebaseMP.GetCurrentArenaStats().rank].reviveCost;
        popUp_Revive.SetActive(true);
        txtReviveCost.text = reviveCost.ToString();
        cardHeroRevive.idCard = cardHero.idCard;
        cardHeroRevive.idHero = cardHero.idHero;
        cardHeroRevive.nameHero.text = ConfigManager.CONFIG_CHARACTERS[cardHero.idHero]["name"].ToString();
        cardHeroRevive.diedObj = cardHero.diedObj;
        cardHeroRevive.healthBar = cardHero.healthBar;
        cardHeroRevive.imageHero.sprite = ConfigManager.GetHeroSprite(cardHero.idHero, HeroSprite.Full);

        TutorialManagerGUI.OnFinishAction(TutorialActionGUI.ArenaSoloRevive);
    }

    public void ClosePopupRevive()
    {
        TopBar.instance.lockObj.SetActive(false);
        popUp_Revive.SetActive(false);
    }

    /// <summary>
    /// Revives the popup's hero for the selected mode if the player's gold covers reviveCost. It
    /// sets the hero's arena health to 1, plays the effect when that hero is the one shown,
    /// refreshes death states and charges the gold. Without enough gold, only a warning shows. The
    /// popup closes in both cases.
    /// </summary>
    public void ReviveHero()
    {
        if (ConfigManager.DATA_GAMESAVE["gold"].ToInt() >= reviveCost)
        {
            AnalyticManager.ReportEventParam("Arena_" + FirebaseMP.selectedRankType.ToString() + "_Revive", new string[] { "Rank", FirebaseMP.myArena.rank.ToString(), "StartTime", FirebaseMP.myArena.prepTime.ToString_yyyyMMddHHmmss(), "HeroID", cardHeroRevive.idHero });
            if (FirebaseMP.selectedRankType == ArenaRankType.solo)
            {
                ConfigManager.DATA_GAMESAVE["bosses"][cardHeroRevive.idHero]["arena"]["healthSolo"] = 1;
                if (cardHeroRevive.idHero == cardSolo.idHero)
                {
                    effectRevivedSolo.Play(true);
                }
            } else {
                ConfigManager.DATA_GAMESAVE["bosses"][cardHeroRevive.idHero]["arena"]["healthTeam"] = 1;
                if (cardHeroRevive.idCard < 3 && myTeam[cardHeroRevive.idCard].idHero == cardHeroRevive.idHero)
                {
                    if (rateScreen > 1f)
                    {
                        // The effect's x follows the team layout: slot spacing is
                        // 176+57*clamp(rate), and on wide screens the teamObj shift from OnEnable
                        // is added. At rate 1, slot 1 sits at -810+233 = -577.
                        effectRevivedTeam.transform.localPosition = new Vector3(-810f - 90f * (rateScreen - 1f) / 0.876f + (176f + 57f * Mathf.Clamp(rateScreen, 0f, 1f)) * cardHeroRevive.idCard, effectRevivedTeam.transform.localPosition.y, effectRevivedTeam.transform.localPosition.z);
                    }
                    else
                    {
                        // At rate 0, slot 1 sits at -629+176 = -453.
                        effectRevivedTeam.transform.localPosition = new Vector3(-629f - 181f * Mathf.Clamp(rateScreen, 0f, 1f) + (176f + 57f * Mathf.Clamp(rateScreen, 0f, 1f)) * cardHeroRevive.idCard, effectRevivedTeam.transform.localPosition.y, effectRevivedTeam.transform.localPosition.z);
                    }
                        

                    
                    effectRevivedTeam.Play(true);
                }
            }

            CountdownDie();
            ConfigManager.AddCurrency(CurrencyType.gold, -reviveCost, true, ItemSource.ArenaRevive);
            TopBar.instance.RefreshResource();
        }
        else
        {
            PopUpWarning.instance.Show("Not enough gold", "You don't have enough gold for this action!", 0, true);
        }
        TopBar.instance.lockObj.SetActive(false);
        popUp_Revive.SetActive(false);
    }

    /// <summary>
    /// Destroys the member rows and clears listUser3. The next Match then rebuilds them, and the
    /// timer loop's highlight pass skips until it does.
    /// </summary>
    public override void Close()
    {
        base.Close();
        listUser2.DestroyAll();
        listUser3 = null;
    }
}
