using System;
using System.Collections.Generic;
using UnityEngine;

namespace TORVATIA.SDK
{
    /// <summary>
    /// Game Center: the signed-in player and the achievements reported for them. Sign-in belongs
    /// to the platform; in this build SignIn is its plain stand-in, called by the host with the
    /// player's id and name.
    /// </summary>
    public static class GameCenterSDK
    {
        /// <summary>
        /// Raised after a sign-in, once CoreDataSync.service_GCUserID holds the player's id.
        /// </summary>
        public static event Action ConnectWasSuccess;

        private static string userName = string.Empty;
        private static readonly Dictionary<string, float> achievementsProgress = new Dictionary<string, float>();

        /// <summary>
        /// An empty id is refused, as the platform gives every signed-in player one.
        /// </summary>
        public static void SignIn(string playerId, string playerName)
        {
            if (string.IsNullOrEmpty(playerId))
            {
                Debug.LogWarning("GameCenterSDK.SignIn : no player id, sign-in failed");
                return;
            }

            userName = playerName ?? string.Empty;
            CoreDataSync.service_GCUserID = playerId;
            if (UI.SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("GameCenterSDK.SignIn : connected " + playerId + " " + userName);
            }

            if (ConnectWasSuccess != null)
            {
                ConnectWasSuccess();
            }
        }

        /// <summary>
        /// Empty until a player has signed in.
        /// </summary>
        public static string GetUserName()
        {
            return userName;
        }

        /// <summary>
        /// Progress is a percent from 0 to 100 and never goes back: a lower report than the kept
        /// one is ignored.
        /// </summary>
        public static void SetAchievements(float percent, string achievementId)
        {
            float progress = Math.Min(Math.Max(percent, 0f), 100f);
            float kept;
            if (achievementsProgress.TryGetValue(achievementId, out kept) && kept >= progress)
            {
                return;
            }

            achievementsProgress[achievementId] = progress;
            if (UI.SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("GameCenterSDK.SetAchievements : " + achievementId + " " + progress + "%");
            }
        }

        public static float GetAchievementProgress(string achievementId)
        {
            float progress;
            achievementsProgress.TryGetValue(achievementId, out progress);
            return progress;
        }
    }
}
