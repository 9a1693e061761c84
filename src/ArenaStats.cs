using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

// A user's standing in one kind of arena (solo or team): the rank (an index into FirebaseMP.flatRankConfig), the arena
// being played, when the last one ended, the heroes fought with and a season result not yet claimed.
public class ArenaStats
{
    public int rank;
    public int bestRank;
    public string arenaId = string.Empty;
    public DateTime lastArenaEnded;
    public List<HeroStats> heroes;
    // The last season's outcome until it is claimed: -1 none, else 0 promoted, 1 kept, 2 demoted.
    public int pendingReward = -1;
    public int pendingOldRank;
    public bool pendingExpired;

    public int[] GetRankIndex()
    {
        return FirebaseMP.GetRankIndex(rank);
    }

    public string GetRankName()
    {
        return FirebaseMP.flatRankConfig[Math.Min(rank, FirebaseMP.flatRankConfig.Count - 1)].name;
    }

    public int GetPowerRating()
    {
        return heroes == null ? 0 : heroes.Sum(h => h.powerRating);
    }

    // As many heroes as the arena kind takes (one for solo, three for team), drawn from the player's unlocked heroes.
    public static List<HeroStats> GenRandomHeroStats(ArenaRankType rankType)
    {
        List<string> unlocked = new List<string>();
        foreach (string heroId in ConfigManager.DATA_GAMESAVE["bosses"].Keys)
            if (ConfigManager.DATA_GAMESAVE["bosses"][heroId].ContainsKey("unlocked") && ConfigManager.DATA_GAMESAVE["bosses"][heroId]["unlocked"].ToBool())
                unlocked.Add(heroId);

        List<HeroStats> ret = new List<HeroStats>();
        int count = FirebaseMP.TeamSize(rankType);
        while (ret.Count < count && unlocked.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, unlocked.Count);
            ret.Add(HeroStats.GetPlayerHeroStats(unlocked[index], GameType.Arena));
            if (unlocked.Count > count - ret.Count)
                unlocked.RemoveAt(index);
        }
        return ret;
    }

    public Dictionary<string, object> ToDictionary()
    {
        Dictionary<string, object> ret = new Dictionary<string, object>();
        ret["rank"] = rank;
        ret["best"] = bestRank;
        ret["arenaId"] = arenaId ?? string.Empty;
        ret["lastEnd"] = lastArenaEnded.Ticks;
        if (heroes != null)
            ret["heroes"] = heroes.Select(h => (object)HeroToDictionary(h)).ToList();
        if (pendingReward >= 0)
            ret["result"] = new Dictionary<string, object> { { "reward", pendingReward }, { "oldRank", pendingOldRank }, { "expired", pendingExpired } };
        return ret;
    }

    // A hero as the other players need it to fight against it: id, level and upgrade levels.
    public static Dictionary<string, object> HeroToDictionary(HeroStats hero)
    {
        Dictionary<string, object> ret = new Dictionary<string, object>();
        ret["id"] = hero.heroId;
        ret["lvl"] = ConfigManager.GetHeroLevel(hero.heroId);
        Dictionary<string, object> upgrades = new Dictionary<string, object>();
        foreach (KeyValuePair<HeroStatId, int> kv in HeroStatUpgrades.GetPlayerStats(hero.heroId).upgradeLevels)
            upgrades[kv.Key.ToString()] = kv.Value;
        ret["up"] = upgrades;
        return ret;
    }

    // The player's own heroes come from the local save; anyone else's from what that player stored.
    static HeroStats HeroFromJson(JsonData jData, bool isMine)
    {
        string heroId = jData["id"].ToString();
        if (isMine)
            return HeroStats.GetPlayerHeroStats(heroId, GameType.Arena);

        JsonData up = jData.ContainsKey("up") ? jData["up"] : new JsonData();
        Func<HeroStatId, int> level = id => up.IsObject && up.ContainsKey(id.ToString()) ? up[id.ToString()].ToInt() : 0;
        HeroStatUpgrades upgrades = new HeroStatUpgrades(level(HeroStatId.Health), level(HeroStatId.Mana), level(HeroStatId.Armor),
            level(HeroStatId.Resist), level(HeroStatId.Melee), level(HeroStatId.Spell));
        return new HeroStats(heroId, jData["lvl"].ToInt(), GameType.Arena, false, null, 1, upgrades);
    }

    public static ArenaStats FromJson(JsonData jData, bool isMine)
    {
        ArenaStats ret = new ArenaStats();
        if (jData == null || !jData.IsObject)
            return ret;

        if (jData.ContainsKey("rank"))
            ret.rank = jData["rank"].ToInt();
        if (jData.ContainsKey("best"))
            ret.bestRank = jData["best"].ToInt();
        if (jData.ContainsKey("arenaId"))
            ret.arenaId = jData["arenaId"].ToString();
        if (jData.ContainsKey("lastEnd"))
            ret.lastArenaEnded = new DateTime(jData["lastEnd"].ToLong());
        if (jData.ContainsKey("heroes"))
        {
            ret.heroes = new List<HeroStats>();
            for (int i = 0; i < jData["heroes"].Count; i++)
                ret.heroes.Add(HeroFromJson(jData["heroes"][i], isMine));
        }
        if (jData.ContainsKey("result"))
        {
            ret.pendingReward = jData["result"]["reward"].ToInt();
            ret.pendingOldRank = jData["result"]["oldRank"].ToInt();
            ret.pendingExpired = jData["result"].ContainsKey("expired") && jData["result"]["expired"].ToBool();
        }
        return ret;
    }
}
