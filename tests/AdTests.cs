/*
 * Tests for the ad mediation layer and the network SDKs behind it. The static Ads helper builds
 * the loader's ad objects and clears the static callbacks and time-scale state, which would
 * otherwise carry over from earlier tests. Tests then advance the simulated clock with Engine.Run
 * and Engine.Step to get past the loader cooldown, the warmup and the alarms. Results are read
 * from three places: relayed callbacks, the fake AppLovin event list, and the analytics events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TORVATIA;
using TORVATIA.SDK;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Mediation = TORVATIA.SDK.AdNetwork.MobMediationManager;
using Zones = TORVATIA.SDK.AdNetwork.MobMediationManager.ADZones;

/// <summary>
/// The loader's ad objects as host/Program.cs builds them, and the ad statics back to a new start.
/// </summary>
static class Ads
{
    /// <summary>
    /// Wires the mediation object with its three network manager prefabs and builds an AppLovin
    /// loader. It hands that SDK to a separate level-end manager, then adds MobMediationSDK to the
    /// AppLovin loader's own GameObject. Init runs last, after every field it reads has been set.
    /// </summary>
    public static MobMediationSDK Loader()
    {
        ResetStatics();
        var mediation = Game.Prefab<Mediation>();
        Game.Set(mediation, "applovinManager", Game.Prefab<AppLovinManager>());
        Game.Set(mediation, "unityADSManager", Game.Prefab<UnityADSManager>());
        Game.Set(mediation, "supersonicManager", Game.Prefab<SupersonicManager>());
        // AppLovinLoader resets the statics again, but no callback has been set by this point, so
        // the second reset changes nothing.
        AppLovinSDK appLovinSDK = AppLovinLoader();
        var levelEnd = Game.Prefab<MobMediationManager>();
        Game.Set(levelEnd, "applovinSDK", appLovinSDK);
        var sdk = appLovinSDK.gameObject.AddComponent<MobMediationSDK>();
        Game.Set(sdk, "mobMediationManager", mediation);
        Game.Set(sdk, "levelEndMediationManager", levelEnd);
        sdk.Init();
        return sdk;
    }

    /// <summary>
    /// The object stays inactive while its manager prefab and GlobalTimeCounter are added. Unity
    /// defers Awake and OnEnable until SetActive(true), so the SDK starts with everything already
    /// in place.
    /// </summary>
    public static AppLovinSDK AppLovinLoader()
    {
        ResetStatics();
        var sdk = Game.Inactive<AppLovinSDK>("Loader");
        Game.Set(sdk, "appLovinManager", Game.Prefab<AppLovinManager>());
        sdk.gameObject.AddComponent<GlobalTimeCounter>();
        sdk.gameObject.SetActive(true);
        return sdk;
    }

    /// <summary>
    /// Static fields survive between tests, so a callback left over from an earlier test would
    /// still fire and add entries to a later test's lists.
    /// </summary>
    static void ResetStatics()
    {
        CoreDataOptions.LockTimeScaleByAD = false;
        CoreDataOptions.GameTimeScale = 1f;
        // A shown ad pauses the audio (AppLovinTests reads AudioManager.IsPaused), so every start
        // turns it back on.
        AudioManager.PlayAudio();
        AppLovinSDK.OnAdStarted = null;
        AppLovinSDK.OnAdFinished = null;
        AppLovinSDK.OnRewardVideoResult = null;
        MobMediationSDK.OnAdVideoStarted = null;
        MobMediationSDK.OnAdVideoFinished = null;
        MobMediationSDK.OnAdRewardedSuccess = null;
        MobMediationSDK.OnAdRewardedVideoResult = null;
        MobMediationSDK.OnAdInterstitialStarted = null;
        MobMediationSDK.OnAdInterstitialFinished = null;
        MobMediationSDK.OnAdRewardedVideoStarted = null;
        MobMediationSDK.OnAdRewardedVideoFinished = null;
    }

    /// <summary>
    /// After the mediation has picked its network: an old user (4 starts) past the warmup, then
    /// the one thing that holds interstitials back ("all": every one of them).
    /// </summary>
    public static void Hold(string hold)
    {
        // 3.1 s gets past the loader cooldown, so a network has been picked; the first test shows
        // the pick lands within 0.1 s of COOLDOWN_LOADER_TIME.
        Engine.Run(3.1f);
        bool all = hold == "all";
        // "all" and both "new user" holds get 3 starts, every other hold gets 4. StartCountTests
        // shows that four starts are enough for an interstitial.
        CoreData.MainData.CountOfStartingGame = all || hold.StartsWith("new user") ? 3 : 4;
        int hours = hold == "new user 30 hours" ? 30 : 0;
        // The install date is stored as UTC ticks in text form. The tables expect a 3-start user
        // to be held back when installed now but shown when installed 30 hours ago.
        PlayerPrefs.SetString("InstallDate", DateTime.UtcNow.AddHours(-hours).Ticks.ToString());
        // Every hold except "all" and "AdWarmup" steps 61 s past the warmup, so for those two
        // holds the warmup itself is what holds ads back.
        if (!all && hold != "AdWarmup")
        {
            Engine.Step(61f);
        }
        if (hold == "resume")
        {
            // The "resume" rows expect no interstitial right after a pause and resume pair.
            Engine.SendApplicationPause(true);
            Engine.SendApplicationPause(false);
        }
        if (all || hold == "receipt")
        {
            PlayerPrefs.SetInt("TransactionReceiptIndex", 1);
        }
        if (all || hold == "SeqiAP")
        {
            CoreData.MainData.SeqiAP = 1;
        }
        // Both alarms last 100 s. The hold tests later step 110 s, so these alarms have ended
        // while the 120 s AdTimer of a shown ad has not.
        foreach (string alarm in new[] { "BlockAd", "AdTimer" })
        {
            if (all || hold == alarm)
            {
                GlobalTimeCounter.AddNewAlarm(alarm, 100f, false);
            }
        }
    }

    /// <summary>
    /// Returns the keys of every analytics event recorded so far, in the order they were sent.
    /// </summary>
    public static List<string> Sent()
    {
        return UnityEngine.Analytics.Analytics.SentEvents.Select(e => e.Key).ToList();
    }
}

/// <summary>
/// xUnit makes a new instance for each test and calls Dispose afterwards. Dispose puts the network
/// flags and weights, which the weight theory changes, back to AppLovin only with weight 100.
/// </summary>
public class AdMediationTests : IDisposable
{
    public void Dispose()
    {
        CoreDataSocial.AdApplovinEnabled = true;
        CoreDataSocial.AdUnityAdsEnabled = false;
        CoreDataSocial.AdSupersonicEnabled = false;
        CoreDataSocial.ad_mediate_applovin_ratio = 100;
        CoreDataSocial.ad_mediate_unityads_ratio = 0;
        CoreDataSocial.ad_mediate_supersonic_ratio = 0;
    }

    [Fact]
    public void PicksAppLovinAfterTheLoaderCooldownAndRelaysARewardedAd()
    {
        Game.Fresh();
        Ads.Loader();
        // Checks both sides of the cooldown: 0.1 s before it no network is active, and 0.1 s after
        // it AppLovin is.
        Engine.Run(GameLoaderController.COOLDOWN_LOADER_TIME - 0.1f);
        Assert.Equal(string.Empty, MobMediationSDK.GetActiveNetworkName());
        Engine.Run(0.2f);
        Assert.Equal("AppLovin", MobMediationSDK.GetActiveNetworkName());
        Assert.True(AppLovin.IsInitialized);

        var relayed = new List<string>();
        MobMediationSDK.OnAdVideoStarted = type => relayed.Add("started " + type);
        MobMediationSDK.OnAdRewardedSuccess = () => relayed.Add("success");
        MobMediationSDK.OnAdVideoFinished = type => relayed.Add("finished " + type);
        Assert.True(MobMediationSDK.IsRewardedVideoAvalible(Zones.winCoins));
        MobMediationSDK.ShowRewardedVideo(Zones.winCoins, "SplashFinish");

        Assert.Equal(new[] { "started Rewarded", "success", "finished Rewarded" }, relayed);
        // AdRewardClick is sent after AdVideoFinished, and a finished rewarded ad starts the
        // AdTimer alarm.
        Assert.Equal(new[] { "AdVideoStarted", "AdRewardedSuccess", "AdVideoFinished", "AdRewardClick" }, Ads.Sent());
        Assert.True(GlobalTimeCounter.AlarmIsActive("AdTimer"));
        Assert.False(MobMediationSDK.IsRewardedActive);
    }

    /// <summary>
    /// Only enabled networks count towards the pick. In row 4, AppLovin's weight of 9 is ignored
    /// because it is disabled, so UnityADS with weight 2 is picked. In row 5 the only enabled
    /// network has weight 0, so nothing is picked ("none").
    /// </summary>
    [Theory]
    [InlineData(true, true, true, 1, 0, 0, "AppLovin")]
    [InlineData(true, true, true, 0, 1, 0, "UnityADS")]
    [InlineData(true, true, true, 0, 0, 1, "Supersonic")]
    [InlineData(false, true, false, 9, 2, 0, "UnityADS")]
    [InlineData(false, true, false, 9, 0, 0, "none")]
    public void PicksAnEnabledNetworkByWeight(bool appLovin, bool unityAds, bool supersonic, int appLovinWeight, int unityAdsWeight, int supersonicWeight, string picked)
    {
        Game.Fresh();
        CoreDataSocial.AdApplovinEnabled = appLovin;
        CoreDataSocial.AdUnityAdsEnabled = unityAds;
        CoreDataSocial.AdSupersonicEnabled = supersonic;
        CoreDataSocial.ad_mediate_applovin_ratio = appLovinWeight;
        CoreDataSocial.ad_mediate_unityads_ratio = unityAdsWeight;
        CoreDataSocial.ad_mediate_supersonic_ratio = supersonicWeight;
        Ads.Loader();
        Engine.Run(3.1f);

        Assert.Equal(picked, MobMediationSDK.GetActiveNetworkName());
        // Only AppLovin has an ad loaded, so the calls reach the picked network.
        Assert.Equal(picked == "AppLovin", MobMediationSDK.IsRewardedVideoAvalible(Zones.winCoins));
    }

    /// <summary>
    /// Without force, only the hold-free row and the 30-hour new user show an ad. With force, even
    /// "all" shows one.
    /// </summary>
    [Theory]
    [InlineData("", false, true)]
    [InlineData("new user", false, false)]
    [InlineData("new user 30 hours", false, true)]
    [InlineData("receipt", false, false)]
    [InlineData("SeqiAP", false, false)]
    [InlineData("BlockAd", false, false)]
    [InlineData("AdWarmup", false, false)]
    [InlineData("resume", false, false)]
    [InlineData("AdTimer", false, false)]
    [InlineData("all", true, true)]
    public void HoldsBackInterstitialsUnlessForced(string hold, bool force, bool shown)
    {
        Game.Fresh();
        Ads.Loader();
        Ads.Hold(hold);

        MobMediationSDK.ShowInterstitial(Zones.stopADS, "SplashLevelEnd", force);

        // A shown ad is checked three ways: the AppLovin display event, the analytics click, and
        // the finished event.
        Assert.Equal(shown, AppLovin.SentEvents.Contains("DISPLAYEDINTER"));
        Assert.Equal(shown, Ads.Sent().Contains("AdInterstitialClick"));
        Assert.Equal(shown, Ads.Sent().Contains("AdVideoFinished"));
        // The held alarms (100 s) are over, the cooldown of a shown ad (120 s) is not.
        Engine.Step(110f);
        Assert.Equal(shown, GlobalTimeCounter.AlarmIsActive("AdTimer"));
    }
}

/// <summary>
/// Each new GameLoaderController counts as one start of the game, and the count survives
/// Engine.Reset.
/// </summary>
public class StartCountTests
{
    [Fact]
    public void EachStartOfTheLoaderCountsAndTheFourthShowsInterstitials()
    {
        Game.Fresh();
        // Four launches bring the count to 4, the value Ads.Hold uses for a user who is past the
        // new-user hold.
        for (int start = 0; start < 4; start++)
        {
            Engine.Reset();
            new GameObject("Loader").AddComponent<GameLoaderController>();
        }
        Ads.Loader();
        Engine.Run(3.1f);
        Engine.Step(61f);

        MobMediationSDK.ShowInterstitial(Zones.stopADS, "SplashLevelEnd", false);

        Assert.Equal(4, CoreData.MainData.CountOfStartingGame);
        Assert.Contains("DISPLAYEDINTER", AppLovin.SentEvents);
    }
}

/// <summary>
/// Covers the level-end calls that take no zone.
/// </summary>
public class LevelEndRewardedVideoTests
{
    [Fact]
    public void ShowsAnAppLovinRewardedVideoAndRelaysItsResult()
    {
        Game.Fresh();
        Ads.Loader();
        var relayed = new List<string>();
        // GUIActive is captured inside each callback: it reads true when the video starts and
        // false by the time it finishes.
        MobMediationSDK.OnAdRewardedVideoStarted = () => relayed.Add("started " + MobMediationSDK.GUIActive);
        MobMediationSDK.OnAdRewardedVideoResult = success => relayed.Add("result " + success);
        MobMediationSDK.OnAdRewardedVideoFinished = () => relayed.Add("finished " + MobMediationSDK.GUIActive);

        // Unlike the zoned call in the mediation tests, this is asked without running the clock
        // past the loader cooldown.
        Assert.True(MobMediationSDK.IsRewardedVideoAvalible());
        MobMediationSDK.ShowRewardedVideo("SplashFinish");

        Assert.Equal(new[] { "started True", "result True", "finished False" }, relayed);
        Assert.Contains("DISPLAYEDREWARDED", AppLovin.SentEvents);
        Assert.True(GlobalTimeCounter.AlarmIsActive("AdTimer"));
    }

    /// <summary>
    /// Each non-paying result string gives exactly one false result, no success callback and no
    /// AdRewardedSuccess analytics event.
    /// </summary>
    [Theory]
    [InlineData("REWARDREJECTED")]
    [InlineData("REWARDTIMEOUT")]
    [InlineData("USERCLOSEDEARLY")]
    public void AnUnpaidRewardedVideoReportsFalse(string rewardResult)
    {
        Game.Fresh();
        Ads.Loader();
        Engine.Run(3.1f);
        var results = new List<bool>();
        int paid = 0;
        MobMediationSDK.OnAdRewardedVideoResult = success => results.Add(success);
        MobMediationSDK.OnAdRewardedSuccess = () => paid++;
        AppLovin.NextRewardResult = rewardResult;

        MobMediationSDK.ShowRewardedVideo("SplashLevelEnd");

        Assert.Equal(new[] { false }, results);
        Assert.Equal(0, paid);
        Assert.DoesNotContain("AdRewardedSuccess", Ads.Sent());
    }

    /// <summary>
    /// Uses the same hold rows as the mediation theory, minus "resume" and "all", but goes through
    /// MobMediationManager.Instance and counts the started and finished callbacks.
    /// </summary>
    [Theory]
    [InlineData("", true)]
    [InlineData("new user", false)]
    [InlineData("new user 30 hours", true)]
    [InlineData("receipt", false)]
    [InlineData("SeqiAP", false)]
    [InlineData("BlockAd", false)]
    [InlineData("AdWarmup", false)]
    [InlineData("AdTimer", false)]
    public void HoldsBackInterstitials(string hold, bool shown)
    {
        Game.Fresh();
        Ads.Loader();
        Ads.Hold(hold);
        int started = 0, finished = 0;
        MobMediationSDK.OnAdInterstitialStarted = () => started++;
        MobMediationSDK.OnAdInterstitialFinished = () => finished++;

        MobMediationManager.Instance.ShowInterstitial("SplashLevelEnd");

        Assert.Equal(shown ? 1 : 0, started);
        Assert.Equal(shown ? 1 : 0, finished);
        Engine.Step(110f);
        Assert.Equal(shown, GlobalTimeCounter.AlarmIsActive("AdTimer"));
    }
}

/// <summary>
/// After Init, the listener name is the manager's GameObject name and both ad types have been
/// loaded once.
/// </summary>
public class AppLovinTests
{
    [Fact]
    public void InitPreloadsAndAnAdPausesTheGameUntilHidden()
    {
        Game.Fresh();
        AppLovinSDK sdk = Ads.AppLovinLoader();
        sdk.Init();
        Assert.True(AppLovin.IsInitialized);
        Assert.Equal(AppLovinManager.Instance.gameObject.name, AppLovin.ListenerName);
        Assert.Equal(new[] { "LOADEDINTER", "LOADEDREWARDED" }, AppLovin.SentEvents);

        var seen = new List<string>();
        AppLovinSDK.OnAdStarted = () =>
        {
            // The callback asks for time scale 1, yet timeScale still reads 0 while the ad runs,
            // so the ad's lock wins. Audio is paused when the ad starts and unpaused by the time
            // it finishes, while timeScale is still 0.
            CoreDataOptions.GameTimeScale = 1f;
            seen.Add("started " + Time.timeScale + " " + AudioManager.IsPaused);
        };
        AppLovinSDK.OnAdFinished = () => seen.Add("finished " + Time.timeScale + " " + AudioManager.IsPaused);
        AppLovinSDK.ShowRewardedAd();

        Assert.Equal(new[] { "started 0 True", "finished 0 False" }, seen);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(CoreDataOptions.LockTimeScaleByAD);
        // Once shown, each ad type is loaded again, and time scale and the lock are back to
        // normal.
        Assert.Equal("LOADEDREWARDED", AppLovin.SentEvents.Last());

        AppLovinSDK.ShowInterstitial();
        Assert.Equal(1f, Time.timeScale);
        Assert.False(CoreDataOptions.LockTimeScaleByAD);
        Assert.Equal("LOADEDINTER", AppLovin.SentEvents.Last());
    }

    /// <summary>
    /// With NoFill, both loads fail, and showing an interstitial only logs a warning without
    /// touching the time scale.
    /// </summary>
    [Fact]
    public void AMissingInterstitialOnlyWarnsAndAReturnReloadsWhatIsNotReady()
    {
        Game.Fresh();
        AppLovin.NoFill = true;
        AppLovinSDK sdk = Ads.AppLovinLoader();
        sdk.Init();
        var warnings = new List<string>();
        Application.LogCallback onLog = (text, stack, type) =>
        {
            if (type == LogType.Warning)
            {
                warnings.Add(text);
            }
        };
        // The handler is attached only around this one call, so it collects warnings from this
        // call alone.
        Application.logMessageReceivedThreaded += onLog;
        AppLovinSDK.ShowInterstitial();
        Application.logMessageReceivedThreaded -= onLog;

        Assert.Equal(new[] { "AppLovinManager.showInterstitial : Interstitial not available." }, warnings);
        Assert.Equal(new[] { "LOADINTERFAILED", "LOADREWARDEDFAILED" }, AppLovin.SentEvents);
        Assert.Equal(1f, Time.timeScale);

        AppLovin.NoFill = false;
        // Two pause and resume cycles add exactly one load of each type: once both are ready, the
        // second resume loads nothing.
        Engine.SendApplicationPause(true);
        Engine.SendApplicationPause(false);
        Engine.SendApplicationPause(true);
        Engine.SendApplicationPause(false);
        Assert.Equal(new[] { "LOADINTERFAILED", "LOADREWARDEDFAILED", "LOADEDINTER", "LOADEDREWARDED" }, AppLovin.SentEvents);
    }
}

/// <summary>
/// Init runs twice on one component and once on a second component with its own prefab. Instance
/// stays the first clone, not the prefab, and remains set after another scene loads.
/// </summary>
public class UnityAdsTests
{
    [Fact]
    public void InitClonesTheManagerOnceAndKeepsItAcrossScenes()
    {
        Game.Fresh();
        var sdk = Game.Inactive<UnityADSSDK>("Loader");
        var prefab = Game.Prefab<UnityADSManager>();
        Game.Set(sdk, "unityADSManager", prefab);
        sdk.gameObject.SetActive(true);
        sdk.Init();
        UnityADSManager first = UnityADSManager.Instance;
        sdk.Init();
        var other = sdk.gameObject.AddComponent<UnityADSSDK>();
        Game.Set(other, "unityADSManager", Game.Prefab<UnityADSManager>());
        other.Init();

        Assert.True(sdk.WasInit);
        Assert.NotSame(prefab, first);
        Assert.Same(first, UnityADSManager.Instance);
        Engine.RegisterScene("Next", () => { });
        SceneManager.LoadSceneAsync("Next");
        Engine.Step();
        Assert.Contains("Next", Engine.LoadedScenes);
        Assert.True(UnityADSManager.WasInit);
    }
}
