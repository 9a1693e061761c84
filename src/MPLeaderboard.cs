using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

public class MPLeaderboardEntry {
  public string userId;
  public int score;
  public int index;
  public System.DateTime lastUpdate;

  public MPLeaderboardEntry(string userId, int score, int index, System.DateTime lastUpdate) {
    this.userId = userId;
    this.score = score;
    this.index = index;
    this.lastUpdate = lastUpdate;
  }
}

public class MPLeaderboard {
  public LeaderboardType lbType;
  public List<MPLeaderboardEntry> top;
  public MPLeaderboardEntry myEntry;
  public static int topCount = 100;
  static Dictionary<string, object> dicSetScore;
  static string refreshStatsReq = "RELEASE5";

  public MPLeaderboard(LeaderboardType lbType) {
    this.lbType = lbType;
  }

  // updates my leaderboard stats based on my gamesave
  public static Task<bool> RefreshMyStats() {
    TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

    // check if already refreshed stats so that this is done only once on the account
    if (ConfigManager.DATA_GAMESAVE.ContainsKey("lbStatsRefreshed")  &&  ConfigManager.DATA_GAMESAVE["lbStatsRefreshed"].ToString() == refreshStatsReq) {
      tcs.SetResult(false);
      return tcs.Task;
    }

    // versus score
    if (ConfigManager.DATA_GAMESAVE.ContainsKey("versusScore")) {
      SetScore(LeaderboardType.versus, ConfigManager.DATA_GAMESAVE["versusScore"].ToInt(), false);
    }

    // galaxy score: first reset defeated enemies as this is new and was not stored before
    if (ConfigManager.DATA_GAMESAVE["galaxy"].Count > 0) {
      if (ConfigManager.DATA_GAMESAVE["galaxy"]["TERRA"]["planets"]["TERRA II"].ContainsKey("everDefeatedEnemies")) SetScore(LeaderboardType.galaxy, ConfigManager.GetDefeatedEnemies(true), false);
      else SetScore(LeaderboardType.galaxy, ConfigManager.GetDefeatedEnemies(false), false);
    }

    // account power level
    SetScore(LeaderboardType.accpower, ConfigManager.GetAccountPower(), false);

    // account level
    int userExp = ConfigManager.CalcAccExp();
    ConfigManager.DATA_GAMESAVE["userStats"]["userExp"] = userExp;  // to fix the userExp value immediately, because it will be also calculated in store the next time
    SetScore(LeaderboardType.acclevel, (int)ConfigManager.GetAccountLevel(userExp), false);

    // commit settings
    MPLeaderboard.CommitSetScore().ContinueWith(taskCommit => { tcs.SetResult(taskCommit.Result); });

    // mark stats as refreshed
    ConfigManager.DATA_GAMESAVE["lbStatsRefreshed"] = refreshStatsReq;
    return tcs.Task;
  }

  public static Task<bool> SetScore(LeaderboardType lbType, int score, bool commit=true) {
    TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

    // server has priority over the local saved version
    if (FirebaseMP.myUser != null) {    
      // create new dictionary for score object
      if (dicSetScore == null) dicSetScore = new Dictionary<string, object>();

      // add set score update to dictionary
      dicSetScore.Merge(SetScoreToDic(lbType.ToString(), score));

      // commit immediately if requested
      if (commit) {
        // commit finalize (if not overwritten by another set score in the meantime)
        MPLeaderboard.CommitSetScore().ContinueWith(taskCommit => { tcs.SetResult(taskCommit.Result); });
      }

    // save locally
    } else {
      if (!ConfigManager.DATA_GAMESAVE.ContainsKey("leaderboardCache")) ConfigManager.DATA_GAMESAVE["leaderboardCache"] = LitJson.JsonMapper.ToObject("{}");
      ConfigManager.DATA_GAMESAVE["leaderboardCache"][lbType.ToString()] = score;
    }

    return tcs.Task;
  }

  static Task<bool> CommitSetScore() {
    TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
    if (dicSetScore == null) {
      tcs.SetResult(false);
      return tcs.Task;
    }
    var dicSet = dicSetScore;
    dicSetScore = null;

    FirebaseMP.DatabaseRef.MPUpdateChildrenAsync(dicSet).ContinueWith(taskSet => { tcs.SetResult(!taskSet.IsFaulted); });
    return tcs.Task;
  }

  public static Dictionary<string, object> SetScoreToDic(string lbTypeName, int score) {
    var result = new Dictionary<string, object> {
      // setting the current score and update time
      { "/leaderboard/" + lbTypeName + "/" + FirebaseMP.myUser.userId + "/val", score },
      { "/leaderboard/" + lbTypeName + "/" + FirebaseMP.myUser.userId + "/upd", FirebaseMP.GetServerTime().Ticks }
    };

    return result;
  }

  public static Task<MPLeaderboard> Load(LeaderboardType lbType) {
    TaskCompletionSource<MPLeaderboard> tcs = new TaskCompletionSource<MPLeaderboard>();
    MPLeaderboard leaderboard = new MPLeaderboard(lbType);
    string lbTypeName = lbType.ToString();
    leaderboard.top = new List<MPLeaderboardEntry>();

    // load the top rank
    FirebaseMP.DatabaseRef.Child("/leaderboard/" + lbTypeName).OrderByChild("val").LimitToLast(topCount).GetValueAsync().ContinueWith(taskGet => {
      try {

        // loading was ok
        if (!taskGet.IsFaulted) {
          string snapshot = taskGet.Result.GetRawJsonValue();

          if(!string.IsNullOrEmpty(snapshot)) {
            bool topContainsMe = false;

            // read all userId and instantiate an entry (from which only one point of reference is kept in memory for further use)
            var result = LitJson.JsonMapper.ToObject(snapshot);
            for (int i = 0; i < result.Count; i++) {
              string userId = result.GetKeyByIndex(i);
              MPLeaderboardEntry entry = new MPLeaderboardEntry(userId, result[i]["val"].ToInt(), i + 1, new DateTime(result[i]["upd"].ToLong()));
              leaderboard.top.Add(entry);

              if (userId == FirebaseMP.myUser.userId) {
                leaderboard.myEntry = entry;
                topContainsMe = true;
              }
            }

            // order list by score and update time
            leaderboard.top = leaderboard.top.OrderByDescending(x => x.score).ThenBy(x => x.lastUpdate).ToList();

            // assign final ranking
            for(int i = 0; i < leaderboard.top.Count; i++) {
              leaderboard.top[i].index = i + 1;
            }

            // load my own entry
            if (!topContainsMe) {
              FirebaseMP.DatabaseRef.Child("/leaderboard/" + lbTypeName).Child(FirebaseMP.myUser.userId).GetValueAsync().ContinueWith(taskGetMine => {
                try {

                // loading was ok
                if (!taskGetMine.IsFaulted) {
                  string snapMine = taskGetMine.Result.GetRawJsonValue();

                  if(!string.IsNullOrEmpty(snapMine)) {
                  
                    // read my entry
                    var resultMine = LitJson.JsonMapper.ToObject(snapMine);
                    int lbIndex = resultMine.ContainsKey("idx") ? resultMine["idx"].ToInt() : -1;
                    if (lbIndex >= 0) lbIndex++;
                    if (lbIndex <= topCount) lbIndex = -1;
                    leaderboard.myEntry = new MPLeaderboardEntry(FirebaseMP.myUser.userId, resultMine["val"].ToInt(), lbIndex, new DateTime(resultMine["upd"].ToLong()));

                    // result
                    tcs.SetResult(leaderboard);
                  }
                  else {
                    tcs.SetResult(leaderboard);
                  }
                }

                // any loading error
                else {
                  tcs.SetResult(leaderboard);
                }

                } catch(Exception e) {
                  Debug.LogError(e);
                  tcs.SetResult(leaderboard);
                }
              });
            }
            else {
              tcs.SetResult(leaderboard);
            }
          }
          else {
            tcs.SetResult(null);
          }
        }

        // loading failed
        else {
          tcs.SetResult(null);
        }

      } catch(Exception e) {
        Debug.LogError(e);
        tcs.SetResult(null);
      }
    });

    return tcs.Task;
  }

}
