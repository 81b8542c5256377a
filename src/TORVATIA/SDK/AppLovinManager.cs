using System;
using UnityEngine;
using TORVATIA.UI;

namespace TORVATIA.SDK
{
	/// <summary>
	/// Singleton that wraps the AppLovin plugin. The plugin delivers events as Unity messages
	/// addressed to this object's name, which InitAppLovin registers, and they arrive in
	/// onAppLovinEventReceived.
	/// </summary>
	public class AppLovinManager : AdNetwork.AdNetwork
	{
		#region Properties
		private static AppLovinManager	instanceCache; 

		public static AppLovinManager Instance {
			get{ return instanceCache; } 
		}

		public static bool WasInit
		{
			// True only after Init has cloned the prefab and InitAppLovin has run to its last
			// line.
			get { return Instance != null && Instance.InitWasSuccess; }
		}

		#endregion

		#region Mono

		private bool adWasLoad = false;
		private DateTime startAdTime;

		#endregion

		#region Instance Handling

		private AppLovinManager()
		{

		}

		#endregion

		#region Methods

		/// <summary>
		/// Only the first call clones the prefab. Later calls are ignored, even if they pass a
		/// different prefab. Instance is the clone, not the prefab that was passed in.
		/// </summary>
		public static void Init(AppLovinManager appLovinManager)
		{
			if (instanceCache == null)
			{
				instanceCache = Instantiate(appLovinManager);
				Instance.InitAppLovin();
			}
		}


		#region Initialization

		/// <summary>
		/// The listener is registered before the first preload so that the load events reach
		/// onAppLovinEventReceived. DontDestroyOnLoad keeps that listener through scene switches.
		/// InitWasSuccess is set last, so WasInit stays false until every call has returned.
		/// </summary>
		public void InitAppLovin()
		{
			if(SplashDevMenu.isLogDebugInfo) Debug.Log ("AppLovinManager.InitAppLovin");
			AppLovin.SetSdkKey("YOUR_APPLOVIN_SDK_KEY");
			AppLovin.InitializeSdk();
			AppLovin.SetUnityAdListener(gameObject.name);
			AppLovin.PreloadInterstitial();
			AppLovin.LoadRewardedInterstitial();
			DontDestroyOnLoad(gameObject);
			InitWasSuccess = true;

		}

		#endregion

		#region AppLovin ad API

		public bool HasPreloadedInterstitial()
		{
			return hasPreloadedInterstitial();
		}

		public void ShowInterstitial()
		{
			if(SplashDevMenu.isLogDebugInfo) Debug.Log("AppLovinManager.ShowInterstitial");

			showInterstitial();
		}

		public bool HasPreloadedRewardedAd()
		{
			return hasPreloadedRewardedAd();
		}

		public void ShowRewardedAd()
		{
			if(SplashDevMenu.isLogDebugInfo) Debug.Log("AppLovinManager.ShowRewardedAd ");

			showRewardedAd();

		}

		#endregion

		#region AdNetwork

		public override bool IsInterstitialAvalible(AdNetwork.MobMediationManager.ADZones adZone)
		{
			return HasPreloadedInterstitial();
		}

		public override void ShowInterstitial(AdNetwork.MobMediationManager.ADZones adZone)
		{
			ShowInterstitial();
		}

		public override bool IsRewardedVideoAvalible(AdNetwork.MobMediationManager.ADZones adZone)
		{
			return HasPreloadedRewardedAd();
		}

		public override void ShowRewardedVideo(AdNetwork.MobMediationManager.ADZones adZone)
		{
			ShowRewardedAd();
		}

		#endregion

		#region AppLovin Functions

		private void OnEnable ()
		{
			GlobalTimeCounter.OnApplicationActive += onApplicationActive;
		}

		private void OnDisable ()
		{
			GlobalTimeCounter.OnApplicationActive -= onApplicationActive;
		}

		/// <summary>
		/// A value of 1 means the app became active again. A load is requested only for the ad
		/// kinds that are not already ready.
		/// </summary>
		private void onApplicationActive (int isActive)
		{
			if(isActive == 1)
			{
				if(!hasPreloadedInterstitial()) {
					AppLovin.PreloadInterstitial();
				}
				if(!hasPreloadedRewardedAd()) {
					AppLovin.LoadRewardedInterstitial();
				}
			}
		}

		private bool hasPreloadedInterstitial()
		{
			bool hasPreloaded = AppLovin.HasPreloadedInterstitial();
			if(SplashDevMenu.isLogDebugInfo) Debug.Log ("AppLovinManager.hasPreloadedInterstitial : hasPreloaded " + hasPreloaded);
			return hasPreloaded;
		}

		private bool hasPreloadedRewardedAd()
		{
			bool hasPreloadedIncent = AppLovin.IsIncentInterstitialReady();
			if(SplashDevMenu.isLogDebugInfo) Debug.Log ("AppLovinManager.hasPreloadedRewardedAd : hasPreloadedIncent " + hasPreloadedIncent);
			return hasPreloadedIncent;
		}

		/// <summary>
		/// If no interstitial is ready, this only logs a warning. No SDK events follow, so the game
		/// is neither paused nor resumed.
		/// </summary>
		private void showInterstitial()
		{
			if(hasPreloadedInterstitial())
			{
				// Set before the call, since the plugin's events may arrive during it.
				adOnScreen = MobMediationSDK.AdType.Interstitial;
				AppLovin.ShowInterstitial();
			}
			else
			{
				Debug.LogWarning ("AppLovinManager.showInterstitial : Interstitial not available.");
			}
		}

		private void showRewardedAd()
		{
			if(hasPreloadedRewardedAd())
			{
				adOnScreen = MobMediationSDK.AdType.Rewarded;
				AppLovin.ShowRewardedInterstitial();
			}
			else
			{
				Debug.LogWarning ("AppLovinManager.showRewardedAd : Incent not available.");
			}
		}
		/// <summary>
		/// Most events are compared by exact string. DISPLAYEDINTER and REWARDAPPROVEDINFO are
		/// matched with Contains. "REWARDAPPROVEDINFO|2|Bananas" is not equal to "REWARDAPPROVED",
		/// so it falls through to the Contains branch. If the approval branch used Contains, it
		/// would also catch the info event and report the reward twice.
		/// </summary>
		void onAppLovinEventReceived(string ev)
		{
			if(SplashDevMenu.isLogDebugInfo) Debug.Log ("AppLovinManager.onAppLovinEventReceived : " + ev);
			if (ev.Equals("LOADEDINTER"))
			{ 
				// An interstitial ad was successfully loaded
				if(SplashDevMenu.isLogDebugInfo) Debug.Log ("AppLovinManager.AppLovin : The SDK successfully loaded an interstitial in the background.");
				adWasLoad = true;
			}
			
			else if (ev.Equals("LOADEDREWARDED"))
			{
				// A rewarded video was successfully loaded.
				if(SplashDevMenu.isLogDebugInfo) Debug.Log ("AppLovinManager.AppLovin : The SDK successfully loaded a rewarded video in the background.");
			}
			
			else if (ev.Equals("LOADINTERFAILED"))
			{ 
				// An interstitial ad failed to load
				if(SplashDevMenu.isLogDebugInfo) Debug.Log ("AppLovinManager.AppLovin : The SDK failed to load an interstitial.");
			}
			
			else if (ev.Equals("LOADREWARDEDFAILED"))
			{
				// A rewarded video failed to load.
				if(SplashDevMenu.isLogDebugInfo) Debug.Log ("AppLovinManager.AppLovin : The SDK failed to load a rewarded video.");
			}
			
			else if (ev.Contains("DISPLAYEDINTER"))
			{ 
				// An ad was shown.
				if(SplashDevMenu.isLogDebugInfo) Debug.Log ("AppLovinManager.AppLovin : An interstitial was displayed to the user.");
			}
			
			else if (ev.Equals("DISPLAYEDREWARDED"))
			{ 
				// A rewarded video was successfully displayed.
				if(SplashDevMenu.isLogDebugInfo) Debug.Log ("AppLovinManager.AppLovin : A rewarded video was displayed to the user.");
			}

			else if (ev.Equals("CLICKED"))
			{
				// An ad was clicked by the user.
				if(SplashDevMenu.isLogDebugInfo) Debug.Log ("AppLovinManager.AppLovin : An ad was clicked by the user. This means the user will be leaving your application soon.");
			}
			
			else if (ev.Equals("HIDDENINTER"))
			{
				// An ad was closed or hidden from the user.
				if(SplashDevMenu.isLogDebugInfo) Debug.Log ("AppLovinManager.AppLovin : An interstitial was closed or hidden from view. If you are preloading interstitials, this is a good place to put a call to PreloadInterstitial");
				// Time scale is restored before listeners are told the ad is over. A video
				// interstitial also raises OnAdFinished from OnVideoFinished, so listeners may be
				// called twice for one ad.
				unfreezeGame();
				if(AppLovinSDK.OnAdFinished != null) AppLovinSDK.OnAdFinished();
				RaiseAdVideoFinished();
				adOnScreen = MobMediationSDK.AdType.none;
				if(!hasPreloadedInterstitial()) {
					// adWasLoad is cleared only when no interstitial remains ready.
					adWasLoad = false;
					AppLovin.PreloadInterstitial();
				}
			}
			
			else if (ev.Equals("HIDDENREWARDED"))
			{
				// A rewarded video was closed or hidden from view. This would be triggered after the landing screen is closed.
				if(SplashDevMenu.isLogDebugInfo) Debug.Log ("AppLovinManager.AppLovin : A rewarded video was closed or hidden from view. This would be triggered after the landing screen is closed.");
				// Only time scale is restored here. For rewarded video, OnAdFinished comes from
				// VIDEOSTOPPED.
				unfreezeGame();
				adOnScreen = MobMediationSDK.AdType.none;
				if(!hasPreloadedRewardedAd()) {
					AppLovin.LoadRewardedInterstitial();
				}
			}

			else if (ev.Equals("VIDEOBEGAN"))
			{
				if(SplashDevMenu.isLogDebugInfo) Debug.Log ("AppLovinManager.AppLovin : A video ad has begun to play. This is a good opportunity to pause your game and any media assets that are currently playing.");
				OnVideoStarted();
			}
			else if (ev.Equals("VIDEOSTOPPED"))
			{
				if(SplashDevMenu.isLogDebugInfo) Debug.Log ("AppLovinManager.AppLovin : A video ad has stopped playing. This is a good opportunity to resume your game and any media assets.");
				OnVideoFinished();
			}

			else if (ev.Equals("REWARDAPPROVED"))
			{
				// A rewarded video was successfully displayed and the user has earned the reward. You may wish to increase the user's in-game currency at this point.
				if(SplashDevMenu.isLogDebugInfo) Debug.Log ("AppLovinManager.AppLovin : The AppLovin servers have validated the user's reward.");				
				// REWARDAPPROVED can arrive before USERCLOSEDEARLY. For one ad, listeners may then
				// get true followed by false.
				OnRewardVideoResult(true);
				RaiseAdRewardedSuccess();
			}
			
			else if (ev.Equals("REWARDREJECTED"))
			{
				// A rewarded video was successfully displayed, but the user did not receive the reward because it was rejected by the AppLovin servers.
				if(SplashDevMenu.isLogDebugInfo) Debug.Log ("AppLovinManager.AppLovin : The AppLovin servers have rejected the user's reward. This user is most likely fraudulent.");
				OnRewardVideoResult(false);
			}
			
			else if (ev.Equals("REWARDTIMEOUT"))
			{
				// A rewarded video was successfully displayed, but the user did not receive the reward because the AppLovin servers could not be reached.
				if(SplashDevMenu.isLogDebugInfo) Debug.Log ("AppLovinManager.AppLovin : The AppLovin servers could not be reached.");
				OnRewardVideoResult(false);
			}

			else if (ev.Equals("USERCLOSEDEARLY"))
			{
				// A rewarded video was dismissed by the user before it could finish. The user will not receive the reward.
				if(SplashDevMenu.isLogDebugInfo) Debug.Log ("AppLovinManager.AppLovin : The user has closed the ad before reaching the end of playback. You may wish to cancel a previously granted reward since REWARDAPPROVED might be received before USERCLOSEDEARLY.");
				OnRewardVideoResult(false);
			}

			else if (ev.Contains("REWARDAPPROVEDINFO"))
			{
				// Multiple rewarded currencies are supported via the Publisher Portal. For example, this event will be received if a user watches a video and earns 2 Bananas and 3 Apples. The format is REWARDAPPROVEDINFO|AMOUNT|CURRENCY.
				if(SplashDevMenu.isLogDebugInfo) Debug.Log ("AppLovinManager.AppLovin : The format is REWARDAPPROVEDINFO|AMOUNT|CURRENCY.");
			}
		}

		/// <summary>
		/// Pauses audio, sets the game time scale to 0 and sets the ad lock. The lock and scale
		/// stay set until unfreezeGame runs on a hide event.
		/// </summary>
		void OnVideoStarted()
		{
			if(SplashDevMenu.isLogDebugInfo) Debug.Log("AppLovinManager.OnVideoStarted");
			turnOffAudio();
			CoreDataOptions.GameTimeScale = 0.0f;
			CoreDataOptions.LockTimeScaleByAD = true;
			if(AppLovinSDK.OnAdStarted != null) AppLovinSDK.OnAdStarted();
			RaiseAdVideoStarted();
		}
		
		/// <summary>
		/// Audio resumes here, but time scale stays at 0 and the lock stays set until HIDDENINTER
		/// or HIDDENREWARDED calls unfreezeGame.
		/// </summary>
		void OnVideoFinished()
		{
			if(SplashDevMenu.isLogDebugInfo) Debug.Log("AppLovinManager.OnVideoFinished");
			turnOnAudio();
			if(AppLovinSDK.OnAdFinished != null) AppLovinSDK.OnAdFinished();
			RaiseAdVideoFinished();
		}

		/// <summary>
		/// Clears the ad lock first, then sets the time scale back to 1.
		/// </summary>
		private void unfreezeGame()
		{
			if(SplashDevMenu.isLogDebugInfo) Debug.Log("AppLovinManager.unfreezeGame ");
			CoreDataOptions.LockTimeScaleByAD = false;
			CoreDataOptions.GameTimeScale = 1.0f;
		}

		void OnRewardVideoResult(bool success)
		{
			if(SplashDevMenu.isLogDebugInfo) Debug.Log ("AppLovinManager.OnRewardVideoResult : success: " + success);
			if(AppLovinSDK.OnRewardVideoResult != null) AppLovinSDK.OnRewardVideoResult(success);

		}
		private void turnOnAudio()
		{
			AudioManager.PlayAudio();
		}

		private void turnOffAudio()
		{
			AudioManager.PauseAudio();
		}

		#endregion
		#endregion
	}
}
