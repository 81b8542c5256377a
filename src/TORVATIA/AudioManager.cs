using UnityEngine;

namespace TORVATIA
{
    /// <summary>
    /// The game's sound. There is no audio device here, so it keeps what would be heard: whether
    /// the sound is paused and the last effect played.
    /// </summary>
    public static class AudioManager
    {
        public enum ClipNameID
        {
            Click_base,
            UI_LevelEndFinish,
            UI_LevelEndFail,
        }

        public static bool IsPaused { get; private set; }

        public static ClipNameID? LastPlayedFx { get; private set; }

        /// <summary>
        /// While the sound is paused an effect is not played.
        /// </summary>
        public static void PlayFx(ClipNameID clip)
        {
            if (IsPaused)
            {
                return;
            }
            LastPlayedFx = clip;
            if (UI.SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("AudioManager.PlayFx : " + clip);
            }
        }

        public static void PlayAudio()
        {
            IsPaused = false;
        }

        public static void PauseAudio()
        {
            IsPaused = true;
        }
    }
}
