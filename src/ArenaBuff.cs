/*
 * Holds an arena buff as an optional end time and an optional number of uses left. It is saved to
 * and loaded from a map with an "end" key (ticks) and a "times" key. CreateBuff builds one from
 * the arena equipment config, timed from the server clock.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class ArenaBuff
{
    public DateTime endTime;
    public int timesLeft = -1;

    public static string[] positiveBuffIds = new string[] { "hyper", "spirit", "cloak" }; 
    public static string[] negativeBuffIds = new string[] { "weak", "bhole", "zhour" }; 

    public ArenaBuff(DateTime endTime, int timesLeft)
    {
        this.endTime = endTime;
        this.timesLeft = timesLeft;
    }
    public ArenaBuff(JsonData jData)
    {
        FromJson(jData);
    }

    public Dictionary<string, object> ToDictionary()
    {
        Dictionary<string, object> ret = new Dictionary<string, object>();

        // DateTime(0) means the buff has no end time, so untimed buffs leave the "end" key out.
        if (endTime > new DateTime(0))
            ret["end"] = endTime.Ticks;

        // A negative count, including the default of -1, means there is no use limit, so the key
        // is left out.
        if (timesLeft >= 0)
            ret["times"] = timesLeft;

        return ret;
    }

    public ArenaBuff FromJson(JsonData jData)
    {
        // Keys that are missing leave the current values as they are, so a partial map only
        // changes the fields it contains.
        if (jData.ContainsKey("end"))
            endTime = new DateTime(jData["end"].ToLong());

        if (jData.ContainsKey("times"))
            timesLeft = jData["times"].ToInt();

        return this;
    }

    public static ArenaBuff CreateBuff(string buffId)
    {
        
        int duration = ConfigManager.CONFIG_Equips["arena"][buffId]["duration"].ToInt();
        // A configured duration of zero or less gives the DateTime(0) "no end" value. For example,
        // a duration of 30 with a multiplier of 2 ends 60 minutes after server time.
        DateTime endTime = duration <= 0 ? new DateTime(0) : FirebaseMP.GetServerTime().AddMinutes(duration * FirebaseMP.buffTimeMult);

        int times = ConfigManager.CONFIG_Equips["arena"][buffId]["times"].ToInt();

        return new ArenaBuff(endTime, times);
    }
}
