/*
 * Two ad managers share the name MobMediationManager. The one in TORVATIA.SDK.AdNetwork picks one
 * ad network by weighted random draw when it initializes and serves ads per zone; the one in
 * TORVATIA.SDK uses AppLovin alone for calls without a zone. MobMediationSDK is the static front:
 * Init creates both from prefabs, and each static method forwards to whichever manager matches its
 * signature. While that manager is not initialized, the method returns false or an empty string,
 * or does nothing. The AdNetwork manager initializes in a coroutine, either after a loader
 * cooldown or as soon as configuration loading completes. It then forwards the chosen network's
 * callbacks to MobMediationSDK's static delegates and to Unity Analytics custom events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using TORVATIA.UI;

namespace TORVATIA.SDK
{
    public class MobMediationSDK : BaseSDK
    {
        /// <summary>
        /// Prefab for the zone-based manager; Init hands it to that manager, which instantiates a
        /// copy.
        /// </summary>
        [SerializeField]
        AdNetwork.MobMediationManager mobMediationManager;
        /// <summary>
        /// Prefab of the AppLovin-only manager behind the calls without a zone.
        /// </summary>
        [SerializeField]
        MobMediationManager levelEndMediationManager;

        /// <summary>
        /// Plain static delegate fields rather than events, so any code may replace or clear them,
        /// and every invoke site checks for null first. These three are raised by the zone-based
        /// manager; OnAdVideoStarted and OnAdVideoFinished carry the AdType.
        /// </summary>
        public static AdVideoStarted OnAdVideoStarted = null;
        public static AdVideoFinished OnAdVideoFinished;
        public static AdRewardedSuccess OnAdRewardedSuccess;

        /// <summary>
        /// Raised by the AppLovin-only manager (MobMediationManager.cs) for the calls without a
        /// zone; the invoke sites check them for null.
        /// </summary>
        public static AdRewardedVideoResult OnAdRewardedVideoResult;
        public static AdInterstitialStarted OnAdInterstitialStarted;
        public static AdInterstitialFinished OnAdInterstitialFinished;
        public static AdRewardedVideoStarted OnAdRewardedVideoStarted;
        public static AdRewardedVideoFinished OnAdRewardedVideoFinished;

        /// <summary>
        /// Set true when an ad starts and false when it finishes, by both managers.
        /// </summary>
        [HideInInspector]
        public static bool GUIActive;

        #region cross promotion

        /// <summary>
        /// Creates each manager only once. The zone-based one is guarded by this SDK's WasInit flag
        /// and by the manager's own, the AppLovin-only one by its WasInit. A null prefab skips that
        /// manager, and the static calls routed to it stay inert.
        /// </summary>
        public override void Init()
        {
            if (!WasInit && mobMediationManager != null && !AdNetwork.MobMediationManager.WasInit)
            {
                AdNetwork.MobMediationManager.Init(mobMediationManager);
                WasInit = true;
            }
            if (levelEndMediationManager != null && !MobMediationManager.WasInit)
            {
                MobMediationManager.Init(levelEndMediationManager);
            }
        }
        #endregion

        #region static api
        /// <summary>
        /// Empty before the zone-based manager is ready; afterwards the enum name, which is "none"
        /// when no network was chosen.
        /// </summary>
        public static string GetActiveNetworkName()
        {
            if (AdNetwork.MobMediationManager.WasInit)
            {
                return AdNetwork.MobMediationManager.Instance.GetActiveNetworkName();
            }
            return string.Empty;
        }

        /// <summary>
        /// Overloads taking an ADZones go to the zone-based manager, and the ones without a zone go
        /// to the AppLovin-only manager.
        /// </summary>
        public static bool IsRewardedVideoAvalible(AdNetwork.MobMediationManager.ADZones adZone)
        {
            if (AdNetwork.MobMediationManager.WasInit)
            {
                return AdNetwork.MobMediationManager.Instance.IsRewardedAvalible(adZone);
            }
            return false;
        }

        public static void ShowRewardedVideo(AdNetwork.MobMediationManager.ADZones adZone, string window_id)
        {
            if (AdNetwork.MobMediationManager.WasInit)
            {
                AdNetwork.MobMediationManager.Instance.ShowRewarded(adZone, window_id);
            }
        }

        public static bool IsRewardedVideoAvalible()
        {
            if (MobMediationManager.WasInit)
            {
                return MobMediationManager.Instance.IsRewardedAvalible();
            }
            return false;
        }

        public static void ShowRewardedVideo(string window_id)
        {
            if (MobMediationManager.WasInit)
            {
                MobMediationManager.Instance.ShowRewarded(window_id);
            }
        }

        public static bool IsInterstitialAvalible(AdNetwork.MobMediationManager.ADZones adZone)
        {
            if (AdNetwork.MobMediationManager.WasInit)
            {
                return AdNetwork.MobMediationManager.Instance.IsInterstitialAvalible(adZone);
            }
            return false;
        }
        /// <summary>
        /// force = true skips every show check in the manager: install age, purchases and the
        /// BlockAd, AdWarmup and AdTimer alarms.
        /// </summary>
        public static void ShowInterstitial(AdNetwork.MobMediationManager.ADZones adZone, string window_id, bool force = false)
        {
            if (AdNetwork.MobMediationManager.WasInit)
            {
                AdNetwork.MobMediationManager.Instance.ShowInterstitial(adZone, window_id, force);
            }
        }

        public static bool IsInterstitialActive
        {
            get
            {
                if (AdNetwork.MobMediationManager.WasInit)
                {
                    return AdNetwork.MobMediationManager.Instance.IsInterstitialActive;
                }
                return false;
            }
        }

        public static bool IsRewardedActive
        {
            get
            {
                if (AdNetwork.MobMediationManager.WasInit)
                {
                    return AdNetwork.MobMediationManager.Instance.IsRewardedActive;
                }
                return false;
            }
        }
        #endregion

        /// <summary>
        /// The network managers report which kind of ad started or finished with these values;
        /// OnAdVideoFinished arms AdTimer only for Interstitial.
        /// </summary>
        public enum AdType
        {
            none,
            Interstitial,
            Rewarded,
            Offerwall
        }

        public delegate void AdVideoStarted(AdType type);
        public delegate void AdVideoFinished(AdType type);
        public delegate void AdRewardedSuccess();
        public delegate void AdRewardedVideoResult(bool success);
        public delegate void AdInterstitialStarted();
        public delegate void AdInterstitialFinished();
        public delegate void AdRewardedVideoStarted();
        public delegate void AdRewardedVideoFinished();
    }
}   

namespace TORVATIA.SDK.AdNetwork
{
    /// <summary>
    /// Zone-based manager: a single instance, created by Init from a prefab, owns the chosen
    /// network object and applies the interstitial rules before showing.
    /// </summary>
    public class MobMediationManager : BaseSDKManager
    {
        [SerializeField]
        AppLovinManager applovinManager;
        [SerializeField]
        UnityADSManager unityADSManager;
        [SerializeField]
        SupersonicManager supersonicManager;

        /// <summary>
        /// Stays none, and activeNetwork stays null, when no network is enabled or every enabled
        /// weight is zero. In that case all availability checks return false and shows do nothing.
        /// </summary>
        AdNetworkName activeNetworkName = AdNetworkName.none;
        AdNetwork activeNetwork;

        #region singleton
        private MobMediationManager(){}
        private static MobMediationManager instanceCache;
        public static MobMediationManager Instance
        {
            get
            {
                return instanceCache;                
            }
        }

        /// <summary>
        /// Becomes true only at the end of InitMediation's first complete run, after the network is
        /// chosen.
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
        /// Only the first call instantiates the prefab; the copy then starts its own
        /// initialization.
        /// </summary>
        public static void Init(MobMediationManager mobMediationManager)
        {
            if (instanceCache == null)
            {
                instanceCache = GameObject.Instantiate(mobMediationManager);
                Instance.StartInitMediationCoroutine();
            }
        }

        /// <summary>
        /// InitMediation is started by name so it can be stopped by name. Stopping it first means a
        /// second start replaces a running one instead of running beside it.
        /// </summary>
        public void StartInitMediationCoroutine()
        {
            if (!InitWasSuccess)
            {
                StopCoroutine("InitMediation");
                StartCoroutine("InitMediation", true);
            }

            // The configuration handler does nothing once InitWasSuccess is set, so a notification
            // after setup changes nothing.
            CoreDataConfigLoader.LoadingCompleted += loadingConfigWasCompleteAction;
        }

        public enum AdNetworkName
        {
            none = 0,
            AppLovin,
            UnityADS,
            Supersonic,
        }

        /// <summary>
        /// Passed unchanged to the network object's show and availability calls, and logged as
        /// adZone in analytics.
        /// </summary>
        public enum ADZones
        {
            none = 0,
            video,
            winCoins,
            winCrystals,
            failCoins,
            failCrystals,
            storeCrystals,
            storeCoins,
            challengeLives,
            freeSpin,
            freeUpgrade,
            failCheckpoint,
            failRefuel,
            stopADS,
            applicationActive,
            preloadAfterLast
        }
        #endregion
        #region init

        /// <summary>
        /// Waits first, for the loader cooldown or for one frame, then does the work once. The
        /// InitWasSuccess check after the wait drops any run that finds setup already done.
        /// activeNetwork is not reassigned anywhere after this.
        /// </summary>
        public IEnumerator InitMediation(bool useCooldown = true)
        {
            if (SplashDevMenu.isLogDebugInfo)
            {
                UnityEngine.Debug.Log($"MobMediationManager.InitMediation useCooldown: {useCooldown}");
            }
            // Applied before the wait so the object survives a scene change during the cooldown.
            DontDestroyOnLoad(this.gameObject);
            if (useCooldown)
            {
                yield return new WaitForSeconds(GameLoaderController.COOLDOWN_LOADER_TIME);
            }
            else
            {
                yield return null;
            }
            if (!InitWasSuccess)
            {
                // Arms the interstitial warmup from the moment mediation is set up.
                GlobalTimeCounter.AddNewAlarm("AdWarmup", CoreDataSocial.AdWarmup, false);

                // Only enabled networks enter the draw, each weighted by its configured ratio.
                var adWeight = new Dictionary<AdNetworkName, int>();

                if (CoreDataSocial.AdApplovinEnabled)
                {
                    adWeight.Add(AdNetworkName.AppLovin, CoreDataSocial.ad_mediate_applovin_ratio);
                }

                if (CoreDataSocial.AdUnityAdsEnabled)
                {
                    adWeight.Add(AdNetworkName.UnityADS, CoreDataSocial.ad_mediate_unityads_ratio);
                }

                if (CoreDataSocial.AdSupersonicEnabled)
                {
                    adWeight.Add(AdNetworkName.Supersonic, CoreDataSocial.ad_mediate_supersonic_ratio);
                }

                var networkName = getActiveNetwork(adWeight);
                switch (networkName)
                {
                    case AdNetworkName.AppLovin:
                        // A network manager already initialized elsewhere is reused; either way
                        // activeNetwork is taken from that manager's Instance.
                        if (applovinManager != null && !AppLovinManager.WasInit)
                        {
                            AppLovinManager.Init(applovinManager);
                        }

						if (SplashDevMenu.isLogDebugInfo)
						{
							UnityEngine.Debug.Log($"MobMediationManager.InitMediation applovin");
						}

                        activeNetwork = AppLovinManager.Instance;
                        break;
                    case AdNetworkName.Supersonic:
                        if (supersonicManager != null && !SupersonicManager.WasInit)
                        {
                            SupersonicManager.Init(supersonicManager);
                        }

						if (SplashDevMenu.isLogDebugInfo)
						{
							UnityEngine.Debug.Log($"MobMediationManager.InitMediation supersonic");
						}

                        activeNetwork = SupersonicManager.Instance;
                        break;
                    case AdNetworkName.UnityADS:
                        if (unityADSManager != null && !UnityADSManager.WasInit)
                        {
                            UnityADSManager.Init(unityADSManager);
                        }

						if (SplashDevMenu.isLogDebugInfo)
						{
							UnityEngine.Debug.Log($"MobMediationManager.InitMediation unityads");
						}

                        activeNetwork = UnityADSManager.Instance;
                        
                        break;
                }
                activeNetworkName = networkName;

                // Handlers are attached once, since this block runs only while InitWasSuccess is
                // false and ends by setting it.
                if (activeNetwork != null)
                {
                    activeNetwork.OnAdVideoStarted += OnAdVideoStarted;
                    activeNetwork.OnAdVideoFinished += OnAdVideoFinished;
                    activeNetwork.OnAdRewardedSuccess += OnAdRewardedSuccess;
                }
                InitWasSuccess = true;
            }
        }
        #endregion

        #region unity
        private void OnEnable()
        {
            GlobalTimeCounter.OnApplicationActive += onApplicationActive;
        }

        private void OnDisable()
        {
            GlobalTimeCounter.OnApplicationActive -= onApplicationActive;
        }
        #endregion

        public string GetActiveNetworkName()
        {
            return activeNetworkName.ToString();
        }

        #region public methods

        /// <summary>
        /// Forwards to the network; false while none is active.
        /// </summary>
        public bool IsInterstitialActive
        {
            get
            {
                if (activeNetwork != null)
                {
                    return activeNetwork.IsInterstitialActive;
                }
                return false;
            }
        }

        public bool IsRewardedActive
        {
            get
            {
                if (activeNetwork != null)
                {
                    return activeNetwork.IsRewardedActive;
                }
                return false;
            }
        }


        public bool IsInterstitialAvalible(ADZones adZone)
        {
            if (activeNetwork != null)
            {
                var result = activeNetwork.IsInterstitialAvalible(adZone);
                if (SplashDevMenu.isLogDebugInfo)
				{
					UnityEngine.Debug.Log($"MobMediation.IsInterstitialAvalible : {result}");
				}

                return result;
            }
            return false;
        }

        public void ShowInterstitial(ADZones adZone, string window_id, bool force = false)
        {
            if (activeNetwork != null)

            {
                if (SplashDevMenu.isLogDebugInfo)
				{
					UnityEngine.Debug.Log($"MobMediation.ShowInterstitial: {window_id}");
				}
                // Checks run in order: the install-age gate, then any purchase, then the BlockAd,
                // AdWarmup and AdTimer alarms. The install-age gate skips the show only when the
                // start count is at most AdBeforeStartsIteration and fewer than AdBeforeHours have
                // passed. The first check that applies returns without showing.
                if (!force)
                {
                    if (CoreData.MainData.CountOfStartingGame <= CoreDataSocial.AdBeforeStartsIteration)
                    {
                        if (CoreData.TimeAfterInstall.TotalHours < CoreDataSocial.AdBeforeHours)
                        {
                            if (SplashDevMenu.isLogDebugInfo)
							{
								UnityEngine.Debug.Log($"MobMediation.ShowInterstitial : MobMediation does not showed, CoreData.MainData.CountOfStartingGame: {CoreData.MainData.CountOfStartingGame} <= {CoreDataSocial.AdBeforeStartsIteration}");
							}
							if (SplashDevMenu.isLogDebugInfo)
							{
								UnityEngine.Debug.Log($"MobMediation.ShowInterstitial : MobMediation does not showed, CoreData.TimeAfterInstall: {CoreData.TimeAfterInstall.TotalHours} < {CoreDataSocial.AdBeforeHours}");
							}
                            return;
                        }
					}

                    if (PlayerPrefs.GetInt("TransactionReceiptIndex", 0) > 0 ||
                        CoreData.MainData.SeqiAP > 0)
                    {
                        if (SplashDevMenu.isLogDebugInfo)
						{
							UnityEngine.Debug.Log($"MobMediation.ShowInterstitial : MobMediation does not showed, SeqiAp > 0");
						}
                        return;
                    }
                    if (GlobalTimeCounter.AlarmIsActive("BlockAd"))
                    {
                        if (SplashDevMenu.isLogDebugInfo)
						{
							UnityEngine.Debug.Log("MobMediation.ShowInterstitial : Block AD timer is active;");
						}
						return;
                    }

                    if (GlobalTimeCounter.AlarmIsActive("AdWarmup"))
                    {
                        if (SplashDevMenu.isLogDebugInfo)
						{
							UnityEngine.Debug.Log("MobMediation.ShowInterstitial : Warmup AD timer is active;");
						}
						return;
                    }

                    if (GlobalTimeCounter.AlarmIsActive("AdTimer"))
                    {
                        if (SplashDevMenu.isLogDebugInfo)
						{
							UnityEngine.Debug.Log("MobMediation.ShowInterstitial : Block AD timer is active;");
						}
						return;
                    }
                }

                // The analytics events are sent after the show call, whether or not the network
                // actually shows an ad.
                activeNetwork.ShowInterstitial(adZone);
                Analytics.Instance.LogEventStartWatchAd(window_id, "interstitial");
                var dict = new System.Collections.Generic.Dictionary<string, object>();
                dict.Add("network", activeNetwork.name);
                dict.Add("adZone", adZone.ToString());
                dict.Add("adWindow", window_id);
                UnityEngine.Analytics.Analytics.CustomEvent("AdInterstitialClick", dict);
            }
        }

        /// <summary>
        /// False while no network is active; otherwise whatever the network reports for the zone.
        /// </summary>
        public bool IsRewardedAvalible(ADZones adZone)
        {
            if (activeNetwork != null)
            {
                var result = activeNetwork.IsRewardedVideoAvalible(adZone);
				if (SplashDevMenu.isLogDebugInfo)
				{
					UnityEngine.Debug.Log($"MobMediation.IsRewardedAvalible : {result}");
				}
                return result;
            }
            return false;
        }

        public void ShowRewarded(ADZones adZone, string window_id)
        {
            if (activeNetwork != null)
            {
				if (SplashDevMenu.isLogDebugInfo)
				{
					UnityEngine.Debug.Log($"MobMediation.ShowRewarded : {window_id}");
				}
                // Rewarded ads pass no checks: the video is requested whenever a network is
                // active.
                activeNetwork.ShowRewardedVideo(adZone);
                Analytics.Instance.LogEventStartWatchAd(window_id, "rewarded");

                var dict = new System.Collections.Generic.Dictionary<string, object>();
                dict.Add("network", activeNetwork.name);
                dict.Add("adZone", adZone.ToString());
                dict.Add("adWindow", window_id);
                UnityEngine.Analytics.Analytics.CustomEvent("AdRewardClick", dict);
            }
        }
        #endregion

        #region events
        /// <summary>
        /// Rearms AdWarmup each time the application reports active (value 1), so interstitials
        /// wait again after the app returns.
        /// </summary>
        private void onApplicationActive(int isActive)
        {
            if (isActive == 1)
            {
                GlobalTimeCounter.AddNewAlarm(
                "AdWarmup",
                CoreDataSocial.AdWarmup,
                false);
            }
        }

        /// <summary>
        /// Runs when configuration loading ends, whatever configWasApply says, since the flag is
        /// only logged. If mediation is not yet set up, InitMediation restarts without the
        /// cooldown, replacing any run still waiting on it.
        /// </summary>
        private void loadingConfigWasCompleteAction(bool configWasApply)
        {
            if (SplashDevMenu.isLogDebugInfo)
			{
				UnityEngine.Debug.Log($"MobMediation.loadingConfigWasCompleteAction : configWasApply {configWasApply}");
			}
            if (!InitWasSuccess)
            {
                StopCoroutine("InitMediation");
                StartCoroutine("InitMediation", false);
            }
        }
        #endregion

        #region calbacks

        /// <summary>
        /// GUIActive is set before forwarding, so listeners already see it true.
        /// </summary>
        private void OnAdVideoStarted(MobMediationSDK.AdType adType)
        {
			if (SplashDevMenu.isLogDebugInfo)
			{
				UnityEngine.Debug.Log("MobMediation.OnAdRewardedVideoStarted");
			}
            MobMediationSDK.GUIActive = true;
            if (MobMediationSDK.OnAdVideoStarted != null)
            {
                MobMediationSDK.OnAdVideoStarted(adType);
            }

            // Listeners are notified even while no network is active; only the analytics event is
            // skipped then.
            if (activeNetwork != null)
            {
                var dict = new System.Collections.Generic.Dictionary<string, object>();
                dict.Add("network", activeNetwork.name);
                dict.Add("adType", adType.ToString());
                UnityEngine.Analytics.Analytics.CustomEvent("AdVideoStarted", dict);
            }
        }

        private void OnAdVideoFinished(MobMediationSDK.AdType adType)
        {
			if (SplashDevMenu.isLogDebugInfo)
			{
				UnityEngine.Debug.Log("MobMediation.OnAdVideoFinished");
			}
            MobMediationSDK.GUIActive = false;
            // Only interstitials arm AdTimer here; rewarded ads arm it in OnAdRewardedSuccess, so
            // a rewarded video that ends without success leaves the timer as it was.
            switch (adType)
            {
                case MobMediationSDK.AdType.Interstitial:
                    GlobalTimeCounter.AddNewAlarm(
                        "AdTimer",
                        CoreDataSocial.AdTimer,
                        false);
                    break;

                case MobMediationSDK.AdType.Rewarded:
                    break;
            }


            if (MobMediationSDK.OnAdVideoFinished != null)
            {
                MobMediationSDK.OnAdVideoFinished(adType);
            }

            if (activeNetwork != null)
            {
                var dict = new System.Collections.Generic.Dictionary<string, object>();
                dict.Add("network", activeNetwork.name);
                dict.Add("adType", adType.ToString());
                UnityEngine.Analytics.Analytics.CustomEvent("AdVideoFinished", dict);
            }
        }

        /// <summary>
        /// Arms AdTimer, delaying the next interstitial, before the game's reward listener runs.
        /// </summary>
        private void OnAdRewardedSuccess()
        {
			if (SplashDevMenu.isLogDebugInfo)
			{
				UnityEngine.Debug.Log("MobMediation.OnAdRewardedSuccess");
			}
            GlobalTimeCounter.AddNewAlarm(
                "AdTimer",
                CoreDataSocial.AdTimer,
                false);

            if (MobMediationSDK.OnAdRewardedSuccess != null)
            {
                MobMediationSDK.OnAdRewardedSuccess();
            }

            if (activeNetwork != null)
            {
                var dict = new System.Collections.Generic.Dictionary<string, object>();
                dict.Add("network", activeNetwork.name);
                UnityEngine.Analytics.Analytics.CustomEvent("AdRewardedSuccess", dict);
            }
        }
        #endregion

        #region help func
        /// <summary>
        /// Weighted random choice: Range(1, sum + 1) gives an integer from 1 to sum, and the first
        /// network whose running total reaches it wins, in dictionary enumeration order. Example:
        /// AppLovin 3 and UnityADS 1 give a sum of 4. Draws 1 to 3 pick AppLovin and a draw of 4
        /// picks UnityADS, a 3 in 4 chance for AppLovin.
        /// </summary>
        private AdNetworkName getActiveNetwork(Dictionary<AdNetworkName, int> adWeight)
        {
            // An empty dictionary or all-zero weights give a sum of 0; Range(1, 1) then returns 1,
            // no running total reaches it, and none is returned.
            var adWeigthSum = adWeight.Sum(x => x.Value);
            var currentLowerWeight = 0;
            var randomNumbder = UnityEngine.Random.Range(1, adWeigthSum + 1);
            foreach (var pair in adWeight)
            {
                currentLowerWeight += pair.Value;
                if (currentLowerWeight >= randomNumbder)
                {
                    return pair.Key;
                }
            }
            //по идеи, не должно быть, это ошибка
            return AdNetworkName.none;
        }
        #endregion
    }
}
