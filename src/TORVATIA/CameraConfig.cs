using UnityEngine;

namespace TORVATIA
{
    /// <summary>
    /// The screen and camera figures that turn pixels into world units.
    /// </summary>
    public static class CameraConfig
    {
        public static float CameraZoomFactor = 1f;
        public static float ScreenWidth      = 1920f;
        public static float ScreenHeight     = 1080f;
        public static float PixelsPerMeter   = 100f;

        /// <summary>
        /// Screens at least twice as wide as high have the iPhone X notch; its inset in pixels.
        /// </summary>
        private const float NOTCH_ASPECT = 2f;
        private const float NOTCH_INSET  = 132f;

        /// <summary>
        /// How far left-side elements move right (and right-side ones left) to clear the notch,
        /// in world units; zero on other screens.
        /// </summary>
        public static Vector3 GetDeviceOffset
        {
            get
            {
                if (ScreenWidth / ScreenHeight < NOTCH_ASPECT)
                {
                    return Vector3.zero;
                }
                return new Vector3(CameraZoomFactor * NOTCH_INSET / PixelsPerMeter, 0f, 0f);
            }
        }
    }
}
