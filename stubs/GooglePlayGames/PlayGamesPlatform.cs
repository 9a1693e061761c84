// Stands in for Google Play Games for Unity (GooglePlayGames.PlayGamesPlatform): no network. Activating it makes it the
// Social API's platform; it works on the local platform's store (UnityEngine.SocialPlatforms.Local), so sign-in signs in
// the local user of this data folder and leaderboards and achievements are kept locally.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        static PlayGamesPlatform instance;

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform()); }
        }

        public static PlayGamesPlatform Activate()
        {
            Social.active = Instance;
            return Instance;
        }

        public bool IsAuthenticated()
        {
            return localUser.authenticated;
        }

        // The code a game server trades for the player's identity: here the signed-in local user's id, none when signed out.
        public string GetServerAuthCode()
        {
            return IsAuthenticated() ? localUser.id : null;
        }
    }
}
