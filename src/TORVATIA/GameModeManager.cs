/*
 * Holds the inspector-set scene references that game modes use: the challenge mission panel, the
 * end-level time rows, the message bubbles, the build-area view and the mass indicator. Awake
 * gathers the eight per-mode object groups into an array indexed by the OBJECT_FOR_* constants.
 * SwitchObjectsTo then hides every group and shows only the chosen one. Awake must run before
 * SwitchObjectsTo, because objectsToHide is null until then.
 */
namespace TORVATIA
{
    using static CoreDataShop;

using System;

using UnityEngine;

    public class GameModeManager : MonoBehaviour
    {
        /// <summary>
        /// These are indices into objectsToHide and match the slot order set in Awake; only 0 to 7
        /// are valid.
        /// </summary>
        public const int OBJECT_FOR_TURN_OFF        = 0;
        public const int OBJECT_FOR_SPECIAL_EVENT   = 1;
        public const int OBJECT_FOR_TOURNAMENT      = 2;
        public const int OBJECT_FOR_DAILY           = 3;
        public const int OBJECT_FOR_COMETS          = 4;
        public const int OBJECT_FOR_ASTEROIDS       = 5;
        public const int OBJECT_FOR_GTOURNAMENT_ROVER       = 6;
        public const int OBJECT_FOR_GTOURNAMENT_PARTS       = 7;
        public              GameObject RoverDataModel;
        public              GameObject BuildAreaUIView;
        public              UIProgressBar RoverMassIndicator;
        public              ChallengeMissionStruct ChallengeMission;
        public              EndLevelStruct EndLevel;
        public              MessageBooble NewRecordMessageBooble;
        public              MessageBooble ContructorMessageBooble;
        /// <summary>
        /// Filled in Awake from the ChallengeMission arrays, one row per OBJECT_FOR_* constant.
        /// </summary>
        private             GameObject[][] objectsToHide;

        #region Steps

        public void SwitchObjectsTo(int objectForSomething)
        {
            // Every group is hidden first, so an object listed in two groups ends up active if
            // either one is the chosen group. An index outside 0 to 7 throws
            // IndexOutOfRangeException only after everything has been hidden.
            foreach (GameObject[] goArray in objectsToHide)
            {
                foreach (GameObject go in goArray)
                {
                    go.SetActive(false);
                }
            }

            // For example, SwitchObjectsTo(OBJECT_FOR_DAILY) leaves only the ObjectForDaily
            // objects active.
            foreach (GameObject go in objectsToHide[objectForSomething])
            {
                go.SetActive(true);
            }
        }

        void Awake()
        {
            // The size 8 matches the eight OBJECT_FOR_* constants, 0 through 7.
            objectsToHide = new GameObject[8][];
            objectsToHide[OBJECT_FOR_TURN_OFF]      = ChallengeMission.ObjectForTurnOff;
            objectsToHide[OBJECT_FOR_SPECIAL_EVENT] = ChallengeMission.ObjectForSpecialEvent;
            objectsToHide[OBJECT_FOR_TOURNAMENT]    = ChallengeMission.ObjectForTournament;
            objectsToHide[OBJECT_FOR_DAILY]         = ChallengeMission.ObjectForDaily;
            objectsToHide[OBJECT_FOR_COMETS]        = ChallengeMission.ObjectForComets;
            objectsToHide[OBJECT_FOR_ASTEROIDS]     = ChallengeMission.ObjectForAsteroids;
            objectsToHide[OBJECT_FOR_GTOURNAMENT_ROVER]     = ChallengeMission.ObjectForGTournamentRover;
            objectsToHide[OBJECT_FOR_GTOURNAMENT_PARTS]     = ChallengeMission.ObjectForGTournamentParts;
        }

        /// <summary>
        /// Serializable lets Unity show and store these fields in the inspector as part of
        /// GameModeManager.
        /// </summary>
        [Serializable]
        public struct ChallengeMissionStruct
        {
            public GameObject[]   ObjectForTurnOff;
            public GameObject[]   ObjectForSpecialEvent;
            public GameObject[]   ObjectForTournament;
            public GameObject[]   ObjectForDaily;
            public GameObject[]   ObjectForComets;
            public GameObject[]   ObjectForAsteroids;
            public GameObject[]   ObjectForGTournamentRover;
            public GameObject[]   ObjectForGTournamentParts;
            /// <summary>
            /// The daily mode shows RewardMesh and fills it with reward text, and clears DayMesh,
            /// when the mission panel is enabled.
            /// </summary>
            public ShadowTextMesh RewardMesh;
            public tk2dBaseSprite RewardIcon;
            public ShadowTextMesh TaskMesh;
            public ShadowTextMesh DayMesh;
            public BoxCollider    LockConstructZoneCollider;
            public LivesBar       LivesBarOfUICarControls;
            public LivesBar       LivesBarOfUIElement;
        }

        /// <summary>
        /// The finish and fail screens' time rows, which the tournament mode fills.
        /// </summary>
        [Serializable]
        public struct EndLevelStruct
        {
            /// <summary>
            /// The Finish* fields serve the finish screen, and the Fail* fields mirror them for the
            /// fail screen.
            /// </summary>
            public tk2dSprite     FinishNewTimeRecord;
            public ShadowTextMesh FinishBigTimeFrame;
            public ShadowTextMesh FinishSmallTimeFrame;
            public Transform      FinishRecordTimeTr;
            public tk2dTextMesh   FinishCompleteHint;
            public tk2dSprite     FailNewTimeRecord;
            public ShadowTextMesh FailBigTimeFrame;
            public ShadowTextMesh FailSmallTimeFrame;
            public Transform      FailRecordTimeTr;
            public tk2dTextMesh   FailCompleteHint;
        }
        #endregion
    }
}
