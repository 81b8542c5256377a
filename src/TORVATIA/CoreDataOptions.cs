using UnityEngine;

namespace TORVATIA
{
    public static class CoreDataOptions
    {
        private static float gameTimeScale = 1.0f;

        /// <summary>
        /// Set by an ad while it is on screen, so nothing else can change the time scale until
        /// the ad is gone.
        /// </summary>
        public static bool LockTimeScaleByAD;

        public static bool EveryplayActive = true;

        /// <summary>
        /// Setting it sets Time.timeScale. While LockTimeScaleByAD is on, the change is refused.
        /// </summary>
        public static float GameTimeScale
        {
            get { return gameTimeScale; }
            set
            {
                if (LockTimeScaleByAD)
                {
                    if (UI.SplashDevMenu.isLogDebugInfo)
                    {
                        Debug.Log("CoreDataOptions.GameTimeScale : locked by ad, " + value + " refused");
                    }
                    return;
                }

                gameTimeScale  = value;
                Time.timeScale = value;
            }
        }
    }
}
