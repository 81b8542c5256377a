/*
 * A test mode for challenge levels. It binds the Moon challenge data lazily, hides the rover mass
 * indicator and offers 100 of every part type. It loads a "Day_" scene for the challenge id
 * additively. Most lifecycle hooks are empty overrides, and clicking the level-ended splash sets
 * the state to restart.
 */
namespace TORVATIA
{
    using System.Collections;
    using System.Collections.Generic;
    using static CoreDataShop;
    using RoverPart;
    using UI;
    using UnityEngine;
    using UnityEngine.SceneManagement;

    public class GameModeDev : GameModeChallenges
    {
        private Coroutine coroutineForSaveConstructionZone;
        #region GameModeChallanges implements

        /// <summary>
        /// init does not set the challenge data, so the first read binds both challengeData and
        /// data to the Moon challenge data.
        /// </summary>
        public override ChallengeData ChallengeData
        {
            get
            {
                if (challengeData == null)
                {
                    challengeData = CoreData.GameModes.Moon.ChallengeData;
                    data         = challengeData;
                }

                return challengeData;
            }
        }

        public override GameMode.IDataOfGameMode Data
        {
            // Reading Data goes through ChallengeData, which triggers the same lazy binding.
            get { return ChallengeData; }
        }

        protected override void init()
        {
            id       = CoreData.GameModeId.Dev;
            savable = false;
        }

        public override Dictionary<PartType, int> InitPartBtn()
        {
            GameMode.Instance.RoverMassIndicator.gameObject.SetActive(false);
            Dictionary<PartType, int> countAmmountOfPart = new Dictionary<PartType, int>();
            // Dictionary.Add throws if one part type appears under more than one category.
            foreach (KeyValuePair<PartCategory, List<PartType>> pairTypeList in GamePartData.AllParts)
            {
                foreach (PartType partType in pairTypeList.Value)
                {
                    countAmmountOfPart.Add(partType, 100);
                }
            }

            return countAmmountOfPart;
        }

        public override void SaveConstructionZone(PartSlot[,] constructionZoneGM, PartSlot a = null)
        {
        }

        IEnumerator saveConstructionZone(PartSlot[,] constructionZoneGM)
        {
            yield return new WaitForSeconds(1);
        }

        public override void InitConstructionZone(PartSlot[,] constructionZoneGM, System.Action<PartSlot> slotWasUpdated)
        {
            base.InitConstructionZone(constructionZoneGM, slotWasUpdated);
            SaveConstructionZone(constructionZoneGM, null);
        }


        public override void StartGame()
        {
        }

        public override void Finish()
        {
        }

        public override AsyncOperation LoadLevel()
        {
            // For example, ChallengeId 3 loads the scene "Day_3" alongside the scenes already
            // loaded.
            return SceneManager.LoadSceneAsync("Day_" + ChallengeId, LoadSceneMode.Additive);
        }

        public override void ChallengeMissionOnDisable()
        {
        }

        public override void ChallengeMissionOnEnable()
        {
        }

        public override void ChallengeMissionUpdate()
        {
        }

        public override void SplashLevelEnded_Click()
        {
            // A click on the level-ended splash restarts the level.
            CoreData.gameState = CoreData.GameState.restart;
        }

        #endregion
    }
}
