// Stand-in for the AppLovin Unity plugin (ad service): keeps the sdk key, the initialised flag, the
// listener object's name and the load state of the interstitial and the rewarded video (loads fail
// while NoFill is set), and sends the plugin's event strings to the listener as Unity messages,
// synchronously and in order.
using System.Collections.Generic;
using UnityEngine;

public static class AppLovin
{
    public const string DefaultRewardResult = "REWARDAPPROVED";

    private static readonly List<string> sentEvents = new List<string>();

    /// <summary>
    /// The reward result of the next rewarded video shown: REWARDAPPROVED, REWARDREJECTED,
    /// REWARDTIMEOUT or USERCLOSEDEARLY. It goes back to REWARDAPPROVED once used.
    /// </summary>
    public static string NextRewardResult = DefaultRewardResult;

    /// <summary>
    /// While set, the service has no ad to fill a load: loads fail with LOADINTERFAILED and
    /// LOADREWARDEDFAILED and leave nothing ready.
    /// </summary>
    public static bool NoFill;

    public static string SdkKey { get; private set; }
    public static bool IsInitialized { get; private set; }
    public static string ListenerName { get; private set; }

    /// <summary>
    /// Every event sent, in order.
    /// </summary>
    public static IReadOnlyList<string> SentEvents
    {
        get { return sentEvents; }
    }

    private static bool interstitialReady;
    private static bool rewardedReady;

    public static void Reset()
    {
        sentEvents.Clear();
        NextRewardResult = DefaultRewardResult;
        NoFill = false;
        SdkKey = null;
        IsInitialized = false;
        ListenerName = null;
        interstitialReady = false;
        rewardedReady = false;
    }

    public static void SetSdkKey(string sdkKey)
    {
        SdkKey = sdkKey;
    }

    public static void InitializeSdk()
    {
        if (string.IsNullOrEmpty(SdkKey))
        {
            Debug.LogError("AppLovin.InitializeSdk : no sdk key set");
            return;
        }
        IsInitialized = true;
        Debug.Log("AppLovin.InitializeSdk : initialised with key " + SdkKey);
    }

    public static void SetUnityAdListener(string gameObjectName)
    {
        ListenerName = gameObjectName;
    }

    public static void PreloadInterstitial()
    {
        interstitialReady = IsInitialized && !NoFill;
        Send(interstitialReady ? "LOADEDINTER" : "LOADINTERFAILED");
    }

    public static void LoadRewardedInterstitial()
    {
        rewardedReady = IsInitialized && !NoFill;
        Send(rewardedReady ? "LOADEDREWARDED" : "LOADREWARDEDFAILED");
    }

    public static bool HasPreloadedInterstitial()
    {
        return interstitialReady;
    }

    public static bool IsIncentInterstitialReady()
    {
        return rewardedReady;
    }

    public static void ShowInterstitial()
    {
        if (!interstitialReady)
        {
            Debug.LogWarning("AppLovin.ShowInterstitial : no interstitial loaded");
            return;
        }
        interstitialReady = false;
        Send("DISPLAYEDINTER");
        Send("VIDEOBEGAN");
        Send("VIDEOSTOPPED");
        Send("HIDDENINTER");
    }

    public static void ShowRewardedInterstitial()
    {
        if (!rewardedReady)
        {
            Debug.LogWarning("AppLovin.ShowRewardedInterstitial : no rewarded video loaded");
            return;
        }
        rewardedReady = false;
        string rewardResult = NextRewardResult;
        NextRewardResult = DefaultRewardResult;
        Send("DISPLAYEDREWARDED");
        Send("VIDEOBEGAN");
        Send(rewardResult);
        Send("VIDEOSTOPPED");
        Send("HIDDENREWARDED");
    }

    private static void Send(string ev)
    {
        sentEvents.Add(ev);
        GameObject listener = string.IsNullOrEmpty(ListenerName) ? null : GameObject.Find(ListenerName);
        if (listener == null)
        {
            Debug.LogWarning("AppLovin.Send : no listener object for " + ev);
            return;
        }
        listener.SendMessage("onAppLovinEventReceived", ev);
    }
}
