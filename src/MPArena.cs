using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LitJson;

// An arena as the online database keeps it under /arenas/<rankType>/<arenaId>: the rank it is played at, its four
// times (preparing, going, summing up, end), the members ordered by their points, the traps laid on places of that
// order, and the log.
public class MPArena
{
    public string arenaId;
    public ArenaRankType rankType;
    public int rank;
    public DateTime prepTime, goingTime, sumTime, endTime;
    public List<ArenaMember> aMembers;
    public ArenaTrap[] traps;
    public string rawJson;

    public string Node
    {
        get { return "/arenas/" + rankType + "/" + arenaId + "/"; }
    }

    public MPArena(string arenaId, ArenaRankType rankType, string rawJson)
    {
        this.arenaId = arenaId;
        this.rankType = rankType;
        this.rawJson = rawJson;

        JsonData jData = JsonMapper.ToObject(rawJson);
        DateTime now = FirebaseMP.GetServerTime();
        rank = jData["rank"].ToInt();
        prepTime = new DateTime(jData["prep"].ToLong());
        goingTime = new DateTime(jData["going"].ToLong());
        sumTime = new DateTime(jData["sum"].ToLong());
        endTime = new DateTime(jData["end"].ToLong());

        aMembers = new List<ArenaMember>();
        if (jData.ContainsKey("members"))
            foreach (string userId in jData["members"].Keys)
                aMembers.Add(new ArenaMember(userId, jData["members"][userId], now));
        // Most points first; on equal points, who came first.
        aMembers.Sort((a, b) => a.ammr != b.ammr ? b.ammr.CompareTo(a.ammr) : a.joined != b.joined ? a.joined.CompareTo(b.joined) : string.CompareOrdinal(a.userId, b.userId));

        traps = null;
        if (jData.ContainsKey("traps"))
        {
            JsonData jTraps = jData["traps"];
            foreach (string key in KeysOf(jTraps))
            {
                int pos = int.Parse(key);
                JsonData jTrap = jTraps.IsArray ? jTraps[pos] : jTraps[key];
                if (jTrap == null || !jTrap.IsObject || pos >= aMembers.Count)
                    continue;
                Dictionary<string, ArenaBuff> buffs = new Dictionary<string, ArenaBuff>();
                if (jTrap.ContainsKey("buffs"))
                    foreach (string buffId in jTrap["buffs"].Keys)
                        buffs[buffId] = new ArenaBuff(jTrap["buffs"][buffId]);
                if (traps == null)
                    traps = new ArenaTrap[aMembers.Count];
                traps[pos] = new ArenaTrap(jTrap["owner"].ToString(), buffs);
            }
        }
    }

    static IEnumerable<string> KeysOf(JsonData jData)
    {
        if (jData.IsArray)
        {
            for (int i = 0; i < jData.Count; i++)
                yield return i.ToString();
        }
        else if (jData.IsObject)
        {
            foreach (string key in jData.Keys)
                yield return key;
        }
    }

    public ArenaState GetState()
    {
        DateTime now = FirebaseMP.GetServerTime();
        if (now < goingTime)
            return ArenaState.prep;
        if (now < sumTime)
            return ArenaState.going;
        if (now < endTime)
            return ArenaState.sum;
        return ArenaState.end;
    }

    public int IndexOf(string userId)
    {
        return aMembers.FindIndex(m => m.userId == userId);
    }

    // Puts an item's buff on a member. Fails when the member is gone, is cloaked against others, already carries that
    // buff, or the arena is not going on. A buff with a "value" of points taken (bhole) takes them at once.
    public Task<bool> AddBuffToMember(string userId, string buffId)
    {
        ArenaMember member = aMembers.Find(m => m.userId == userId);
        if (member == null || GetState() != ArenaState.going || member.HasBuff(buffId)
            || (userId != FirebaseMP.myUser.userId && member.positiveBuffs != null && member.positiveBuffs.ContainsKey(ArenaBuffId.cloak.ToString())))
            return Task.FromResult(false);

        Dictionary<string, object> update = new Dictionary<string, object>();
        string node = Node + "members/" + userId + "/";
        ArenaBuff buff = ArenaBuff.CreateBuff(buffId);
        // An item with neither a duration nor a count of uses acts once and is not carried.
        if (buff.endTime.Ticks > 0 || buff.timesLeft >= 0)
        {
            bool positive = Array.IndexOf(ArenaBuff.positiveBuffIds, buffId) >= 0;
            Dictionary<string, ArenaBuff> buffs = positive ? member.positiveBuffs : member.negativeBuffs;
            if (buffs == null)
                buffs = new Dictionary<string, ArenaBuff>();
            buffs[buffId] = buff;
            if (positive)
                member.positiveBuffs = buffs;
            else
                member.negativeBuffs = buffs;
            update[node + (positive ? "pbuffs" : "nbuffs")] = member.BuffsToDictionary(buffs);
        }
        int damage = FirebaseMP.GetBuffDamage(buffId);
        if (damage > 0)
        {
            member.ammr = Math.Max(0, member.ammr - damage);
            update[node + "ammr"] = member.ammr;
        }
        return FirebaseMP.Write(update);
    }

    // Adds a line to the log; an item that lasts tells when it ends on its target.
    public Task<bool> AddLog(string action, string actor, string target, int damage = 0)
    {
        string targetType = ConfigManager.CONFIG_Equips["arena"].ContainsKey(action) ? ConfigManager.CONFIG_Equips["arena"][action]["target"].ToString() : string.Empty;
        DateTime end = default(DateTime);
        ArenaMember member = string.IsNullOrEmpty(target) ? null : aMembers.Find(m => m.userId == target);
        if (member != null && member.positiveBuffs != null && member.positiveBuffs.ContainsKey(action))
            end = member.positiveBuffs[action].endTime;
        else if (member != null && member.negativeBuffs != null && member.negativeBuffs.ContainsKey(action))
            end = member.negativeBuffs[action].endTime;

        ArenaLogEntry entry = new ArenaLogEntry(FirebaseMP.GetServerTime(), action, actor ?? string.Empty, target ?? string.Empty, targetType, damage, end);
        string key = FirebaseMP.DatabaseRef.Child("arenas").Child(rankType.ToString()).Child(arenaId).Child("logs").Push().Key;
        return FirebaseMP.Write(new Dictionary<string, object> { { Node + "logs/" + key, entry.ToDictionary() } });
    }

    // The log, oldest first; null when nothing happened yet.
    public Task<List<ArenaLogEntry>> GenLog()
    {
        return FirebaseMP.DatabaseRef.Child("arenas").Child(rankType.ToString()).Child(arenaId).Child("logs").GetValueAsync().ContinueWith(task =>
        {
            if (task.IsFaulted || !task.Result.Exists)
                return null;
            JsonData jLogs = JsonMapper.ToObject(task.Result.GetRawJsonValue());
            List<ArenaLogEntry> logs = new List<ArenaLogEntry>();
            foreach (string key in KeysOf(jLogs))
                logs.Add(new ArenaLogEntry(jLogs.IsArray ? jLogs[int.Parse(key)] : jLogs[key]));
            logs.Sort((a, b) => a.time.CompareTo(b.time));
            return logs;
        }, TaskContinuationOptions.ExecuteSynchronously);
    }
}
