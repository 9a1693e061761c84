/*
 * Holds one line of an arena log and converts it both ways: the JSON constructor reads what
 * ToDictionary writes, with times stored as DateTime ticks and the target type stored under the
 * key "type".
 */
using System;
using System.Collections.Generic;
using LitJson;

// One line of an arena's log: an item used by a member on a member (or on a place), or a trap going off.
public class ArenaLogEntry
{
    public DateTime time;
    public string action;
    public string actor;
    public string target;
    public string targetType;
    public int damage;
    /// <summary>
    /// Left at the default DateTime when the entry has no end.
    /// </summary>
    public DateTime endTime;

    public ArenaLogEntry(DateTime time, string action, string actor, string target, string targetType, int damage, DateTime endTime)
    {
        this.time = time;
        this.action = action;
        this.actor = actor;
        this.target = target;
        this.targetType = targetType;
        this.damage = damage;
        this.endTime = endTime;
    }

    public ArenaLogEntry(JsonData jData)
    {
        // "time" is read without a presence check, so every entry must carry it; the other keys
        // fall back to an empty string, 0 or no end time.
        time = new DateTime(jData["time"].ToLong());
        action = jData.ContainsKey("action") ? jData["action"].ToString() : string.Empty;
        actor = jData.ContainsKey("actor") ? jData["actor"].ToString() : string.Empty;
        target = jData.ContainsKey("target") ? jData["target"].ToString() : string.Empty;
        targetType = jData.ContainsKey("type") ? jData["type"].ToString() : string.Empty;
        damage = jData.ContainsKey("damage") ? jData["damage"].ToInt() : 0;
        endTime = jData.ContainsKey("end") ? new DateTime(jData["end"].ToLong()) : default(DateTime);
    }

    public Dictionary<string, object> ToDictionary()
    {
        Dictionary<string, object> ret = new Dictionary<string, object>();
        ret["time"] = time.Ticks;
        ret["action"] = action;
        ret["actor"] = actor;
        ret["target"] = target;
        ret["type"] = targetType;
        ret["damage"] = damage;
        // Only an end time later than the default is written, so an entry without one reads back
        // with none.
        if (endTime > default(DateTime))
            ret["end"] = endTime.Ticks;
        return ret;
    }
}
