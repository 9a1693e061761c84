/*
 * Drives a three-level map screen and the team-slot editor that sits beside it. The levels are
 * galaxy (tab 0), one star system with its planets (tab 1), and one planet's node map of enemy and
 * item nodes (tab 2). OnSelectNewTab rebuilds the tweens and panels for whichever level
 * selectedTabIndex names, and the Render methods fill each level from ConfigManager.CONFIG_GALAXY
 * (static layout) and ConfigManager.DATA_GAMESAVE (progress). Selection runs in a fixed order: the
 * system index must be set before the planet index, because the planet setter looks planets up
 * under selectedSystemId and loads planetConfig and planetData, which RenderPlanet and the
 * tooltips then read. Moves, rewards, team changes and emblem equips write straight into
 * DATA_GAMESAVE and call ConfigManager.SaveGame.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using EvneLin;
using LitJson;
using TMPro;

/// <summary>
/// Screen form whose selectedTabIndex doubles as the zoom level (0 galaxy, 1 system, 2 planet);
/// most public fields are scene references wired in the inspector, and several arrays are rebuilt
/// from the hierarchy in Awake.
/// </summary>
public class FormGalaxy : FormBase {
    public Text txtBossWeakened;
    public ScrollRect srPlanet;

    /// <summary>
    /// Tweens under the system panel's emblem image, fetched on first use in ShowSystemnPanel and
    /// reused after that.
    /// </summary>
    UITweener[] twnSPEmblem;

    public CanvasGroup cgGalaxyContainer;
    public TweenAlpha twnAlpha_galaxyContainer;
    [HideInInspector]
    public bool isGalaxyModelShown = true;
    /// <summary>
    /// The forward direction of twnAlpha_galaxyContainer is the hide direction. Showing therefore
    /// activates the object first and plays the fade in reverse, while hiding only plays forward
    /// and leaves deactivation to OnFinishHideGalaxyModel. Raycasts are switched immediately so a
    /// fading-out container stops taking clicks.
    /// </summary>
    public void ShowGalaxyModel(bool isShown) {
        isGalaxyModelShown = isShown;
        cgGalaxyContainer.blocksRaycasts = isShown;
        if (isShown) {
            cgGalaxyContainer.gameObject.SetActive(true);
            twnAlpha_galaxyContainer.PlayReverse();
        } else {
            twnAlpha_galaxyContainer.PlayForward();
        }
    }

    /// <summary>
    /// Checks the real alpha rather than isGalaxyModelShown, so a hide fade that was reversed
    /// part-way by a new show does not switch the container off.
    /// </summary>
    public void OnFinishHideGalaxyModel() {
        if (cgGalaxyContainer.alpha <= 0) {
            cgGalaxyContainer.gameObject.SetActive(false);
        }
    }

    public Sprite spriteSystemLockOff, spriteSystemLockOn;
    public Text[] txtSmallPlanetTTs;

    public Text txtTrueFormLabel;
    public Transform systemTarget, planetTarget, enemyTarget;
    public Image currentSystemMark, currentPlanetMark, playerMark;
    public AttachTransform atCurrentPlanetMark;
    public TweenPosition twnPos_playerMark;
    public GameObject objSystemBossWeakened;
    public Image imgSystemBoss;
    public TextMeshProUGUI txtSP_ga_desc;
    public GameObject[] systemPanelContent;
    /// <summary>
    /// Enemy total for the selected planet, copied from the planet's "totalEnemies" config in
    /// GetEnemyClassWheelData and shown in the system panel and the planet tooltip as the
    /// denominator of "Defeated".
    /// </summary>
    public int totalSelectedEnemies = 0;

    public Image imgStarCore, imgStarCoreGlow, imgStarRing, imgStarGlow, imgStarGlow1;

    public GameObject mainMenu;

    public TweenAlpha twnAlpha_GalaxyInner;
    public CanvasGroup cg_GalaxyInner;

    [HideInInspector]
    public string latestSystemId, latestPlanetId;

    public TweenPosition twnPos_btnLeave;
  
    public Image[] imgEquippedEmblems;
    public Transform[] heroImageContainers;
    public Transform heroSlotsContainer;

    public Text txtSPTotal;
    public Text txtSPTitle;
    public Image imgSPEmblem, imgSPEmblemGlow;
    public Text txtSPEmblemLevel;
    public ListBase listClassPieces;

    public CanvasGroup cg_systemPanel;
    public TweenPosition twnPos_systemPanel;
    public TweenAlpha twnAlpha_systemPanel;

    public Sprite spriteEnemyReady, spriteEnemyNext, spriteEnemyNode;
    public PopUpPreFight popUpPreFight;

    public Color[] planetColors;

    public Text txtSelectLock;
    public TweenAlpha twnAlpha_BGDisabled;
    public Color textColor_dark;
    public ButtonHeroSlot[] heroButtons;
    public Text[] heroButtonsText;
    public Image[] heroButtonsImage;
    public Text txtGold, txtRep;
    public TweenAlpha twnAlpha_goldRep;
    public CanvasGroup cg_trueFormPassive;
    public CanvasGroup cg_goldRep;
    public TweenAlpha twnAlpha_trueFormPassive;

    public TweenWidthU twnWidth_goldRep;
    public TweenWidthU twnWidth_trueFormPassive;
    public TweenPosition twnPros;
    public TweenPosition twnCons;
    public Button[] pros;
    public Button[] cons;
    public Text txtTrueForm;
    public Text txtPassive;
    public Image imgClass;
    public Text txtClass;
    public Text txtPowerRating;
    public Text txtHeroName;
    public ScrollSnapRect ssrChars;
    public UITweener[] twnOpenUpgrade;
    public CanvasGroup cg_popUpUpgrade, cg_popUpCenter;
    public TweenAlpha twnAlpha_popUpUpgrade, twnAlpha_popUpCenter;
    public GalaxyEnemyNode[] enemies;
    public RectTransform systemContainer;
    public Transform[] planets;
    public TweenScale twnScalePTarget, twnScaleTarget;
    public TweenPosition twnPos_btnTeam;
    public PopUpTeam popUpTeam;
    public TweenRotation twnRot_Galaxy;
    public TweenPosition twnPos_StarSystem, twnPos_Galaxy, twnPos_PlanetSide;
    public TweenScale twnScale_StarSystem, twnScale_Galaxy, twnScale_PlanetSide;
    public Transform[] systems;
    public Transform oStar;
    public CanvasGroup cg_form;
    public TweenAlpha twnAlpha_form;
    public Transform starSystem;
    public TweenAlpha twnAlpha_StarSystem;
    public TweenAlpha twnAlpha_SS_Glow;
    public TweenScale twnScale_SS_Glow;
    public TweenColor[] twnColor_Cirs;
    public string selectedHeroId;
    /// <summary>
    /// Index into enemies of the node the player mark stands on; 0 is the landing zone, and
    /// RenderPlanet restores it from the saved "playerLocation" node name.
    /// </summary>
    public int playerLocationIndex = 0;
    public string selectedSystemId;
    public string selectedPlanetId;
    public JsonData planetData;

    Transform currentPlanet;
    /// <summary>
    /// Set when OpenPlanet diverts a first landing into the team popup, so that the next OpenPlanet
    /// call goes through instead of opening the popup again.
    /// </summary>
    public bool isQueuedOpenPlanet;
    public int selectedEnemyIndex = -1;
    /// <summary>
    /// Copied from ConfigManager.GetSystemBossBuffStatus in RenderSystem. The tooltips treat 1 as
    /// not weakened (power multiplied by systemBossStrengthenRate), 0 as debuffed and -1 as
    /// weakened (power divided by the rate).
    /// </summary>
    public int systemBossBuffStatus = 1;
    bool isBtnTeamShown = true;
    /// <summary>
    /// Glow tweens of the current-system mark, cached the first time tab 0 finds a saved current
    /// system.
    /// </summary>
    UITweener[] twnCurrentSystemMark;
    int _selectedHeroSlot = -1;
    /// <summary>
    /// Index of the team slot being edited, or -1 for none; the setter also restyles the old and
    /// new slot buttons and syncs the hero carousel.
    /// </summary>
    public int selectedHeroSlot {
        get {
            return _selectedHeroSlot;
        }
        set {
            // Dims the slot that loses the selection. Its portrait is dimmed only when the slot
            // holds a hero, because empty and locked slots keep the portrait at alpha 0.
            if (_selectedHeroSlot >= 0) {
                heroButtons[_selectedHeroSlot].image.SetAlpha(0.5f);
                if (!ExtensionMethods.In(heroButtonsText[_selectedHeroSlot].text, string.Empty, "LOCKED"))
                    heroButtonsImage[_selectedHeroSlot].SetAlpha(0.5f);
                heroButtonsText[_selectedHeroSlot].SetAlpha(0.75f);
            }

            _selectedHeroSlot = value;
            if (_selectedHeroSlot >= 0) {
                // Highlights the new slot: button 0.85, portrait fully opaque when the slot has a
                // name and hidden when it is empty, label fully opaque.
                heroButtons[_selectedHeroSlot].image.SetAlpha(0.85f);
                if (heroButtonsText[_selectedHeroSlot].text != string.Empty) {
                    heroButtonsImage[_selectedHeroSlot].SetAlpha(1);
                } else
                    heroButtonsImage[_selectedHeroSlot].SetAlpha(0);
                heroButtonsText[_selectedHeroSlot].SetAlpha(1);
                

                // Each "teamHeroes" entry holds a hero id or one of the markers "Empty" or
                // "Locked".
                string id = ConfigManager.DATA_GAMESAVE["teamHeroes"][_selectedHeroSlot].ToString();
                if (id != "Empty") {
                    // An occupied slot scrolls the carousel to that hero's page, so the info panel
                    // shows the slot's current occupant.
                    ssrChars.LerpToPage(System.Array.IndexOf(ConfigManager.baseHeroIds, id), 10);
                    // If team swapping is closed, for example while the team is on a planet, the
                    // overlay covers the carousel with "LANDED" so the slot cannot be changed.
                    if (!popUpTeam.teamSwapAvailable) {
                        twnAlpha_BGDisabled.PlayForward();
                        txtSelectLock.text = "LANDED";
                        
                    } else {
                        
                        twnAlpha_BGDisabled.PlayReverse();
                    }
                } else {
                    // For an empty slot, the overlay is raised only when the hero now shown in the
                    // carousel is already in another slot. The label is "LANDED" if swapping is
                    // closed and "SELECTED" otherwise.
                    if (ExtensionMethods.ContainsString(ConfigManager.DATA_GAMESAVE["teamHeroes"], ConfigManager.baseHeroIds[selectedHeroIndex])) {
                        if (!popUpTeam.teamSwapAvailable)
                            txtSelectLock.text = "LANDED";
                        else
                            txtSelectLock.text = "SELECTED";
                        twnAlpha_BGDisabled.PlayForward();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Rebuilds every team-slot button from "teamHeroes", then refreshes the emblem icons of the
    /// roster. Locked slots get the faintest look and the "LOCKED" label that OnClickHeroSlot tests
    /// for, empty slots get a blank label, and filled slots show the first word of the hero's name
    /// in capitals with the team avatar. For example, a name "Red Comet" shows as "RED".
    /// </summary>
    public void RefreshHeroSlots() {
        for (int i = 0; i < heroButtons.Length; i++) {
            // Stores each button's own slot index on the button.
            heroButtons[i].index = i;
            string heroId = ConfigManager.DATA_GAMESAVE["teamHeroes"][i].ToString();
            if (heroId == "Locked") {
                heroButtons[i].image.SetAlpha(0.25f);
                heroButtonsImage[i].SetAlpha(0);
                heroButtonsText[i].SetAlpha(0.5f);
                heroButtonsText[i].text = "LOCKED";
            } else {
                heroButtons[i].image.SetAlpha(0.5f);
                heroButtonsText[i].SetAlpha(0.75f);
                if (heroId == "Empty") {
                    heroButtonsText[i].text = string.Empty;
                    heroButtonsImage[i].SetAlpha(0);
                } else {
                    heroButtonsText[i].text = ConfigManager.CONFIG_CHARACTERS[heroId]["name"].ToString().Split(' ')[0].ToUpper();
                    heroButtonsImage[i].SetAlpha(0.5f);
                    heroButtonsImage[i].sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Team/" + heroId);
                }

            }

            // Only real heroes can carry an emblem. DragOverGlow is turned on only when an emblem
            // id is stored, and it stays off for locked and empty slots.
            if (!ExtensionMethods.In(heroId, "Locked", "Empty")) {
                string emblemId = ConfigManager.DATA_GAMESAVE["bosses"][heroId]["emblem"].ToString();
                heroButtons[i].imgEmblem.gameObject.SetActive(!string.IsNullOrEmpty(emblemId));
                if (!string.IsNullOrEmpty(emblemId)) {
                    heroButtons[i].GetComponent<DragOverGlow>().enabled = heroButtons[i].imgEmblem.gameObject.activeSelf;
                    heroButtons[i].imgEmblem.sprite = Resources.Load<Sprite>("Prefabs/GUI/Equip/Emblem/" + emblemId);
                } else {
                    heroButtons[i].GetComponent<DragOverGlow>().enabled = false;
                }

            } else {
                heroButtons[i].GetComponent<DragOverGlow>().enabled = false;
            }
        }

        // The roster emblem icons are matched by position in "bosses", while OnEquipEmblem and the
        // hero setter index the same array by position in baseHeroIds. Both orders have to agree
        // for the icons to line up.
        for (int i = 0; i < ConfigManager.DATA_GAMESAVE["bosses"].Count; i++) {
            string emblemId = ConfigManager.DATA_GAMESAVE["bosses"][i]["emblem"].ToString();
            if (!string.IsNullOrEmpty(emblemId)) {
                imgEquippedEmblems[i].sprite = Resources.Load<Sprite>("Prefabs/GUI/Equip/Emblem/" + emblemId);
                imgEquippedEmblems[i].gameObject.SetActive(true);
            } else
                imgEquippedEmblems[i].gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// The displayed "LOCKED" text marks a locked slot, as set by RefreshHeroSlots. Clicking one
    /// shows an unlock hint next to the button and does not change the selection.
    /// </summary>
    public void OnClickHeroSlot(int index) {
        if (heroButtonsText[index].text == "LOCKED") {
            GUIManager.instance.ShowSimpleTooltip("You can <color=#00ffff>unlock</color> a hero slot by\ncompletely conquering a star system.", 
                heroButtons[index].transform.position + new Vector3(70, -20), null, true);
            return;
        }
        selectedHeroSlot = index;
    }
    int _selectedHeroIndex = -1;
    /// <summary>
    /// Index of the hero shown in the carousel, set from onSelectionChange_chars. Setting the same
    /// value again returns at once, so nothing below reruns and nothing is saved twice.
    /// </summary>
    public int selectedHeroIndex {
        get {
            return _selectedHeroIndex;
        }
        set {
            if (_selectedHeroIndex == value)
                return;
            _selectedHeroIndex = value;
            
            // Fills the hero info panel from the character config: name, power rating, class
            // colour and label, first true-form key, and the class debuff text.
            if (_selectedHeroIndex >= 0) {
                selectedHeroId = ConfigManager.baseHeroIds[_selectedHeroIndex];
                JsonData hero = ConfigManager.CONFIG_CHARACTERS[selectedHeroId];
                
                JsonData hData = ConfigManager.DATA_GAMESAVE["bosses"][selectedHeroId];
                
                int classIndex = ExtensionMethods.ToInt(hero["type"]);
                txtHeroName.text = hero["name"].ToString().ToUpper();
                txtPowerRating.text = ConfigManager.GetPowerRating(selectedHeroId)+"";
                imgClass.color = ConfigManager.instance.heroColors[classIndex];
                imgClass.SetAlpha(0.8f);
                txtClass.text = ConfigManager.heroClasses[classIndex];
                txtTrueForm.text = hero["transformEffects"].GetKeyByIndex(0).ToUpper();
                txtPassive.text = ConfigManager.CONFIG_Game["classDebuffs"][classIndex].ToString().ToUpper();

                // Shows one pro or con button for each listed entry, up to the number of buttons,
                // and hides the rest. The stat name is used both as the icon file name and as the
                // label.
                for (int j = 0; j < pros.Length; j++) {
                    if (hero["pros"].Count > j) {
                        pros[j].gameObject.SetActive(true);
                        pros[j].image.sprite = Resources.Load<Sprite>("Prefabs/GUI/Stats/" + hero["pros"][j].ToString());
                        pros[j].GetComponentInChildren<Text>().text = hero["pros"][j].ToString().ToUpper();
                    } else {
                        pros[j].gameObject.SetActive(false);
                    }
                }
                // The pros and cons strips slide in only when the hero has at least one entry and
                // slide out when the list is empty.
                if (hero["pros"].Count > 0)
                    twnPros.PlayForward();
                else
                    twnPros.PlayReverse();

                for (int j = 0; j < cons.Length; j++) {
                    if (hero["cons"].Count > j) {
                        cons[j].gameObject.SetActive(true);
                        cons[j].image.sprite = Resources.Load<Sprite>("Prefabs/GUI/Stats/" + hero["cons"][j].ToString());
                        cons[j].GetComponentInChildren<Text>().text = hero["cons"][j].ToString().ToUpper();
                    } else {
                        cons[j].gameObject.SetActive(false);
                    }
                }
                if (hero["cons"].Count > 0)
                    twnCons.PlayForward();
                else
                    twnCons.PlayReverse();

                popUpTeam.Refresh();
                // Resets any chosen upgrade, since it belonged to the previously shown hero.
                popUpTeam.selectedUpgradeIndex = -1;
                // With a slot selected, picking a hero tries to place it in that slot. The checks
                // run in a fixed order: team swap closed gives "LANDED", a hero not unlocked gives
                // "LOCKED", and a hero already sitting in a different slot gives "SELECTED". Only
                // when all three pass is the slot written and saved.
                if (selectedHeroSlot >= 0) {
                    if (!popUpTeam.teamSwapAvailable) {
                        twnAlpha_BGDisabled.PlayForward();
                        txtSelectLock.text = "LANDED";
                    } else if (!ExtensionMethods.ToBool(hData["unlocked"])) {
                        twnAlpha_BGDisabled.PlayForward();
                        txtSelectLock.text = "LOCKED";
                    } else if (ConfigManager.DATA_GAMESAVE["teamHeroes"][selectedHeroSlot].ToString() != selectedHeroId && ExtensionMethods.ContainsString(ConfigManager.DATA_GAMESAVE["teamHeroes"], selectedHeroId)) {
                        twnAlpha_BGDisabled.PlayForward();
                        txtSelectLock.text = "SELECTED";
                    } else {
                        ConfigManager.DATA_GAMESAVE["teamHeroes"][selectedHeroSlot] = selectedHeroId;
                        ConfigManager.SaveGame();
                        heroButtonsImage[selectedHeroSlot].sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Team/" + selectedHeroId);
                        heroButtonsImage[selectedHeroSlot].SetAlpha(1);
                        // txtHeroName is already upper case, so the slot label matches the
                        // first-word style of RefreshHeroSlots.
                        heroButtonsText[selectedHeroSlot].text = txtHeroName.text.Split(' ')[0];

                        twnAlpha_BGDisabled.PlayReverse();

                        // Copies the emblem icon from the roster image at this hero's index onto
                        // the slot button.
                        heroButtons[selectedHeroSlot].imgEmblem.gameObject.SetActive(imgEquippedEmblems[_selectedHeroIndex].gameObject.activeSelf);
                        heroButtons[selectedHeroSlot].imgEmblem.sprite = imgEquippedEmblems[_selectedHeroIndex].sprite;
                    }
                }
                // Awaken status comes from "isTransUnlocked" in the hero's save entry.
                bool isTransUnlocked = ExtensionMethods.ToBool(hData["isTransUnlocked"]);
                SetAwakenStatus(selectedHeroId, isTransUnlocked);
            } else {
                // A negative index clears selectedHeroId, and popUpTeam.RefreshClasses still runs
                // below.
                selectedHeroId = null;
            }
            popUpTeam.RefreshClasses();
        }
    }
    /// <summary>
    /// Builds the rich-text tooltip content for the true-form and passive labels from ids prefixed
    /// "TF_" and "PA_", and appends the awaken line when set. Awakened heroes get a cyan, fully
    /// opaque label. The unlock-true-form button appears only for an unlocked hero that is not yet
    /// awakened.
    /// </summary>
    public void SetAwakenStatus(string heroId, bool isAwaken) {
        popUpTeam.stt_TrueForm.content = "<ttd=TF_" + heroId + "/>\n<i>Activate <color=#00ffff>Sonic Blast</color> (double tap) to transform!</i>"
                   + (isAwaken ? "\n> This hero has <color=yellow>AWAKEN</color>." : string.Empty);
        popUpTeam.stt_Passive.content = "<ttd=PA_" + heroId + "/>";
        txtTrueFormLabel.color = isAwaken ? Color.cyan : Color.white;
        txtTrueFormLabel.SetAlpha(isAwaken ? 1 : 0.75f);
        popUpTeam.btnUnlockTrueForm.SetActive(!isAwaken && ExtensionMethods.ToBool(ConfigManager.DATA_GAMESAVE["bosses"][heroId]["unlocked"]));
    }
    /// <summary>
    /// Restores the saved position by selecting and opening the saved star system, then the saved
    /// planet. Systems and planets are found by transform name, and those names are assigned by
    /// RenderGalaxy and RenderSystem. If the saved system is empty, nothing is opened.
    /// </summary>
    public void OpenCurrentPlanet() {
        string systemId = ConfigManager.DATA_GAMESAVE["currentStarSystem"].ToString();
        if (!string.IsNullOrEmpty(systemId)) {
            for (int i = 0; i < systems.Length; i++) {
                if (systems[i].name == systemId) {
                    SetSelectedSystemIndex(i);
                    OpenSystem();
                    break;
                }
            }
            string planetId = ConfigManager.DATA_GAMESAVE["currentPlanet"].ToString();
            if (!string.IsNullOrEmpty(planetId)) {
                for (int i = 0; i < planets.Length; i++) {
                    if (planets[i].name == planetId) {
                        SetSelectedPlanetIndex(i);
                        OpenPlanet();
                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Points GUIManager's shared gold and rep labels at this form's copies before base.Open. It
    /// then fades the form in and starts on the galaxy tab.
    /// </summary>
    public override void Open() {
        GUIManager.instance.txtGold = GUIManager.instance.txtGolds[2];
        GUIManager.instance.txtRep = GUIManager.instance.txtReps[1];
        base.Open();
        twnAlpha_form.PlayForward();
        cg_form.blocksRaycasts = true;
        selectedTabIndex = 0;
        
        RefreshLatestSystemId();
    }
    /// <summary>
    /// Local position of the star-system overlay captured when entering tab 1, so that tab 0 can
    /// tween it back there.
    /// </summary>
    Vector3 oriSystemPos;
    bool isBtnLeaveShown = false;
    bool isFollowingPlanet = false;
    /// <summary>
    /// Every transition starts its tweens from the current transform values, so switching tabs
    /// mid-animation continues from where things are instead of jumping. The scale tween of the
    /// star system is replayed at the end with whichever target the chosen case set.
    /// </summary>
    public override void OnSelectNewTab() {
        base.OnSelectNewTab();
        twnScale_StarSystem.from = twnScale_StarSystem.transform.localScale;
        switch (selectedTabIndex) {
            // Galaxy level: the star-system overlay shrinks to zero and the galaxy pans back to
            // its origin while it rotates again.
            case 0:
                if (!GUIManager.instance.isMainMenuShown) {
                    ShowSystemnPanel(true);
                }
                RefreshSystemPanel();
                twnRot_Galaxy.enabled = true;
                twnScale_Galaxy.PlayForward();
                twnScale_StarSystem.to = Vector3.zero;
                twnScale_StarSystem.PlayFromStart();

                twnPos_Galaxy.from = twnPos_Galaxy.transform.localPosition;
                twnPos_Galaxy.to = Vector3.zero;

                twnPos_StarSystem.from = twnPos_StarSystem.transform.localPosition;
                twnPos_StarSystem.to = oriSystemPos;
                twnPos_Galaxy.PlayFromStart();
                isFollowingPlanet = false;
                
                RenderGalaxy();
                GUIManager.instance.imgBtnStartText.sprite = GUIManager.instance.spriteBtnEnter;

                // Marks and selects the saved current system when there is one. Otherwise the
                // selection falls back to the furthest unlocked system and the current-system mark
                // is hidden.
                string curSysId = ConfigManager.DATA_GAMESAVE["currentStarSystem"].ToString();
                if (!string.IsNullOrEmpty(curSysId)) {
                    for (int i = 0; i < systems.Length; i++) {
                        if (systems[i].name == curSysId) {
                            SetSelectedSystemIndex(i);
                            currentSystemMark.gameObject.SetActive(true);
                            currentSystemMark.transform.localPosition = systems[selectedSystemIndex].transform.localPosition;
                            if (twnCurrentSystemMark == null)
                                twnCurrentSystemMark = currentSystemMark.transform.Find("Glow").GetComponentsInChildren<UITweener>();
                            Utils.PlayTweens(twnCurrentSystemMark, true, true);
                            break;
                        }
                    }
                } else {
                    RefreshLatestSystemId();
                    // The id computed from save data is looked up in CONFIG_GALAXY, so both tables
                    // are expected to use the same system keys.
                    SetSelectedSystemIndex(ExtensionMethods.GetIndexByKey(ConfigManager.CONFIG_GALAXY, latestSystemId));
                    currentSystemMark.gameObject.SetActive(false);
                }
                ShowBtnLeave(false);
                break;
            // System level: the galaxy stops rotating and the planet orbits fade in from alpha 0.
            case 1:
                twnRot_Galaxy.enabled = false;
                
                
                twnAlpha_SS_Glow.PlayFromStart();
                twnScale_SS_Glow.PlayFromStart();
                Utils.PlayTweens(twnColor_Cirs, true, true);
                for (int i = 0; i < twnColor_Cirs.Length; i++) {
                    twnColor_Cirs[i].GetComponent<Image>().SetAlpha(0);
                }

                twnScale_Galaxy.PlayReverse();
                twnScale_StarSystem.to = Vector3.one;
                twnScale_PlanetSide.PlayReverse();
                systemContainer.anchoredPosition = Vector2.zero;
                GUIManager.instance.CollapseAll(true);
                ShowBtnTeam(true);
                ShowBtnLeave(false);
                GUIManager.instance.ShowButtonBack(true);
                GUIManager.instance.imgBtnStartText.sprite = GUIManager.instance.spriteBtnEnter;

                twnPos_Galaxy.from = twnPos_Galaxy.transform.localPosition;
                // Pans the galaxy so the selected system lands at the centre. For example, a
                // system at local (200, 100) with a galaxy scale of 2 gives a target of (-400,
                // -200).
                twnPos_Galaxy.to = -systems[selectedSystemIndex].localPosition * twnScale_Galaxy.from.x;

                // The overlay is first placed on the clicked system in world space, then tweened
                // to the centre, so it appears to grow out of that star.
                twnPos_StarSystem.transform.position = systems[selectedSystemIndex].position;
                oriSystemPos = twnPos_StarSystem.transform.localPosition;
                twnPos_StarSystem.from = twnPos_StarSystem.transform.localPosition;
                twnPos_StarSystem.to = Vector3.zero;

                twnPos_Galaxy.PlayFromStart();
                twnPos_StarSystem.PlayFromStart();
                RenderSystem();
                string curPlanetId = ConfigManager.DATA_GAMESAVE["currentPlanet"].ToString();
                // Selects the saved current planet and pins the current-planet mark to it when
                // this is the saved system. Otherwise it selects the latest unfinished planet if
                // this is the latest system, or else the last config entry. For example, with five
                // entries (boss plus four planets) that is index 4.
                if (ConfigManager.DATA_GAMESAVE["currentStarSystem"].ToString() == selectedSystemId && !string.IsNullOrEmpty(curPlanetId)) {
                    for (int i = 0; i < planets.Length; i++) {
                        if (planets[i].name == curPlanetId) {
                            SetSelectedPlanetIndex(i);
                            currentPlanetMark.gameObject.SetActive(true);
                            atCurrentPlanetMark.target = planets[selectedPlanetIndex];
                            break;
                        }
                    }
                } else {
                    RefreshLatestSystemId();
                    SetSelectedPlanetIndex(!string.IsNullOrEmpty(latestPlanetId) && selectedSystemId == latestSystemId ? ExtensionMethods.GetIndexByKey(ConfigManager.CONFIG_GALAXY[selectedSystemId]["planets"], latestPlanetId) : ConfigManager.CONFIG_GALAXY[selectedSystemId]["planets"].Count - 1);
                    currentPlanetMark.gameObject.SetActive(false);
                }
                
                ShowSystemnPanel(true);
                break;
            // Planet level: hides the side panel and the team button, shows the leave button, and
            // zooms the star-system overlay to three times its size.
            case 2:
                ShowSystemnPanel(false);
                twnScale_StarSystem.to = Vector3.one * 3;
                twnScale_PlanetSide.PlayForward();
                GUIManager.instance.CollapseAll(true);
                ShowBtnTeam(false);
                ShowBtnLeave(true);
                GUIManager.instance.ShowButtonBack(true);
                break;
        }
        twnScale_StarSystem.PlayFromStart();
    }
    /// <summary>
    /// Escape steps back one zoom level. On the galaxy level it shows the main menu, and when the
    /// menu is already up with no form stacked it asks to confirm exit. It consumes the key in
    /// every case.
    /// </summary>
    public override bool ProcessKey(KeyCode key) {
        if (key == KeyCode.Escape) {
            if (selectedTabIndex > 0) {
                AudioManager.instance.OnButtonClick();
                selectedTabIndex--;
                return true;
            } else if (!GUIManager.instance.isMainMenuShown) {
                GUIManager.instance.ShowMainMenu(true);
                return true;
            } else if (GUIManager.instance.formStack.Count <= 0) {
                AudioManager.instance.OnButtonClick();
                GUIManager.instance.ConfirmExit();
                return true;
            } else return true;
            
        } else {
            return base.ProcessKey(key);
        }
    }
    public override void Close() {
    }
    /// <summary>
    /// Finds the first locked system after index 0 and takes the one before it. For example,
    /// unlocked, unlocked, locked gives index 1; if no later system is locked, the last system is
    /// used. Within that system it then takes the highest-index planet with zero boss kills, or
    /// failing that the highest-index one not conquered. latestPlanetId stays null when every
    /// planet is conquered.
    /// </summary>
    public void RefreshLatestSystemId() {
        latestSystemId = null;
        for (int i = 0; i < ConfigManager.DATA_GAMESAVE["galaxy"].Count; i++) {
            if (!ExtensionMethods.ToBool(ConfigManager.DATA_GAMESAVE["galaxy"][i]["isUnlocked"]) && i > 0) {
                latestSystemId = ExtensionMethods.GetKeyByIndex(ConfigManager.DATA_GAMESAVE["galaxy"], i - 1);
                break;
            }
        }
        if (string.IsNullOrEmpty(latestSystemId))
            latestSystemId = ExtensionMethods.GetKeyByIndex(ConfigManager.DATA_GAMESAVE["galaxy"], ConfigManager.DATA_GAMESAVE["galaxy"].Count - 1);
        latestPlanetId = null;
        for (int i = ConfigManager.DATA_GAMESAVE["galaxy"][latestSystemId]["planets"].Count - 1; i >= 0; i--) {
            if (ExtensionMethods.ToInt(ConfigManager.DATA_GAMESAVE["galaxy"][latestSystemId]["planets"][i]["bossKills"]) == 0) {
                latestPlanetId = ExtensionMethods.GetKeyByIndex(ConfigManager.DATA_GAMESAVE["galaxy"][latestSystemId]["planets"], i);
                break;
            }
        }
        
        if (string.IsNullOrEmpty(latestPlanetId)) {
            for (int i = ConfigManager.DATA_GAMESAVE["galaxy"][latestSystemId]["planets"].Count - 1; i >= 0; i--) {
                if (!ExtensionMethods.ToBool(ConfigManager.DATA_GAMESAVE["galaxy"][latestSystemId]["planets"][i]["isConquered"])) {
                    latestPlanetId = ExtensionMethods.GetKeyByIndex(ConfigManager.DATA_GAMESAVE["galaxy"][latestSystemId]["planets"], i);
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Asks for confirmation and hands the answer to OnAnswerLeave.
    /// </summary>
    public void OnClickLeave() {
        GUIManager.instance.popUpMisc.ShowPopUp("LEAVE PLANET", "Current path on this planet will be <color=yellow>resetted</color>, do you still want to leave?", OnAnswerLeave);
    }
    /// <summary>
    /// Clearing every stored "enemyId" makes InitiateEnemiesHeroId roll new heroes on the next
    /// visit. The planet data is reset, the current planet is cleared, the save is written and the
    /// view drops back to the system level.
    /// </summary>
    public void OnAnswerLeave(bool answer) {
        if (answer) {
            for (int i = 0; i < planetData["enemies"].Count; i++) {
                planetData["enemies"][i]["enemyId"] = string.Empty;
            }
            ConfigManager.ResetPlanetData(planetData);
            ConfigManager.LeaveCurrentPlanet();
            ConfigManager.SaveGame();
            currentPlanetMark.gameObject.SetActive(false);
            selectedTabIndex = 1;
        }
    }
    /// <summary>
    /// The first click on a node only selects it. A second click on the selected node moves the
    /// player there, but only if the node is linked forward from the player's node and the current
    /// node is already cleared. A second click on the player's own hero node starts a fight
    /// instead.
    /// </summary>
    public void OnClickEnemy(int index) {
        bool isHero = !string.IsNullOrEmpty(enemies[index].heroId);
        if (selectedEnemyIndex != index) {
            SetSelectedEnemyIndex(index);
        } else if (enemies[playerLocationIndex].links.ContainsKey(enemies[index]) && ExtensionMethods.ToBool(ConfigManager.DATA_GAMESAVE["currentNodeDefeated"])) {
            if (playerLocationIndex != index) {
                // Nodes without a hero count as cleared on arrival, so the player can keep moving.
                // A hero node must be beaten before the next move.
                ConfigManager.DATA_GAMESAVE["currentNodeDefeated"] = !isHero;
                int pastIndex = playerLocationIndex;
                playerLocationIndex = index;

                twnPos_playerMark.from = twnPos_playerMark.transform.localPosition;
                twnPos_playerMark.to = enemies[index].transform.localPosition;

                twnPos_playerMark.PlayFromStart();

                // Each move is stored as "fromName:toName" in both "pastLinks" and "currentPath",
                // skipping duplicates, and the new location is saved before any reward is granted.
                string linkStr = enemies[pastIndex].name + ":" + enemies[index].name;
                if (!ExtensionMethods.ContainsString(ConfigManager.DATA_GAMESAVE["galaxy"][selectedSystemId]["planets"][selectedPlanetId]["pastLinks"], linkStr)) {
                    ConfigManager.DATA_GAMESAVE["galaxy"][selectedSystemId]["planets"][selectedPlanetId]["pastLinks"].Add(linkStr);
                }
                if (!ExtensionMethods.ContainsString(ConfigManager.DATA_GAMESAVE["galaxy"][selectedSystemId]["planets"][selectedPlanetId]["currentPath"], linkStr)) {
                    ConfigManager.DATA_GAMESAVE["galaxy"][selectedSystemId]["planets"][selectedPlanetId]["currentPath"].Add(linkStr);
                }
                
			    ConfigManager.DATA_GAMESAVE["playerLocation"] = enemies[index].name;
			    ConfigManager.SaveGame();
                enemies[pastIndex].UpdateLinks(enemies[index]);

                // Resets the arrows of the previous node to the plain node sprite, then
                // RefreshNodeColor marks the next nodes of the new location.
                for (int i = 0; i < enemies[pastIndex].nextNodes.Length; i++) {
                    enemies[pastIndex].nextNodes[i].imgCore.sprite = spriteEnemyNode;
                }
                RefreshNodeColor();
                if (enemies[index].itemId != NodeItem.NONE) {
                    RewardItem(enemies[index].itemId.ToString(), enemies[index].itemQuantity);
                    enemies[index].PlayAnimRewardItem();
                }
                // Reapplies the selection so the start button and its sprite reflect the new
                // location and defeat flag.
                SetSelectedEnemyIndex(selectedEnemyIndex);
            }
        } else if (playerLocationIndex == index && isHero)
            OpenEnemy(index);
    }
    /// <summary>
    /// "gold" and "rp" add currency, and ids containing "energy" add the configured energy amount.
    /// Any other id is a consumable whose type is the text before the first underscore; for example
    /// "abc_1" adds quantity to consumable["abc"]["abc_1"]. The node is then recorded in
    /// "takenItemNodes" under the current playerLocationIndex, so the player must already have
    /// moved onto it.
    /// </summary>
    public void RewardItem(string itemId, int quantity) {
        if (itemId == "gold")
            ConfigManager.AddCurrency(CurrencyType.gold, quantity, false);
        else if (itemId == "rp")
            ConfigManager.AddCurrency(CurrencyType.rep, quantity, false);
        else if (itemId.Contains("energy"))
            ConfigManager.AddEnergy(ExtensionMethods.ToFloat(ConfigManager.CONFIG_Equips["consumable"][itemId]["energy"]));
        else {
            string type = itemId.Substring(0, itemId.IndexOf("_"));
            ConfigManager.DATA_GAMESAVE["consumable"][type][itemId] = ExtensionMethods.ToInt(ConfigManager.DATA_GAMESAVE["consumable"][type][itemId]) + quantity;

        }
        if (!ExtensionMethods.ContainsString(planetData["takenItemNodes"], enemies[playerLocationIndex].name)) {
            planetData["takenItemNodes"].Add(enemies[playerLocationIndex].name);
        }
        ConfigManager.SaveGame();
    }
    /// <summary>
    /// Moves the selection ring to the node, shows its tooltip and sets the start button. On the
    /// player's own node (other than the landing zone) the button reads fight for a hero node and
    /// move otherwise, and is enabled only while that node is unbeaten and holds no item. On a node
    /// reachable from a cleared location it is an enabled move, and anything else disables it.
    /// </summary>
    public void SetSelectedEnemyIndex(int index) {
        selectedEnemyIndex = index;
        enemyTarget.position = enemies[selectedEnemyIndex].transform.position;
        enemyTarget.GetComponent<TweenScale>().PlayFromStart();
        enemyTarget.GetComponent<TweenAlpha>().PlayFromStart();
        ShowEnemyTooltip(index);
        
        if (selectedEnemyIndex != 0 && selectedEnemyIndex == playerLocationIndex) {
            if (!string.IsNullOrEmpty(enemies[playerLocationIndex].heroId)) {
                GUIManager.instance.imgBtnStartText.sprite = GUIManager.instance.spriteBtnFight;
            } else {
                GUIManager.instance.imgBtnStartText.sprite = GUIManager.instance.spriteBtnMove;
            }
            if (!ExtensionMethods.ToBool(ConfigManager.DATA_GAMESAVE["currentNodeDefeated"]) && enemies[playerLocationIndex].itemId == NodeItem.NONE)
                GUIManager.instance.EnableStartButton();
            else
                GUIManager.instance.DisableStartButton();
        } else if (enemies[playerLocationIndex].links.ContainsKey(enemies[index]) && ExtensionMethods.ToBool(ConfigManager.DATA_GAMESAVE["currentNodeDefeated"])) {
            GUIManager.instance.EnableStartButton();
            GUIManager.instance.imgBtnStartText.sprite = GUIManager.instance.spriteBtnMove;
        } else {
            GUIManager.instance.DisableStartButton();
            GUIManager.instance.imgBtnStartText.sprite = GUIManager.instance.spriteBtnMove;
        }
    }
    /// <summary>
    /// Runs in two steps. The first call opens the pre-fight popup, and a call while the popup is
    /// open copies the selected node's AI settings and flags into GameManager statics and starts
    /// the match. Nodes without a hero and already-defeated current nodes are ignored.
    /// </summary>
    public void OpenEnemy(int index) {
        if (string.IsNullOrEmpty(enemies[index].heroId))
            return;
        if (ExtensionMethods.ToBool(ConfigManager.DATA_GAMESAVE["currentNodeDefeated"]))
            return;
        if (!popUpPreFight.isOpened) {
            popUpPreFight.Open();
        } else {
            GameManager.aiPowerMult = enemies[selectedEnemyIndex].powerMult;
            GameManager.aiUpgradeLevel = enemies[selectedEnemyIndex].upgrade;
            GameManager.aiExpLevel = enemies[selectedEnemyIndex].level;
            GameManager.aiLevel = enemies[selectedEnemyIndex].aiLevel;
            GameManager.isGalaxyAwaken = enemies[selectedEnemyIndex].isAwaken;

            GameManager.canKnockdown = enemies[selectedEnemyIndex].canKnockdown;
            GameManager.canUseHeavy = enemies[selectedEnemyIndex].canUseHeavy;
            GameManager.canDefMultiKnockdown = enemies[selectedEnemyIndex].canDefMultiKnockdown;
            GameManager.canUseMultiKnockdown = enemies[selectedEnemyIndex].canUseMultiKnockdown;
            GameManager.canUseShield = enemies[selectedEnemyIndex].canUseShield;
            GameManager.canUseSkill1 = enemies[selectedEnemyIndex].canUseSkill1;
            GameManager.canUseSkill2 = enemies[selectedEnemyIndex].canUseSkill2;
            GameManager.canUseSkill3 = enemies[selectedEnemyIndex].canUseSkill3;

            GameManager.selectedStarSystem = selectedSystemId;
            GameManager.selectedStarSystemIndex = selectedSystemIndex;
            GameManager.selectedPlanet = selectedPlanetId;
            GameManager.isPlanetBoss = enemies[selectedEnemyIndex].isBoss;
            // Planet index 0 is the system boss, and only then is the boss buff status passed on;
            // ordinary planets always pass 1.
            GameManager.isSystemBoss = selectedPlanetIndex == 0;
            GameManager.systemBossStatus = selectedPlanetIndex == 0 ? ConfigManager.GetSystemBossBuffStatus(selectedSystemId) : 1;

            GameManager.teamHeroIndex = popUpPreFight.selectedHeroIndex;
            // The map scene name is "Map" plus the planet type, and the player's hero comes from
            // the slot chosen in the pre-fight popup.
            GUIManager.instance.StartGame(GameType.Galaxy, 
                "Map" + ConfigManager.CONFIG_GALAXY[selectedSystemIndex]["planets"][selectedPlanetIndex]["type"].ToString(),
                popUpPreFight.heroButtons[popUpPreFight.selectedHeroIndex].heroId,
                enemies[index].heroId);
        }
    }
    /// <summary>
    /// Node 0 is always labelled the landing zone. Hero nodes show name, awaken tag, power and
    /// highscore, and item nodes show the item.
    /// </summary>
    public void ShowEnemyTooltip(int index) {
        if (index == 0)
            GUIManager.instance.ShowSimpleTooltip("<color=#00ffff>LANDING ZONE</color>", attachObject: enemies[index].transform);
        else if (!string.IsNullOrEmpty(enemies[index].heroId)) {
            float finalDoppelRate = 1;
            // On the system-boss planet the displayed power is scaled by the buff status. For
            // example, with a rate of 1.5 a 1000-power boss shows 1500 when status is 1 and 667
            // when status is -1; status 0 leaves it at 1000.
            if (selectedPlanetIndex == 0) {
                if (systemBossBuffStatus == 1) {
                    finalDoppelRate = ConfigManager.systemBossStrengthenRate;
                } else if (systemBossBuffStatus == -1) {
                    finalDoppelRate = 1 / ConfigManager.systemBossStrengthenRate;
                }

            }
            GUIManager.instance.ShowSimpleTooltip(
                "<size=32><color=#00ffff>" + ConfigManager.CONFIG_CHARACTERS[enemies[index].heroId]["name"].ToString().ToUpper() + "</color></size>"
                + (enemies[index].isAwaken ? "\n<color=yellow>AWAKEN</color>" : string.Empty)
                + "\nPower: " + Mathf.RoundToInt(enemies[index].powerRating * finalDoppelRate)
                + "\nHighscore: " + Mathf.CeilToInt(ExtensionMethods.ToFloat(planetData["enemies"][enemies[index].name]["highscore"]))
                , attachObject: enemies[index].transform);
        } else if (enemies[index].itemId != NodeItem.NONE) {
            string itemId = enemies[index].itemId.ToString();
            // The quantity prefix appears only when more than one is given. Gold and rp use their
            // id as the title, while consumables use their configured name and description.
            if (ExtensionMethods.In(itemId, "gold", "rp"))
                GUIManager.instance.ShowSimpleTooltip("<color=#00ffff>" + (enemies[index].itemQuantity > 1 ? "<color=yellow>" + enemies[index].itemQuantity + "</color> " : string.Empty) + itemId.ToUpper() + "</color>", attachObject: enemies[index].transform);
            else
                GUIManager.instance.ShowSimpleTooltip("<color=#00ffff>" + (enemies[index].itemQuantity > 1 ? "<color=yellow>" + enemies[index].itemQuantity + "</color> " : string.Empty) + ConfigManager.CONFIG_Equips["consumable"][itemId]["name"].ToString().ToUpper()
                + "</color>\n" + ConfigManager.CONFIG_Equips["consumable"][itemId]["desc"].ToString(), attachObject: enemies[index].transform);
        }
    }

    /// <summary>
    /// Deactivates the form only when the fade has actually reached zero, so a close that was
    /// reversed leaves it active.
    /// </summary>
    public void OnFinishClose() {
        if (cg_form.alpha <= 0) {
            gameObject.SetActive(false);
        }
    }
    int _selectedSystemIndex = -1;
    /// <summary>
    /// The system id is recomputed only when the index changes. A negative index clears it, and
    /// setting the same index keeps the current id.
    /// </summary>
    public int selectedSystemIndex {
        get {
            return _selectedSystemIndex;
        }
        set {
            if (_selectedSystemIndex != value) {
                selectedSystemId = value >= 0 ? ExtensionMethods.GetKeyByIndex(ConfigManager.CONFIG_GALAXY, value) : null;
            }
            _selectedSystemIndex = value;
        }
    }
    /// <summary>
    /// A second click on the selected system opens it; any other click just selects it.
    /// </summary>
    public void OnClickSystem(int index) {
        if (selectedSystemIndex == index) {
            OpenSystem();
            return;
        } else
            SetSelectedSystemIndex(index);
    }
    /// <summary>
    /// Save data is looked up by the id the setter just derived, and the start button is enabled
    /// only for an unlocked system.
    /// </summary>
    public void SetSelectedSystemIndex(int index) {
        selectedSystemIndex = index;
        systemTarget.position = systems[selectedSystemIndex].position;
        systemTarget.GetComponent<TweenScale>().PlayFromStart();
        systemTarget.GetComponent<TweenAlpha>().PlayFromStart();
        ShowSystemTooltip(index);
        if (ExtensionMethods.ToBool(ConfigManager.DATA_GAMESAVE["galaxy"][selectedSystemId]["isUnlocked"]))
            GUIManager.instance.EnableStartButton();
        else
            GUIManager.instance.DisableStartButton();
    }
    int _selectedPlanetIndex = -1;
    /// <summary>
    /// The previously selected planet gets its small label back, but only if that planet is shown,
    /// and the new selection hides its own label because the full tooltip replaces it. planetConfig
    /// and planetData are then loaded through selectedSystemId, so a system must be selected first.
    /// </summary>
    public int selectedPlanetIndex {
        get {
            return _selectedPlanetIndex;
        }
        set {
            if (_selectedPlanetIndex >= 0 && planets[_selectedPlanetIndex].gameObject.activeSelf) {
                txtSmallPlanetTTs[_selectedPlanetIndex].transform.parent.gameObject.SetActive(true);
            }
            selectedPlanetId = value >= 0 ? ExtensionMethods.GetKeyByIndex(ConfigManager.CONFIG_GALAXY[selectedSystemId]["planets"], value) : null;
            _selectedPlanetIndex = value;

            if (_selectedPlanetIndex >= 0) {
                txtSmallPlanetTTs[_selectedPlanetIndex].transform.parent.gameObject.SetActive(false);
            }
            
            if (value >= 0) {
                    planetConfig = ConfigManager.CONFIG_GALAXY[selectedSystemId]["planets"][selectedPlanetId];
                    planetData = ConfigManager.DATA_GAMESAVE["galaxy"][selectedSystemId]["planets"][selectedPlanetId];
            } else {
                planetConfig = null;
                planetData = null;
            }
        }
    }
    /// <summary>
    /// Opens the planet only when it is already selected and the tooltip is still attached to it.
    /// If the tooltip has moved to something else, the click only reselects the planet.
    /// </summary>
    public void OnClickPlanet(int index) {
        if (index >= 0 && selectedPlanetIndex == index && GUIManager.instance.sTooltip.attachObject == planets[selectedPlanetIndex]) {
            OpenPlanet();
            return;
        } else
            SetSelectedPlanetIndex(index);
    }
    /// <summary>
    /// For a valid index this moves the planet ring and refreshes the side panel before the tooltip
    /// is shown. That order matters: RefreshSystemPanel sets totalSelectedEnemies, which the
    /// tooltip prints. Setting the index also turns on camera following, which Update uses.
    /// </summary>
    public void SetSelectedPlanetIndex(int index) {
        if (index == -1) {
            Debug.Log("WTF SELECTED PLANET INDEX -1");

        }
        selectedPlanetIndex = index;
        if (index >= 0) {
            planetTarget.position = planets[selectedPlanetIndex].position;
            planetTarget.GetComponent<TweenScale>().PlayFromStart();
            planetTarget.GetComponent<TweenAlpha>().PlayFromStart();
            ShowSystemnPanel(true);
            RefreshSystemPanel();
        } else {
            planetConfig = null;
        }
        ShowPlanetTooltip(index);
        isFollowingPlanet = true;
    }
    /// <summary>
    /// Resets the planet stored as current in the save, which is not necessarily the selected one.
    /// It then clicks the selected planet again, which opens it if its tooltip is still attached.
    /// </summary>
    public void OnAnswerCancel(bool answer) {
        if (answer) {
            JsonData pData = ConfigManager.DATA_GAMESAVE["galaxy"][
                ConfigManager.DATA_GAMESAVE["currentStarSystem"].ToString()]["planets"][
                ConfigManager.DATA_GAMESAVE["currentPlanet"].ToString()];
            for (int j = 0; j < pData["enemies"].Count; j++) {
                pData["enemies"][j]["enemyId"] = string.Empty;
            }
            ConfigManager.ResetPlanetData(pData);
            ConfigManager.LeaveCurrentPlanet();
            ConfigManager.SaveGame();
            currentPlanetMark.gameObject.SetActive(false);
            OnClickPlanet(selectedPlanetIndex);
        }
    }
    /// <summary>
    /// Guards run in order. The system boss is blocked while the tutorial is neither done nor
    /// skipped, a planet with no configured boss counts as unexplored, being on another planet asks
    /// to leave it first, and a first landing opens the team popup and queues the open. Only after
    /// all of these is the planet made current and rendered.
    /// </summary>
    public void OpenPlanet() {

        if (selectedPlanetIndex == 0 && !ExtensionMethods.ToBool(ConfigManager.DATA_GAMESAVE["doneTutorial"]) && !ExtensionMethods.ToBool(ConfigManager.DATA_GAMESAVE["skippedTutorial"]))
        {
            GUIManager.instance.popUpMisc.ShowPopUp("UNAVAILABLE", "Cannot fight system boss while <color=yellow>tutorial</color> is active.", null, true);
            return;
        }
        if (string.IsNullOrEmpty(planetConfig["boss"].ToString())) {
            GUIManager.instance.popUpMisc.ShowPopUp("NOT EXPLORED", "This planet has not been explored, stay tuned for future updates!");
            return;
        }

        string curPlanet = ConfigManager.DATA_GAMESAVE["currentPlanet"].ToString();
        if (!string.IsNullOrEmpty(curPlanet) && curPlanet != selectedPlanetId) {
            GUIManager.instance.popUpMisc.ShowPopUp("LEAVE PLANET", "The team is already fighting in a different planet, do you want to leave? Current path on that planet will be <color=yellow>resetted</color>.", OnAnswerCancel);
            return;
        }
        if (!isQueuedOpenPlanet && string.IsNullOrEmpty(curPlanet)) {   //when player hasn't selected any planet
            isQueuedOpenPlanet = true;
            OpenTeam();
            return;
        }
        isQueuedOpenPlanet = false;
        
        ConfigManager.DATA_GAMESAVE["currentStarSystem"] = selectedSystemId;
        ConfigManager.DATA_GAMESAVE["currentPlanet"] = selectedPlanetId;

        // A negative "teamStaminaMax" means stamina has not been set up for this landing. The
        // planet's stamina is doubled and shared among non-locked slots; for example, stamina 30
        // with 3 open slots gives 20 each. Every slot, locked ones included, gets a rounded-up
        // stamina entry.
        if (ExtensionMethods.ToFloat(ConfigManager.DATA_GAMESAVE["teamStaminaMax"]) < 0) {
            int notLocked = 0;
            for (int i = 0; i < ConfigManager.DATA_GAMESAVE["teamHeroes"].Count; i++) {
                if (ConfigManager.DATA_GAMESAVE["teamHeroes"][i].ToString() != "Locked")
                    notLocked++;
            }

            ConfigManager.teamStaminaMax = ExtensionMethods.ToFloat(planetConfig["stamina"]) * 2f / notLocked;
            ConfigManager.DATA_GAMESAVE["teamStaminaMax"] = ConfigManager.teamStaminaMax;
            ConfigManager.DATA_GAMESAVE["teamStamina"] = JsonMapper.ToObject("[]");
            for (int i = 0; i < ConfigManager.DATA_GAMESAVE["teamHeroes"].Count; i++) {
                ConfigManager.DATA_GAMESAVE["teamStamina"].Add(Mathf.CeilToInt(ConfigManager.teamStaminaMax));
            }
        } else {
            ConfigManager.teamStaminaMax = ExtensionMethods.ToFloat(ConfigManager.DATA_GAMESAVE["teamStaminaMax"]);
        }

        ConfigManager.SaveGame();
        selectedTabIndex = 2;
        RenderPlanet();
        // The warning appears for status 1 and for status 0 (debuffed), because only -1 counts as
        // weakened.
        if (selectedPlanetIndex == 0 && systemBossBuffStatus > -1)
        {
            GUIManager.instance.popUpMisc.ShowPopUp("WARNING", "This system boss is <color=yellow>not weakened</color>. Defeat all planet bosses to <color=yellow>debuff</color> the system boss, and complete all planets to <color=yellow>weaken</color> it.");
        }
    }
    /// <summary>
    /// On the system level the planet ring tracks its planet every frame. While following, Update
    /// moves the container by a fraction of the planet's world position, about a sixth of it per
    /// frame at 60 fps, which draws the planet toward the world origin. Dragging stops the
    /// following through OnDragSystemStart.
    /// </summary>
    protected override void Update() {
        base.Update();

        if (selectedPlanetIndex > -1 && selectedTabIndex == 1) {
            planetTarget.transform.position = planets[selectedPlanetIndex].position;

        }
        if (isFollowingPlanet && selectedTabIndex == 1) {
            systemContainer.transform.position = Vector3.Lerp(systemContainer.transform.position, systemContainer.transform.position - planets[selectedPlanetIndex].position, Time.deltaTime * 10);
        }
    }
    /// <summary>
    /// Ordinary planets (index above 0) show gold per day once conquered, and otherwise show
    /// progress, boss name ("?" when none is set) and completion rewards. Index 0 shows the system
    /// boss with its diamond reward or buff state. A negative index shows nothing.
    /// </summary>
    public void ShowPlanetTooltip(int index) {
        if (index > 0) {
            string bossId = planetConfig["boss"].ToString();
            GUIManager.instance.ShowSimpleTooltip("<color=#00ffff>" + ExtensionMethods.GetKeyByIndex(ConfigManager.CONFIG_GALAXY[selectedSystemIndex]["planets"], index).ToUpper() + "</color>"
                + (ExtensionMethods.ToBool(planetData["isConquered"]) ? " - <color=#33CC33>COMPLETED</color>" + "\n<sprite name=Gold> <color=yellow>+" + ExtensionMethods.ToInt(planetConfig["dailyGold"]) + "</color>/day" 
                : "\nDefeated: " + planetData["defeatedEnemies"].Count + "/" + totalSelectedEnemies + "\nBoss: <color=yellow>" + (string.IsNullOrEmpty(bossId) ? "?" : ConfigManager.CONFIG_CHARACTERS[bossId]["name"].ToString().ToUpper()) + "</color>"
                + "\nComplete: <sprite name=Gold> " + ExtensionMethods.ToInt(planetConfig["dailyGold"]) + "/day, <sprite name=Cube> " + ExtensionMethods.ToInt(planetConfig["cubes"])), attachObject: planets[index]);
        } else if (index == 0) {
            //boss
            string bossId = ConfigManager.CONFIG_GALAXY[selectedSystemIndex]["planets"][0]["boss"].ToString();
            int reward = ExtensionMethods.ToInt(planetConfig["dailyDiamond"]);
            GUIManager.instance.ShowSimpleTooltip("<size=25><color=yellow>SYSTEM BOSS</color></size>\n"
                            + "<color=#00ffff>" + ConfigManager.CONFIG_CHARACTERS[bossId]["name"].ToString().ToUpper() + "</color>"
                            + (ExtensionMethods.ToBool(planetData["isConquered"]) ? " - <color=#33CC33>DEFEATED</color>" + "\n<sprite name=Diamond> <color=#00CCFF>+" + reward + "</color>/day" :
                                (systemBossBuffStatus < 1 ? "\n<i>System boss is <color=yellow>" + (systemBossBuffStatus==-1? "weakened":"debuffed") + "</color>!</i>" 
                                : "\nReward: <sprite name=Diamond> " + reward + "/day" + "\n<i>Defeat all planet bosses\nto <color=yellow>weaken</color> the system boss.</i>"))
                            , attachObject: planets[index]);
        }
    }
    /// <summary>
    /// Domination counts conquered planets, leaving out index 0, the boss. For example, 4 of 6
    /// gives 66.67, shown as 66%. Even-indexed systems advertise a hero-slot unlock. Nothing is
    /// shown while the main menu is up.
    /// </summary>
    public void ShowSystemTooltip(int index) {
        if (GUIManager.instance.isMainMenuShown)
            return;
        float comp = 0;
        int done = 0;
        for (int i = 1; i < ConfigManager.DATA_GAMESAVE["galaxy"][selectedSystemIndex]["planets"].Count; i++) {
            if (ExtensionMethods.ToBool(ConfigManager.DATA_GAMESAVE["galaxy"][selectedSystemIndex]["planets"][i]["isConquered"]))
                done++;
        }
        comp = (100f * done / (ConfigManager.DATA_GAMESAVE["galaxy"][selectedSystemIndex]["planets"].Count - 1));

        bool isUnlocked = ExtensionMethods.ToBool(ConfigManager.DATA_GAMESAVE["galaxy"][selectedSystemId]["isUnlocked"]);
        GUIManager.instance.ShowSimpleTooltip("<color=#00ffff>" + ExtensionMethods.GetKeyByIndex(ConfigManager.CONFIG_GALAXY, index).ToUpper() + "</color>"
            + (!isUnlocked ? " - <color=#ff6666>LOCKED</color>" : string.Empty)
            + "\nPlanets: " + (ConfigManager.CONFIG_GALAXY[selectedSystemIndex]["planets"].Count - 1)
            + "\nDomination: <color=" + ((int)comp >= 100 ? "#33CC33" : "white") + ">" + (int)(comp) + "%</color>"
            + (selectedSystemIndex % 2 == 0 ? "\nComplete: Unlock hero slot" : string.Empty)
            + (!isUnlocked ? "\n<size=25><color=#CCCCCC><i>Defeat last <color=yellow>system boss</color> to unlock this one.</i></color></size>" : string.Empty)
            , default(Vector3), systems[index], false, -1f, 1);
    }
    /// <summary>
    /// Locked systems are not opened; unlocked ones switch to the system level.
    /// </summary>
    public void OpenSystem() {
        if (!ExtensionMethods.ToBool(ConfigManager.DATA_GAMESAVE["galaxy"][selectedSystemId]["isUnlocked"])) {
            return;
        }
        ActualOpenSystem();
    }
    public void ActualOpenSystem() {
        selectedTabIndex = 1;
    }
    public void OpenTeam() {
        popUpTeam.Open();
    }
    /// <summary>
    /// Raycasts follow the requested state at once, while deactivation waits for
    /// OnFinishShowBtnLeave after the reverse tween.
    /// </summary>
    public void ShowBtnLeave(bool isShown) {
        isBtnLeaveShown = isShown;
        if (isShown) {
            twnPos_btnLeave.gameObject.SetActive(true);
            twnPos_btnLeave.PlayForward();
        } else {
            twnPos_btnLeave.PlayReverse();
        }
        twnPos_btnLeave.GetComponent<CanvasGroup>().blocksRaycasts = isShown;
        
    }
    public void OnFinishShowBtnLeave() {
        if (!isBtnLeaveShown)
            twnPos_btnLeave.gameObject.SetActive(false);
    }
    /// <summary>
    /// Same pattern for the team button, with deactivation done by OnFinishShowBtnTeam.
    /// </summary>
    public void ShowBtnTeam(bool isShown) {
        isBtnTeamShown = isShown;
        if (isShown) {
            twnPos_btnTeam.gameObject.SetActive(true);
            twnPos_btnTeam.PlayForward();
        } else {
            twnPos_btnTeam.PlayReverse();
        }
    }
    public void OnFinishShowBtnTeam() {
        if (!isBtnTeamShown)
            twnPos_btnTeam.gameObject.SetActive(false);
    }
    public void OnDragSystemStart() {
        isFollowingPlanet = false;
    }
    public bool isUpgadeOpened;
    public void OnClickUpgrade() {
        OpenPopUpUpgrade(!isUpgadeOpened);
    }

    /// <summary>
    /// Opening the upgrade view hands raycasts to the upgrade popup and the gold/rep strip and
    /// takes them from the centre popup and the true-form/passive strip; closing does the opposite.
    /// Any chosen upgrade is cleared either way.
    /// </summary>
    public void OpenPopUpUpgrade(bool isOpened) {
        isUpgadeOpened = isOpened;
        cg_popUpUpgrade.blocksRaycasts = isOpened;
        cg_popUpCenter.blocksRaycasts = !isOpened;
        cg_trueFormPassive.blocksRaycasts = !isOpened;
        cg_goldRep.blocksRaycasts = isOpened;
        if (isOpened) {
            twnAlpha_popUpCenter.PlayForward();
            twnAlpha_popUpUpgrade.PlayForward();
            for (int i = 0; i < twnOpenUpgrade.Length; i++) {
                twnOpenUpgrade[i].PlayForward();
            }
            twnWidth_goldRep.PlayForward();
            twnAlpha_trueFormPassive.PlayForward();
            twnAlpha_goldRep.PlayForward();
        } else {
            twnAlpha_popUpCenter.PlayReverse();
            twnAlpha_popUpUpgrade.PlayReverse();
            for (int i = 0; i < twnOpenUpgrade.Length; i++) {
                twnOpenUpgrade[i].PlayReverse();
            }
            twnWidth_goldRep.PlayReverse();
            twnAlpha_trueFormPassive.PlayReverse();
            twnAlpha_goldRep.PlayReverse();
        }
        popUpTeam.selectedUpgradeIndex = -1;
    }

    /// <summary>
    /// Plays the click sound only when an upgrade was actually selected.
    /// </summary>
    public void OnClickCancelUpgrade() {
        if (popUpTeam.selectedUpgradeIndex >= 0) {
            popUpTeam.selectedUpgradeIndex = -1;
            AudioManager.instance.OnButtonClick();
        }
    }

    /// <summary>
    /// Story mode needs at least winCostEnergy; otherwise the energy popup opens instead of hero
    /// selection.
    /// </summary>
    public void OnClickedStory() {
        if (ConfigManager.currentEnergy < ConfigManager.winCostEnergy) {
            GUIManager.instance.popUpEnergy.Open();
            return;
        }
        GUIManager.instance.formSelectHeroLite.Show(SelectHeroTarget.Story);
    }
    public void OnClickedVersus() {
        GUIManager.instance.formSelectHeroLite.Show(SelectHeroTarget.Versus);

    }

    /// <summary>
    /// Restores the tooltip saved in OnUnfocused when focus returns, unless the main menu is shown.
    /// </summary>
    public override void OnFocused() {
        base.OnFocused();
        GUIManager.instance.EnableStartButton();
        if (!GUIManager.instance.isMainMenuShown)
            GUIManager.instance.RestoreTooltip();
    }

    public override void OnUnfocused() {
        base.OnUnfocused();
        GUIManager.instance.BackupTooltip();
    }

    protected override void Start() {
        base.Start();
        GUIManager.instance.EnableStartButton();
    }

    /// <summary>
    /// Caches child images by their names ("Core", "Air", "Image", "Text", "Emblem") and rebuilds
    /// heroButtons from the slot container, replacing the inspector array. Each listener captures
    /// its own copy of the loop index so that every button reports its own slot.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        mainMenu.SetActive(true);
        ssrChars.onSelectionChange += onSelectionChange_chars;
        imgPlanetsCore = new Image[planets.Length];
        imgPlanetsAir = new Image[planets.Length];
        for (int i = 0; i < planets.Length; i++) {
            imgPlanetsCore[i] = planets[i].Find("Core").GetComponent<Image>();
            imgPlanetsAir[i] = planets[i].Find("Air").GetComponent<Image>();
        }
        heroButtons = heroSlotsContainer.GetComponentsInChildren<ButtonHeroSlot>();
        heroButtonsImage = new Image[heroButtons.Length];
        heroButtonsText = new Text[heroButtons.Length];
        for (int i = 0; i < heroButtons.Length; i++) {
            heroButtonsImage[i] = heroButtons[i].transform.Find("Image").GetComponent<Image>();
            heroButtonsText[i] = heroButtons[i].transform.Find("Text").GetComponent<Text>();
            int tmpI = i;
            heroButtons[i].onClick.AddListener(() => {
                OnClickHeroSlot(tmpI);
            });
        }

        imgEquippedEmblems = new Image[heroImageContainers.Length];
        for (int i = 0; i < heroImageContainers.Length; i++) {
            imgEquippedEmblems[i] = heroImageContainers[i].Find("Emblem").GetComponent<Image>();
        }
        imgStars = new Image[systems.Length];
        for (int i = 0; i < systems.Length; i++) {
            imgStars[i] = systems[i].Find("Core").GetComponent<Image>();
            int tmpI = i;
            systems[i].GetComponent<Button>().onClick.AddListener(() => {
                OnClickSystem(tmpI);
            });
        }

    }
    /// <summary>
    /// Forwards each carousel page change to the selectedHeroIndex setter.
    /// </summary>
    void onSelectionChange_chars() {
        selectedHeroIndex = ssrChars.selectedIndex;
    }
    public Image[] imgStars;
    public Image[] imgPlanetsCore, imgPlanetsAir;
    public Image imgPlanetMap;
    public Transform mapContainer;
    public GameObject currentMap;
    public GameObject prefabArrow;
    /// <summary>
    /// Renames each system transform to its config key, which other methods rely on for name
    /// matching, and sets its icon and lock sprite. One system transform is needed per config
    /// entry.
    /// </summary>
    public void RenderGalaxy() {
        for (int i = 0; i < ConfigManager.CONFIG_GALAXY.Count; i++) {
            systems[i].name = ExtensionMethods.GetKeyByIndex(ConfigManager.CONFIG_GALAXY, i);
            imgStars[i].sprite = Resources.Load<Sprite>("Prefabs/GUI/Galaxy/PlanetIcons/" + ConfigManager.CONFIG_GALAXY[i]["type"].ToString());
            imgStars[i].transform.Find("Lock").GetComponent<Image>().sprite = ExtensionMethods.ToBool(ConfigManager.DATA_GAMESAVE["galaxy"][i]["isUnlocked"]) ? spriteSystemLockOff: spriteSystemLockOn;
        }
    }
    /// <summary>
    /// Copies the system's icon and hex colour onto the central star. It then sets up each planet
    /// slot: index 0 is the boss and keeps its own art, entries past the config count are hidden
    /// except index 0, and conquered planets get a daily-reward label with a dark outline while
    /// others get a red outline. The buff status is read last so tooltips and OpenPlanet use this
    /// system's value.
    /// </summary>
    public void RenderSystem() {
        //  star
        JsonData systemConfig = ConfigManager.CONFIG_GALAXY[selectedSystemIndex];
        imgStarCore.sprite = imgStars[selectedSystemIndex].sprite;
        imgStarCoreGlow.sprite = imgStarCore.sprite;
        imgStarGlow.color = Utils.HexToRGB(systemConfig["color"].ToString());
        imgStarGlow1.color = imgStarGlow.color;
        imgStarRing.color = imgStarGlow.color;
        JsonData systemData = ConfigManager.DATA_GAMESAVE["galaxy"][selectedSystemIndex];
        //  planets
        for (int i = 0; i < planets.Length; i++) {
            planets[i].name = systemConfig["planets"].GetKeyByIndex(i);
            if (i < systemConfig["planets"].Count) {
                if (i > 0) {
                    string planetType = systemConfig["planets"][i]["type"].ToString();
                    imgPlanetsCore[i].sprite = Resources.Load<Sprite>("Prefabs/GUI/Galaxy/PlanetIcons/" + planetType);

                    imgPlanetsAir[i].color = imgStarGlow.color;
                    imgPlanetsAir[i].SetAlpha(0.5f);

                    twnColor_Cirs[i].gameObject.SetActive(true);

                    planets[i].gameObject.SetActive(true);

                }
                txtSmallPlanetTTs[i].transform.parent.gameObject.SetActive(true);
                if (ExtensionMethods.ToBool(systemData["planets"][i]["isConquered"])) {
                    txtSmallPlanetTTs[i].text = "<color=#00ffff>" + (i == 0 ?  "BOSS" : planets[i].name.ToUpper()) + "</color>"
                    + (i > 0 ? "\n<size=20><color=yellow>+" + ExtensionMethods.ToInt(systemConfig["planets"][i]["dailyGold"]) + "</color>/day</size>" :
                    "\n<size=20><color=#00CCFF>+" + ExtensionMethods.ToInt(systemConfig["planets"][i]["dailyDiamond"]) + "</color>/day</size>");
                    txtSmallPlanetTTs[i].GetComponent<Outline>().effectColor = new Color(0, 0, 0, 0.5f);
                } else {
                        txtSmallPlanetTTs[i].text = (i == 0 ? "BOSS" : planets[i].name.ToUpper());
                        txtSmallPlanetTTs[i].GetComponent<Outline>().effectColor = new Color(1, 0, 0, 0.5f);
                }
            } else {
                twnColor_Cirs[i].gameObject.SetActive(false);
                planets[i].gameObject.SetActive(i == 0);
                txtSmallPlanetTTs[i].transform.parent.gameObject.SetActive(false);
            }
        }
        systemBossBuffStatus = ConfigManager.GetSystemBossBuffStatus(selectedSystemId);
    }

    /// <summary>
    /// Ensures a save entry (defeats, highscore, enemyId) exists for every node except node 0, and
    /// assigns each item-less node a hero. A stored enemyId is reused, so the roll stays fixed
    /// until the planet is reset. Otherwise a random hero is picked whose flag is set in the node's
    /// hero mask and whose class flag is set in its class mask.
    /// </summary>
    public GalaxyEnemyNode[] InitiateEnemiesHeroId(ref GameObject map, string systemId, string planetId) {
        JsonData planetData = ConfigManager.DATA_GAMESAVE["galaxy"][systemId]["planets"][planetId];

        GalaxyEnemyNode[] enemies = map.GetComponentsInChildren<GalaxyEnemyNode>();
        if (!planetData.ContainsKey("enemies")) {
            planetData["enemies"] = new JsonData();
        }
        for (int i = 1; i < enemies.Length; i++) {
            if (!planetData["enemies"].ContainsKey(enemies[i].name)) {
                planetData["enemies"][enemies[i].name] = new JsonData();
                planetData["enemies"][enemies[i].name]["defeats"] = 0;
                planetData["enemies"][enemies[i].name]["highscore"] = 0;
                planetData["enemies"][enemies[i].name]["enemyId"] = string.Empty;
            }
            string enemyHeroId = planetData["enemies"][enemies[i].name]["enemyId"].ToString();
            if (enemies[i].itemId == NodeItem.NONE) {
                if (!string.IsNullOrEmpty(enemyHeroId)) {
                    enemies[i].heroId = enemyHeroId;
                } else {
                    int index = 0;
                    IList<int> classesIndex = new List<int>();
                    // Each HeroClass value is tested as a bit of the node's class mask and
                    // recorded by its position in the enum. For example, a mask matching the first
                    // and third values gives {0, 2}, which is compared with each character's
                    // "type".
                    foreach (var item in System.Enum.GetValues(typeof(HeroClass))) {
                        if (((int)enemies[i].classes & (int)item) != 0) {
                            classesIndex.Add(index);
                        }
                        index++;
                    }
                    IList<string> availHeroIds = new List<string>();
                    index = 0;
                    foreach (var item in System.Enum.GetValues(typeof(HeroId))) {
                        if (((int)enemies[i].heroes & (int)item) != 0 && classesIndex.Contains(ExtensionMethods.ToInt(ConfigManager.CONFIG_CHARACTERS[item.ToString()]["type"])) ){
                            availHeroIds.Add(item.ToString());
                        }
                        index++;
                    }
                    // Random.Range with ints excludes the upper bound, so every candidate can be
                    // picked. When no hero passes both masks, the node keeps no hero.
                    if (availHeroIds.Count > 0) {
                        enemies[i].heroId = availHeroIds[Random.Range(0, availHeroIds.Count)];
                        planetData["enemies"][enemies[i].name]["enemyId"] = enemies[i].heroId;
                    }
                }
                enemies[i].RefreshPowerRating();
            }
        }
        return enemies;
    }
    /// <summary>
    /// Loaded map prefabs are kept per planet type, so each prefab is loaded from Resources only
    /// once.
    /// </summary>
    IDictionary<string, GameObject> mapPool = new Dictionary<string, GameObject>();
    public GameObject InitMap(string pType) {
        if (!mapPool.ContainsKey(pType))
            mapPool.Add(pType, Resources.Load<GameObject>("Prefabs/GUI/Galaxy/PlanetMaps/" + pType));
        return mapPool[pType];
    }
    public JsonData planetConfig;
    public List<HeroId> planetSpawnedEnemies;
    /// <summary>
    /// Replaces the previous map instance with a fresh one of this planet's type, sizes the scroll
    /// content to it and centres the view; a zero-size map gets clamped scrolling. A planet with no
    /// saved links is treated as a first encounter when nodes link up.
    /// </summary>
    public void RenderPlanet() {
        string planetType = ConfigManager.CONFIG_GALAXY[selectedSystemIndex]["planets"][selectedPlanetIndex]["type"].ToString();

        if (currentMap != null)
            Destroy(currentMap.gameObject);
        currentMap = Instantiate<GameObject>(InitMap(planetType));
        currentMap.transform.SetParent(mapContainer);
        currentMap.transform.localScale = Vector3.one;
        currentMap.transform.localPosition = Vector3.zero;
        enemies = currentMap.GetComponentsInChildren<GalaxyEnemyNode>();
        srPlanet.content.sizeDelta = currentMap.GetComponent<RectTransform>().sizeDelta;
        if (srPlanet.content.sizeDelta == Vector2.zero)
            srPlanet.movementType = ScrollRect.MovementType.Clamped;
        else
            srPlanet.movementType = ScrollRect.MovementType.Elastic;
        srPlanet.normalizedPosition = new Vector2(0.5f, 0.5f);
        bool curSystemFirstEncounter = false;
        if (planetData["links"].Count == 0)
            curSystemFirstEncounter = true;

        planetSpawnedEnemies = new List<HeroId>();
        for (int i = 0; i < enemies.Length; i++) {
            enemies[i].LinkToNextNodes(curSystemFirstEncounter);
            string recentDefeatedName = null;
            // The last entry of "currentDefeatedEnemies" is the most recent defeat. The X-mark's
            // second argument is false only for that node right after a galaxy-node win, and the
            // flag is cleared after the loop so it affects one render only.
            if (planetData["currentDefeatedEnemies"].Count > 0) {
                recentDefeatedName = planetData["currentDefeatedEnemies"][planetData["currentDefeatedEnemies"].Count - 1].ToString();
            }
            if (ExtensionMethods.ContainsString(planetData["currentDefeatedEnemies"], enemies[i].name)) {
                enemies[i].ShowXMark(true, recentDefeatedName != enemies[i].name && !GUIManager.isJustDefeatedGalaxyNode);

            }
            int tempI = i;
            // Node clicks come from pointer-down triggers, and each captures its own node index.
            Utils.AddTriggerListener(enemies[i].gameObject, EventTriggerType.PointerDown, () => {
                OnClickEnemy(tempI);
                AudioManager.instance.OnButtonClick();
            });
            // Node 0 never shows an avatar. Item nodes show the consumable icon with a hidden
            // border and are dimmed once taken, and hero nodes show the square avatar with a
            // class-coloured border and level.
            if (i != 0) {
                enemies[i].imgAvatarBorder.gameObject.SetActive(true);
                if (enemies[i].itemId != NodeItem.NONE) {
                    enemies[i].imgAvatar.sprite = Resources.Load<Sprite>("Prefabs/GUI/Equip/Consumable/" + enemies[i].itemId.ToString());
                    enemies[i].imgAvatarBorder.color = Color.white;
                    enemies[i].imgAvatarBorder.SetAlpha(0);
                    enemies[i].imgAvatarBorder.transform.localPosition = Vector3.zero;
                    if (ExtensionMethods.ContainsString(planetData["takenItemNodes"], enemies[i].name)) {
                        enemies[i].imgAvatar.SetAlpha(0.5f);
                    }
                } else if (!string.IsNullOrEmpty(enemies[i].heroId)) {
                    enemies[i].imgAvatar.sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Square/" + enemies[i].heroId);
                    enemies[i].imgAvatarBorder.color = ConfigManager.instance.heroColors[ExtensionMethods.ToInt(ConfigManager.CONFIG_CHARACTERS[enemies[i].heroId]["type"])];
                    enemies[i].imgAvatarBorder.SetAlpha(1);
                    enemies[i].ShowLevel();
                } else
                    enemies[i].imgAvatarBorder.gameObject.SetActive(false);
            } else {
                enemies[i].imgAvatarBorder.gameObject.SetActive(false);
            }

        }
        GUIManager.isJustDefeatedGalaxyNode = false;
        if (!string.IsNullOrEmpty(ConfigManager.DATA_GAMESAVE["playerLocation"].ToString())) {
            enemies[0].CheckUnavailable();
            GalaxyEnemyNode.CheckLinkedUnavailable(enemies[0]);
        }
        // The player starts on node 0 unless this planet is the saved current one, in which case
        // the node named in "playerLocation" is restored.
        string saveSystemId = ConfigManager.DATA_GAMESAVE["currentStarSystem"].ToString();
        string savePlanetId = ConfigManager.DATA_GAMESAVE["currentPlanet"].ToString();
        int newSelect = 0;
        if (saveSystemId == selectedSystemId && savePlanetId == selectedPlanetId) {

            string savePlayerId = ConfigManager.DATA_GAMESAVE["playerLocation"].ToString();
            for (int i = 0; i < enemies.Length; i++) {
                if (enemies[i].name == savePlayerId) {
                    newSelect = i;
                    break;
                }
            }
        }
        playerLocationIndex = newSelect;
        SetSelectedEnemyIndex(newSelect);
        playerMark.transform.localPosition = enemies[newSelect].transform.localPosition;

        RefreshNodeColor();
    }
    /// <summary>
    /// When the current node is cleared, its next nodes and link lines show as ready (cyan); while
    /// it is unbeaten they show as next (yellow).
    /// </summary>
    public void RefreshNodeColor() {
        bool unavail = ExtensionMethods.ToBool(ConfigManager.DATA_GAMESAVE["currentNodeDefeated"]);
        for (int j = 0; j < enemies[playerLocationIndex].nextNodes.Length; j++) {
            if (unavail) {
                enemies[playerLocationIndex].nextNodes[j].imgCore.sprite = spriteEnemyReady;
                enemies[playerLocationIndex].links[enemies[playerLocationIndex].nextNodes[j]].GetComponentInChildren<Image>().color = Color.cyan;
            } else {
                enemies[playerLocationIndex].nextNodes[j].imgCore.sprite = spriteEnemyNext;
                enemies[playerLocationIndex].links[enemies[playerLocationIndex].nextNodes[j]].GetComponentInChildren<Image>().color = Color.yellow;
            }
        }
    }
    /// <summary>
    /// The panel slides horizontally between x -250 and x 0 at a fixed y of 365 and fades with it.
    /// The emblem tweens restart each time it is shown.
    /// </summary>
    public void ShowSystemnPanel(bool isShown) {
        cg_systemPanel.blocksRaycasts = isShown;
        if (isShown) {
            twnPos_systemPanel.gameObject.SetActive(true);
            twnPos_systemPanel.from = new Vector3(-250, 365);
            twnPos_systemPanel.to = new Vector3(0, 365);
            twnPos_systemPanel.PlayFromStart();
            twnAlpha_systemPanel.PlayForward();
            if (twnSPEmblem == null)
                twnSPEmblem = imgSPEmblem.gameObject.GetComponentsInChildren<UITweener>();
            Utils.PlayTweens(twnSPEmblem, true, true);
        } else {
            twnPos_systemPanel.from = new Vector3(0, 365);
            twnPos_systemPanel.to = new Vector3(-250, 365);
            twnPos_systemPanel.PlayFromStart();
            twnAlpha_systemPanel.PlayReverse();
        }
    }
    /// <summary>
    /// Raycast blocking stands in for the shown flag here, since ShowSystemnPanel sets it before
    /// the slide starts.
    /// </summary>
    public void OnFinishCloseSystemPanel() {
        if (!cg_systemPanel.blocksRaycasts)
            twnPos_systemPanel.gameObject.SetActive(false);
    }
    /// <summary>
    /// Shows the panel content page whose index equals the current tab. The galaxy page counts
    /// systems with "finalBossKilled" and planets with at least one boss kill, leaving out each
    /// system's index 0, against config totals. The system page shows the planet's emblem drop and
    /// class wheel.
    /// </summary>
    public void RefreshSystemPanel() {
        for (int i = 0; i < systemPanelContent.Length; i++) {
            systemPanelContent[i].SetActive(selectedTabIndex == i);
        }
        if (selectedTabIndex == 0) {//system
            int doneSys = 0;
            int donePla = 0;
            for (int i = 0; i < ConfigManager.DATA_GAMESAVE["galaxy"].Count; i++) {
                if (ExtensionMethods.ToBool(ConfigManager.DATA_GAMESAVE["galaxy"][i]["finalBossKilled"]))
                    doneSys++;
                for (int j = 1; j < ConfigManager.DATA_GAMESAVE["galaxy"][i]["planets"].Count; j++) {
                    if (ExtensionMethods.ToInt(ConfigManager.DATA_GAMESAVE["galaxy"][i]["planets"][j]["bossKills"]) > 0)
                        donePla++;
                }
            }
            int totalPlaNum = 0;
            for (int i = 0; i < ConfigManager.CONFIG_GALAXY.Count; i++) {
                totalPlaNum += ConfigManager.CONFIG_GALAXY[i]["planets"].Count - 1;
            }
            txtSP_ga_desc.text = "<line-height=90%><color=#00ffff>SUMMARY</color>"
                + "\n<line-height=80%><size=25>  <sprite name=Gold> <color=yellow>+" + (int)ConfigManager.GetDailyGold() + "</color>/day"
                + "\n  <sprite name=Diamond> <color=#00CCFF>+" + (int)ConfigManager.GetDailyDiamond() + "</color>/day</size>"
                + "\n\n<line-height=90%><color=#00ffff>COMPLETED</color>"
                + "\n<line-height=85%><size=25>  SYSTEMS: <color=yellow>" + doneSys + "/" + ConfigManager.CONFIG_GALAXY.Count + "</color>"
                + "\n  PLANETS: <color=yellow>" + donePla + "/" + totalPlaNum + "</color></size>";
        } else if (selectedTabIndex == 1) {
            txtSPTitle.text = selectedPlanetId;
            txtSPEmblemLevel.text = "LEVEL " + planetConfig["dropLevel"][0].ToString() + "-" + planetConfig["dropLevel"][1].ToString();
            imgSPEmblem.sprite = string.IsNullOrEmpty(planetConfig["dropType"].ToString()) ? Resources.Load<Sprite>("Prefabs/GUI/Equip/Emblem/Unknown") : Resources.Load<Sprite>("Prefabs/GUI/Equip/Emblem/" + planetConfig["dropType"].ToString());
            imgSPEmblemGlow.sprite = imgSPEmblem.sprite;



            // Building the wheel also sets totalSelectedEnemies, which the next line prints.
            listClassPieces.RenderList(GetEnemyClassWheelData(selectedSystemId, selectedPlanetId), true);

            txtSPTotal.text = totalSelectedEnemies + "";
        }
    }
    /// <summary>
    /// Counts the planet's hero nodes per class, using the map prefab rather than a live instance.
    /// For an explored planet this also rolls and stores enemy ids through InitiateEnemiesHeroId.
    /// An unexplored planet, one with no boss, reports -1 for every class.
    /// </summary>
    public JsonData GetEnemyClassWheelData(string systemId, string planetId) {
        JsonData planetConfig = ConfigManager.CONFIG_GALAXY[systemId]["planets"][planetId];
        int[] classEnemies = new int[ConfigManager.classOrder.Count];
        if (string.IsNullOrEmpty(planetConfig["boss"].ToString())) {
            for (int i = 0; i < classEnemies.Length; i++)        //initiate with -1:
                classEnemies[i] = -1;
        } else {
            GameObject map = InitMap(planetConfig["type"].ToString());
            GalaxyEnemyNode[] enemies = InitiateEnemiesHeroId(ref map, systemId, planetId);
            for (int i = 0; i < enemies.Length; i++) {
                if (!string.IsNullOrEmpty(enemies[i].heroId)) {
                    classEnemies[ExtensionMethods.ToInt(ConfigManager.CONFIG_CHARACTERS[enemies[i].heroId]["type"])]++;
                }
            }
        }
        totalSelectedEnemies = ExtensionMethods.ToInt(planetConfig["totalEnemies"]);
        JsonData wheelData = JsonMapper.ToObject("[]");

        // Pieces follow classOrder, while counts are indexed by class id. For example, with
        // classOrder [2, 0, 1] the first piece carries the count for class 2.
        for (int i = 0; i < ConfigManager.classOrder.Count; i++) {
            JsonData onePiece = new JsonData();
            onePiece["index"] = i;
            onePiece["label"] = ConfigManager.heroClasses[ConfigManager.classOrder[i]];
            onePiece["heroClass"] = ConfigManager.classOrder[i];
            onePiece["value"] = classEnemies[ConfigManager.classOrder[i]];
            wheelData.Add(onePiece);
        }

        return wheelData;
    }
    /// <summary>
    /// Lists each emblem stat as a tab-separated line, with "Crit Power" shortened to "CRIT PWR",
    /// under the emblem's name and description.
    /// </summary>
    public void OnClickEmblem() {
        string emblemId = planetConfig["dropType"].ToString();
        JsonData emblemConfig = ConfigManager.CONFIG_Equips["emblem"][emblemId];
        Dictionary<string, int> emblemStats = ConfigManager.GetEmblemStats(emblemId);
        string statsText = string.Empty;
        foreach (var item in emblemStats) {
            statsText += (statsText.Length == 0 ? string.Empty : "\n") + "\t" + (item.Key == "Crit Power" ? "CRIT PWR" : item.Key.ToUpper()) + " \t<color=#00DDFF>" + item.Value + "%</color>";
        }
        GUIManager.instance.ShowSimpleTooltip("<color=#00ffff>" + emblemConfig["name"].ToString().ToUpper() + "</color> - " + emblemConfig["desc"].ToString().ToUpper() + "\n<size=25>" + statsText + "</size>"
            + "\n<color=#CCCCCC><i>The planet's boss is equipped with this\nemblem and may drop it when defeated.</i></color>", default(Vector3), imgSPEmblem.transform, false, -1f, 0, null, Vector3.right * 50);
    }

    /// <summary>
    /// Only unlocked heroes can equip. The roster icon is updated, along with the first team slot
    /// holding this hero, and the emblem id is then saved in the hero's "bosses" entry.
    /// </summary>
    public void OnEquipEmblem(string heroId, string emblemId) {

        if (!ExtensionMethods.ToBool(ConfigManager.DATA_GAMESAVE["bosses"][heroId]["unlocked"])) {
            return;
        }
        int index = System.Array.IndexOf(ConfigManager.baseHeroIds, heroId);
        imgEquippedEmblems[index].gameObject.SetActive(true);
        imgEquippedEmblems[index].sprite = Resources.Load<Sprite>("Prefabs/GUI/Equip/Emblem/" + emblemId);
        for (int i = 0; i < ConfigManager.DATA_GAMESAVE["teamHeroes"].Count; i++) {
            if (ConfigManager.DATA_GAMESAVE["teamHeroes"][i].ToString() == heroId) {
                heroButtons[i].imgEmblem.gameObject.SetActive(true);
                heroButtons[i].imgEmblem.sprite = imgEquippedEmblems[index].sprite;
                break;
            }
        }
        ConfigManager.DATA_GAMESAVE["bosses"][heroId]["emblem"] = emblemId;
        ConfigManager.SaveGame();
    }
    /// <summary>
    /// The dragged object's name is taken as the emblem id, which is equipped on the hero currently
    /// shown in the carousel.
    /// </summary>
    public void OnDropEmblem(UnityEngine.EventSystems.BaseEventData data) {
        if (GUIManager.draggingObject == null)
            return;
        UnityEngine.EventSystems.PointerEventData pointerData = data as UnityEngine.EventSystems.PointerEventData;
        OnEquipEmblem(ConfigManager.baseHeroIds[selectedHeroIndex], pointerData.pointerDrag.gameObject.name);
    }
}
