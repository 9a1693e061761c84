/*
 * Drives the hero list screen: it sorts the hero ids, builds one card per hero, and fills a detail
 * panel for the selected hero, including its awakened form and the fragment cost to unlock it.
 * OnEnable resets the sort state and calls SortListHero. SortListHero asks AddListHero to split
 * the chosen pre-sorted id list into unlocked and locked ids, then ShowHeroCards fills the cards:
 * unlocked heroes first, then locked ones. After that, ShowHeroActive restores the selection. The
 * card buttons, the form toggles and AwakeHero all read and write the shared idCardActive and
 * idHeroActive, as well as the save data in ConfigManager.DATA_GAMESAVE.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FormHero : FormBase2 {
    static FormHero _instance;
    /// <summary>
    /// Lazily finds the first FormHero in the loaded scenes and caches it, so the screen can be
    /// reached before any other code has set the field.
    /// </summary>
    public static FormHero instance {
		get {
            if (_instance == null) {
				_instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<FormHero>()[0];
            }
            return _instance;
        }
    }

    /// <summary>
    /// Animated preview that shows whichever hero id is currently selected, in its normal or its
    /// awakened form.
    /// </summary>
    public Hero2DAnim h2a;
    /// <summary>
    /// Index into cardHero of the highlighted card. ShowHeroActive clears the highlight on this
    /// index before moving it, so the value must stay within the current card array.
    /// </summary>
    public int idCardActive;
    public string idHeroActive;
    public Text nameHero;
    public Image imageEmblem;

    public Button buttonUpgrade;
    /// <summary>
    /// Six stat bars, in this order: Attack, Defense, Range, Combo_Skills, Area_Control,
    /// Control_Difficulty. Each bar's width is the config value times 45.
    /// </summary>
    public Image[] pointInfoCore;
    public Text introduceHero;

    public Vector3 posCenterHex;
    public float distanceHex;
    public GameObject[] imagePoint;

    public Text textUnlockAwake;
    public Text textAmountFragAwake;
    public Image imgFragAwake;

    public Text textNameNormalForm;
    public Text textNameAwakeForm;
    public RectTransform btnAwakeForm;
    public RectTransform btnNormalForm;
    public GameObject awakeObj;
    public Button btnAwake;

    public Image sortRareBase;
    public Image sortPowerBase;
    public Image sortRareArrow;
    public Image sortPowerArrow;
    public Text sortRareText;
    public Text sortPowerText;
    /// <summary>
    /// 0 sorts by rarity; any other value sorts by power.
    /// </summary>
    public int indexSort;
    public bool isSortDown;
    public bool isOpenSortTab;

    public GameObject tableInfo;

    public RectTransform listHeroScroll;
    public FactoryObject factoryHero;
    public CardHero[] cardHero;
    public CardCube[] infoSkill;
    public TweenAlpha[] listTweenAlpha;
    public TweenPosition[] listTweenPosition;
    /// <summary>
    /// Ids of unlocked and locked heroes, rebuilt by AddListHero on every sort. Unlocked cards fill
    /// the front of cardHero and locked cards follow them.
    /// </summary>
    public List<string> listHeroUnlock;
    public List<string> listHeroLock;
    /// <summary>
    /// True until the first SortListHero after enabling. While it is true, the card objects and the
    /// cardHero array are created fresh, and the previous selection is not looked up.
    /// </summary>
    public bool isFrist;
    
    void OnEnable() {
        // Maps the aspect ratio so that 4:3 gives 0 and about 1.77 gives 1. For example, a 16:9
        // screen gives (1.778 - 1.33) / 0.44 ≈ 1.02, so the form names are shown. The 0.6 cutoff
        // corresponds to an aspect ratio of about 1.594.
        float ratio = (((float)Screen.width / (float)Screen.height) - 1.33f) / 0.44f;
        textNameNormalForm.gameObject.SetActive(ratio > 0.6f);
        textNameAwakeForm.gameObject.SetActive(ratio > 0.6f);
        for (int i = 0; i < listTweenAlpha.Length; i++) {
            listTweenAlpha[i].PlayFromStart();
        }
        for (int i = 0; i < listTweenPosition.Length; i++) {
            listTweenPosition[i].PlayFromStart();
        }
        AnalyticManager.SetScreen(ScreenName.Heroes);
        // Replaces the save's newHeroUnlock entry with an empty JSON array whenever the screen
        // opens.
        ConfigManager.DATA_GAMESAVE["newHeroUnlock"] = LitJson.JsonMapper.ToObject("[]");
        isFrist = true;
        // These values are set just before SortListHero(0). Because that call toggles the
        // direction when the index is unchanged, the first view is actually rarity ascending
        // (isSortDown ends up false).
        indexSort = 0;
        isSortDown = true;
        if (isOpenSortTab) OpenSortTab();

        SortListHero(indexSort);

        TutorialManagerGUI.OnFinishAction(TutorialActionGUI.OpenScreenHero);
        TutorialManagerGUI.OnFinishAction(TutorialActionGUI.OpenScreenHero_emblem);   
    }

    /// <summary>
    /// Toggles the visibility of both sort buttons together and keeps isOpenSortTab in step with
    /// them.
    /// </summary>
    public void OpenSortTab() {
        if (!isOpenSortTab){
            sortRareBase.gameObject.SetActive(true);
            sortPowerBase.gameObject.SetActive(true);
            isOpenSortTab = true;
        } else {
            sortRareBase.gameObject.SetActive(false);
            sortPowerBase.gameObject.SetActive(false);
            isOpenSortTab = false;
        }
    }

    public void SortListHero(int idSort) {
        string idHeroLast = string.Empty;
        // The id of the current card is captured before the lists are rebuilt, so the same hero
        // stays selected after re-sorting even though its card index changes.
        if (!isFrist) idHeroLast = cardHero[idCardActive].idHero;
        // Clicking the active sort again flips its direction. Switching to the other sort keeps
        // the current direction.
        if (idSort == indexSort) isSortDown = !isSortDown;
        indexSort = idSort;

        if (isSortDown) {
            // A y scale of -1 flips the arrow images vertically to show descending order.
            sortRareArrow.transform.localScale = new Vector3(1, -1, 1);
            sortPowerArrow.transform.localScale = new Vector3(1, -1, 1);
        } else {
            sortRareArrow.transform.localScale = new Vector3(1, 1, 1);
            sortPowerArrow.transform.localScale = new Vector3(1, 1, 1);
        }

        // The active sort gets a grey base with a white arrow and label, and the inactive one gets
        // the reverse.
        if(indexSort == 0) {
            sortRareBase.color = new Color(0.45f, 0.45f, 0.45f, 0.6f);
            sortRareArrow.color = new Color(1f, 1f, 1f);
            sortRareText.color = new Color(1f, 1f, 1f);

            sortPowerBase.color = new Color(1f, 1f, 1f, 0.6f);
            sortPowerArrow.color = new Color(0.45f, 0.45f, 0.45f);
            sortPowerText.color = new Color(0.45f, 0.45f, 0.45f);
        } else {
            sortRareBase.color = new Color(1f, 1f, 1f, 0.6f);
            sortRareArrow.color = new Color(0.45f, 0.45f, 0.45f);
            sortRareText.color = new Color(0.45f, 0.45f, 0.45f);

            sortPowerBase.color = new Color(0.45f, 0.45f, 0.45f, 0.6f);
            sortPowerArrow.color = new Color(1f, 1f, 1f);
            sortPowerText.color = new Color(1f, 1f, 1f);
        }

        if (idSort == 0) {
            if (isSortDown) AddListHero(GUIManager2.listHerosRareDown);
            else AddListHero(GUIManager2.listHerosRareUp);
        } else {
            if (isSortDown) AddListHero(GUIManager2.listHerosPowerDown);
            else AddListHero(GUIManager2.listHerosPowerUp);
        }
        
        // Only the first pass creates card objects through the factory, sized to unlocked plus
        // locked. Later sorts reuse the same card count.
        if (isFrist) {
            factoryHero.CreateObj(listHeroUnlock.Count + listHeroLock.Count);
            cardHero = new CardHero[listHeroUnlock.Count + listHeroLock.Count];
        }
        ShowHeroCards(0, listHeroUnlock, true);
        ShowHeroCards(listHeroUnlock.Count, listHeroLock, false);

        int idLastHero = 0;
        if (!isFrist) {
            // If the previous hero id is not found, the index stays 0 and the first card is
            // selected.
            for (int i = 0; i < cardHero.Length; i++) {
                if(cardHero[i].idHero == idHeroLast) idLastHero = i;
            }
        } else {
            isFrist = false;
        }
        // On the first pass idLastHero is 0, so the first card (the first unlocked hero, if there
        // is one) becomes active.
        ShowHeroActive(cardHero[idLastHero]);
    }

    /// <summary>
    /// Splits the ids by the save's bosses[id].unlocked flag and keeps the order of the given list
    /// inside each group.
    /// </summary>
    public void AddListHero(List<string> listHero) {
        listHeroLock = new List<string>();
        listHeroUnlock = new List<string>();
        for (int i = 0; i < listHero.Count; i++) {
            if (!ConfigManager.DATA_GAMESAVE["bosses"][listHero[i]]["unlocked"].ToBool())
                listHeroLock.Add(listHero[i]);
            else
                listHeroUnlock.Add(listHero[i]);
        }
    }

    /// <summary>
    /// Fills cards idStart to idStart + count - 1 from the factory's components. Locked heroes have
    /// their saved exp reset to 0 before their card is filled.
    /// </summary>
    public void ShowHeroCards(int idStart, List<string> listHero, bool isUnlock) {
        for (int i = 0; i < listHero.Count; i++) {
            if (!isUnlock) ConfigManager.DATA_GAMESAVE["bosses"][listHero[i]]["exp"] = 0;

            cardHero[idStart + i] = factoryHero.listComponents[idStart + i].GetComponent<CardHero>();
            cardHero[idStart + i].idCard = idStart + i;
            cardHero[idStart + i].idHero = listHero[i];
            // awakenTo links a hero to its awakened id and awakenFrom links back to the base id.
            // An empty string marks that no link exists.
            if (ConfigManager.CONFIG_CHARACTERS[listHero[i]].ContainsKey("awakenTo")) {
                cardHero[idStart + i].awakenedObject.SetActive(true);
                cardHero[idStart + i].idHeroAwake = ConfigManager.CONFIG_CHARACTERS[listHero[i]]["awakenTo"].ToString();
            } else {
                cardHero[idStart + i].awakenedObject.SetActive(false);
                cardHero[idStart + i].idHeroAwake = string.Empty;
            }
            if (ConfigManager.CONFIG_CHARACTERS[listHero[i]].ContainsKey("awakenFrom"))
                cardHero[idStart + i].idHeroNormal = ConfigManager.CONFIG_CHARACTERS[listHero[i]]["awakenFrom"].ToString();
            else
                cardHero[idStart + i].idHeroNormal = string.Empty;

            cardHero[idStart + i].background.sprite = Resources.Load<Sprite>("Prefabs/GUI2/HeroRare/" + ConfigManager.CONFIG_CHARACTERS[listHero[i]]["rare"].ToString());
            cardHero[idStart + i].frame.sprite = Resources.Load<Sprite>("Prefabs/GUI2/HeroRare/" + ConfigManager.CONFIG_CHARACTERS[listHero[i]]["rare"].ToString() + "Frame");
            cardHero[idStart + i].imageHero.sprite = ConfigManager.GetHeroSprite(listHero[i], HeroSprite.Portrait);
            cardHero[idStart + i].lockObject.SetActive(!isUnlock);
            cardHero[idStart + i].openObject.SetActive(isUnlock);
            cardHero[idStart + i].classHero.sprite = Resources.Load<Sprite>("Prefabs/GUI2/HeroClass/" + ConfigManager.CONFIG_CHARACTERS[listHero[i]]["type"].ToInt());
            cardHero[idStart + i].powerUp.text = HeroStats.GetPlayerHeroStats(listHero[i]).powerRating + string.Empty;
            // Staggers the fade and slide animations by 0.03 s per card index. For example, card
            // 10 starts 0.3 s after card 0.
            cardHero[idStart + i].tweenAlpha.delay = (idStart + i) * 0.03f;
            cardHero[idStart + i].tweenAlpha.PlayFromStart();
            cardHero[idStart + i].tweenPosition.delay = (idStart + i) * 0.03f;
            cardHero[idStart + i].tweenPosition.PlayFromStart();
            // The star strip is 40 px per hero level and 48 px tall. For example, level 3 gives a
            // width of 120.
            cardHero[idStart + i].star.rectTransform.sizeDelta = new Vector2(40 * ConfigManager.GetHeroLevel(listHero[i]), 48f);
            
            // Copies the card into a local variable so each lambda captures its own card and not
            // the shared loop index.
            CardHero card = cardHero[idStart + i];
            // Clearing listeners first stops handlers from piling up, since the same card objects
            // are refilled on every sort.
            cardHero[idStart + i].button.onClick.RemoveAllListeners();
            cardHero[idStart + i].button.onClick.AddListener(() => ShowHeroActive(card));
            // The attention icon shows when the level that the stored exp would reach is higher
            // than the hero's current level.
            if ((int)ConfigManager.GetHeroLevelByExp(listHero[i]) > ConfigManager.GetHeroLevel(listHero[i])) {
                cardHero[idStart + i].icon_Attention.SetActive(true);
            } else {
                cardHero[idStart + i].icon_Attention.SetActive(false);
            }
        }
    }

    public void ShowHeroActive(CardHero card) {
        string idHero = cardHero[card.idCard].idHero;

        // Moves the highlight from the previous card to this one, then records both the card index
        // and the hero id as the shared selection.
        cardHero[idCardActive].activeObj.SetActive(false);
        cardHero[card.idCard].activeObj.SetActive(true);
        idCardActive = card.idCard;
        idHeroActive = idHero;

        h2a.Show(idHero, true);

        // An empty emblem string hides the image. Otherwise the string is parsed as an integer
        // that names the emblem sprite.
        if (ConfigManager.DATA_GAMESAVE["bosses"][idHero]["emblem"].ToString() != string.Empty) {
            imageEmblem.enabled = true;
            int emblemID = int.Parse(ConfigManager.DATA_GAMESAVE["bosses"][idHero]["emblem"].ToString());
            imageEmblem.sprite = Resources.Load<Sprite>("Prefabs/GUI/Equip/Emblem/FormHero/" + emblemID);
        } else {
            imageEmblem.enabled = false;
        }

        // OpenHeroNormal hides btnAwake, so the GokuMasterDark check below must run after it to be
        // able to show the unlock button again.
        OpenHeroNormal();

        awakeObj.SetActive(!string.IsNullOrEmpty(card.idHeroAwake));

        // GokuMasterDark is unlocked from this screen with its own fragments. The button shows the
        // count held out of the count needed, and it stays hidden once the hero is unlocked.
        if (idHeroActive == "GokuMasterDark") {
            int amountHas = ConfigManager.DATA_GAMESAVE["inventory"]["misc"]["heroFrag_GokuMasterDark"].ToInt();
            int amountAwake = ConfigManager.CONFIG_CHARACTERS[idHeroActive]["unlockFrags"].ToInt();

            if (ConfigManager.DATA_GAMESAVE["bosses"]["GokuMasterDark"]["unlocked"].ToBool()) {
                btnAwake.gameObject.SetActive(false);
            } else {
                textAmountFragAwake.text = amountHas + "/" + amountAwake;
                textUnlockAwake.text = "UNLOCK";
                imgFragAwake.sprite = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/heroFrag_GokuMasterDark");
                btnAwake.interactable = true;
                btnAwake.gameObject.SetActive(true);
            }
        } else {
            btnAwake.gameObject.SetActive(false);
        }
        
        // Fills one skill panel per infoSkill entry from the config keys skill_1, skill_2 and so
        // on.
        buttonUpgrade.interactable = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["unlocked"].ToBool();
        for (int i = 0; i < infoSkill.Length; i++) {
            infoSkill[i].nameFather.text = ConfigManager.CONFIG_CHARACTERS[idHeroActive]["skill_" + (i + 1)]["nameSkill"].ToString();
            infoSkill[i].nameCube.text = ConfigManager.CONFIG_CHARACTERS[idHeroActive]["skill_" + (i + 1)]["nameSkill"].ToString();
            infoSkill[i].info.text = ConfigManager.CONFIG_CHARACTERS[idHeroActive]["skill_" + (i + 1)]["info"].ToString();
        }
    }

    /// <summary>
    /// Enlarges the awakened-form tab to 1.2 and fills the preview, name, intro and stat bars from
    /// the awakenTo hero. The button is interactable only while that hero is still locked. btnAwake
    /// is shown at the end even when the active hero has no awakenTo entry.
    /// </summary>
    public void OpenHeroAwake() {
        btnAwakeForm.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        btnNormalForm.localScale = Vector3.one;

        if (ConfigManager.CONFIG_CHARACTERS[idHeroActive].ContainsKey("awakenTo")) {
            string idHero = ConfigManager.CONFIG_CHARACTERS[idHeroActive]["awakenTo"].ToString();

            h2a.Show(idHero, true);
            int amountHas = ConfigManager.DATA_GAMESAVE["inventory"]["misc"]["heroFrag_GokuMaster"].ToInt();
            int amountAwake = ConfigManager.CONFIG_CHARACTERS[idHero]["unlockFrags"].ToInt();
            
            textAmountFragAwake.text = amountHas + "/" + amountAwake;
            textUnlockAwake.text = "AWAKE";
            imgFragAwake.sprite = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/heroFrag_GokuMaster");
            btnAwake.interactable = !ConfigManager.DATA_GAMESAVE["bosses"][idHero]["unlocked"].ToBool();
            nameHero.text = ConfigManager.CONFIG_CHARACTERS[idHero]["name"].ToString();
            introduceHero.text = ConfigManager.CONFIG_CHARACTERS[idHero]["introDesc"].ToString();
            pointInfoCore[0].rectTransform.sizeDelta = new Vector2(ConfigManager.CONFIG_CHARACTERS[idHero]["Attack"].ToFloat() * 45f, pointInfoCore[0].rectTransform.sizeDelta.y);
            pointInfoCore[1].rectTransform.sizeDelta = new Vector2(ConfigManager.CONFIG_CHARACTERS[idHero]["Defense"].ToFloat() * 45f, pointInfoCore[1].rectTransform.sizeDelta.y);
            pointInfoCore[2].rectTransform.sizeDelta = new Vector2(ConfigManager.CONFIG_CHARACTERS[idHero]["Range"].ToFloat() * 45f, pointInfoCore[2].rectTransform.sizeDelta.y);
            pointInfoCore[3].rectTransform.sizeDelta = new Vector2(ConfigManager.CONFIG_CHARACTERS[idHero]["Combo_Skills"].ToFloat() * 45f, pointInfoCore[3].rectTransform.sizeDelta.y);
            pointInfoCore[4].rectTransform.sizeDelta = new Vector2(ConfigManager.CONFIG_CHARACTERS[idHero]["Area_Control"].ToFloat() * 45f, pointInfoCore[4].rectTransform.sizeDelta.y);
            pointInfoCore[5].rectTransform.sizeDelta = new Vector2(ConfigManager.CONFIG_CHARACTERS[idHero]["Control_Difficulty"].ToFloat() * 45f, pointInfoCore[5].rectTransform.sizeDelta.y);
        }

        btnAwake.gameObject.SetActive(true);
    }

    /// <summary>
    /// Switches the tab highlight back to the normal form and refills the panel from idHeroActive.
    /// Each stat bar is the value times 45; for example, Attack 4 gives 180 px, and each bar keeps
    /// its current height.
    /// </summary>
    public void OpenHeroNormal() {
        btnAwakeForm.localScale = Vector3.one;
        btnNormalForm.localScale = new Vector3(1.2f, 1.2f, 1.2f);

        h2a.Show(idHeroActive, true);
        btnAwake.gameObject.SetActive(false);
        nameHero.text = ConfigManager.CONFIG_CHARACTERS[idHeroActive]["name"].ToString();
        introduceHero.text = ConfigManager.CONFIG_CHARACTERS[idHeroActive]["introDesc"].ToString();
        pointInfoCore[0].rectTransform.sizeDelta = new Vector2(ConfigManager.CONFIG_CHARACTERS[idHeroActive]["Attack"].ToFloat() * 45f, pointInfoCore[0].rectTransform.sizeDelta.y);
        pointInfoCore[1].rectTransform.sizeDelta = new Vector2(ConfigManager.CONFIG_CHARACTERS[idHeroActive]["Defense"].ToFloat() * 45f, pointInfoCore[1].rectTransform.sizeDelta.y);
        pointInfoCore[2].rectTransform.sizeDelta = new Vector2(ConfigManager.CONFIG_CHARACTERS[idHeroActive]["Range"].ToFloat() * 45f, pointInfoCore[2].rectTransform.sizeDelta.y);
        pointInfoCore[3].rectTransform.sizeDelta = new Vector2(ConfigManager.CONFIG_CHARACTERS[idHeroActive]["Combo_Skills"].ToFloat() * 45f, pointInfoCore[3].rectTransform.sizeDelta.y);
        pointInfoCore[4].rectTransform.sizeDelta = new Vector2(ConfigManager.CONFIG_CHARACTERS[idHeroActive]["Area_Control"].ToFloat() * 45f, pointInfoCore[4].rectTransform.sizeDelta.y);
        pointInfoCore[5].rectTransform.sizeDelta = new Vector2(ConfigManager.CONFIG_CHARACTERS[idHeroActive]["Control_Difficulty"].ToFloat() * 45f, pointInfoCore[5].rectTransform.sizeDelta.y);
    }

    /// <summary>
    /// The static field must be set before ChangeForm, because the upgrade form reads the hero id
    /// from it.
    /// </summary>
    public void OpenFormPowerUp() {
        FormUpdate.idHeroActive = idHeroActive;
        ChangeForm(FormUpdate.instance);
    }

    public void AwakeHero() {
        // Picks which fragment pool to check: GokuMasterDark uses its own, and every other
        // selection uses the GokuMaster pool.
        string idHero = idHeroActive == "GokuMasterDark" ? idHeroActive : "GokuMaster";
        int amountHas = ConfigManager.DATA_GAMESAVE["inventory"]["misc"]["heroFrag_" + idHero].ToInt();
        int amountAwake = ConfigManager.CONFIG_CHARACTERS[idHero]["unlockFrags"].ToInt();

        // If there are enough fragments, the unlockFrags cost is subtracted from the inventory and
        // the target's unlocked flag is set. The hero list is then refreshed and the top bar goes
        // back a form.
        if (amountHas >= amountAwake) {
            if (idHeroActive == "GokuMasterDark") {
                ConfigManager.DATA_GAMESAVE["inventory"]["misc"]["heroFrag_GokuMasterDark"] = ConfigManager.DATA_GAMESAVE["inventory"]["misc"]["heroFrag_GokuMasterDark"].ToInt() - ConfigManager.CONFIG_CHARACTERS[idHeroActive]["unlockFrags"].ToInt();
                ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["unlocked"] = true;
                GUIManager2.instance.RefreshListHero();
                TopBar.instance.BackForm();
                PopUpWarning.instance.Show("Congratulation", "Goku Master Dark is unlocked!");
            } else if (idHeroActive == "Goku") {     
                if (ConfigManager.DATA_GAMESAVE["bosses"]["Goku"]["unlocked"].ToBool()) {
                    string idHeroNew = ConfigManager.CONFIG_CHARACTERS[idHeroActive]["awakenTo"].ToString();
                    ConfigManager.DATA_GAMESAVE["inventory"]["misc"]["heroFrag_GokuMaster"] = ConfigManager.DATA_GAMESAVE["inventory"]["misc"]["heroFrag_GokuMaster"].ToInt() - ConfigManager.CONFIG_CHARACTERS[idHeroNew]["unlockFrags"].ToInt();
                    ConfigManager.DATA_GAMESAVE["bosses"][idHeroNew]["unlocked"] = true;
                    GUIManager2.instance.RefreshListHero();

                    // After Goku awakens, every reference to Goku in the team list, the solo arena
                    // slot and the arena hero list is rewritten to GokuMaster, so those slots
                    // point to the new hero.
                    for (int i = 0; i < ConfigManager.DATA_GAMESAVE["teamHeroes"].Count; i++) {
                        if (ConfigManager.DATA_GAMESAVE["teamHeroes"][i].ToString() == "Goku")
                            ConfigManager.DATA_GAMESAVE["teamHeroes"][i] = "GokuMaster";
                    }
                    if (ConfigManager.DATA_GAMESAVE["arena"]["heroSolo"].ToString() == "Goku")
                        ConfigManager.DATA_GAMESAVE["arena"]["heroSolo"] = "GokuMaster";
                    for (int i = 0; i < ConfigManager.DATA_GAMESAVE["arena"]["heroes"].Count; i++) {
                        if (ConfigManager.DATA_GAMESAVE["arena"]["heroes"][i].ToString() == "Goku")
                            ConfigManager.DATA_GAMESAVE["arena"]["heroes"][i] = "GokuMaster";
                    }
                    TopBar.instance.BackForm();
                    PopUpWarning.instance.Show("Congratulation", "Goku Master is unlocked!");
                } else {
                    PopUpWarning.instance.Show("ERROR", "Please unlock Goku to continue!");
                }
            } else {
                Debug.LogError("???Hero đặc biệt mới ?");
            }      
            // Runs after every branch that had enough fragments, including the case where Goku is
            // still locked and nothing changes.
            UserStats.SaveMyMostPlayedToLocal();
        } else {
            // When there are too few fragments, the warning shows the required count and its text
            // depends on which pool was checked.
            if (idHero == "GokuMaster") {
                PopUpWarning.instance.Show("NOT ENOUGH SOUL FRAGMENTS", "Dragon Master's soul has exploded into <color=yellow>" + amountAwake + "</color> pieces uppon his death.\nCollect all these soul fragments to resurrect him!");
            } else if (idHero == "GokuMasterDark") {
                PopUpWarning.instance.Show("NOT ENOUGH TX COMPONENT", "Collect <color=yellow>" + amountAwake + "</color> TX components to build your own TerroX!");
            }   
        }
    }

    /// <summary>
    /// Shows the info table together with the top bar's lock object. CloseTableInfo hides both, so
    /// the two calls are meant to be used as a pair.
    /// </summary>
    public void OpenTableInfo() {
        TopBar.instance.lockObj.SetActive(true);
        tableInfo.SetActive(true);
    }
    public void CloseTableInfo() {
        TopBar.instance.lockObj.SetActive(false);
        tableInfo.SetActive(false);
    }
}
