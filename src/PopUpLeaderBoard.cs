/*
 * Shows a six-tab leaderboard popup with one table per ranking kind, and fills each table from a
 * static cache of earlier results or from an online load. On enable, LoadCase redraws any
 * still-empty table from listUsersTop, then OpenTab(0) selects the first tab. OpenTab calls
 * LoadUserOnline when a tab was never loaded, was loaded five or more minutes ago, or has no rows.
 * LoadUserOnline fetches the board, then loads each listed user's profile separately, writing both
 * the visible rows and the cache. The shared PopUpLoading overlay covers the load, and when it
 * closes it calls LoadFalse to show the empty or unscored states.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LitJson;
using EvneLin;
using UnityEngine;
using UnityEngine.UI;
using Firebase.Extensions;

public class PopUpLeaderBoard : PopUpBase2
{
    /// <summary>
    /// Currently open tab, 0 to 5. The value -1 means no tab, so OpenTab accepts any index on its
    /// next call.
    /// </summary>
    public int indexTab;
    public GameObject notAvailableObj;
    /// <summary>
    /// One table per tab, indexed like indexTab. LoadCase indexes it for tabs 0 to 5, so it needs
    /// at least six entries.
    /// </summary>
    public TableLeaderBoard[] tableLeaderBoard;
    /// <summary>
    /// Server time of each tab's last successful load. It is static, so the five-minute reuse
    /// window survives closing and reopening the popup.
    /// </summary>
    public static DateTime[] lastTimeLoad;
    /// <summary>
    /// Cache keyed by user id, holding name, avatar and, for each tab index, rank and score. It is
    /// static, so it outlives the popup and feeds LoadCase on the next open.
    /// </summary>
    public static Dictionary<string, UserLeaderBoard> listUsersTop;
    private static PopUpLeaderBoard _instance;

    public static PopUpLeaderBoard instance
    {
        get
        {
            // Looked up once and then kept; reading element 0 fails if the scene holds no such
            // object.
            if (_instance == null) _instance = Utils.FindSceneObjectsOfTypeAll<PopUpLeaderBoard>()[0];
            return _instance;
        }
    }

    public void OnEnable()
    {
        AnalyticManager.SetScreen(ScreenName.Leaderboard);
        // Created on the first enable only. A default DateTime equals DateTime.MinValue, so all
        // six tabs start marked as never loaded.
        if (lastTimeLoad == null)
        {
            lastTimeLoad = new[]
            {
                new DateTime(),
                new DateTime(),
                new DateTime(),
                new DateTime(),
                new DateTime(),
                new DateTime()
            };
        }

        if (listUsersTop == null)
        {
            listUsersTop = new Dictionary<string, UserLeaderBoard>();
        }

        // Redraws cached tables first, so tabs show earlier data before any reload finishes.
        LoadCase();
        // Resetting to -1 defeats OpenTab's same-tab early return, so tab 0 is re-evaluated on
        // each open.
        indexTab = -1;
        OpenTab(0);
    }

    public void OpenTab(int index)
    {
        // Runs before the early return, so tapping the tab already open still clears the
        // not-available notice.
        notAvailableObj.SetActive(false);
        // Server time is used because that is the clock LoadUserOnline stores in lastTimeLoad, so
        // the staleness checks compare like with like.
        DateTime currentTime = FirebaseMP.GetServerTime();
        Debug.Log("???0" + index);
        if (indexTab == index) return;
        indexTab = index;

        // Shows only the chosen table; an index outside the array hides all of them.
        for (int i = 0; i < tableLeaderBoard.Length; i++)
        {
            tableLeaderBoard[i].activeObj.SetActive(i == indexTab);
        }

        switch (indexTab)
        {
            case 0:
                AnalyticManager.SetScreen(ScreenName.Leaderboard_AccLvl);
                tableLeaderBoard[indexTab].textTitleInfo.text = "Level";
                // Reload when the tab was never loaded, when 5 or more minutes have passed, or
                // when the table has no rows. For example, a load stamped at minute 0 is reused at
                // minute 4.9 and reloaded at minute 5.0.
                if (lastTimeLoad[indexTab] == DateTime.MinValue ||
                    (currentTime - lastTimeLoad[indexTab]).TotalMinutes >= 5 ||
                    tableLeaderBoard[indexTab].listUser.listComponents.Count == 0)
                {
                    LoadUserOnline(LeaderboardType.acclevel);
                }

                break;

            case 1:
                AnalyticManager.SetScreen(ScreenName.Leaderboard_Power);
                tableLeaderBoard[indexTab].textTitleInfo.text = "Total Power";
                // Same reload rule as tab 0, applied to this tab's own timestamp and rows.
                if (lastTimeLoad[indexTab] == DateTime.MinValue ||
                    (currentTime - lastTimeLoad[indexTab]).TotalMinutes >= 5 ||
                    tableLeaderBoard[indexTab].listUser.listComponents.Count == 0)
                {
                    LoadUserOnline(LeaderboardType.accpower);
                }

                break;

            case 2:
                AnalyticManager.SetScreen(ScreenName.Leaderboard_Galaxy);
                tableLeaderBoard[indexTab].textTitleInfo.text = "Defeated Enemy";
                if (lastTimeLoad[indexTab] == DateTime.MinValue ||
                    (currentTime - lastTimeLoad[indexTab]).TotalMinutes >= 5 ||
                    tableLeaderBoard[indexTab].listUser.listComponents.Count == 0)
                {
                    LoadUserOnline(LeaderboardType.galaxy);
                }

                break;

            case 3:
                AnalyticManager.SetScreen(ScreenName.Leaderboard_Versus);
                tableLeaderBoard[indexTab].textTitleInfo.text = "Score";
                if (lastTimeLoad[indexTab] == DateTime.MinValue ||
                    (currentTime - lastTimeLoad[indexTab]).TotalMinutes >= 5 ||
                    tableLeaderBoard[indexTab].listUser.listComponents.Count == 0)
                {
                    LoadUserOnline(LeaderboardType.versus);
                }

                break;

            case 4:
                AnalyticManager.SetScreen(ScreenName.Leaderboard_Solo);
                tableLeaderBoard[indexTab].textTitleInfo.text = "Hightest Rank";
                if (lastTimeLoad[indexTab] == DateTime.MinValue ||
                    (currentTime - lastTimeLoad[indexTab]).TotalMinutes >= 5 ||
                    tableLeaderBoard[indexTab].listUser.listComponents.Count == 0)
                {
                    LoadUserOnline(LeaderboardType.arenasolo);
                }

                break;

            case 5:
                AnalyticManager.SetScreen(ScreenName.Leaderboard_Team);
                tableLeaderBoard[indexTab].textTitleInfo.text = "Hightest Rank";
                if (lastTimeLoad[indexTab] == DateTime.MinValue ||
                    (currentTime - lastTimeLoad[indexTab]).TotalMinutes >= 5 ||
                    tableLeaderBoard[indexTab].listUser.listComponents.Count == 0)
                {
                    LoadUserOnline(LeaderboardType.arenateam);
                }

                break;

            default:
                // Reached for an index outside 0 to 5; indexTab has still been changed and no
                // table is shown.
                Debug.LogError("Error: Lỗi Tab của PopUpLeaderBoard");
                break;
        }
    }

    /// <summary>
    /// Starts an asynchronous load of one leaderboard into the current tab's table. The board
    /// arrives first; then the player's own entry and each top entry fetch their profiles
    /// separately, and each callback fills its own row when it completes, so rows can fill in any
    /// order.
    /// </summary>
    public void LoadUserOnline(LeaderboardType leaderboardType)
    {
        int indexTab = this.indexTab; // the tab this load fills, though the player may open another before it ends
        // Switches the player row from its not-scored layout to the normal one before any data
        // arrives.
        tableLeaderBoard[indexTab].myAccount.hideObj.gameObject.SetActive(false);
        tableLeaderBoard[indexTab].myAccount.showObj.gameObject.SetActive(true);
        // Stops the overlay's timeout from navigating back; the overlay still hides itself after
        // seven seconds if the loads never finish.
        PopUpLoading.instance.isBackForm = false;
        PopUpLoading.instance.gameObject.SetActive(true);
        // The continuation runs on the Unity main thread, which the UI writes below need.
        MPLeaderboard.Load(leaderboardType).ContinueWithOnMainThread((Task<MPLeaderboard> task) =>
            {
                // Each callback catches and logs its own errors, so one failed row does not stop
                // the others. Reading Result on a faulted task throws, and that also lands here.
                try
                {
                    tableLeaderBoard[indexTab].myAccount.sttUser.text = string.Empty;
                    tableLeaderBoard[indexTab].myAccount.rankPointUser.text = string.Empty;
                    tableLeaderBoard[indexTab].myAccount.nameUser.text = "Loading...";
                    tableLeaderBoard[indexTab].myAccount.imageUser.gameObject.SetActive(false);
                    // A null result leaves the player row at Loading... and the overlay up until
                    // its timeout, and lastTimeLoad stays unchanged.
                    if (task.Result != null)
                    {
                        User myAccount = new User();
                        // Stamped as soon as the board arrives, before any profile loads, so the
                        // five-minute window starts here.
                        lastTimeLoad[indexTab] = FirebaseMP.GetServerTime();
                        if (task.Result.myEntry != null)
                        {
                            Debug.Log("???4" + task.Result.myEntry.userId);
                            // The player's profile load runs alongside the top-list loads below;
                            // nothing orders the two.
                            myAccount.Load(task.Result.myEntry.userId).ContinueWithOnMainThread((Task<bool> taskLoad) =>
                                {
                                    try
                                    {
                                        tableLeaderBoard[indexTab].myAccount.idAccount = task.Result.myEntry.userId;
                                        if (task.Result.myEntry.index <= 0) // neu khong co trong bang xep hang nhung trong top 1000 con the hien tren bang
                                        {
                                            tableLeaderBoard[indexTab].myAccount.sttUser.text = "...";
                                        }
                                        else
                                        {
                                            tableLeaderBoard[indexTab].myAccount.sttUser.text = task.Result.myEntry.index + string.Empty;
                                        }

                                        tableLeaderBoard[indexTab].myAccount.nameUser.text = myAccount.name;
                                        tableLeaderBoard[indexTab].myAccount.rankPointUser.text = task.Result.myEntry.score + string.Empty;
                                        tableLeaderBoard[indexTab].myAccount.imageUser.gameObject.SetActive(true);
                                        FirebaseMP.ShowAvatar(tableLeaderBoard[indexTab].myAccount.imageUser, myAccount.avatarId);
                                        // ganj gia strij leaderboard             
                                        if (listUsersTop.ContainsKey(task.Result.myEntry.userId))
                                        {
                                            listUsersTop[task.Result.myEntry.userId].nameUser = myAccount.name;
                                            listUsersTop[task.Result.myEntry.userId].imageUser = myAccount.avatarId;
                                            listUsersTop[task.Result.myEntry.userId].sttUser[indexTab] = task.Result.myEntry.index;
                                            listUsersTop[task.Result.myEntry.userId].value[indexTab] = task.Result.myEntry.score;
                                        }
                                        else
                                        {
                                            UserLeaderBoard userLeaderBoard = new UserLeaderBoard();
                                            userLeaderBoard.nameUser = myAccount.name;
                                            userLeaderBoard.imageUser = myAccount.avatarId;
                                            userLeaderBoard.sttUser[indexTab] = task.Result.myEntry.index;
                                            userLeaderBoard.value[indexTab] = task.Result.myEntry.score;
                                            listUsersTop.Add(task.Result.myEntry.userId, userLeaderBoard);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        Debug.LogError(e);
                                    }
                                }
                            );
                        }

                        // Sizes the row list to the entry count, then sets every row to a
                        // placeholder until its own profile arrives.
                        tableLeaderBoard[indexTab].listUser.CreateObj(task.Result.top.Count);
                        for (int i = 0; i < task.Result.top.Count; i++)
                        {
                            CardUser cardUser = tableLeaderBoard[indexTab].listUser.listComponents[i].GetComponent<CardUser>();
                            cardUser.sttUser.text = string.Empty;
                            cardUser.rankPointUser.text = string.Empty;
                            cardUser.nameUser.text = "Loading...";
                        }

                        // Counts finished profile loads. When it reaches top.Count the overlay is
                        // hidden; with an empty top list, or a callback that throws before the
                        // increment, it never does, and the overlay waits for its own timeout.
                        int countLoad = 0;
                        for (int i = 0; i < task.Result.top.Count; i++)
                        {
                            User user = new User();
                            // Copied on each iteration so each callback reads its own entry; the
                            // loop variable i is shared, and callbacks would otherwise see its
                            // final value.
                            int topIndex = i;
                            user.Load(task.Result.top[topIndex].userId).ContinueWithOnMainThread((Task<bool> taskLoad) =>
                                {
                                    try
                                    {
                                        CardUser cardUser = tableLeaderBoard[indexTab].listUser.listComponents[topIndex].GetComponent<CardUser>();
                                        cardUser.idAccount = task.Result.top[topIndex].userId;
                                        // Highlights the row if it matches myAccount.idAccount as
                                        // it stands when this callback runs. That id is written by
                                        // the player's own profile callback, which may finish
                                        // earlier or later.
                                        cardUser.baseUser.gameObject.SetActive(tableLeaderBoard[indexTab].myAccount.idAccount == cardUser.idAccount);
                                        cardUser.sttUser.text = task.Result.top[topIndex].index + string.Empty;
                                        cardUser.nameUser.text = user.name;
                                        cardUser.rankPointUser.text = task.Result.top[topIndex].score + string.Empty;
                                        FirebaseMP.ShowAvatar(cardUser.imageUser, user.avatarId);
                                        if (listUsersTop.ContainsKey(task.Result.top[topIndex].userId))
                                        {
                                            listUsersTop[task.Result.top[topIndex].userId].nameUser = user.name;
                                            listUsersTop[task.Result.top[topIndex].userId].imageUser = user.avatarId;
                                            listUsersTop[task.Result.top[topIndex].userId].sttUser[indexTab] = task.Result.top[topIndex].index;
                                            listUsersTop[task.Result.top[topIndex].userId].value[indexTab] = task.Result.top[topIndex].score;
                                        }
                                        else
                                        {
                                            UserLeaderBoard userLeaderBoard = new UserLeaderBoard();
                                            userLeaderBoard.nameUser = user.name;
                                            userLeaderBoard.imageUser = user.avatarId;
                                            userLeaderBoard.sttUser[indexTab] = task.Result.top[topIndex].index;
                                            userLeaderBoard.value[indexTab] = task.Result.top[topIndex].score;
                                            listUsersTop.Add(task.Result.top[topIndex].userId, userLeaderBoard);
                                        }

                                        countLoad++;
                                        if (countLoad >= task.Result.top.Count)
                                        {
                                            PopUpLoading.instance.gameObject.SetActive(false);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        Debug.LogError(e);
                                    }
                                }
                            );
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        );
    }

    /// <summary>
    /// Rebuilds every table that has no rows yet, using only the static cache and only users ranked
    /// 1 to 100 on that tab.
    /// </summary>
    public void LoadCase()
    {
        // An empty cache, as on the first open, leaves the tables to wait for the online load.
        if (listUsersTop.Count == 0) return;
        // One map from rank to user id for each tab.
        Dictionary<int, string>[] caseValuesMyAccount = new[] { new Dictionary<int, string>(), new Dictionary<int, string>(), new Dictionary<int, string>(), new Dictionary<int, string>(), new Dictionary<int, string>(), new Dictionary<int, string>() };
        foreach (KeyValuePair<string, UserLeaderBoard> kvp in listUsersTop)
        {
            for (int i = 0; i < caseValuesMyAccount.Length; i++)
            {
                // Keeps ranks 1 to 100; 0 or less means unranked on that tab. If two cached users
                // share a rank, the one enumerated later overwrites the other.
                if (listUsersTop[kvp.Key].sttUser[i] > 0 && listUsersTop[kvp.Key].sttUser[i] <= 100)
                {
                    Debug.Log("???" + i + "--" + listUsersTop[kvp.Key].sttUser[i] + "--" + kvp.Key);
                    caseValuesMyAccount[i][listUsersTop[kvp.Key].sttUser[i]] = kvp.Key;
                }
            }
        }

        for (int i = 0; i < caseValuesMyAccount.Length; i++)
        {
            // Skips tabs that already have rows, so the cache never overwrites a table filled
            // online.
            if (caseValuesMyAccount[i].Count > 0 && tableLeaderBoard[i].listUser.listComponents.Count == 0)
            {
                // If the player has no cache entry, or a score of 0 or less on this tab, the
                // not-scored message is shown instead.
                if (!listUsersTop.ContainsKey(FirebaseMP.myUser.userId) || listUsersTop[FirebaseMP.myUser.userId].value[i] <= 0)
                {
                    NullMyUser(i);
                }
                else
                {
                    tableLeaderBoard[i].myAccount.idAccount = FirebaseMP.myUser.userId;
                    if (listUsersTop[FirebaseMP.myUser.userId].sttUser[i] <= 0)
                    {
                        tableLeaderBoard[i].myAccount.sttUser.text = "...";
                    }
                    else
                    {
                        tableLeaderBoard[i].myAccount.sttUser.text = listUsersTop[FirebaseMP.myUser.userId].sttUser[i] + string.Empty;
                    }

                    tableLeaderBoard[i].myAccount.nameUser.text = listUsersTop[FirebaseMP.myUser.userId].nameUser;
                    tableLeaderBoard[i].myAccount.rankPointUser.text = listUsersTop[FirebaseMP.myUser.userId].value[i] + string.Empty;
                    tableLeaderBoard[i].myAccount.imageUser.gameObject.SetActive(true);
                    FirebaseMP.ShowAvatar(tableLeaderBoard[i].myAccount.imageUser, listUsersTop[FirebaseMP.myUser.userId].imageUser);
                }

                tableLeaderBoard[i].listUser.CreateObj(caseValuesMyAccount[i].Count);
                // Sorted so rows appear in rank order; for example, cached ranks 7, 2 and 5 become
                // rows for 2, 5 and 7.
                List<int> ranks = new List<int>(caseValuesMyAccount[i].Keys);
                ranks.Sort();
                for (int j = 0; j < caseValuesMyAccount[i].Count; j++)
                {
                    CardUser cardUser = tableLeaderBoard[i].listUser.listComponents[j].GetComponent<CardUser>();
                    cardUser.idAccount = caseValuesMyAccount[i][ranks[j]];
                    cardUser.baseUser.gameObject.SetActive(tableLeaderBoard[i].myAccount.idAccount == cardUser.idAccount);
                    cardUser.sttUser.text = listUsersTop[cardUser.idAccount].sttUser[i] + string.Empty;
                    cardUser.nameUser.text = listUsersTop[cardUser.idAccount].nameUser;
                    cardUser.rankPointUser.text = listUsersTop[cardUser.idAccount].value[i] + string.Empty;
                    FirebaseMP.ShowAvatar(cardUser.imageUser, listUsersTop[cardUser.idAccount].imageUser);
                }
            }
        }
    }

    /// <summary>
    /// Called from PopUpLoading.OnDisable whenever the overlay closes while this popup is active,
    /// whether the loads finished or timed out. Shows the not-available notice if the current table
    /// has no rows, and the not-scored state if no player id was ever assigned to it.
    /// </summary>
    public void LoadFalse()
    {
        if (tableLeaderBoard[indexTab].listUser.listComponents == null || tableLeaderBoard[indexTab].listUser.listComponents.Count == 0)
        {
            notAvailableObj.SetActive(true);
        }

        if (string.IsNullOrEmpty(tableLeaderBoard[indexTab].myAccount.idAccount))
        {
            NullMyUser(indexTab);
        }
    }

    /// <summary>
    /// Tabs 2 to 5 name the mode to play, read from a Text component on that table's object; tabs 0
    /// and 1 ask for a hero unlock instead. In both cases the player row switches to its not-scored
    /// layout.
    /// </summary>
    public void NullMyUser(int index)
    {
        if (index > 1)
        {
            tableLeaderBoard[index].myAccount.nullUser.text = "You are not yet scored. Play " + tableLeaderBoard[index].GetComponent<Text>().text + " to get in this leaderboard.";
        }
        else
        {
            tableLeaderBoard[index].myAccount.nullUser.text = "Unlock an hero to get in this leaderboard.";
        }

        tableLeaderBoard[index].myAccount.hideObj.gameObject.SetActive(true);
        tableLeaderBoard[index].myAccount.showObj.gameObject.SetActive(false);
    }
}
