/*
 * Static entry point for AppLovin ads: Init creates the AppLovinManager from the serialized prefab
 * once, and the static methods forward to AppLovinManager.Instance only after it reports a
 * successful init, otherwise returning false or doing nothing.
 */
using UnityEngine;
using TORVATIA.UI;

namespace TORVATIA.SDK
{
	/// <summary>
	/// Ads SDK.
	/// </summary>
	public class AppLovinSDK : BaseSDK 
	{
		#region Properties

		[SerializeField] private AppLovinManager appLovinManager;

		public delegate void AdStartedDelegate ();
		public delegate void AdFinishedDelegate ();
		public delegate void RewardVideoResultDelegate (bool success);
		
		/// <summary>
		/// Raised by AppLovinManager: OnAdStarted when a video begins, OnAdFinished when a video
		/// stops or an interstitial is hidden, and OnRewardVideoResult with true only on an
		/// approved reward.
		/// </summary>
		public static AdStartedDelegate OnAdStarted;
		public static AdFinishedDelegate OnAdFinished;
		public static RewardVideoResultDelegate OnRewardVideoResult;

		#endregion

		#region Override Methods

		public override void Init()
		{
			if (WasInit == false && appLovinManager != null && AppLovinManager.WasInit == false)
			{
				AppLovinManager.Init(appLovinManager);
				WasInit = true;
			}
		}

		#endregion

		#region AppLovin Static Method

		public static bool HasPreloadedInterstitial ()
		{
			if (AppLovinManager.WasInit)
			{
				return AppLovinManager.Instance.HasPreloadedInterstitial ();
			}
			return false;
		}

		public static bool HasPreloadedRewardedAd ()
		{
			if (AppLovinManager.WasInit)
			{
				return AppLovinManager.Instance.HasPreloadedRewardedAd ();
			}
			return false;
		}

		public static void ShowInterstitial ()
		{
			if (AppLovinManager.WasInit)
			{
				AppLovinManager.Instance.ShowInterstitial ();
				return;
			}
		}
		
		public static void ShowRewardedAd ()
		{
			if (AppLovinManager.WasInit)
			{
				AppLovinManager.Instance.ShowRewardedAd ();
				return;
			}
		}

		#endregion
	}
}
