/*
 * Runs the daily challenge mode on top of the Moon challenge data. A run can start only while
 * attempts remain. Finishing spends an attempt, raises a persisted finish counter and calls
 * DailyFinish. Building the level-ended splash grants the crystal and spin rewards, restarts the
 * shared daily timer and advances the daily challenge index. The finish counter and the timer are
 * static and created lazily, so every instance of this mode shares them.
 */
namespace TORVATIA
{
using UnityEngine;

    public class GameModeDailyChallenges : GameModeChallenges
    {
        /// <summary>
        /// Created on first read of the Timer property and shared by all instances.
        /// </summary>
        private static GlobalTimeCounter.Timer timer;

        /// <summary>
        /// -1 means the count has not been read from PlayerPrefs yet; any value of zero or more is
        /// the cached count.
        /// </summary>
        private static int countOfFinishCache = -1;

        public int countOfFinish
        {
            get
            {
                // Only the first read hits PlayerPrefs. If the key is missing, the cache becomes 0
                // and is not loaded again.
                if (countOfFinishCache < 0)
                {
                    if (UI.SplashDevMenu.isLogDebugInfo)
                    {
                        Debug.Log("GameModeDailyChallenges.countOfFinish (459433-0) : get countOfFinishCache. Load value");
                    }
                    countOfFinishCache = PlayerPrefs.GetInt("CountOfFinishOfDaily", 0);
                }

                if (UI.SplashDevMenu.isLogDebugInfo)
                {
                    Debug.Log("GameModeDailyChallenges.countOfFinish (459433-1) : get countOfFinishCache:" + countOfFinishCache);
                }

                return countOfFinishCache;
            }

            set
            {
                if (UI.SplashDevMenu.isLogDebugInfo)
                {
                    Debug.Log("GameModeDailyChallenges.countOfFinish (459433-2) : set countOfFinishCache:" + value);
                }

                // Updates both the cache and PlayerPrefs, so later reads skip the load and the
                // count survives a restart.
                countOfFinishCache = value;
                PlayerPrefs.SetInt("CountOfFinishOfDaily", value);

                // The achievement is reported on every set at 28 or more, not only when the count
                // first reaches 28; going from 28 to 29 reports it again.
                if (countOfFinishCache >= 28)
                {
                    SDK.GameCenterSDK.SetAchievements(100f, CoreDataSocial.Achievements.ShortMonth);
                }
            }
        }

        #region GameModeChallanges implements

        protected override void init()
        {
            id       = CoreData.GameModeId.Dailychallenge;
            savable = false;
            challengeData = CoreData.GameModes.Moon.ChallengeData;
            // data and challengeData point to the same Moon challenge object, so Data and
            // ChallengeData read the same values.
            data     = challengeData;
        }

        public static GlobalTimeCounter.Timer Timer
        {
            get
            {
                if (timer == null)
                {
                    // The timer is fetched or created by name, and its type and target are set
                    // only on the first access in this process.
                    timer = GlobalTimeCounter.GetOrCreateTimer("DailyChallengeTimer");
                    timer.type   = GlobalTimeCounter.TimerType.ServerTime;
                    timer.target = TimerPresets.RestartNewDailyTime;
                }

                return timer;
            }
        }


        public override void ChallengeMissionOnEnable()
        {
            base.ChallengeMissionOnEnable();
            GameModeManager.ChallengeMissionStruct ChallengeMission = GameMode.Instance.ChallengeMission;
            string dailyRewardText = "^CFFE702FF" + TextPresets.Get(TextPresets.REWARD) + " " +
                                     ChallengeData.REWARD_DAILY_CHALLENGE_CRYSTALS + "^cFFFF" + TextPresets.CRYSTALS + "  ^CFFE702FF" +
                                     ChallengeData.REWARD_DAILY_CHALLENGE_SPIN + "^cFFFF"        + TextPresets.SPIN;
            // Runs after the base setup each time the mission panel is enabled: the reward row is
            // shown and the day label is cleared.
            ChallengeMission.RewardMesh.gameObject.SetActive(true);
            ChallengeMission.DayMesh.setText(string.Empty);
            ChallengeMission.RewardMesh.setText(dailyRewardText);
        }

        public override void TryRunGame()
        {
            // Only exactly zero attempts blocks the run; it then shows the message and leaves
            // gameState unchanged.
            if (Data.Attempts == 0)
            {
                UI.NoDailyLivesMessage.instance.ShowMessage();
                return;
            }

            CoreData.gameState = CoreData.GameState.startGame;
        }

        public override void StartGame()
        {
        }

        public override void Finish()
        {
            // The attempt is spent and the count raised first; the setter persists the count and
            // may report the achievement. Only then does DailyFinish run.
            Data.Attempts--;
            countOfFinish++;
            DailyFinish();
        }

        public override UI.LevelEndedConfiguration SplashLevelEnded_Finish()
        {
            UI.LevelEndedConfiguration config = new UI.LevelEndedConfiguration();
            config.headerSprite = UI.SplashLevelEnded.HeaderType.challengeComplete;
            config.hintText = "^CFFE702FF" + TextPresets.Get(TextPresets.BONUS) + " " + ChallengeData.REWARD_DAILY_CHALLENGE_CRYSTALS
                + "^CFFFFFFFF" + TextPresets.CRYSTALS + " ^CFFE702FF" + ChallengeData.REWARD_DAILY_CHALLENGE_SPIN + "^CFFFFFFFF" + TextPresets.SPIN;

            // Logs the analytics balance event, then adds the crystals to the current level and
            // the spins to the global count. Every call of this method grants the reward again.
            SDK.Analytics.Instance.LogEventBalanceChange(RC.Currency.CurrencyManager.REASON_OF_CHANGE.challenge_complete_crystals, ChallengeData.REWARD_DAILY_CHALLENGE_CRYSTALS,
                                                         RC.Currency.CurrencyManager.GetCurrency(RC.Currency.CurrencyType.CRYSTALS).BalanceItem);
            CoreData.CurrentLevel.addCrystals(ChallengeData.REWARD_DAILY_CHALLENGE_CRYSTALS);
            CoreData.SpinsAvailable += ChallengeData.REWARD_DAILY_CHALLENGE_SPIN;

            config.coins = CoreData.CurrentLevel.Coin;
            config.xp = GetExperienceValueByLevel();
            config.distance = (int)CoreData.CurrentLevel.mileage;
            config.AdForCrystal(ChallengeData.REWARD_AD_DAILY_CHALLENGE_CRYSTALS, SDK.AdNetwork.MobMediationManager.ADZones.winCrystals);

            // Resets the target, runs the timer from 0, advances the daily challenge index and
            // deletes the stored DailyChallengeRandomIndex key.
            Timer.target = TimerPresets.RestartNewDailyTime;
            Timer.Run(0);
            ChallengeData.MoveIndexDailyChallange();
            PlayerPrefs.DeleteKey("DailyChallengeRandomIndex");

            return config;
        }

        public override int GetExperienceValueByLevel()
        {
            // Gives 0 XP unless the state is finish. Otherwise XP is DC_XP_COEF times the player
            // level, truncated; for example, a coefficient of 1.5 at level 5 gives 7.
            if (CoreData.gameState != CoreData.GameState.finish)
                return 0;

            float xp = ChallengeData.DC_XP_COEF * ExperienceManager.Level;
            return (int)xp;
        }
        public override void AddExperienceByLevel()
        {
            // Uses the same formula and the same finish-state guard as GetExperienceValueByLevel,
            // so the XP shown matches the XP granted.
            if (CoreData.gameState != CoreData.GameState.finish)
                return;

            float xp = ChallengeData.DC_XP_COEF * ExperienceManager.Level;
            ExperienceManager.AddExperience(new ExperienceItem((int)xp), ExperienceManager.REASON_OF_CHANGE.daily_challenge.ToString());
        }
        #endregion
    }
}
