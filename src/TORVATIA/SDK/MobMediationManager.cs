/*
 * Drives interstitial and rewarded ads through AppLovinSDK alone, with no ad zones, for the
 * MobMediationSDK calls that take none. Init keeps one instantiated copy of a prefab and runs
 * InitMediation, which marks the manager ready, arms the AdWarmup alarm and starts the SDK.
 * ShowInterstitial must pass checks on install age, purchases and the BlockAd, AdWarmup and
 * AdTimer alarms before it shows anything, while ShowRewarded shows at once. Each show attaches
 * self-removing handlers to AppLovinSDK. These set MobMediationSDK.GUIActive, rearm AdTimer and
 * forward to MobMediationSDK's static callbacks.
 */
using UnityEngine;

namespace TORVATIA.SDK
{
    public class MobMediationManager : BaseSDKManager
    {
        [SerializeField] private AppLovinSDK applovinSDK;
        [SerializeField] private UnityADSSDK unityADSSDK;
        /// <summary>
        /// Holds the instantiated copy, not the prefab passed to Init; stays null until Init runs.
        /// </summary>
        private static MobMediationManager instanceCache;
        private MobMediationManager() {}

        public static MobMediationManager Instance { get { return instanceCache; } }
        /// <summary>
        /// True only once an instance exists and InitWasSuccess is set, which InitMediation does
        /// before starting the SDK.
        /// </summary>
        public static bool WasInit
        {
            get
            {
                if (Instance != null && Instance.InitWasSuccess)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Only the first call has any effect; later calls are ignored, even when they pass a
        /// different prefab.
        /// </summary>
        public static void Init(MobMediationManager mobMediationManager)
        {
            if (instanceCache == null)
            {
                instanceCache = Instantiate(mobMediationManager);
                Instance.InitMediation();
            }
        }

        /// <summary>
        /// DontDestroyOnLoad keeps the copy and its alarm subscription across scene changes.
        /// InitWasSuccess is set before applovinSDK.Init runs.
        /// </summary>
        public void InitMediation()
        {
            if (UI.SplashDevMenu.isLogDebugInfo) { Debug.Log("MobMediationManager.InitMediation"); }
            // The AdWarmup alarm blocks interstitials until it expires, and onApplicationActive
            // arms it again whenever the application becomes active.
            GlobalTimeCounter.AddNewAlarm("AdWarmup", CoreDataSocial.AdWarmup, false);
            DontDestroyOnLoad(gameObject);
            InitWasSuccess = true;
            applovinSDK.Init();
        }

        /// <summary>
        /// Pairing the subscription with OnDisable stops a disabled or destroyed manager from
        /// receiving the event.
        /// </summary>
        private void OnEnable()
        {
            GlobalTimeCounter.OnApplicationActive += onApplicationActive;
        }

        private void OnDisable()
        {
            GlobalTimeCounter.OnApplicationActive -= onApplicationActive;
        }

        public bool IsInterstitialAvalible()
        {
            bool result = AppLovinSDK.HasPreloadedInterstitial();
            if (UI.SplashDevMenu.isLogDebugInfo) { Debug.Log("MobMediation.IsInterstitialAvalible : " + result); }
            return result;
        }


        public void ShowInterstitial(string window_id)
        {
            if (UI.SplashDevMenu.isLogDebugInfo) { Debug.Log("MobMediation.ShowInterstitial: " + window_id); }

            // Both conditions must hold to skip. With AdBeforeStartsIteration 3 and AdBeforeHours
            // 24, a second start 5 hours after install is skipped. A second start 30 hours after
            // install, or a fourth start within the first hour, goes on to the next checks.
            if (CoreData.MainData.CountOfStartingGame <= CoreDataSocial.AdBeforeStartsIteration)
            {
                if (CoreData.TimeAfterInstall.TotalHours < CoreDataSocial.AdBeforeHours)
                {
                    if (UI.SplashDevMenu.isLogDebugInfo) { Debug.Log("MobMediation.ShowInterstitial : MobMediation does not showed, CoreData.MainData.CountOfStartingGame: " + CoreData.MainData.CountOfStartingGame + " <= " + CoreDataSocial.AdBeforeStartsIteration); }
                    if (UI.SplashDevMenu.isLogDebugInfo) { Debug.Log("MobMediation.ShowInterstitial : MobMediation does not showed, CoreData.TimeAfterInstall: " + CoreData.TimeAfterInstall.TotalHours + " < " + CoreDataSocial.AdBeforeHours); }
                    return;
                }
            }

            // A stored receipt index above zero, or a positive SeqiAP, suppresses interstitials.
            if (PlayerPrefs.GetInt("TransactionReceiptIndex",0) > 0 || CoreData.MainData.SeqiAP > 0)
            {
                if (UI.SplashDevMenu.isLogDebugInfo) { Debug.Log("MobMediation.ShowInterstitial : MobMediation does not showed, SeqiAp > 0"); }
                return;
            }

            if (GlobalTimeCounter.AlarmIsActive("BlockAd"))
            {
                if (UI.SplashDevMenu.isLogDebugInfo) { Debug.Log("MobMediation.ShowInterstitial : Block AD timer is active;"); }
                return;
            }


            if (GlobalTimeCounter.AlarmIsActive("AdWarmup"))
            {
                if (UI.SplashDevMenu.isLogDebugInfo) { Debug.Log("MobMediation.ShowInterstitial : Warmup AD timer is active;"); }
                return;
            }

            // AdTimer is armed when an interstitial finishes or a rewarded ad reports its result,
            // so it spaces ads apart.
            if (GlobalTimeCounter.AlarmIsActive("AdTimer"))
            {
                if (UI.SplashDevMenu.isLogDebugInfo) { Debug.Log("MobMediation.ShowInterstitial : Block AD timer is active;"); }
                return;
            }
            


            // Handlers are attached just before the show and each removes itself on its first
            // call, so one show gets one start and one finish callback here. The analytics event
            // is logged right after the show request, whether or not an ad appears.
            AppLovinSDK.OnAdStarted += OnAdInterstitialStarted;
            AppLovinSDK.OnAdFinished += OnAdInterstitialFinished;
            AppLovinSDK.ShowInterstitial();

            Analytics.Instance.LogEventStartWatchAd(window_id, "interstitial");

        }

        public bool IsRewardedAvalible()
        {
            bool result = AppLovinSDK.HasPreloadedRewardedAd();
            if (UI.SplashDevMenu.isLogDebugInfo) { Debug.Log("MobMediation.IsRewardedAvalible : " + result); }
            return result;
        }

        /// <summary>
        /// No checks apply: a rewarded ad is requested whenever this is called.
        /// </summary>
        public void ShowRewarded(string window_id)
        {
            if (UI.SplashDevMenu.isLogDebugInfo) { Debug.Log("MobMediation.ShowRewarded : " + window_id); }
            AppLovinSDK.OnAdStarted += OnAdRewardedVideoStarted;
            AppLovinSDK.OnAdFinished += OnAdRewardedVideoFinished;
            AppLovinSDK.OnRewardVideoResult += OnAdRewardedVideoResult;
            AppLovinSDK.ShowRewardedAd();

            Analytics.Instance.LogEventStartWatchAd(window_id, "rewarded");
        }

        #region Events

        /// <summary>
        /// On 1 the manager is marked ready again and AdWarmup is rearmed, restarting the
        /// interstitial warmup; other values are ignored.
        /// </summary>
        private void onApplicationActive(int isActive)
        {
            if (isActive == 1)
            {
                InitWasSuccess = true;
                GlobalTimeCounter.AddNewAlarm("AdWarmup", CoreDataSocial.AdWarmup, false);
            }
        }

        private void OnAdInterstitialStarted()
        {
            if (UI.SplashDevMenu.isLogDebugInfo) { Debug.Log("MobMediation.OnAdInterstitialStarted"); }
            AppLovinSDK.OnAdStarted -= OnAdInterstitialStarted;
            MobMediationSDK.GUIActive = true;
            if (MobMediationSDK.OnAdInterstitialStarted != null) { MobMediationSDK.OnAdInterstitialStarted(); }
        }

        private void OnAdInterstitialFinished()
        {
            if (UI.SplashDevMenu.isLogDebugInfo) { Debug.Log("MobMediation.OnAdInterstitialFinished"); }
            GlobalTimeCounter.AddNewAlarm("AdTimer", CoreDataSocial.AdTimer, false);
            AppLovinSDK.OnAdFinished -= OnAdInterstitialFinished;
            MobMediationSDK.GUIActive = false;
            if (MobMediationSDK.OnAdInterstitialFinished != null) { MobMediationSDK.OnAdInterstitialFinished(); }
        }

        private void OnAdRewardedVideoStarted()
        {
            if (UI.SplashDevMenu.isLogDebugInfo) { Debug.Log("MobMediation.OnAdRewardedVideoStarted"); }
            AppLovinSDK.OnAdStarted -= OnAdRewardedVideoStarted;
            MobMediationSDK.GUIActive = true;
            if (MobMediationSDK.OnAdRewardedVideoStarted != null) { MobMediationSDK.OnAdRewardedVideoStarted(); }
        }

        private void OnAdRewardedVideoFinished()
        {
            if (UI.SplashDevMenu.isLogDebugInfo) { Debug.Log("MobMediation.OnAdRewardedVideoFinished"); }
            AppLovinSDK.OnAdFinished -= OnAdRewardedVideoFinished;
            MobMediationSDK.GUIActive = false;
            if (MobMediationSDK.OnAdRewardedVideoFinished != null) { MobMediationSDK.OnAdRewardedVideoFinished(); }
        }

        private void OnAdRewardedVideoResult(bool success)
        {
            if (UI.SplashDevMenu.isLogDebugInfo) { Debug.Log("MobMediation.OnAdRewardedVideoResult"); }
            // AdTimer is armed on any result, successful or not, before the success flag is passed
            // on.
            GlobalTimeCounter.AddNewAlarm("AdTimer", CoreDataSocial.AdTimer, false);
            AppLovinSDK.OnRewardVideoResult -= OnAdRewardedVideoResult;
            if (MobMediationSDK.OnAdRewardedVideoResult != null) { MobMediationSDK.OnAdRewardedVideoResult(success); }
        }


        #endregion
    }
}
