using UnityEngine;

namespace TORVATIA
{
    /// <summary>
    /// The player's experience, kept in PlayerPrefs, and the level it gives: a new level every
    /// EXPERIENCE_PER_LEVEL points, starting at level 1.
    /// </summary>
    public static class ExperienceManager
    {
        public enum REASON_OF_CHANGE
        {
            level_complete,
            daily_challenge,
        }

        public const int EXPERIENCE_PER_LEVEL = 1000;

        private static int Experience
        {
            get { return PlayerPrefs.GetInt("Experience", 0); }
        }

        public static int Level
        {
            get { return 1 + Experience / EXPERIENCE_PER_LEVEL; }
        }

        public static void AddExperience(ExperienceItem item, string reason)
        {
            PlayerPrefs.SetInt("Experience", Experience + item.Experience);
            Debug.Log("ExperienceManager.AddExperience : +" + item.Experience + " for " + reason + ", level " + Level);
        }
    }
}
