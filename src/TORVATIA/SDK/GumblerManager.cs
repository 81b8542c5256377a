/*
 * Wraps the Gumbler platform calls in a single persistent instance. Init clones the prefab once
 * and marks the clone initialised. GumblerSDK checks WasInit and forwards each static call to the
 * matching instance method here, which calls Gumbler directly. Starting the platform registers
 * this object's callbacks, which publish the enabled flag and opened matches through GumblerSDK's
 * static fields and events, where GumblerGameController picks the match up.
 */
using UnityEngine;
using TORVATIA.GumblerGame;
using System.Collections.Generic;


namespace TORVATIA.SDK
{
	public class GumblerManager : BaseSDKManager
	{
		#region Properties

		private static GumblerManager instanceCache;

		public static GumblerManager Instance
		{
			get{ return instanceCache; }
		}

		/// <summary>
		/// False until Init has run InitGumbler on the clone; GumblerSDK uses this as the guard for
		/// every forwarded call.
		/// </summary>
		public static bool WasInit
		{
			get { return Instance != null && Instance.InitWasSuccess; }
		}

		#endregion
		#region Instance Handling

		private GumblerManager ()
		{
			
		}

		#endregion
		#region Methods

		/// <summary>
		/// Only the first call, made while no instance exists, does anything; later calls are
		/// ignored, even with a different prefab.
		/// </summary>
		public static void Init (GumblerManager instancePref)
		{
			if (instanceCache == null)
			{
				instanceCache = Instantiate (instancePref);
				Instance.InitGumbler ();
			}
		}

		#region Instance Handling

		public void InitGumbler ()
		{
			Debug.Log ("GumblerManager.InitGumbler : Gumbler init");
			// Keeps the instance alive across the scene switch that startTournament triggers after
			// a match opens.
			DontDestroyOnLoad (gameObject);
			InitWasSuccess = true;
			Debug.Log("GumblerManager.InitGumbler : Gumbler developer mode:"+Gumbler.getIsGumblerDevelopmentMode());
		}

		private void OnDestroy()
		{
		}

		#endregion
		#region Gumbler API

		public bool IsGumblerEnabled()
		{
			return Gumbler.isGumblerEnabled();
		}

		/// <summary>
		/// The platform answers through the callbacks below: whether it is enabled, then the match
		/// it opens.
		/// </summary>
		public void StartOrInstallGumbler(GumblerUserInfo userInfo, Dictionary<string, string> gameSettings)
		{
			Gumbler.startOrInstallGumbler(userInfo, gameSettings, isGumblerEnabledCallback, openMatchCallback, reportAndReplayResultCallback);
		}

		public bool IsGumblerGame()
		{
			return Gumbler.isGumblerGame();
		}

		public GumblerMatch GetMatch()
		{
			return Gumbler.getMatch();
		}

		public void ReportMatchResult(long scoreValue, string scoreString)
		{
			Gumbler.reportMatchResult(scoreValue, scoreString);
		}

		public void ReportMatchResultJson(Dictionary<string, string> result)
		{
			Gumbler.reportMatchResultJson(result);
		}


		public void ReportOngoingMatchResult(long scoreValue, string scoreString, string gameStateString)
		{
			Gumbler.reportOngoingMatchResult(scoreValue, scoreString, gameStateString);
		}

		public void ReportOngoingMatchResultJson(Dictionary<string, string> result)
		{
			Gumbler.reportOngoingMatchResultJson(result);
		}

		public void SendEvent(string eventName)
		{
			Gumbler.sendEvent(eventName);
		}

		/// <summary>
		/// True while a result the platform never received is pending; startTournament then
		/// reports it instead of starting the match.
		/// </summary>
		public bool HasOldMatchResult()
		{
			return Gumbler.hasOldMatchResult();
		}

		public GumblerMatchResult GetOldMatchResult()
		{
			// Built from null when nothing is pending, the same as GumblerSDK returns before
			// initialisation.
			return Gumbler.getOldMatchResult();
		}

		public void ReportOldMatchResult()
		{
			Gumbler.reportOldMatchResult();
		}

		public void ReportMatchResultAutoLoss(string reason)
		{
			Gumbler.reportMatchResultAutoLoss(reason);
		}

		public void SetCustomLocale(string customLocale)
		{
			Gumbler.setCustomLocale(customLocale);
		}

		public void SetCampaign(string campaign)
		{
			Gumbler.setCampaign(campaign);
		}

		public void ReportMatchResultAutoLossAndReplay(string reason)
		{
			Gumbler.reportMatchResultAutoLossAndReplay(reason);
		}

		public void ReportMatchResultJsonAndReplay(Dictionary<string, string> result)
		{
			Gumbler.reportMatchResultJsonAndReplay(result);
		}

		#endregion
		#region Callbacks

		/// <summary>
		/// isEnabled is written before the event is raised, so handlers that read
		/// GumblerSDK.isEnabled see the new value.
		/// </summary>
		private void isGumblerEnabledCallback (bool isGumblerEnabled)
		{
			Debug.Log ("GumblerManager.isGumblerEnabledCallback : " + isGumblerEnabled);
			GumblerSDK.isEnabled = isGumblerEnabled;
			GumblerSDK.isEnableEvent (isGumblerEnabled);
		}

		/// <summary>
		/// Hands the match to GumblerSDK.openMatchEvent, whose subscribers, such as
		/// GumblerGameController.startTournament, set up the game.
		/// </summary>
		private void openMatchCallback (GumblerMatch match)
		{
			Debug.Log ("GumblerManager.openMatchCallback : match opened");
			GumblerSDK.openMatchEvent (match);
		}

		/// <summary>
		/// Only logs whether the platform is replaying; the replay state the game uses comes from
		/// the match in startTournament.
		/// </summary>
		private void reportAndReplayResultCallback (GumblerReportAndReplayResult result)
		{
			Debug.Log ("GumblerManager.reportAndReplayResultCallback : replaying: " + result.getIsReplaying ());
		}
		
		private void customQueryCallback (Dictionary<string, string> queries)
		{
		}

		private void updateBadgeNumberCallback (long number)
		{
		}


        #endregion
        #endregion
    }
}
