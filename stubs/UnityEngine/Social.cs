// Stands in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms) and its local platform: no network.
// The local user of this data folder (an id made on first use, the machine's user name) signs in at once; achievements'
// progress and each leaderboard's best score are kept in social-local.json in Application.persistentDataPath, and the
// "UI" calls write the stored standings to the log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Unity's IAchievement also has a settable percentCompleted, a lastReportedDate and its own
    /// ReportProgress; this one is read-only.
    /// </summary>
    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; }
        bool completed { get; }
        bool hidden { get; }
    }

    /// <summary>
    /// Unity's ILocalUser also carries the profile members, friends, underage and an Authenticate
    /// whose callback also gets a message; this stub keeps only these four.
    /// </summary>
    public interface ILocalUser
    {
        string id { get; }
        string userName { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    class LocalAchievement : IAchievement
    {
        public string id { get; set; }
        public double percentCompleted { get; set; }
        public bool completed { get { return percentCompleted >= 100; } }
        public bool hidden { get { return false; } }
    }

    class LocalUser : ILocalUser
    {
        public string id { get { return (string)Local.Store["user"]["id"]; } }
        public string userName { get { return (string)Local.Store["user"]["name"]; } }
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            Debug.Log("[Social] signed in as " + userName + " (" + id + ")");
            if (callback != null)
                callback(true);
        }
    }

    // The local platform: what is reported is stored for this data folder only.
    public class Local
    {
        internal static readonly LocalUser user = new LocalUser();

        static string StorePath
        {
            get { return Path.Combine(Application.persistentDataPath, "social-local.json"); }
        }

        internal static JsonObject Store
        {
            get
            {
                JsonObject store = File.Exists(StorePath) ? JsonNode.Parse(File.ReadAllText(StorePath)) as JsonObject : null;
                if (store == null)
                {
                    store = new JsonObject();
                    store["user"] = new JsonObject { ["id"] = "local_" + Guid.NewGuid().ToString("N").Substring(0, 16), ["name"] = Environment.UserName };
                    store["achievements"] = new JsonObject();
                    store["scores"] = new JsonObject();
                    Save(store);
                }
                return store;
            }
        }

        static void Save(JsonObject store)
        {
            File.WriteAllText(StorePath, store.ToJsonString());
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        // Progress only grows; a report while signed out fails.
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = user.authenticated && !string.IsNullOrEmpty(achievementID);
            if (ok)
            {
                JsonObject store = Store;
                JsonObject achievements = (JsonObject)store["achievements"];
                double old = achievements[achievementID] == null ? 0 : (double)achievements[achievementID];
                achievements[achievementID] = Math.Max(old, Math.Min(progress, 100));
                Save(store);
            }
            if (callback != null)
                callback(ok);
        }

        // A board keeps each player's best score.
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = user.authenticated && !string.IsNullOrEmpty(board);
            if (ok)
            {
                JsonObject store = Store;
                JsonObject scores = (JsonObject)store["scores"];
                if (scores[board] == null || (long)scores[board] < score)
                    scores[board] = score;
                Save(store);
            }
            if (callback != null)
                callback(ok);
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            IAchievement[] list = user.authenticated
                ? ((JsonObject)Store["achievements"]).Select(kv => (IAchievement)new LocalAchievement { id = kv.Key, percentCompleted = (double)kv.Value }).ToArray()
                : new IAchievement[0];
            if (callback != null)
                callback(list);
        }

        public void ShowAchievementsUI()
        {
            foreach (IAchievement a in ((JsonObject)Store["achievements"]).Select(kv => new LocalAchievement { id = kv.Key, percentCompleted = (double)kv.Value }))
                Debug.Log("[Social] achievement " + a.id + ": " + a.percentCompleted + "%" + (a.completed ? " (unlocked)" : string.Empty));
        }

        public void ShowLeaderboardUI()
        {
            foreach (KeyValuePair<string, JsonNode> kv in (JsonObject)Store["scores"])
                ShowLeaderboardUI(kv.Key);
        }

        public void ShowLeaderboardUI(string board)
        {
            JsonNode score = Store["scores"][board];
            Debug.Log("[Social] leaderboard " + board + ": " + user.userName + " " + (score == null ? "no score" : score.ToJsonString()));
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    /// <summary>
    /// Unity's Social also has ShowLeaderboardUI, LoadScores and a public Active property. Here
    /// leaderboards can be shown only through a Local object, and the platform sits in an internal
    /// field.
    /// </summary>
    public static class Social
    {
        internal static Local active = new Local();

        public static ILocalUser localUser
        {
            get { return active.localUser; }
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            active.ReportProgress(achievementID, progress, callback);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            active.ReportScore(score, board, callback);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            active.LoadAchievements(callback);
        }

        public static void ShowAchievementsUI()
        {
            active.ShowAchievementsUI();
        }
    }
}
