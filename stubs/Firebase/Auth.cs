// Stands in for Firebase Authentication (Firebase.Auth): no network. A credential is checked against the signed-in
// provider stand-in (Facebook's access token, Google Play Games' server auth code) and the provider's user is given a
// Firebase user id, made on first sign-in and kept in firebase-auth.json beside the database file, so every data folder
// that shares the database shares the accounts.
using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Firebase.Database;
using GooglePlayGames;
using UnityEngine;

namespace Firebase.Auth
{
    public class Credential
    {
        internal readonly string provider;
        internal readonly string token;

        internal Credential(string provider, string token)
        {
            this.provider = provider;
            this.token = token;
        }
    }

    public static class FacebookAuthProvider
    {
        public static Credential GetCredential(string accessToken)
        {
            return new Credential("facebook.com", accessToken);
        }
    }

    public static class PlayGamesAuthProvider
    {
        public static Credential GetCredential(string serverAuthCode)
        {
            return new Credential("playgames.google.com", serverAuthCode);
        }
    }

    public class FirebaseUser
    {
        public string UserId { get; private set; }

        internal FirebaseUser(string userId)
        {
            UserId = userId;
        }
    }

    public class FirebaseAuth
    {
        static FirebaseAuth defaultInstance;

        public static FirebaseAuth DefaultInstance
        {
            get { return defaultInstance ?? (defaultInstance = new FirebaseAuth()); }
        }

        /// <summary>
        /// Starts null on every run in this stub and is set only by a successful SignIn, unlike the
        /// real client, which restores the last signed-in user when the app starts.
        /// </summary>
        public FirebaseUser CurrentUser { get; private set; }

        static string AccountsPath
        {
            get { return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(LocalDatabase.FilePath)), "firebase-auth.json"); }
        }

        // Answers on the next frame, as the service answers later, never within the call.
        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            return Task.Factory.StartNew(() => SignIn(credential), System.Threading.CancellationToken.None, TaskCreationOptions.None,
                MainThreadScheduler.Instance).Unwrap();
        }

        Task<FirebaseUser> SignIn(Credential credential)
        {
            string providerUserId = null;
            if (credential != null && credential.provider == "facebook.com")
            {
                Facebook.Unity.AccessToken token = Facebook.Unity.AccessToken.CurrentAccessToken;
                if (token != null && token.TokenString == credential.token)
                    providerUserId = token.UserId;
            }
            else if (credential != null && credential.provider == "playgames.google.com")
            {
                if (credential.token != null && credential.token == PlayGamesPlatform.Instance.GetServerAuthCode())
                {
                    providerUserId = PlayGamesPlatform.Instance.localUser.id;
                }
            }
            if (providerUserId == null)
                return Task.FromException<FirebaseUser>(new InvalidOperationException("The supplied auth credential is malformed or has expired."));

            string accountKey = credential.provider + ":" + providerUserId;
            JsonObject accounts = File.Exists(AccountsPath) ? JsonNode.Parse(File.ReadAllText(AccountsPath)) as JsonObject : null;
            if (accounts == null)
                accounts = new JsonObject();
            if (accounts[accountKey] == null)
            {
                accounts[accountKey] = Guid.NewGuid().ToString("N").Substring(0, 28);
                Directory.CreateDirectory(Path.GetDirectoryName(AccountsPath));
                File.WriteAllText(AccountsPath, accounts.ToJsonString());
            }
            CurrentUser = new FirebaseUser((string)accounts[accountKey]);
            Debug.Log("[Firebase] signed in " + accountKey + " as " + CurrentUser.UserId);
            return Task.FromResult(CurrentUser);
        }

        public void SignOut()
        {
            CurrentUser = null;
        }
    }
}
