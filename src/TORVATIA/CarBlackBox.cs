using UnityEngine;

namespace TORVATIA
{
    /// <summary>
    /// The rover's flight recorder, on the cabin: it records the distance the cabin travels and
    /// the highest altitude it reaches. The level sets the altitudes beyond which the rover is
    /// lost.
    /// </summary>
    public class CarBlackBox : MonoBehaviour
    {
        /// <summary>
        /// World units per metre of the track.
        /// </summary>
        public const float METRIC_COEFF = 0.5f;

        public static float TopCriticalAltitude;
        public static float BottomCriticalAltitude;

        public static float Distance { get; private set; }
        public static float MaxAltitude { get; private set; }

        private static Vector3 prevCabinPosition;
        private static bool hasPrevCabinPosition;

        public static void ClearAllStats()
        {
            Distance = 0f;
            MaxAltitude = 0f;
        }

        /// <summary>
        /// Forgets where the cabin was, so a jump of the cabin (a restart from a checkpoint) is
        /// not recorded as distance travelled.
        /// </summary>
        public static void ResetPrevCabinPosition()
        {
            hasPrevCabinPosition = false;
        }

        private void Update()
        {
            Vector3 position = transform.position;
            if (hasPrevCabinPosition)
                Distance += System.Math.Abs(position.x - prevCabinPosition.x) / METRIC_COEFF;
            MaxAltitude = System.Math.Max(MaxAltitude, position.y);
            prevCabinPosition = position;
            hasPrevCabinPosition = true;
        }
    }
}
