/*
 * Drives the main-menu scene and the hand-off into a match. Awake sends the player back to scene 0
 * when BufferManager has not loaded. Otherwise it resets the static match settings on GameManager,
 * registers this object as instance, builds the hero sort lists and rewrites the saved misc
 * inventory. Start points FirebaseMP's arena callbacks at FormArena, and OnDisable clears them.
 * Pop-ups live in popUpStack, whose last entry is the focused one and gets first chance at keys
 * before the current form. StartGame fills GameManager and starts an async scene load, which
 * Update later lets activate.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GUIManager2 : BaseGameObject {
    public static bool isFirstDailyAppLaunch;

    /// <summary>
    /// Half the width and height of mainRectT's rect, set in Awake; a 1920 by 1080 rect gives (960,
    /// 540).
    /// </summary>
    public static Vector2 guiHalfSize;
    public RectTransform mainRectT;
    public GameObject rootContainer;

    public static GUIManager2 instance;

    public FromMainMenu fromMainMenu;
    public TopBar topBar;
    public GameObject cubeCubeForm;

    public GameObject buttonBackHome;
    public GameObject buttonUserInfo;

    /// <summary>
    /// Open pop-ups in focus order, with the focused one last. Awake creates it after the
    /// BufferManager check, so it stays null when Awake returns early.
    /// </summary>
    public List<PopUpBase2> popUpStack;

    /// <summary>
    /// Form that gets keys after the pop-ups; Awake sets it to fromMainMenu, and CheckFullScreen
    /// counts any other form as full screen.
    /// </summary>
    public static FormBase2 formCurrent;
    public static FormBase2 formLast;

    /// <summary>
    /// Collected hero ids ordered by rarity, Common to Legendary and the reverse; RefreshListHero
    /// rebuilds these and the two power lists together.
    /// </summary>
    public static List<string> listHerosRareUp;
    public static List<string> listHerosRareDown;
    /// <summary>
    /// The same ids ordered by power rating, ascending and descending; heroes with equal ratings
    /// keep their rarity order.
    /// </summary>
    public static List<string> listHerosPowerUp;
    public static List<string> listHerosPowerDown;
    /// <summary>
    /// True only for the menu load in which Awake found the saved isFirstTime flag set.
    /// </summary>
    public bool isFirstTime;
    /// <summary>
    /// Scene load begun by LoadGame; while it is non-null StartGame refuses to start another and
    /// Update watches its progress.
    /// </summary>
    private AsyncOperation async;
    // Setting up keyBuffs manually
    public string[] keyBuff = new[]
    {
        "Health", "Mana", "Armor", "Resist", "Melee", "Spell", "CritRate", "CritMult", "HPRegen", "MPRegen"
    };

    /// <summary>
    /// Puts GameManager's static match settings back to their defaults; Awake calls it on each menu
    /// load, and StartGame then sets the ones a new match needs.
    /// </summary>
    public void ResetGameManagerVars()
    {
        GameManager.char0Handicap = 1f;
        GameManager.char1Handicap = 1f;
        GameManager.currentIntroMapIndex = -1;
        GameManager.isPlanetBoss = false;
        GameManager.isSystemBoss = false;
        GameManager.teamHeroIndex = -1;
        GameManager.aiPowerRating = -1;
        GameManager.aiPowerMult = 1f;
        GameManager.aiUpgradeLevel = 0;
        GameManager.aiExpLevel = 0;
        GameManager.aiLevel = -1;
        GameManager.isGalaxyAwaken = false;
        GameManager.isGalaxySonicBlastUnlocked = false;
        GameManager.canKnockdown = -1;
        GameManager.canUseHeavy = -1;
        GameManager.canDefMultiKnockdown = -1;
        GameManager.canUseMultiKnockdown = -1;
        GameManager.canUseShield = -1;
        GameManager.canUseSkill1 = -1;
        GameManager.canUseSkill2 = -1;
        GameManager.canUseSkill3 = -1;
        GameManager.mapId = null;
        GameManager.isScannedNode = false;
        GameManager.fixedRewards = null;
        GameManager.aiLevelAdd = 0;
    }
    protected override void Awake() {
        base.Awake();


        // Set guiHalfSize
        guiHalfSize = new Vector2(mainRectT.rect.width  / 2, mainRectT.rect.height / 2);

        // Load Buffer everytime Main Menu is activated
        if(!BufferManager.loaded) {
            // Load scene at index 0 (LoadingScene)
            SceneManager.LoadScene(0);
            // Returning here skips the rest of Awake, so instance, popUpStack, formCurrent and the
            // hero lists are not set by this object while scene 0 loads.
            return;
        }

        // Activate Root
        StartCoroutine(ActivateRoot());

        ResetGameManagerVars();

        instance = this;
        popUpStack = new List<PopUpBase2>();

        // Set main event items
        formCurrent = fromMainMenu;

        // Show top bar
        topBar.gameObject.SetActive(true);
        // The saved flag is read and cleared in the same step, so later menu loads see false
        // unless something sets it again.
        if (ConfigManager.DATA_GAMESAVE["isFirstTime"].ToBool())
        {
            isFirstTime = true;
            ConfigManager.DATA_GAMESAVE["isFirstTime"] = false;
            Debug.Log("AAA SET IS FIRST TIME FALSE");
        }

        RefreshListHero();

        // Emblem things
        JsonData CONFIG_Emblems = ConfigManager.CONFIG_Equips["emblem"]["0"]["stats"];
        // Replaces the inline keyBuff values with the stat keys of emblem "0" in config order,
        // every time Awake gets this far.
        keyBuff = new string[CONFIG_Emblems.Count];
        for (int i = 0; i < CONFIG_Emblems.Count; i++) {
            keyBuff[i] = CONFIG_Emblems.GetKeyByIndex(i);
        }

        // Rebuilds the misc inventory in two passes. Each fragExp key in config comes first, with
        // its saved count or 0, and then every other saved key follows. For example, config
        // fragExp_1 and fragExp_2 with a save of {fragExp_1: 3, potion: 2} gives {fragExp_1: 3,
        // fragExp_2: 0, potion: 2}.
        JsonData temp = new JsonData();
        // Add fragExp to inventory if the player dont have
        for (int i = 0; i < ConfigManager.CONFIG_Equips["fragExp"].Count; i++) {
            string key = ConfigManager.CONFIG_Equips["fragExp"].GetKeyByIndex(i);
            if(ConfigManager.DATA_GAMESAVE["inventory"]["misc"].ContainsKey(key)) {
                temp[key] = ConfigManager.DATA_GAMESAVE["inventory"]["misc"][key].ToInt();
            } else {
                temp[key] = 0;
            }
        }
        // Put other item to temp to save
        for (int i = 0; i < ConfigManager.DATA_GAMESAVE["inventory"]["misc"].Count; i++) {
            string key = ConfigManager.DATA_GAMESAVE["inventory"]["misc"].GetKeyByIndex(i);
            // Saved keys containing fragExp_ are skipped here, so those not listed in config do
            // not survive the rebuild.
            if(!key.Contains("fragExp_")) {
                temp[key] = ConfigManager.DATA_GAMESAVE["inventory"]["misc"][key];
            }
        }
        // Move temp to inventory
        ConfigManager.DATA_GAMESAVE["inventory"]["misc"] = temp;
    }
    /// <summary>
    /// Buckets collected heroes by rarity from the save's bosses and joins the buckets into the up
    /// and down rarity lists. It then copies those lists and sorts the copies by each hero's Versus
    /// power rating.
    /// </summary>
    public void RefreshListHero()
    {
        List<string> heroColectRareCommon = new List<string>();
        List<string> heroColectRareUncommon = new List<string>();
        List<string> heroColectRareRare = new List<string>();
        List<string> heroColectRareLegendary = new List<string>();
        // Sẽ add những hero khác vào dslistHero nếu có trong list data game save
        for (int i = 0; i < ConfigManager.DATA_GAMESAVE["bosses"].Count; i++)
        {
            // Of an awaken pair only one form is listed. An awakened form is skipped until it is
            // unlocked, and its base form is skipped once the awakened form is unlocked.
            if (ConfigManager.CONFIG_CHARACTERS[ConfigManager.DATA_GAMESAVE["bosses"].GetKeyByIndex(i)].ContainsKey("awakenFrom"))
            {
                if (!ConfigManager.DATA_GAMESAVE["bosses"][i]["unlocked"].ToBool())
                {
                    continue;
                }
            }

            if (ConfigManager.CONFIG_CHARACTERS[ConfigManager.DATA_GAMESAVE["bosses"].GetKeyByIndex(i)].ContainsKey("awakenTo"))
            {
                if (ConfigManager.DATA_GAMESAVE["bosses"][ConfigManager.CONFIG_CHARACTERS[ConfigManager.DATA_GAMESAVE["bosses"].GetKeyByIndex(i)]["awakenTo"].ToString()]["unlocked"].ToBool())
                {
                    continue;
                }
            }

            // Heroes whose rare value is none of the four names are printed and left out of every
            // list.
            switch (ConfigManager.CONFIG_CHARACTERS[ConfigManager.DATA_GAMESAVE["bosses"].GetKeyByIndex(i)]["rare"].ToString())
            {
                case "Common":
                    heroColectRareCommon.Add(ConfigManager.DATA_GAMESAVE["bosses"].GetKeyByIndex(i));
                    break;
                case "Uncommon":
                    heroColectRareUncommon.Add(ConfigManager.DATA_GAMESAVE["bosses"].GetKeyByIndex(i));
                    break;
                case "Rare":
                    heroColectRareRare.Add(ConfigManager.DATA_GAMESAVE["bosses"].GetKeyByIndex(i));
                    break;
                case "Legendary":
                    heroColectRareLegendary.Add(ConfigManager.DATA_GAMESAVE["bosses"].GetKeyByIndex(i));
                    break;
                default:
                    print("Lỗi kiểu Rare của Hero");
                    break;
            }

        }

        listHerosRareUp = new List<string>();
        listHerosRareUp.AddRange(heroColectRareCommon);
        listHerosRareUp.AddRange(heroColectRareUncommon);
        listHerosRareUp.AddRange(heroColectRareRare);
        listHerosRareUp.AddRange(heroColectRareLegendary);

        listHerosRareDown = new List<string>();
        listHerosRareDown.AddRange(heroColectRareLegendary);
        listHerosRareDown.AddRange(heroColectRareRare);
        listHerosRareDown.AddRange(heroColectRareUncommon);
        listHerosRareDown.AddRange(heroColectRareCommon);


        listHerosPowerUp = new List<string>();
        listHerosPowerUp.AddRange(listHerosRareUp);
        listHerosPowerDown = new List<string>();
        listHerosPowerDown.AddRange(listHerosRareDown);

        string temp = string.Empty;
        Dictionary<string, int> listHerosPowerRating = new Dictionary<string, int>();
        // Each rating is computed once up front, so the sort below only looks values up.
        for (int i = 0; i < listHerosPowerUp.Count; i++)
        {
            listHerosPowerRating.Add(listHerosPowerUp[i], HeroStats.GetPlayerHeroStats(listHerosPowerUp[i],GameType.Versus).powerRating);
        }
        // Sap xep power
        for (int i = 0; i < listHerosPowerUp.Count - 1; i++)
        {
            // Bubble sorts both lists in the same passes, since they hold the same ids. Swaps
            // happen only on a strict difference. With ratings A=5, B=3, C=8 and rarity order A,
            // B, C, the up list becomes B, A, C, and the down list, starting from C, B, A, becomes
            // C, A, B.
            for (int j = 0; j < listHerosPowerUp.Count - 1 - i; j++)
            {
                if (listHerosPowerRating[listHerosPowerUp[j]] > listHerosPowerRating[listHerosPowerUp[j + 1]])
                {
                    temp = listHerosPowerUp[j];
                    listHerosPowerUp[j] = listHerosPowerUp[j + 1];
                    listHerosPowerUp[j + 1] = temp;
                }
                if (listHerosPowerRating[listHerosPowerDown[j]] < listHerosPowerRating[listHerosPowerDown[j + 1]])
                {
                    temp = listHerosPowerDown[j];
                    listHerosPowerDown[j] = listHerosPowerDown[j + 1];
                    listHerosPowerDown[j + 1] = temp;
                }
            }
        }
    }

    /// <summary>
    /// Hands FirebaseMP's arena events to the FormArena instance for as long as this object stays
    /// enabled, and tells SceneLoadingBar that buffering has finished.
    /// </summary>
    protected override void Start() {
        base.Start();


        FirebaseMP.OnUpdate = FormArena.instance.OnUpdate;
        FirebaseMP.OnLogKicked = FormArena.instance.OnLogKicked;
        FirebaseMP.OnFinishArena = FormArena.instance.OnFinishArena;
        FirebaseMP.OnClientFinishArena = FormArena.instance.OnClientFinishArena;

        if (CrossAdPlugin.CrossAdsManager.Instance != null)
            CrossAdPlugin.CrossAdsManager.Instance.HideFloatAds();

        SceneLoadingBar.finishedBuffering = true;
    }
    /// <summary>
    /// Clears the callbacks set in Start, so FirebaseMP stops calling into this scene's FormArena
    /// once this object is disabled.
    /// </summary>
    void OnDisable()
    {
        FirebaseMP.OnUpdate = null;
        FirebaseMP.OnLogKicked = null;
        FirebaseMP.OnFinishArena = null;
        FirebaseMP.OnClientFinishArena = null;
    }
    /// <summary>
    /// Keeps the menu hidden while the loading bar shows briefly and then hides. The root only
    /// appears, with UI audio attached, once SceneLoadingBar.isShown is false, which is polled
    /// every 0.1 seconds.
    /// </summary>
    System.Collections.IEnumerator ActivateRoot() {
        rootContainer.SetActive(false);

        SceneLoadingBar.Show(true);
        yield return new WaitForSeconds(0.1f);
        SceneLoadingBar.Show(false);

        while (SceneLoadingBar.isShown) {
            yield return new WaitForSeconds(0.1f);
        }

        rootContainer.SetActive(true);
        ConfigManager.AttachUIAudio(rootContainer);
    }

    /// <summary>
    /// Moves popUp to the top, reusing its entry if it is already stacked, so it is never listed
    /// twice. The old top gets OnUnfocused unless it is the same pop-up.
    /// </summary>
    public void AddToPopUpStack(PopUpBase2 popUp) {
        if(popUpStack.Count > 0) {
            if(popUpStack[popUpStack.Count - 1] != popUp) {
                popUpStack[popUpStack.Count - 1].OnUnfocused();
            }
        }
        if(popUpStack.Contains(popUp)) {
            popUpStack.Remove(popUp);
        }
        popUpStack.Add(popUp);
        popUpStack[popUpStack.Count - 1].OnFocused();

        // Raises popUp above any stacked sibling drawn after it. For example, with popUp at
        // sibling index 1 and others at 3 and 2, it moves to 3. The one that was at 2 shifts down
        // to 1, so no further move is needed.
        if(popUp.requiresTopOnOpen) {
            for (int i = 0; i < popUpStack.Count; i++) {
                if(popUpStack[i] != popUp) {
                    if(popUpStack[i].transform.parent == popUp.transform.parent) {
                        if(popUpStack[i].transform.GetSiblingIndex() > popUp.transform.GetSiblingIndex()) {
                            popUp.transform.SetSiblingIndex(popUpStack[i].transform.GetSiblingIndex());
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// The removed pop-up gets no OnUnfocused here; only the new top, if any, is refocused.
    /// </summary>
    public void RemoveFromPopUpStack(PopUpBase2 popUp) {
        if(popUpStack.Contains(popUp)) {
            popUpStack.Remove(popUp);
        }
        if(popUpStack.Count > 0) {
            popUpStack[popUpStack.Count - 1].OnFocused();
        }
    }
    /// <summary>
    /// Each pop-up's backPopUp is cleared before its Close call.
    /// </summary>
    public void ClearPopUpStack() {
        for (int i = 0; i < popUpStack.Count; i++) {
            popUpStack[i].backPopUp = null;
            popUpStack[i].Close();
        }
    }
    /// <summary>
    /// ReferenceEquals checks the raw reference rather than Unity's overloaded null test. Returns
    /// false when the stack is empty.
    /// </summary>
    public bool CloseLastPopUp() {
        if(popUpStack.Count > 0 && !ReferenceEquals(popUpStack[popUpStack.Count - 1], null)) {
            popUpStack[popUpStack.Count - 1].Close();
            return true;
        }
        return false;
    }
    /// <summary>
    /// Static, so it stays false across later menu loads in the same run; enemy totals are
    /// therefore counted only on the first Update after launch.
    /// </summary>
    public static bool isFirstLoad = true;

    // Show the rank card with the time left before the rank drops
    public void ShowRankExpire(ArenaStats arenaStats, CardRank cardRankExpire)
    {

        Debug.Log("???1? " +FirebaseMP.GetServerTime()+"_"+arenaStats?.lastArenaEnded);
        Debug.Log("???2?rank:"+arenaStats?.rank);
        float expireMinutes = ConfigManager.CONFIG_Arena["time"]["expire"].ToFloat();
        // Shows the card when there are stats and either no arena id is set, or time has passed
        // since the last arena and the rank is above 0.
        if (arenaStats != null && (string.IsNullOrEmpty(arenaStats.arenaId) || ((FirebaseMP.GetServerTime() - arenaStats.lastArenaEnded).TotalMinutes > 0 && arenaStats.rank > 0)))
        {
            cardRankExpire.gameObject.SetActive(true);
            TimeSpan time = FirebaseMP.GetServerTime() - arenaStats.lastArenaEnded;
            // One rank is lost per full expire period. With a 60-minute period, 150 minutes
            // elapsed and rank 10, two ranks drop and rankCurrent is 8.
            int munberRankDown = (int)(time.TotalMinutes / expireMinutes);
            int rankCurrent = Mathf.Clamp(arenaStats.rank - munberRankDown, 0, 999);
            Debug.Log("???3?time:" + time.TotalMinutes + "_munberRankDown:" + munberRankDown + "_rankCurrent:" + rankCurrent);
            if (rankCurrent > 0)
            {
               int[] localRank=FirebaseMP.GetRankIndex(rankCurrent);
               // This works out to expire × (drops + 1) − elapsed, the time left until the next
               // drop; the example above gives 60 × 3 − 150 = 30 minutes.
               TimeSpan remainingTime = TimeSpan.FromMinutes((expireMinutes - time.TotalMinutes) + (expireMinutes * munberRankDown));

                cardRankExpire.imageRank.sprite =  Resources.Load<Sprite>("Prefabs/GUI2/Rank/SampleSize/" + ConfigManager.CONFIG_Arena["rank"].GetKeyByIndex(localRank[0]) + localRank[1]);
                // The minute figure is shown one higher than the whole minutes left, so 30 minutes
                // reads "0d 0h 31m".
                cardRankExpire.timeCountDown.text = remainingTime.Days + "d " + remainingTime.Hours + "h " + (remainingTime.Minutes + 1) + "m ";
            }
            else
            {
                cardRankExpire.gameObject.SetActive(false);
            }
        }
        else
        {
            cardRankExpire.gameObject.SetActive(false);
        }
    }

    // Caculator total enemy for planet and system
    public void CalculatorTotalEnemy()
    {
        // Loads each planet's map prefab by system and planet index and counts its nodes that have
        // a hero id. It writes totalEnemies per planet and the sum per system, so planets with 3
        // and 5 give the system 8.
        for (int systemMap = 0; systemMap < ConfigManager.DATA_GAMESAVE["galaxy"].Count; systemMap++)
        {
            int TotalEnemies = 0;
            for (int planetMap = 0; planetMap < ConfigManager.DATA_GAMESAVE["galaxy"][systemMap]["planets"].Count; planetMap++)
            {
                PlanetMap dataPlanet = Resources.Load<GameObject>("Prefabs/GUI/Galaxy/MapTest/" + systemMap + "_" + planetMap).GetComponent<PlanetMap>();
                int PlanetEnemies = 0;
                for (int i = 0; i < dataPlanet.nodes.Length; i++)
                {
                    if (!string.IsNullOrEmpty(dataPlanet.nodes[i].heroId))
                    {
                        PlanetEnemies++;
                        TotalEnemies++;
                    }
                }
                ConfigManager.DATA_GAMESAVE["galaxy"][systemMap]["planets"][planetMap]["totalEnemies"] = PlanetEnemies;
            }
            ConfigManager.DATA_GAMESAVE["galaxy"][systemMap]["totalEnemies"] = TotalEnemies;
        }
    }

    protected override void Update() {
		base.Update();
        if (async != null) {
            float realProgress = async.progress;
                
            // With allowSceneActivation off, Unity's async progress stops at 0.9, so this
            // threshold catches a finished load and lets it activate.
            if(async.progress >= 0.89f) {
                realProgress = 1;
                OnShowEmblemComplete();
            }
        }
        if (isFirstLoad)
        {
            // Calculator total enemy in planet and system
            CalculatorTotalEnemy();
            isFirstLoad = false;
        }

    }

    /// <summary>
    /// Sets up GameManager for a match and loads the in-game scene. Calls made while a load is
    /// pending are ignored with a warning.
    /// </summary>
    public void StartGame(GameType gameType, string mapId, bool isTagTeam = false, HeroStats[] team0stats = null, HeroStats[] team1stats = null)
    {
        if (async != null)
        {
            Debug.LogWarning("START GAME CALLED WHILE LOADING");
            return;
        }

        ConfigManager.gameTypeJustPlay = gameType;

        GameManager.isTutorial = false;
        GameManager.gameType = gameType;
        GameManager.versusGameIndex = 1;
        GameManager.InitVersusHeroIds();
        GameManager.mapId = mapId;

        // Only the first entry of each team array becomes the single character's stats; a missing
        // team leaves null.
        if (team0stats != null) {
            GameManager.char0stats = team0stats[0];
        } else {
            GameManager.char0stats = null;
        }

        if (team1stats != null) {
            GameManager.char1stats = team1stats[0];
        } else {
            GameManager.char1stats = null;
        }

        // When isTagTeam is false, the tagTeam arrays are left as they were.
        if (isTagTeam) {
            if (team0stats != null) {
                GameManager.tagTeam0HeroStats = team0stats;
            } else {
                GameManager.tagTeam0HeroStats = null;
            }

            if (team1stats != null) {
                GameManager.tagTeam1HeroStats = team1stats;
            } else {
                GameManager.tagTeam1HeroStats = null;
            }
        }
        // Tag teams should always be given team hero stats, unless it's an annon competition (different gamemode)
        GameManager.isTagTeam = isTagTeam;

        // Copies the tutorial action and id currently awaited by TutorialManagerGUI, so they carry
        // into the loaded scene.
        GameManager.onGoingTutActionGUI = TutorialManagerGUI.instance.listeningTutAction;
        GameManager.onGoingTutIdGUI = TutorialManagerGUI.instance.currentTutId;
        GameManager.lastGameLoserId = null;
        GameManager.lastGameLoserTeam = -1;

        StartCoroutine(LoadGame("Main Ingame"));
    }

    /// <summary>
    /// Shows the loading bar and begins the load with activation held back; Update releases it once
    /// progress is high enough.
    /// </summary>
    System.Collections.IEnumerator LoadGame(string sceneName) {

        SceneLoadingBar.Show(true);

        // Start an asynchronous operation to load the scene that was passed to the LoadGame coroutine.
        async = SceneManager.LoadSceneAsync(sceneName);

        async.allowSceneActivation = false;

        // While the asynchronous operation to load the new scene is not yet complete, continue waiting until it's done.
        yield return async;
    }

    /// <summary>
    /// Lets the loading scene activate once it has loaded far enough.
    /// </summary>
    public void OnShowEmblemComplete()
    {

        // Activate the loaded scene
        if (async != null && !async.allowSceneActivation) {
            // Set only once; later calls from Update find it already true and do nothing.
            async.allowSceneActivation = true;
        }

    }

    /// <summary>
    /// Keeps the field, the blocker object and InputManager's key switch in step.
    /// </summary>
    public void SetInputBlock(bool blocked) {
        isInputBlocked = blocked;
        inputBlocker.SetActive(blocked);
        InputManager.isKeysEnabled = !blocked;
    }

    /// <summary>
    /// Blocks input for given tiem (in real time)
    /// </summary>
    /// <param name="blockTime">Time to block input for</param>
    public void BlockInputFor(float blockTime) {
        // Prevent overwrite
        if (Time.timeScale <= 0) {
            // WaitForSeconds counts scaled time, so with timeScale at 0 the unblock would not
            // come; returning leaves the current state untouched.
            return;
        }
        SetInputBlock(true);
        // Start the coroutine
        StartCoroutine(WaitUnblockInput(blockTime));
    }
    System.Collections.IEnumerator WaitUnblockInput(float blockTime) {
        yield return new WaitForSeconds(blockTime);
        // Unblocks without checking other pending waits, so with overlapping calls the earliest
        // one to finish lifts the block.
        SetInputBlock(false);
    }

    [ReadOnly]
    public bool isInputBlocked;
    public GameObject inputBlocker;

    /// <summary>
    /// Offers the key to pop-ups from the top down, then to the current form, then to the base
    /// handler, stopping at the first that handles it.
    /// </summary>
    public override bool ProcessKey(KeyCode key) {
        if (popUpStack.Count > 0) {
            for (int i = popUpStack.Count - 1; i >= 0; i--) {
                if (popUpStack[i].ProcessKey(key)) {
                    return true;
                }
            }
        }
        if (formCurrent != null && formCurrent.ProcessKey(key)) {
            return true;
        }
        return base.ProcessKey(key);
    }

    /// <summary>
    /// Turns off the topbar and the background, normally when a currently opened form's request it
    /// Useful for saving memory space
    /// </summary>
    public static void CheckFullScreen() {
        // Does nothing until a GUIManager2 has set instance.
        if (instance == null) {
            return;
        }

        // Check if any of the forms are fullscreen
        bool isFullScreen = false;
        // Any form other than the main menu counts as full screen; only on the main menu are open
        // pop-ups checked for isFullScreen.
        if (formCurrent != FromMainMenu.instance) {
            isFullScreen = true;
        } else {
            for (int i = 0; i < instance.popUpStack.Count; i++) {
                if (instance.popUpStack[i].isOpened && instance.popUpStack[i].isFullScreen) {
                    isFullScreen = true;
                    break;
                }
            }
        }
        // Toggle the visiibility of the container
        if (isFullScreen && FromMainMenu.instance.container.activeSelf) {
            // The container is switched only when its state differs from the wanted one.
            FromMainMenu.instance.container.SetActive(false);
        } else if (!isFullScreen && !FromMainMenu.instance.container.activeSelf) {
            FromMainMenu.instance.container.SetActive(true);
        }
    }
}
