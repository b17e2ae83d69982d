using System;
using GoogleMobileAds.Api;
using HyperCasual;
using UnityEngine;

/// <summary>
/// Loads and shows the rewarded video and the interstitial, keeping an AdsState for each, and
/// remembers when the last interstitial was shown and the last reward was paid.
/// </summary>
public class ADSController : SingletonMonoBehaviour<ADSController>
{
    // Google's public sample ids; the release build puts its own ids here.
    [SerializeField] private string appId = "ca-app-pub-3940256099942544~3347511713";
    [SerializeField] private string rewardBasedVideoId = "ca-app-pub-3940256099942544/5224354917";
    [SerializeField] private string interstitialId = "ca-app-pub-3940256099942544/1033173712";

    private AdsState rewardState = AdsState.None;
    private AdsState interstitialState = AdsState.None;
    private RewardBasedVideoAd rewardBasedVideo;
    private InterstitialAd interstitial;
    private bool showRewardOnLoad;
    private bool showInterstitialOnLoad;
    private bool rewarded;
    private Action<bool, string> onRewardResult;

    public DateTime LastInterstitialShownTime { get; private set; } = DateTime.MinValue;
    public DateTime LastRewardPaidTime { get; private set; } = DateTime.MinValue;

    protected override void AwakeValidly()
    {
        MobileAds.Initialize(appId);
        rewardBasedVideo = RewardBasedVideoAd.Instance;
        rewardBasedVideo.OnAdLoaded += (sender, args) =>
        {
            rewardState = AdsState.Loaded;
            if (showRewardOnLoad) ShowRewardBasedVideo();
        };
        rewardBasedVideo.OnAdFailedToLoad += (sender, args) =>
        {
            rewardState = AdsState.Error;
            AnswerReward(false, args.Message);
        };
        rewardBasedVideo.OnAdRewarded += (sender, reward) =>
        {
            rewarded = true;
            LastRewardPaidTime = DateTime.Now;
        };
        rewardBasedVideo.OnAdClosed += (sender, args) =>
        {
            rewardState = AdsState.None;
            AnswerReward(rewarded, rewarded ? "rewarded" : "closed");
            // Loads the next video ahead of time.
            RequestRewardBasedVideo(false, null);
        };
        RequestRewardBasedVideo(false, null);
        RequestInterstitial(false);
    }

    /// <summary>
    /// Loads the rewarded video if needed; with show it plays it (at once, or as soon as it has
    /// loaded) and answers onResult with (true, "rewarded") when the reward was paid, else false.
    /// </summary>
    public void RequestRewardBasedVideo(bool show, Action<bool, string> onResult)
    {
        if (show)
        {
            onRewardResult = onResult;
            showRewardOnLoad = true;
        }
        if (rewardBasedVideo.IsLoaded())
        {
            if (show) ShowRewardBasedVideo();
            return;
        }
        if (rewardState == AdsState.Loading) return;
        rewardState = AdsState.Loading;
        rewardBasedVideo.LoadAd(new AdRequest.Builder().Build(), rewardBasedVideoId);
    }

    /// <summary>
    /// Loads an interstitial if none is loaded; with show it shows it at once or when loaded.
    /// </summary>
    public void RequestInterstitial(bool show)
    {
        showInterstitialOnLoad |= show;
        if (interstitial != null && interstitial.IsLoaded())
        {
            if (show) ShowInterstitial();
            return;
        }
        if (interstitialState == AdsState.Loading) return;

        if (interstitial != null) interstitial.Destroy();
        interstitial = new InterstitialAd(interstitialId);
        interstitial.OnAdLoaded += (sender, args) =>
        {
            interstitialState = AdsState.Loaded;
            if (showInterstitialOnLoad) ShowInterstitial();
        };
        interstitial.OnAdFailedToLoad += (sender, args) =>
        {
            interstitialState = AdsState.Error;
            showInterstitialOnLoad = false;
        };
        interstitial.OnAdClosed += (sender, args) =>
        {
            interstitialState = AdsState.None;
            RequestInterstitial(false);
        };
        interstitialState = AdsState.Loading;
        interstitial.LoadAd(new AdRequest.Builder().Build());
    }

    private void ShowRewardBasedVideo()
    {
        showRewardOnLoad = false;
        rewarded = false;
        rewardBasedVideo.Show();
    }

    private void ShowInterstitial()
    {
        showInterstitialOnLoad = false;
        LastInterstitialShownTime = DateTime.Now;
        interstitial.Show();
    }

    private void AnswerReward(bool success, string message)
    {
        var callback = onRewardResult;
        onRewardResult = null;
        showRewardOnLoad = false;
        if (callback != null) callback(success, message);
    }
}
