using UnityEngine;

namespace TORVATIA
{
    /// <summary>
    /// The daily challenges: the rewards, the attempts left and which challenge is on, all kept in
    /// PlayerPrefs. The challenges run in order; after the last one each new challenge is picked
    /// at random.
    /// </summary>
    public class ChallengeData : GameMode.IDataOfGameMode
    {
        public const int   REWARD_DAILY_CHALLENGE_CRYSTALS    = 10;
        public const int   REWARD_DAILY_CHALLENGE_SPIN        = 1;
        public const int   REWARD_AD_DAILY_CHALLENGE_CRYSTALS = 5;
        public const float DC_XP_COEF                         = 2.5f;
        public const int   MAX_ATTEMPTS                       = 3;
        public const int   DAILY_CHALLENGES_COUNT             = 28;

        public int Attempts
        {
            get { return PlayerPrefs.GetInt("DailyChallengeAttempts", MAX_ATTEMPTS); }
            set { PlayerPrefs.SetInt("DailyChallengeAttempts", value); }
        }

        /// <summary>
        /// The id of the challenge on, from 1. The random pick is kept until the next move.
        /// </summary>
        public int ChallengeId
        {
            get
            {
                int index = PlayerPrefs.GetInt("DailyChallengeIndex", 0);
                if (index < DAILY_CHALLENGES_COUNT)
                {
                    return index + 1;
                }
                if (!PlayerPrefs.HasKey("DailyChallengeRandomIndex"))
                {
                    PlayerPrefs.SetInt("DailyChallengeRandomIndex", Random.Range(0, DAILY_CHALLENGES_COUNT));
                }
                return PlayerPrefs.GetInt("DailyChallengeRandomIndex") + 1;
            }
        }

        /// <summary>
        /// Moves on to the next challenge, with all its attempts.
        /// </summary>
        public void MoveIndexDailyChallange()
        {
            PlayerPrefs.SetInt("DailyChallengeIndex", PlayerPrefs.GetInt("DailyChallengeIndex", 0) + 1);
            Attempts = MAX_ATTEMPTS;
            if (UI.SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("ChallengeData.MoveIndexDailyChallange : next challenge " + ChallengeId);
            }
        }
    }
}
