using UnityEngine;

namespace TORVATIA.SDK
{
    /// <summary>
    /// The Supersonic network for the mediation, set up as UnityADSManager is: Init clones the
    /// prefab once and the clone lives across scene loads. No Supersonic plugin is part of this
    /// build, so no ad is ever loaded: both kinds report not available and a show only warns.
    /// </summary>
    public class SupersonicManager : AdNetwork.AdNetwork
    {
        private static SupersonicManager instanceCache;
        private SupersonicManager() {}

        public static SupersonicManager Instance
        {
            get { return instanceCache; }
        }

        public static bool WasInit
        {
            get { return null != Instance && Instance.InitWasSuccess; }
        }

        /// <summary>
        /// Only the first call clones the given prefab; later calls are ignored.
        /// </summary>
        public static void Init(SupersonicManager supersonicManager)
        {
            if (null == instanceCache)
            {
                instanceCache = Instantiate(supersonicManager);
                Instance.InitSupersonic();
            }
        }

        public void InitSupersonic()
        {
            if (UI.SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("SupersonicManager.InitSupersonic : Ads init");
            }
            DontDestroyOnLoad(gameObject);
            InitWasSuccess = true;
        }

        public override bool IsInterstitialAvalible(AdNetwork.MobMediationManager.ADZones adZone)
        {
            return false;
        }

        public override void ShowInterstitial(AdNetwork.MobMediationManager.ADZones adZone)
        {
            Debug.LogWarning("SupersonicManager.ShowInterstitial : Interstitial not available, zone " + adZone);
        }

        public override bool IsRewardedVideoAvalible(AdNetwork.MobMediationManager.ADZones adZone)
        {
            return false;
        }

        public override void ShowRewardedVideo(AdNetwork.MobMediationManager.ADZones adZone)
        {
            Debug.LogWarning("SupersonicManager.ShowRewardedVideo : Rewarded video not available, zone " + adZone);
        }
    }
}
