// Stand-in for the MoPub ads plugin. A requested ad loads in the next frame; banners,
// interstitials and rewarded videos print when shown; a rewarded video ends with its reward;
// a loaded interstitial can expire (ExpireInterstitial); a test can make the network have no ad
// to serve (AnswerNoFillForTest).
using System;
using System.Collections.Generic;
using UnityEngine;

public enum MoPubAdPosition { BottomCenter, BottomRight }

public static class MoPub
{
    static string banner;
    static bool noFill;
    static readonly HashSet<string> interstitials = new HashSet<string>(), videos = new HashSet<string>();


    /// <summary>For tests only: requested interstitials and videos never load.</summary>
    public static void AnswerNoFillForTest(bool none) { noFill = none; }

    public static void createBanner(string adUnitId, MoPubAdPosition position)
    {
        banner = adUnitId;
        Console.WriteLine("ad: banner " + adUnitId + " at " + position);
    }

    public static void showBanner(bool shouldShow) { Console.WriteLine("ad: banner " + (shouldShow ? "shown" : "hidden")); }

    public static void destroyBanner()
    {
        if (banner != null) Console.WriteLine("ad: banner destroyed");
        banner = null;
    }

    public static void requestInterstitialAd(string adUnitId)
    {
        if (noFill) return;
        Engine.Post(() => { interstitials.Add(adUnitId); MoPubManager.Raise(MoPubManager.onInterstitialLoadedEvent); });
    }

    public static void showInterstitialAd(string adUnitId)
    {
        if (!interstitials.Remove(adUnitId)) return;
        Console.WriteLine("ad: interstitial " + adUnitId);
        Engine.Post(() => MoPubManager.Raise(MoPubManager.onInterstitialDismissedEvent));
    }

    /// <summary>A loaded interstitial expires, as a network's ad does after a while.</summary>
    public static void ExpireInterstitial(string adUnitId)
    {
        if (interstitials.Remove(adUnitId)) MoPubManager.Raise(MoPubManager.onInterstitialExpiredEvent);
    }

    public static void initializeRewardedVideo() { }

    public static void requestRewardedVideo(string adUnitId)
    {
        if (noFill) return;
        Engine.Post(() => { videos.Add(adUnitId); if (MoPubManager.onRewardedVideoLoadedEvent != null) MoPubManager.onRewardedVideoLoadedEvent(adUnitId); });
    }

    public static void showRewardedVideo(string adUnitId)
    {
        if (!videos.Remove(adUnitId)) return;
        Console.WriteLine("ad: rewarded video " + adUnitId);
        Engine.Post(() =>
        {
            if (MoPubManager.onRewardedVideoReceivedRewardEvent != null)
                MoPubManager.onRewardedVideoReceivedRewardEvent(new MoPubManager.RewardedVideoData());
        });
    }
}

public static class MoPubManager
{
    public class RewardedVideoData { }

    public static Action onInterstitialLoadedEvent, onInterstitialDismissedEvent, onInterstitialExpiredEvent;
    public static Action<string> onRewardedVideoLoadedEvent;
    public static Action<RewardedVideoData> onRewardedVideoReceivedRewardEvent;

    internal static void Raise(Action e) { if (e != null) e(); }
}
