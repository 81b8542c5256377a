using UnityEngine;
using TORVATIA.GumblerGame;
using System.Collections.Generic;
using RC.Debugging;


namespace TORVATIA.SDK
{
	/// <summary>
	/// Persistent singleton that GumblerSDK forwards to. WasInit requires both the instance and
	/// InitWasSuccess.
	/// </summary>
	public class GumblerManager : BaseSDKManager
	{
		#region Properties

		private static GumblerManager instanceCache;

		public static GumblerManager Instance
		{
			get{ return instanceCache; }
		}

		public static bool WasInit
		{
			get { return (Instance != null && Instance.InitWasSuccess) ? true : false; }
		}

		#endregion
		#region Instance Handling

		private GumblerManager ()
		{
			
		}

		#endregion
		#region Methods-

		/// <summary>
		/// Only the first call clones the prefab. Later calls are ignored.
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

		/// <summary>
		/// DontDestroyOnLoad runs before the success flag, so the instance outlives the scene
		/// switch that starts a tournament.
		/// </summary>
		public void InitGumbler ()
		{
			Debug.Log ("GumblerManager.InitGumbler : Gumbler init");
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
			bool ret = false;
			return ret;
		}

		public void StartOrInstallGumbler(GumblerUserInfo userInfo, Dictionary<string, string> gameSettings)
		{
		}

		public bool IsGumblerGame()
		{
			bool ret = false;
			return ret;
		}

		public GumblerMatch GetMatch()
		{
			GumblerMatch match = new GumblerMatch();
			return match;
		}

		public void ReportMatchResult(long scoreValue, string scoreString)
		{
		}

		public void ReportMatchResultJson(Dictionary<string, string> result)
		{
		}


		public void ReportOngoingMatchResult(long scoreValue, string scoreString, string gameStateString)
		{
		}

		public void ReportOngoingMatchResultJson(Dictionary<string, string> result)
		{
		}

		public void SendEvent(string eventName)
		{
		}

		/// <summary>
		/// Always false, so startTournament never takes its old-result branch.
		/// </summary>
		public bool HasOldMatchResult()
		{
			bool ret = false;
			return ret;
		}

		public GumblerMatchResult GetOldMatchResult()
		{
			// Built from null, the same as GumblerSDK returns before initialisation.
			GumblerMatchResult result = new GumblerMatchResult (null);
			return result;
		}

		public void ReportOldMatchResult()
		{
		}

		public void ReportMatchResultAutoLoss(string reason)
		{
		}

		public void SetCustomLocale(string customLocale)
		{
		}

		public void SetCampaign(string campaign)
		{
		}

		public void ReportMatchResultAutoLossAndReplay(string reason)
		{
		}

		public void ReportMatchResultJsonAndReplay(Dictionary<string, string> result)
		{
		}

		#endregion
		#region Callbacks

		private void isGumblerEnabledCallback (bool isGumblerEnabled)
		{
		}

		private void openMatchCallback (GumblerMatch match)
		{
		}

		private void reportAndReplayResultCallback (GumblerReportAndReplayResult result)
		{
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
