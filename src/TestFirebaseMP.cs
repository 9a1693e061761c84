/*
 * Drives a test screen for arena play backed by Firebase: login, arena matching, buffs and traps,
 * prefight matchmaking, game start and the leaderboard. Start turns on test mode and sets up the
 * database. Logging in leads through OnFinishLogin either to name setup or to the arena button and
 * leaderboard. Opening an arena refreshes the rank, then Match loads member lists and phase times.
 * Callbacks registered in OnEnable re-run Match on updates and handle kicks and arena endings.
 * Many asynchronous calls show loadingObj through BlockInput and continue on the main thread to
 * update the UI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using Firebase.Extensions;
using UnityEngine.SceneManagement;
using EvneLin;

public class TestFirebaseMP : MonoBehaviour
{
    public Text txtMostPlayed;
    public Text txtUserStats;
    public Text txtLBTop, txtLBMine;
    public GameObject loadingObj;
    public GameObject popUpFinishArena;
    public Text txtNow;
    public GameObject PopUpLogKicked;
    public GameObject btnLogin;
    public GameObject logContainer;
    public Text txtLog;

    public ListBase listTraps, listBuffItems;

    public Text txtRank;
    public Text[] txtZones;
    public GameObject btnFinishArena;

    public Text txtUsers;
    
    
    public Text txtPrep, txtGoing, txtSum, txtEnd;
    public GameObject formArena;
    public GameObject btnArena;
    public Text txtDesc;
    public Image imgAvatar;
    public GameObject PopUpChangeName;
    public InputField inputName;

    public ArenaMemberZoneGroup zoneGroup;

    public static TestFirebaseMP instance;
    string selectedItemId;
    public Text txtSelectedItem;

    public string selectedAvaId;

    [Header("FORM PRE FIGHT")]
    public GameObject formPrefight;
    public GameObject btnFindGame;
    public Text[] pf_names, pf_mmrs;
    public ListBase[] pf_heroes;
    AsyncOperation async;

    public Text txtPUFA;

    /// <summary>
    /// Toggles loadingObj, which is shown while asynchronous Firebase requests are pending and
    /// hidden in most of their continuations.
    /// </summary>
    public void BlockInput(bool isOn)
    {
        loadingObj.SetActive(isOn);
    }
    void Awake()
    {
        // Static handle to this screen; the last instance to wake replaces any earlier one.
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // Marks FirebaseMP as in test mode and BufferManager as loaded before any database work
        // below.
        FirebaseMP.testEnabled = true;
        BufferManager.loaded = true;
        // Caps fullscreen height at 1080 and keeps the aspect ratio: a 2560x1440 display gives a
        // ratio of about 1.778, so the resolution becomes 1920x1080. Displays 1080 pixels tall or
        // less are left alone.
        int maxHeight = 1080;
        float ratio = (float) Screen.currentResolution.width / Screen.currentResolution.height;
        if (Screen.currentResolution.height > maxHeight) {
            Screen.SetResolution(Mathf.RoundToInt(ratio * maxHeight), maxHeight, true);
        }
        StartCoroutine(UpdatePerSec());
        

        FirebaseMP.instance.InitDatabase();
        btnLogin.SetActive(true);
    }

    /// <summary>
    /// Each run waits one second, writes the server time in local form, then starts a fresh copy of
    /// itself, so the label ticks about once a second.
    /// </summary>
    IEnumerator UpdatePerSec()
    {
        yield return new WaitForSeconds(1);
        txtNow.text = "Now:\t\t" + FirebaseMP.GetServerTime().ToLocalTime().ToString();
        StartCoroutine(UpdatePerSec());
    }

    /// <summary>
    /// A new user gets the name popup, prefilled with the current name. A returning user gets a
    /// welcome text, the arena button and the leaderboard. The avatar is shown on any successful
    /// login; a failure is only logged.
    /// </summary>
    void OnFinishLogin(bool isSuccessful, bool isNewUser)
    {
        if (isSuccessful)
        {
            Debug.Log("ON FINISH LOGIN " + isNewUser);
            if (isNewUser)
            {
                txtDesc.text = "Creating new account...";
                PopUpChangeName.SetActive(true);
                inputName.text = FirebaseMP.myUser.name;
            }
            else
            {
                txtDesc.text = "Welcome " + FirebaseMP.myUser.name;
                btnArena.SetActive(true);
                
                RenderLeaderboard();
            }
            imgAvatar.gameObject.SetActive(true);
            FirebaseMP.ShowAvatar(imgAvatar, FirebaseMP.myUser.avatarId);
        }
        else
        {
            Debug.Log("COULD NOT LOG IN");
        }
    }

    /// <summary>
    /// Fetches member lists for the selected rank type. When a result arrives, it renders zones and
    /// items, prints the arena phase times in local time, and shows the finish and find-game
    /// buttons with the rank name. The overlay is cleared first, and exceptions inside the
    /// continuation are logged, not rethrown.
    /// </summary>
    public void Match()
    {
        BlockInput(true);
        FirebaseMP.instance.GetArenaMembers(FirebaseMP.selectedRankType).ContinueWithOnMainThread(task =>
        {
            BlockInput(false);
            try {
                if (task.Result != null)
                {
                    RenderLists(task.Result);
                    txtPrep.text = "Prep:\t\t" + FirebaseMP.myArena.prepTime.ToLocalTime().ToString();
                    txtGoing.text = "Going:\t" + FirebaseMP.myArena.goingTime.ToLocalTime().ToString();
                    txtSum.text = "Sum:\t\t" + FirebaseMP.myArena.sumTime.ToLocalTime().ToString();
                    txtEnd.text = "End:\t\t" + FirebaseMP.myArena.endTime.ToLocalTime().ToString();

                    btnFinishArena.SetActive(true);
                    // Solo and team play keep separate ArenaStats, and this choice recurs wherever
                    // the rank type matters.
                    ArenaStats myStats = FirebaseMP.selectedRankType == ArenaRankType.solo ? FirebaseMP.myUser.soloStats : FirebaseMP.myUser.teamStats;
                    txtRank.text = myStats.GetRankName().ToUpper();
                    btnFindGame.SetActive(true);
                }
            }catch(Exception e)
            {
                Debug.LogError(e);
            }
        });
    }

    /// <summary>
    /// Renders the member zones with OnUseItem as the tap handler. It then builds one buff entry
    /// per key of the "arena" equip config, using the key as both id and icon, and one trap entry
    /// per non-null trap of the current arena.
    /// </summary>
    public void RenderLists(List<ArenaMember>[] listsData)
    {
        zoneGroup.RenderLists(listsData, OnUseItem);
        JsonData buffItems = JsonMapper.ToObject("[]");
        for (int i = 0; i < ConfigManager.CONFIG_Equips["arena"].Count; i++)
        {
            JsonData jsI = new JsonData();
            buffItems.Add(jsI);
            string key = ConfigManager.CONFIG_Equips["arena"].GetKeyByIndex(i);
            jsI["id"] = key;
            jsI["icon"] = key;
        }
        listBuffItems.RenderList(buffItems, false);
        foreach (ListItem item in listBuffItems.items)
        {
            string itemId = item.itemData["id"].ToString();
            // Each list item passes its own id to OnSelectItem, so a tap picks that buff.
            Utils.AddTriggerListener(item.gameObject, EventTriggerType.PointerClick, OnSelectItem, itemId);
        }

        //my buffs
        if (FirebaseMP.myArena.traps != null)
        {
            listTraps.gameObject.SetActive(true);
            JsonData trapsData = JsonMapper.ToObject("[]");
            for(int i = 0; i < FirebaseMP.myArena.traps.Length; i++)
            {
                if (FirebaseMP.myArena.traps[i] != null)
                {
                    JsonData jsI = new JsonData();
                    trapsData.Add(jsI);
                    // The label is the trap's slot index padded to two digits, so slot 3 shows
                    // "03". Null slots are skipped, so labels can have gaps.
                    jsI["label"] = i.ToString("d2");
                    if(FirebaseMP.myArena.traps[i].buffs != null)
                    {
                        // Only buff keys are listed; a trap without a buffs map gets no "buffs"
                        // field.
                        jsI["buffs"] = JsonMapper.ToObject("[]");
                        foreach(KeyValuePair<string, ArenaBuff> kv in FirebaseMP.myArena.traps[i].buffs)
                        {
                            jsI["buffs"].Add(kv.Key);
                        }
                    }
                }
            }
            this.listTraps.RenderList(trapsData, false);
        }
        else
        {
            listTraps.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Applies the pending selected item to the tapped member; with no selection, a tap does
    /// nothing.
    /// </summary>
    void OnUseItem(string userId)
    {
        if (string.IsNullOrEmpty(selectedItemId)) return;

        BlockInput(true);
        // The id is copied here because selectedItemId is cleared below while the request may
        // still be pending.
        string itemId = selectedItemId;
        FirebaseMP.myArena.AddBuffToMember(userId, selectedItemId).ContinueWithOnMainThread(task =>
        {
            // A log entry is written only when the buff was added; the host is synced either way.
            if (task.Result)
                FirebaseMP.myArena.AddLog(itemId, FirebaseMP.myUser.userId, userId);
            FirebaseMP.SyncHost();
        });

        selectedItemId = null;
        txtSelectedItem.text = string.Empty;
    }

    /// <summary>
    /// Reads the item's target kind from config. Self items apply at once to the player. Other
    /// items wait for a member tap through OnUseItem. currentPos items place a trap at the player's
    /// position. The target string must match an ArenaBuffTarget name or Enum.Parse throws, and any
    /// other enum value does nothing.
    /// </summary>
    void OnSelectItem(string bId)
    {
        JsonData data = ConfigManager.CONFIG_Equips["arena"][bId];
        ArenaBuffTarget target = (ArenaBuffTarget)System.Enum.Parse(typeof(ArenaBuffTarget), data["target"].ToString());
        switch (target)
        {
            case ArenaBuffTarget.self:
                this.selectedItemId = bId;
                OnUseItem(FirebaseMP.myUser.userId);
                break;
            case ArenaBuffTarget.other:
                this.selectedItemId = bId;
                txtSelectedItem.text = "SELECTED: <color=cyan>" + ConfigManager.CONFIG_Equips["arena"][bId]["name"].ToString() + "</color>";
                break;
            case ArenaBuffTarget.currentPos:
                BlockInput(true);
                FirebaseMP.AddTrapToMyPos(bId).ContinueWithOnMainThread(task =>
                {
                    if (task.Result)
                        FirebaseMP.myArena.AddLog(bId, FirebaseMP.myUser.userId, string.Empty);
                    FirebaseMP.SyncHost();
                });
                break;
        }
    }

    
    /// <summary>
    /// Saves the typed name with a random avatar id. The popup is hidden and the welcome text set
    /// at once, without waiting for the save; the arena button and leaderboard appear only in the
    /// continuation.
    /// </summary>
    public void OnClickChangeName()
    {
        selectedAvaId = FirebaseMP.GetRandomAvaId();
        BlockInput(true);
        FirebaseMP.instance.SetUserNameAva(inputName.text, selectedAvaId).ContinueWithOnMainThread((task) =>
        {
            BlockInput(false);
            btnArena.SetActive(true);

            RenderLeaderboard();
        });
        PopUpChangeName.SetActive(false);
        txtDesc.text = "Welcome " + FirebaseMP.myUser.name;
    }

    /// <summary>
    /// rType is cast directly to ArenaRankType, so the UI button supplies the enum's numeric value.
    /// The arena form opens and Match runs only when RefreshRank reports false.
    /// </summary>
    public void OpenFormArena(int rType)
    {
        FirebaseMP.selectedRankType = (ArenaRankType)rType;

        btnArena.SetActive(false);
        FirebaseMP.RefreshRank(FirebaseMP.selectedRankType).ContinueWithOnMainThread((task) =>
        {
            if (!task.Result)
            {
                formArena.SetActive(true);
                Match();
            }
        });
    }

    /// <summary>
    /// Starts login through the gpgs auth method; the result arrives in OnFinishLogin.
    /// </summary>
    public void OnClickLogin()
    {
        btnLogin.SetActive(false);
        FirebaseMP.Login(OnFinishLogin, FirebaseMP.AuthMethod.gpgs);
        txtDesc.text = "Connecting...";
    }

    /// <summary>
    /// Finishes the arena only if the current rank type's stats hold an arena id. Exceptions thrown
    /// while starting the call are logged.
    /// </summary>
    public void OnClickFinishArena()
    {
        ArenaStats myStats = FirebaseMP.selectedRankType == ArenaRankType.solo ? FirebaseMP.myUser.soloStats : FirebaseMP.myUser.teamStats;
        if (!string.IsNullOrEmpty(myStats.arenaId))
        {
            btnFinishArena.SetActive(false);
            try
            {
                FirebaseMP.FinishArena(myStats.arenaId, FirebaseMP.selectedRankType, myStats.rank);
            }
            catch (Exception e) {
                Debug.Log(e);
            }
        }
        
    }

    /// <summary>
    /// Replaces the current rank type's hero list with random stats and saves the user; the overlay
    /// clears when the save task ends, whatever its outcome.
    /// </summary>
    public void OnClickGenTeam()
    {
        if (FirebaseMP.selectedRankType == ArenaRankType.solo)
        {
            FirebaseMP.myUser.soloStats.heroes = ArenaStats.GenRandomHeroStats(FirebaseMP.selectedRankType);
        }
        else
        {
            FirebaseMP.myUser.teamStats.heroes = ArenaStats.GenRandomHeroStats(FirebaseMP.selectedRankType);
        }
        BlockInput(true);
        FirebaseMP.myUser.Save().ContinueWithOnMainThread((task) =>
        {
            BlockInput(false);
        });
    }

    /// <summary>
    /// Turns the user's heroes for the selected rank type into list rows of hero id, configured
    /// character name and power rating. Each heroId must exist in CONFIG_CHARACTERS.
    /// </summary>
    public JsonData UserHeroesToListData(User user)
    {
        List<HeroStats> heroes = FirebaseMP.selectedRankType == ArenaRankType.solo ? user.soloStats.heroes : user.teamStats.heroes;
        JsonData jsDataList = JsonMapper.ToObject("[]");
        foreach (HeroStats hS in heroes)
        {
            JsonData jsI = new JsonData();
            jsDataList.Add(jsI);
            jsI["heroId"] = hS.heroId;
            jsI["label"] = ConfigManager.CONFIG_CHARACTERS[hS.heroId]["name"].ToString();
            jsI["value"] = hS.powerRating;
        }
        return jsDataList;
    }

    

    /// <summary>
    /// With no heroes yet, a random team is generated and saved instead of opening the prefight
    /// form, so the player must click again to search. Otherwise slot 0 of the pf_ arrays shows the
    /// player and slot 1 is filled with the opponent FindGame returns.
    /// </summary>
    public void OnClickFindGame()
    {
        if (FirebaseMP.GetCurrentArenaStats().heroes == null)
        {
            OnClickGenTeam();
        }
        else
        {
            formPrefight.SetActive(true);
            pf_names[0].text = FirebaseMP.myUser.name;
            pf_heroes[0].RenderList(UserHeroesToListData(FirebaseMP.myUser), false);
            pf_mmrs[0].text = "PR " + (FirebaseMP.selectedRankType==ArenaRankType.solo?FirebaseMP.myUser.soloStats.GetPowerRating():FirebaseMP.myUser.teamStats.GetPowerRating());
            BlockInput(true);
            FirebaseMP.instance.FindGame(FirebaseMP.selectedRankType).ContinueWithOnMainThread((task) =>
            {
                
                BlockInput(false);
                // A faulted task is only logged, and slot 1 keeps its previous contents.
                if (!task.IsFaulted)
                {
                    pf_names[1].text = task.Result.name;
                    pf_heroes[1].RenderList(UserHeroesToListData(task.Result), false);
                    pf_mmrs[1].text = "PR " + (FirebaseMP.selectedRankType==ArenaRankType.solo ? task.Result.soloStats.GetPowerRating() : task.Result.teamStats.GetPowerRating());
                    Debug.Log("FIND GAME SUCCEEDED");
                }
                else
                {
                    Debug.LogError("FIND GAME FAILED");
                }
            });
        }
    }

    /// <summary>
    /// Reports the chosen result along with two fixed arguments of 100, then closes the prefight
    /// form and reloads the arena through Match.
    /// </summary>
    public void OnClickFight(int result)
    {
        BlockInput(true);
		FirebaseMP.EndGame(result, 100,100).ContinueWithOnMainThread((task) =>
		{
            formPrefight.SetActive(false);
            Debug.LogWarning("ENDED GAME");
            Match();
		});
    }

    /// <summary>
    /// Starts an arena game on a random boss map. Tag-team mode is on only for the team rank type,
    /// and hero stats are taken for indices 0 and 1.
    /// </summary>
    public void OnClickFightNormal()
    {
        StartGame(GameType.Arena,
            ExtensionMethods.GetRandomELement(ConfigManager.bossMapIds),
            FirebaseMP.selectedRankType == ArenaRankType.team,
            FirebaseMP.GetHeroStats(0),
            FirebaseMP.GetHeroStats(1));
    }

    /// <summary>
    /// Fills GameManager's static settings and loads the in-game scene. A second call while a load
    /// is under way is ignored, because async is already set. The first entry of each team array
    /// becomes the single character stats, and a null team clears them.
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
        GameManager.mapId = mapId;
        if (team0stats != null)
        {
            GameManager.char0stats = team0stats[0];
        }
        else
        {
            GameManager.char0stats = null;
        }

        if (team1stats != null)
        {
            GameManager.char1stats = team1stats[0];
        }
        else
        {
            GameManager.char1stats = null;
        }


        // Tag-team arrays are written only in tag-team mode; otherwise GameManager keeps whatever
        // values it held before.
        if (isTagTeam)
        {
            if (team0stats != null)
            {
                GameManager.tagTeam0HeroStats = team0stats;
            }
            else
            {
                GameManager.tagTeam0HeroStats = null;
            }

            if (team1stats != null)
            {
                GameManager.tagTeam1HeroStats = team1stats;
            }
            else
            {
                GameManager.tagTeam1HeroStats = null;
            }
        }

        GameManager.isTagTeam = isTagTeam;

        // Clears the previous match outcome so the new game starts without one.
        GameManager.lastGameLoserId = null;
        GameManager.lastGameLoserTeam = -1;
        StartCoroutine(LoadGame("Main Ingame"));
    }

    /// <summary>
    /// Shows the loading bar and loads the scene in Single mode, replacing the current scene;
    /// activation is allowed as soon as loading finishes.
    /// </summary>
    IEnumerator LoadGame(string sceneName)
    {
        SceneLoadingBar.Show(true);
        async = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);
        async.allowSceneActivation = true;
        yield return async;
    }

    public void OnClickReset()
    {
        // Writing null at a Realtime Database reference deletes all data under that path.
        FirebaseMP.DatabaseRef.SetValueAsync(null);
    }

    /// <summary>
    /// The callbacks are assigned with =, replacing any handler already set on those FirebaseMP
    /// delegates, and are removed again on disable.
    /// </summary>
    private void OnEnable()
    {
        FirebaseMP.OnUpdate = OnUpdate;
        FirebaseMP.OnLogKicked = OnLogKicked;
        FirebaseMP.OnFinishArena = OnFinishArena;
        FirebaseMP.OnClientFinishArena = OnClientFinishArena;
    }
    private void OnDisable()
    {
        FirebaseMP.OnUpdate -= OnUpdate;
        FirebaseMP.OnLogKicked -= OnLogKicked;
        FirebaseMP.OnFinishArena -= OnFinishArena;
        FirebaseMP.OnClientFinishArena -= OnClientFinishArena;
    }

    /// <summary>
    /// Any FirebaseMP update triggers a full re-fetch through Match.
    /// </summary>
    void OnUpdate()
    {
        Debug.LogWarning("ON UPDATE");
        Match();
    }
    /// <summary>
    /// When kicked, the arena UI and avatar are hidden and the kicked popup is shown; closing it
    /// brings back the login button.
    /// </summary>
    void OnLogKicked()
    {
        formArena.SetActive(false);
        btnArena.SetActive(false);
        imgAvatar.gameObject.SetActive(false);

        PopUpLogKicked.SetActive(true);
    }

    /// <summary>
    /// Shows the overlay; OnFinishArena hides it again.
    /// </summary>
    void OnClientFinishArena()
    {
        BlockInput(true);
    }

    /// <summary>
    /// isExpired is not read; the result popup, the arena button and a fresh leaderboard follow in
    /// every case.
    /// </summary>
    void OnFinishArena(int reward, int oldRank, bool isExpired)
    {
        BlockInput(false);
        OpenPUFA(reward, oldRank);
        formArena.SetActive(false);
        btnArena.SetActive(true);
        RenderLeaderboard();
    }

    public void OnClickClosePLK()
    {
        btnLogin.SetActive(true);
        PopUpLogKicked.SetActive(false);
    }

    /// <summary>
    /// Toggles the log panel and fetches the log only when the panel becomes visible; a null result
    /// clears the text.
    /// </summary>
    public void OnClickShowLog()
    {
        logContainer.SetActive(!logContainer.activeSelf);
        if (logContainer.activeSelf)
        {
            BlockInput(true);
            FirebaseMP.myArena.GenLog().ContinueWithOnMainThread((taskLog) =>
            {
                BlockInput(false);
                if (taskLog.Result != null)
                {
                    txtLog.text = GetLogFromList(taskLog.Result);
                }
                else
                {
                    txtLog.text = string.Empty;
                }
            });
        }
    } 

    /// <summary>
    /// Builds one line per entry, starting with the local time as two-digit month/day hour:minute.
    /// An entry with an actor names them, or reads "Watch out! Someone used" for a currentPos trap.
    /// An entry without an actor gets " exploded" after the action name. Damage, target and, for
    /// entries with an actor, a non-default end time are added when present. A null list returns
    /// null.
    /// </summary>
    public string GetLogFromList(List<ArenaLogEntry> logs)
    {
        if (logs != null)
        {
            string log = string.Empty;
            foreach (ArenaLogEntry entry in logs)
            {
                DateTime time = entry.time.ToLocalTime();
                string line = time.Month.ToString("d2") + "/" + time.Day.ToString("d2") + " " + time.Hour.ToString("d2") + ":" + time.Minute.ToString("d2") + "\t";
                // The action id is looked up in the "arena" equip config to get its display name.
                JsonData actionData = ConfigManager.CONFIG_Equips["arena"][entry.action];

                // Actor and target ids are matched against the current arena's members to get
                // display names.
                string actorName = string.IsNullOrEmpty(entry.actor) ? string.Empty : FirebaseMP.myArena.aMembers.Find(x => { return x.userId == entry.actor; }).name;
                string targetName = string.IsNullOrEmpty(entry.target) ? string.Empty : FirebaseMP.myArena.aMembers.Find(x => { return x.userId == entry.target; }).name;
                string actionName = string.IsNullOrEmpty(entry.action) ? string.Empty : actionData["name"].ToString();

                if (!string.IsNullOrEmpty(actorName))
                {
                    if(entry.targetType == ArenaBuffTarget.currentPos.ToString())
                    {
                        line += "Watch out! Someone used ";
                    }
                    else
                    {
                        line += "<color=yellow>" + actorName + "</color> used ";
                    }
                }
                if (!string.IsNullOrEmpty(actionName))
                {
                    line += "<color=#00CCFF>" + actionName + "</color>";
                }
                if (string.IsNullOrEmpty(actorName))
                {
                    line += " exploded";
                }
                if (entry.damage>0)
                {
                    line += " for " + entry.damage;
                }
                if (!string.IsNullOrEmpty(targetName))
                {
                    line += " on <color=yellow>" + targetName + "</color>";
                }
                if (!string.IsNullOrEmpty(actorName))
                {
                    if (entry.endTime != default(DateTime))
                    {
                        DateTime eTime = entry.endTime.ToLocalTime();
                        line += ", lasts till " + eTime.Month.ToString("d2") + "/" + eTime.Day.ToString("d2") + " " + eTime.Hour.ToString("d2") + ":" + eTime.Minute.ToString("d2");
                    }
                }
                line += ".\n";

                log += line;
            }

            return log;
        }
        return null;
    }

    /// <summary>
    /// Clears the selected rank type and returns to the main view, with the arena button and a
    /// refreshed leaderboard.
    /// </summary>
    public void OnClickBack()
    {
        FirebaseMP.ClearRankType();
        formArena.SetActive(false);
        btnArena.SetActive(true);
        RenderLeaderboard();
    }

    public void OnClickClosePUFA()
    {
        popUpFinishArena.SetActive(false);
    }

    /// <summary>
    /// Claims the reward and shows the rank change from oldRank, used as an index into
    /// flatRankConfig, to the current rank name. reward is not shown in the text.
    /// </summary>
    public void OpenPUFA(int reward, int oldRank)
    {
        FirebaseMP.ClaimReward(FirebaseMP.selectedRankType);
        popUpFinishArena.SetActive(true);
        txtPUFA.text = "ARENA ENDED\n<color=yellow>" + FirebaseMP.flatRankConfig[oldRank].name + "</color>  >>  <color=yellow>" + FirebaseMP.GetCurrentArenaStats().GetRankName() + "</color>";
    }

    [Header("LEADERBOARD")]
    public ListBase listLBTop;
    public Text txtMyLBEntry;

    /// <summary>
    /// Loads the acclevel leaderboard and renders the top entries labelled "Loading...". It then
    /// loads each user and rewrites that row as "index : name : score". The own-entry line uses the
    /// locally held user name.
    /// </summary>
    public void RenderLeaderboard()
    {
        MPLeaderboard.Load(LeaderboardType.acclevel).ContinueWithOnMainThread(task =>
        {
            MPLeaderboard lb = task.Result;
            if (lb != null)
            {
                JsonData topJsData = JsonMapper.ToObject("[]");
                foreach (MPLeaderboardEntry entry in lb.top)
                {
                    JsonData jsEntry = new JsonData();
                    jsEntry["label"] = "Loading...";
                    jsEntry["userId"] = entry.userId;
                    jsEntry["index"] = entry.index;
                    jsEntry["score"] = entry.score;
                    topJsData.Add(jsEntry);
                }
                listLBTop.RenderList(topJsData, false);
                foreach(ListItem item in listLBTop.items)
                {
                    User u = new User();
                    // Each row has its own User and callback, so rows fill in on their own as
                    // loads finish, in any order.
                    u.Load(item.itemData["userId"].ToString()).ContinueWithOnMainThread(taskU =>
                    {
                        item.itemData["label"] = item.itemData["index"].ToString() + "  :  " + u.name + "  :  " + item.itemData["score"].ToString();
						item.RenderItem();
					});
                    
                }

                txtMyLBEntry.text = "MINE: " + lb.myEntry.index + "  :  " + FirebaseMP.myUser.name + "  :  " + lb.myEntry.score;
            }
        });
    }
}
