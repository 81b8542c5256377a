using UnityEngine;
using UnityEngine.SceneManagement;

namespace TORVATIA
{
    /// <summary>
    /// Challenge mode: the level of the challenge on, with the challenge panel shown.
    /// </summary>
    public class GameModeChallenges : GameMode
    {
        protected ChallengeData challengeData;

        protected override void init()
        {
            id            = CoreData.GameModeId.Moon;
            savable       = false;
            headerSprite  = UI.SplashLevelEnded.HeaderType.challengeComplete;
            challengeData = new ChallengeData();
            data          = challengeData;
        }

        public virtual ChallengeData ChallengeData
        {
            get { return challengeData; }
        }

        public int ChallengeId
        {
            get { return ChallengeData.ChallengeId; }
        }

        /// <summary>
        /// Loads the challenge's scene, "Day_" and its id, beside the game scene.
        /// </summary>
        public override AsyncOperation LoadLevel()
        {
            return SceneManager.LoadSceneAsync("Day_" + ChallengeId, LoadSceneMode.Additive);
        }

        /// <summary>
        /// Keeps the id of the challenge just finished.
        /// </summary>
        protected void DailyFinish()
        {
            PlayerPrefs.SetInt("DailyChallengeFinishedId", ChallengeId);
            Debug.Log("GameModeChallenges.DailyFinish : challenge " + ChallengeId + " finished");
        }

        public override void ChallengeMissionOnEnable()
        {
            Instance.SwitchObjectsTo(GameModeManager.OBJECT_FOR_DAILY);
        }

        public override void ChallengeMissionOnDisable()
        {
            Instance.SwitchObjectsTo(GameModeManager.OBJECT_FOR_TURN_OFF);
        }
    }
}
