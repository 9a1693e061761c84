// Stand-in for GoogleMobileAds.Api.RewardBasedVideoAd (Google Mobile Ads / AdMob plug-in): there is no ad network, so a
// load always succeeds and a shown video shows nothing: it plays through at once, grants its reward (OnAdRewarded) and
// closes (OnAdClosed). The app loses its focus while the video plays and gets it back once it has closed, as under a
// full-screen ad. Showing uses up the loaded video; the next show needs a new load.
using System;

namespace GoogleMobileAds.Api
{
    public class RewardBasedVideoAd
    {
        static readonly RewardBasedVideoAd instance = new RewardBasedVideoAd();

        public static RewardBasedVideoAd Instance { get { return instance; } }

        public event EventHandler<EventArgs> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        bool loaded;

        RewardBasedVideoAd() { }

        public void LoadAd()
        {
            loaded = true;
            UnityEngine.Debug.Log("Ads: rewarded video loaded");
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            UnityEngine.Debug.Log("Ads: rewarded video shown (nothing to show) and watched to the end");
            UnityEngine.Engine.SetFocus(false);
            EventHandler<EventArgs> rewarded = OnAdRewarded;
            if (rewarded != null) rewarded(this, EventArgs.Empty);
            EventHandler<EventArgs> closed = OnAdClosed;
            if (closed != null) closed(this, EventArgs.Empty);
            UnityEngine.Engine.SetFocus(true);
        }
    }
}
