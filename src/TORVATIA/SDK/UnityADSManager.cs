/*
 * Keeps one ad network object, made by cloning the given object on the first Init call and
 * reachable through Instance. Init then runs InitUnityADS, which keeps the clone alive across
 * scene loads and sets InitWasSuccess, which WasInit reads. Each AdNetwork override passes the
 * request to the matching local method and ignores the zone.
 */
using UnityEngine;

namespace TORVATIA.SDK
{
	public class UnityADSManager : AdNetwork.AdNetwork
	{
		/// <summary>
		/// Null until the first Init call, and never replaced after that, so later Init calls do
		/// nothing.
		/// </summary>
		private static UnityADSManager instanceCache;
		private UnityADSManager() {}
		
		public static UnityADSManager Instance
		{
			get { return instanceCache; }
		}

		public static bool WasInit
		{
			get
			{
				if (null != Instance && Instance.InitWasSuccess)
					return true;
				else
					return false;
			}
		}

		public static void Init(UnityADSManager adsManager)
		{
			if (null == instanceCache)
			{
				// The singleton is the clone, not the object passed in.
				instanceCache = GameObject.Instantiate(adsManager);

				Instance.InitUnityADS();
			}
		}

		public void InitUnityADS()
		{
			if (TORVATIA.UI.SplashDevMenu.isLogDebugInfo)
				Debug.Log ("UnityADSManager.InitUnityADS : " + "Ads init");

			DontDestroyOnLoad(gameObject);

			InitWasSuccess = true;
		}

		public bool IsReadyInterstitial()
		{
			return false;
		}

		public void ShowADInterstitial()
		{
		}

		public bool IsReadyRewarded()
		{
			return false;
		}

		public void ShowADRewarded()
		{
		}

		public override bool IsInterstitialAvalible(AdNetwork.MobMediationManager.ADZones adZone)
		{
			return IsReadyInterstitial();
		}

		public override void ShowInterstitial(AdNetwork.MobMediationManager.ADZones adZone)
		{
			ShowADInterstitial();
		}

		public override bool IsRewardedVideoAvalible(AdNetwork.MobMediationManager.ADZones adZone)
		{
			return IsReadyRewarded();
		}

		public override void ShowRewardedVideo(AdNetwork.MobMediationManager.ADZones adZone)
		{
			ShowADRewarded();
		}
	}
}
