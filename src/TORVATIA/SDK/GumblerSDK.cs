/*
 * Static facade over GumblerManager. Init creates the manager from the serialized prefab once.
 * Each static method then forwards to GumblerManager.Instance only when GumblerManager.WasInit is
 * true; otherwise it returns false, an empty match or result, or does nothing, so callers need no
 * null checks. The two static events and isEnabled are written by GumblerManager's platform
 * callbacks and read by game code such as GumblerGameController.
 */
using UnityEngine;
using TORVATIA.UI;
using TORVATIA.GumblerGame;
using System;
using System.Collections.Generic;

namespace TORVATIA.SDK
{
	/// <summary>
	/// Gumbler SDK.
	/// </summary>
	public class GumblerSDK : BaseSDK
	{
		#region Properties

		public static readonly int COUNT_OF_START_FOR_GUMBLER = 3;

		/// <summary>
		/// Both events start as no-op lambdas, so raising them with no subscriber still has a
		/// target; GumblerGameController adds and removes startTournament on openMatchEvent.
		/// </summary>
		public static Action<bool> isEnableEvent = (bool isEnable) => {};
		public static Action<GumblerMatch> openMatchEvent = (GumblerMatch match) => {};

		/// <summary>
		/// Stays false until the platform's enabled callback runs; IsGumblerEnabled asks the
		/// platform directly instead.
		/// </summary>
		public static bool isEnabled = false;

		[SerializeField] private GumblerManager gumblerManager;

		private static Action<bool> isGumblerEnabledCallback;
		private static Action<GumblerMatch> openMatchCallback;

		#endregion

		#region Override Methods

		public override void Init()
		{
			// Skipped when this SDK's WasInit is already set, no prefab is assigned, or a manager
			// already exists, for example one created by another GumblerSDK component.
			if (WasInit == false && gumblerManager != null && GumblerManager.WasInit == false)
			{
				GumblerManager.Init(gumblerManager);
				WasInit = true;
			}
		}

		#endregion

		#region Gumbler Static Methods

		public static bool IsGumblerEnabled()
		{
			if(GumblerManager.WasInit)
			{
				return GumblerManager.Instance.IsGumblerEnabled();
			}
			return false;
		}

		/// <summary>
		/// Before init the request is dropped, so no callbacks, and therefore no match, will
		/// follow.
		/// </summary>
		public static void StartOrInstallGumbler(GumblerUserInfo userInfo, Dictionary<string, string> gameSettings)
		{
			if(GumblerManager.WasInit)
			{
				GumblerManager.Instance.StartOrInstallGumbler(userInfo, gameSettings);
			}
		}

		public static bool IsGumblerGame()
		{
			if(GumblerManager.WasInit)
			{
				return GumblerManager.Instance.IsGumblerGame();
			}
			return false;
		}

		public static GumblerMatch GetMatch()
		{
			if(GumblerManager.WasInit)
			{
				return GumblerManager.Instance.GetMatch();
			}
			// Before init a new empty GumblerMatch is returned rather than null.
			return new GumblerMatch();
		}


		public static void ReportMatchResult(long scoreValue, string scoreString)
		{
			if(GumblerManager.WasInit)
			{
				GumblerManager.Instance.ReportMatchResult(scoreValue, scoreString);
			}
		}

		public static void ReportMatchResultJson(Dictionary<string, string> result)
		{
			if(GumblerManager.WasInit)
			{
				GumblerManager.Instance.ReportMatchResultJson(result);
			}
		}

		public static void ReportOngoingMatchResult(long scoreValue, string scoreString, string gameStateString)
		{
			if(GumblerManager.WasInit)
			{
				GumblerManager.Instance.ReportOngoingMatchResult(scoreValue, scoreString, gameStateString);
			}
		}

		public static void ReportOngoingMatchResultJson(Dictionary<string, string> result)
		{
			if(GumblerManager.WasInit)
			{
				GumblerManager.Instance.ReportOngoingMatchResultJson(result);
			}
		}

		public static void SendEvent(string eventName)
		{
			if(GumblerManager.WasInit)
			{
				GumblerManager.Instance.SendEvent(eventName);
			}
		}

		public static bool HasOldMatchResult()
		{
			if(GumblerManager.WasInit)
			{
				return GumblerManager.Instance.HasOldMatchResult();
			}
			// Before init there is never an old result, so nothing is reported in its place.
			return false;
		}

		public static GumblerMatchResult GetOldMatchResult()
		{
			if(GumblerManager.WasInit)
			{
				return GumblerManager.Instance.GetOldMatchResult();
			}
			return new GumblerMatchResult(null);
		}

		public static void ReportOldMatchResult()
		{
			if(GumblerManager.WasInit)
			{
				GumblerManager.Instance.ReportOldMatchResult();
			}
		}

		public static void ReportMatchResultAutoLoss(string reason)
		{
			if(GumblerManager.WasInit)
			{
				GumblerManager.Instance.ReportMatchResultAutoLoss(reason);
			}
		}

		public static void SetCustomLocale(string customLocale)
		{
			if(GumblerManager.WasInit)
			{
				GumblerManager.Instance.SetCustomLocale(customLocale);
			}
		}

		public static void SetCampaign(string campaign)
		{
			if(GumblerManager.WasInit)
			{
				GumblerManager.Instance.SetCampaign(campaign);
			}
		}

		public static void ReportMatchResultAutoLossAndReplay(string reason)
		{
			if(GumblerManager.WasInit)
			{
				GumblerManager.Instance.ReportMatchResultAutoLossAndReplay(reason);
			}
		}

		public static void ReportMatchResultJsonAndReplay(Dictionary<string, string> result)
		{
			if(GumblerManager.WasInit)
			{
				GumblerManager.Instance.ReportMatchResultJsonAndReplay(result);
			}
		}

		#endregion
	}
}
