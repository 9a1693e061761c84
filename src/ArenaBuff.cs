using Arena;
using Firebase;
using Firebase.Analytics;
using Firebase.Database;
using Gs2.Core;
using Gs2.Unity;
using Gs2.Unity.Gs2Account.Model;
using JsonFx.Json;
using LitJson;
using MarchingBytes;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using C = ConfigBase.C;
using static ExtensionMethods;
using static FBConstants;
using static GoogleSheet;
using static FirebaseMP.RS;
using static UnityEngine.Debug;
using Random = UnityEngine.Random;

using static Arena.FBConstants;
using Gs2.Unity.Gs2Inventory.Model;
using Gs2.Unity.Gs2Stamina.Model;
using Gs2.Unity.Gs2Experience.Model;
using Gs2.Unity.Gs2Money.Model;
using Gs2.Unity.Gs2Ranking.Model;

using gs = Gs2.Unity.Game.Gs2Manager;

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

        if (endTime > new DateTime(0))
            ret["end"] = endTime.Ticks;

        if (timesLeft >= 0)
            ret["times"] = timesLeft;

        return ret;
    }

    public ArenaBuff FromJson(JsonData jData)
    {
        if (jData.ContainsKey("end"))
            endTime = new DateTime(jData["end"].ToLong());

        if (jData.ContainsKey("times"))
            timesLeft = jData["times"].ToInt();

        return this;
    }

    public static ArenaBuff CreateBuff(string buffId)
    {
        
        int duration = ConfigManager.CONFIG_Equips["arena"][buffId]["duration"].ToInt();
        DateTime endTime = duration <= 0 ? new DateTime(0) : FirebaseMP.GetServerTime().AddMinutes(duration * FirebaseMP.buffTimeMult);

        int times = ConfigManager.CONFIG_Equips["arena"][buffId]["times"].ToInt();

        return new ArenaBuff(endTime, times);
    }
}
