/*
 * Keeps the player's integer stats, keyed by each UserStatType, plus their most-played heroes. The
 * stats are mirrored into the "userStats" node of ConfigManager.DATA_GAMESAVE and pushed to
 * Firebase under "/users/{userId}/userStats/". Changes go to the local save first, then optionally
 * upload, and the returned Task<bool> reports whether that upload step succeeded. ArenaTrap just
 * pairs an owner id with its buffs.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using LitJson;
using System.Linq;
using System.Threading.Tasks;

public class UserStats
{
    /// <summary>
    /// Shared instance read by every static helper below; AddToMyStats, SaveToMyStats and
    /// SaveMyMostPlayed dereference it without a null check.
    /// </summary>
    public static UserStats myStats;

    public List<PlayedHero> mostPlayedHeroes;

    public Dictionary<UserStatType, int> dicStats;

    /// <summary>
    /// Seeds every enum value with 0 so lookups and += work on a fresh instance.
    /// </summary>
    public UserStats()
    {
        dicStats = new Dictionary<UserStatType, int>();
        foreach (UserStatType st in Enum.GetValues(typeof(UserStatType)))
        {
            dicStats[st] = 0;
        }
    }

    /// <summary>
    /// The path prefix turns keys into full database paths, e.g. "/users/abc/userStats/" +
    /// totalPower gives "/users/abc/userStats/totalPower"; mostPlayed is nested as a dictionary
    /// whose hero keys carry no prefix.
    /// </summary>
    public Dictionary<string, object> ToDictionary(string path = "")
    {
        Dictionary<string, object> ret = new Dictionary<string, object>();
        foreach (KeyValuePair<UserStatType, int> kvp in dicStats)
        {
            ret[path + kvp.Key] = kvp.Value;
        }
        ret[path + "mostPlayed"] = GetMostPlayedDic();
        return ret;
    }

    /// <summary>
    /// Returns an empty dictionary when no list is loaded; a repeated heroId makes Add throw.
    /// </summary>
    public Dictionary<string, object> GetMostPlayedDic(string path = "")
    {
        Dictionary<string, object> ret = new Dictionary<string, object>();
        if(mostPlayedHeroes != null)
        {
            foreach (PlayedHero item in mostPlayedHeroes)
            {
                ret.Add(path + item.heroId, item.timesPlayed);
            }
        }
        return ret;
    }

    public static UserStats FromJson(JsonData jData)
    {
        UserStats ret = new UserStats();
        // Replaces the zero-filled dictionary, so only stats present in the JSON get entries.
        ret.dicStats = new Dictionary<UserStatType, int>();
        for (int i = 0; i < jData.Count; i++)
        {
            string key = jData.GetKeyByIndex(i);
            if (key == "mostPlayed")
                ret.mostPlayedHeroes = MostPlayedJsonToList(jData[i]);
            else
                ret.dicStats[(UserStatType)(Enum.Parse(typeof(UserStatType), key))] = jData[i].ToInt();
        }
        return ret;
    }

    public static void MostPlayedToMyStats()
    {
        if (myStats != null && ConfigManager.DATA_GAMESAVE.ContainsKey("userStats") && ConfigManager.DATA_GAMESAVE["userStats"].ContainsKey("mostPlayed"))
            myStats.mostPlayedHeroes = MostPlayedJsonToList(ConfigManager.DATA_GAMESAVE["userStats"]["mostPlayed"]);
    }

    public static List<PlayedHero> MostPlayedJsonToList(JsonData jData)
    {
        List<PlayedHero> ret = new List<PlayedHero>();
        for (int i = 0; i < jData.Count; i++)
        {
            ret.Add(new PlayedHero(jData.GetKeyByIndex(i), jData[i].ToInt()));
        }
        return ret;
    }

    /// <summary>
    /// Writes the two derived stats and refreshes mostPlayed before parsing, so the returned object
    /// reflects current values.
    /// </summary>
    public static UserStats CalculateLocal()
    {
        ConfigManager.DATA_GAMESAVE["userStats"]["heroesUnlocked"] = ConfigManager.GetTotalHeroesUnlocked();
        ConfigManager.DATA_GAMESAVE["userStats"]["totalPower"] = ConfigManager.GetAccountPower();
        SaveMyMostPlayedToLocal();
        return FromJson(ConfigManager.DATA_GAMESAVE["userStats"]);
    }

    public static void SaveMyMostPlayedToLocal()
    {
        // Clearing the node first drops heroes that fell out of the top three.
        ConfigManager.DATA_GAMESAVE["userStats"]["mostPlayed"] = JsonMapper.ToObject("{}");
        List<PlayedHero> mp = ConfigManager.GetMostPlayedHeroes(3);
        foreach (PlayedHero item in mp)
        {
            ConfigManager.DATA_GAMESAVE["userStats"]["mostPlayed"][item.heroId] = item.timesPlayed;
        }
        ConfigManager.SaveGame();
    }

    public static Task<bool> SyncMyStats()
    {
        var task = new TaskCompletionSource<bool>();
        if (FirebaseMP.myUser != null)
        {
            FirebaseMP.myUser.userStats = myStats;
            string node = "/users/" + FirebaseMP.myUser.userId + "/userStats/";
            // Resolves true unless the multi-path update faulted; with no signed-in user it
            // resolves false at once.
            FirebaseMP.DatabaseRef.MPUpdateChildrenAsync(FirebaseMP.myUser.userStats.ToDictionary(node)).ContinueWith(taskUpdate => { task.SetResult(!taskUpdate.IsFaulted); });
        }
        else
            task.SetResult(false);
        return task.Task;
    }

    public static Task<bool> AddToMyStats(UserStatType usType, int val, bool upload)
    {
        var task = new TaskCompletionSource<bool>();
        // Adds to the cached value, so this relies on myStats already holding an entry for usType.
        myStats.dicStats[usType] += val;
        ConfigManager.DATA_GAMESAVE["userStats"][usType.ToString()] = myStats.dicStats[usType];
        if (upload && FirebaseMP.myUser != null)
        {
            FirebaseMP.DatabaseRef.Child("/users/" + FirebaseMP.myUser.userId + "/userStats/" + usType.ToString()).MPSetValueAsync(myStats.dicStats[usType]).ContinueWith(taskSet => { task.SetResult(!taskSet.IsFaulted); });
        }
        else
        {
            // Without upload or a user, the local change alone counts as success.
            task.SetResult(true);
        }
        return task.Task;
    }

    public static Task<bool> SaveToMyStats(UserStatType usType, int val, bool upload)
    {
        var task = new TaskCompletionSource<bool>();
        myStats.dicStats[usType] = val;
        ConfigManager.DATA_GAMESAVE["userStats"][usType.ToString()] = myStats.dicStats[usType];
        if (upload && FirebaseMP.myUser != null)
        {
            FirebaseMP.DatabaseRef.Child("/users/" + FirebaseMP.myUser.userId + "/userStats/" + usType.ToString()).MPSetValueAsync(val).ContinueWith(taskSet => { task.SetResult(!taskSet.IsFaulted); });
        }
        else
        {
            task.SetResult(true);
        }
        // The analytics property is set right away, whether or not the upload later succeeds.
        if (usType == UserStatType.totalPower)
            AnalyticManager.SetUserProperty("TotalPower", val.ToString());
        return task.Task;
    }

    public static Task<bool> SaveMyMostPlayed(bool upload)
    {
        var task = new TaskCompletionSource<bool>();
        // With no list loaded, nothing is saved or uploaded and the result is false.
        if (myStats.mostPlayedHeroes != null)
        {
            SaveMyMostPlayedToLocal();
            // Reloads the freshly saved top three so the upload sends the same data as the local
            // save.
            MostPlayedToMyStats();
            if (upload && FirebaseMP.myUser != null)
                FirebaseMP.DatabaseRef.MPUpdateChildrenAsync(myStats.GetMostPlayedDic("/users/" + FirebaseMP.myUser.userId + "/userStats/mostPlayed/")).ContinueWith(taskUpdate => { task.SetResult(!taskUpdate.IsFaulted); });
            else
                task.SetResult(true);
        }
        else
            task.SetResult(false);
        return task.Task;
    }

    public static int GetFromMyStats(UserStatType usType)
    {
        // Reads the saved JSON rather than myStats, so it returns what was last written locally.
        return ConfigManager.DATA_GAMESAVE["userStats"][usType.ToString()].ToInt();
    }
}

/// <summary>
/// Links a trap's owner id to its named buffs; the constructor keeps the given dictionary reference
/// rather than a copy.
/// </summary>
public class ArenaTrap
{
    public string ownerId;
    public Dictionary<string, ArenaBuff> buffs;

    public ArenaTrap(string ownerId, Dictionary<string, ArenaBuff> buffs)
    {
        this.ownerId = ownerId;
        this.buffs = buffs;
    }
}
