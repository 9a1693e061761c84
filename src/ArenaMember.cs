using System;
using System.Collections.Generic;
using LitJson;

// One player's place in an arena: who it is, the arena points ("ammr") and the buffs on it that still last.
public class ArenaMember
{
    public string userId;
    public string name;
    public string avaId;
    public int ammr;
    public long joined;
    public Dictionary<string, ArenaBuff> positiveBuffs;
    public Dictionary<string, ArenaBuff> negativeBuffs;

    public ArenaMember(string userId, JsonData jData, DateTime now)
    {
        this.userId = userId;
        name = jData.ContainsKey("name") ? jData["name"].ToString() : string.Empty;
        avaId = jData.ContainsKey("ava") ? jData["ava"].ToString() : string.Empty;
        ammr = jData.ContainsKey("ammr") ? jData["ammr"].ToInt() : 0;
        joined = jData.ContainsKey("joined") ? jData["joined"].ToLong() : 0;
        positiveBuffs = ReadBuffs(jData, "pbuffs", now);
        negativeBuffs = ReadBuffs(jData, "nbuffs", now);
    }

    // Only the buffs still in force: an end time yet to come (or none) and uses left (or no count).
    static Dictionary<string, ArenaBuff> ReadBuffs(JsonData jData, string key, DateTime now)
    {
        if (!jData.ContainsKey(key) || !jData[key].IsObject)
            return null;

        Dictionary<string, ArenaBuff> ret = new Dictionary<string, ArenaBuff>();
        foreach (string buffId in jData[key].Keys)
        {
            ArenaBuff buff = new ArenaBuff(jData[key][buffId]);
            if (FirebaseMP.IsBuffActive(buff, now))
                ret[buffId] = buff;
        }
        return ret.Count > 0 ? ret : null;
    }

    public bool HasBuff(string buffId)
    {
        return (positiveBuffs != null && positiveBuffs.ContainsKey(buffId)) || (negativeBuffs != null && negativeBuffs.ContainsKey(buffId));
    }

    public Dictionary<string, object> BuffsToDictionary(Dictionary<string, ArenaBuff> buffs)
    {
        Dictionary<string, object> ret = new Dictionary<string, object>();
        if (buffs != null)
            foreach (KeyValuePair<string, ArenaBuff> kv in buffs)
                ret[kv.Key] = kv.Value.ToDictionary();
        return ret;
    }
}
