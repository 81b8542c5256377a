using TORVATIA;
using System.Collections.Generic;
using UnityEngine;

namespace RC.CarElement
{
    /// <summary>
    /// A checkpoint on the track. Taking it snapshots the run, so a failed run can restart from
    /// here; each restart from it costs more.
    /// </summary>
    public class CheckPoint : MonoBehaviour
    {
        public delegate void CheckPointAction(CheckPoint checkPoint);

        public static CheckPoint LastTakenCheckpoint;

        /// <summary>
        /// The run as it was when the checkpoint was taken.
        /// </summary>
        [System.Serializable]
        public class CheckpointSettings
        {
            public float energy;
            public float energyLimit;
            public float energyRealLimit;
            public bool  turboIsActivated;
            public bool  anyPartWasBroken;
            public bool  cabinRoofIsAlive;
            public float mileage;
            public float progress;
            public float totalDistanceTravelled;
            /// <summary>
            /// The count of the run's time points when the checkpoint was taken.
            /// </summary>
            public int   lastTimePointIndex;
        }

        public CheckpointSettings checkpointSettings = new CheckpointSettings();

        /// <summary>
        /// How many times the run restarted from this checkpoint.
        /// </summary>
        public int countOfTry;

        [SerializeField]
        private int basePrice = 100;

        /// <summary>
        /// The first restart costs the base price, each further one a base price more.
        /// </summary>
        public int PriceOfCheckpoint()
        {
            return basePrice * (countOfTry + 1);
        }

        /// <summary>
        /// Called when the rover reaches the checkpoint: the run is saved and this becomes the
        /// checkpoint to restart from.
        /// </summary>
        public void TakeCheckpoint()
        {
            CoreData.LevelData level = CoreData.CurrentLevel;
            checkpointSettings.energy                 = level.energy;
            checkpointSettings.energyLimit            = level.energyLimit;
            checkpointSettings.energyRealLimit        = level.energyRealLimit;
            checkpointSettings.turboIsActivated       = level.turboIsActivated;
            checkpointSettings.anyPartWasBroken       = level.anyPartWasBroken;
            checkpointSettings.cabinRoofIsAlive       = RoofJoint.EnableRoofJoint;
            checkpointSettings.mileage                = level.mileage;
            checkpointSettings.progress               = level.progress;
            checkpointSettings.totalDistanceTravelled = level.totalDistanceTravelled;
            checkpointSettings.lastTimePointIndex     = level.RealTimePoint.Count;
            RoverImpact.checkPointSavedcountOfActivePart = new Dictionary<CoreDataShop.PartType, int>(RoverImpact.countOfActivePart);

            LastTakenCheckpoint = this;
            if (TORVATIA.UI.SplashDevMenu.isLogDebugInfo)
                Debug.Log("CheckPoint.TakeCheckpoint : " + name + " mileage " + level.mileage);
        }
    }
}
