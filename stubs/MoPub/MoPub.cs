// Plain stand-in for the MoPub ad network SDK, not MoPub: no ads are shown. Requests answer with the
// loaded event; a shown interstitial sends shown then dismissed, a shown rewarded video shown then closed.
// The answers come on a later frame, from the MoPubManager component, as a real SDK's callbacks do.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum MoPubAdPosition { BottomCenter }

public class MoPubMediationSetting { }

public static class MoPub
{
    public static void loadRewardedVideoPluginsForAdUnits(string[] adUnitIds) { }
    public static void loadInterstitialPluginsForAdUnits(string[] adUnitIds) { }
    public static void loadBannerPluginsForAdUnits(string[] adUnitIds) { }
    public static void initializeRewardedVideo() { }

    public static void requestRewardedVideo(string adUnitId, List<MoPubMediationSetting> mediationSettings,
        string keywords, double latitude, double longitude, string customerId)
    {
        MoPubManager.Send(() => MoPubManager.onRewardedVideoLoadedEvent, adUnitId);
    }

    public static void requestInterstitialAd(string adUnitId, string keywords)
    {
        MoPubManager.Send(() => MoPubManager.onInterstitialLoadedEvent, adUnitId);
    }

    public static void showRewardedVideo(string adUnitId)
    {
        Console.WriteLine("MoPub.showRewardedVideo " + adUnitId);
        MoPubManager.Send(() => MoPubManager.onRewardedVideoShownEvent, adUnitId);
        MoPubManager.Send(() => MoPubManager.onRewardedVideoClosedEvent, adUnitId);
    }

    public static void showInterstitialAd(string adUnitId)
    {
        Console.WriteLine("MoPub.showInterstitialAd " + adUnitId);
        MoPubManager.Send(() => MoPubManager.onInterstitialShownEvent, adUnitId);
        MoPubManager.Send(() => MoPubManager.onInterstitialDismissedEvent, adUnitId);
    }

    public static void createBanner(string adUnitId, MoPubAdPosition position) { }

    public static void showBanner(string adUnitId, bool shouldShow)
    {
        Console.WriteLine("MoPub.showBanner " + adUnitId + " " + shouldShow);
    }
}

public class MoPubManager : MonoBehaviour
{
    public class RewardedVideoData { }

    public static Action<string> onRewardedVideoLoadedEvent, onRewardedVideoShownEvent, onRewardedVideoExpiredEvent,
        onRewardedVideoFailedToPlayEvent, onRewardedVideoFailedEvent, onRewardedVideoClosedEvent, onRewardedVideoClickedEvent,
        onInterstitialLoadedEvent, onInterstitialFailedEvent, onInterstitialExpiredEvent, onInterstitialShownEvent,
        onInterstitialClickedEvent, onInterstitialDismissedEvent, onAdClickedEvent;

    internal static readonly Queue<(int frame, Action send)> Pending = new Queue<(int, Action)>();

    /// <summary>Queues a callback for a later frame; the event is read when it is sent.</summary>
    internal static void Send(Func<Action<string>> callback, string adUnitId)
    {
        Pending.Enqueue((Time.frameCount, () => callback()?.Invoke(adUnitId)));
    }

    void Update()
    {
        while (Pending.Count > 0 && Pending.Peek().frame < Time.frameCount)
            Pending.Dequeue().send();
    }
}
