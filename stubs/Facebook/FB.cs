// Stands in for the Facebook SDK for Unity (Facebook.Unity): no network. Signing in signs in the local user of this data
// folder, whose profile (an id made on first use, the first name of the machine's user account, the access token and the
// granted permissions) is kept in facebook-user.json in Application.persistentDataPath, so a later run stays signed in.
// The Graph API answers "/me" with that profile's fields; app events and app requests (invites) are written to the log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    /// <summary>
    /// Only GET is defined here, while the SDK's HttpMethod also has POST and DELETE.
    /// </summary>
    public enum HttpMethod
    {
        GET
    }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }

        internal AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            Permissions = permissions.ToList();
        }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        static string ProfilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "facebook-user.json"); }
        }

        static JsonObject LoadProfile()
        {
            JsonObject profile = File.Exists(ProfilePath) ? JsonNode.Parse(File.ReadAllText(ProfilePath)) as JsonObject : null;
            if (profile == null)
            {
                System.Random random = new System.Random();
                profile = new JsonObject();
                profile["id"] = "1" + string.Concat(Enumerable.Range(0, 15).Select(i => random.Next(10).ToString()));
                profile["first_name"] = Environment.UserName;
                SaveProfile(profile);
            }
            return profile;
        }

        static void SaveProfile(JsonObject profile)
        {
            File.WriteAllText(ProfilePath, profile.ToJsonString());
        }

        static void RestoreToken(JsonObject profile)
        {
            JsonArray permissions = profile["permissions"] as JsonArray;
            AccessToken.CurrentAccessToken = profile["token"] == null ? null
                : new AccessToken((string)profile["token"], (string)profile["id"], permissions == null ? new string[0] : permissions.Select(p => (string)p));
        }

        /// <summary>
        /// Calls onInitComplete before returning and never uses onHideUnity, where the SDK's Init
        /// finishes asynchronously and can call onHideUnity.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            RestoreToken(LoadProfile());
            Debug.Log("[Facebook] initialized" + (IsLoggedIn ? ", signed in as " + AccessToken.CurrentAccessToken.UserId : string.Empty));
            if (onInitComplete != null)
                onInitComplete();
        }

        public static void ActivateApp()
        {
            CheckInitialized();
            Debug.Log("[Facebook] app activated");
        }

        /// <summary>
        /// The SDK opens a login dialog and answers later, but this grants every requested
        /// permission without a dialog and calls callback before returning, with a result whose
        /// Error is null.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            CheckInitialized();
            JsonObject profile = LoadProfile();
            JsonArray granted = new JsonArray();
            foreach (string p in (permissions ?? new string[0]).Distinct())
                granted.Add(p);
            profile["permissions"] = granted;
            profile["token"] = Guid.NewGuid().ToString("N");
            SaveProfile(profile);
            RestoreToken(profile);
            Debug.Log("[Facebook] signed in as " + AccessToken.CurrentAccessToken.UserId);
            if (callback != null)
            {
                Dictionary<string, object> answer = new Dictionary<string, object>
                {
                    { "user_id", AccessToken.CurrentAccessToken.UserId },
                    { "access_token", AccessToken.CurrentAccessToken.TokenString },
                    { "granted_permissions", AccessToken.CurrentAccessToken.Permissions.ToList() }
                };
                callback(new Result { RawResult = JsonSerializer.Serialize(answer) });
            }
        }

        // An invite to the user's friends: there are none here.
        public static void AppRequest(string message, string title = "")
        {
            CheckInitialized();
            Debug.Log("[Facebook] app request \"" + title + "\": " + message);
        }

        // "/me" (or "me") with an optional "?fields=a,b": the signed-in user's stored fields.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            CheckInitialized();
            Result result = new Result();
            string[] parts = query.Split(new[] { '?' }, 2);
            string node = parts[0].Trim('/');
            if (!IsLoggedIn)
            {
                result.Error = "An active access token must be used to query information about the current user.";
            }
            else if (node != "me" || method != HttpMethod.GET)
            {
                // The SDK's Graph API takes any path and method, but here any query other than GET
                // on me gets this error instead of an answer.
                result.Error = "Unsupported request: " + method + " " + query;
            }
            else
            {
                JsonObject profile = LoadProfile();
                List<string> fields = new List<string> { "id", "first_name" };
                if (parts.Length > 1)
                {
                    foreach (string arg in parts[1].Split('&'))
                        if (arg.StartsWith("fields="))
                            fields = arg.Substring(7).Split(',').Select(f => f.Trim()).ToList();
                    if (!fields.Contains("id"))
                        fields.Add("id");
                }
                JsonObject answer = new JsonObject();
                foreach (string f in fields)
                    if (profile[f] != null && f != "token" && f != "permissions")
                        answer[f] = profile[f].DeepClone();
                result.RawResult = answer.ToJsonString();
            }
            if (callback != null)
                callback(result);
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            CheckInitialized();
            Debug.Log("[Facebook] purchase " + logPurchase + " " + currency
                + (parameters == null ? string.Empty : " " + string.Join(" ", parameters.Select(p => p.Key + "=" + p.Value))));
        }

        static void CheckInitialized()
        {
            if (!IsInitialized)
                throw new InvalidOperationException("Facebook object is not yet loaded. Did you call FB.Init()?");
        }
    }
}
