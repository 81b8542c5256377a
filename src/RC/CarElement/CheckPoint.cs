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
    }
}
