// Stand-in for the Google Mobile Ads Unity plugin (GoogleMobileAds.Api, v3 API): a rewarded video and an interstitial that
// load at once (fail without network) and show at once; the rewarded video pays its reward when shown. (AdPosition is the game's own copy, in src/.)
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs { }

    /// <summary>The one rewarded video; EngineHost.Reset gives a fresh Instance.</summary>
    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd instance;
        private bool loaded;

        static RewardBasedVideoAd() { EngineHost.OnReset += () => instance = null; }

        public static RewardBasedVideoAd Instance => instance ?? (instance = new RewardBasedVideoAd());

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            if (Offline(this, OnAdFailedToLoad)) return;
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() => loaded;

        /// <summary>Without network (Application.internetReachability) a load fails, as the SDK's does.</summary>
        internal static bool Offline(object ad, EventHandler<AdFailedToLoadEventArgs> onFailed)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable) return false;
            onFailed?.Invoke(ad, new AdFailedToLoadEventArgs { Message = "Network Error" });
            return true;
        }

        /// <summary>Plays the loaded video to its end: OnAdRewarded, then OnAdClosed.</summary>
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            OnAdRewarded?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class InterstitialAd
    {
        private bool loaded;

        public InterstitialAd(string adUnitId) { }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request)
        {
            if (RewardBasedVideoAd.Offline(this, OnAdFailedToLoad)) return;
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() => loaded;

        /// <summary>Shows the loaded ad; it closes at once (OnAdClosed).</summary>
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy() => loaded = false;
    }
}
