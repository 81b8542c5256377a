using System;
using TORVATIA;
using TORVATIA.Level;

namespace RC2
{
    public static class RC2Utill
    {
        /// <summary>
        /// Makes the mission the current level: its id, and the level name of that id.
        /// onLevelSet, when given, runs after.
        /// </summary>
        public static void SetCurrentLevelByMissionId(int id, Action onLevelSet)
        {
            CoreData.CurrentLevel.levelID   = id;
            CoreData.CurrentLevel.levelName = (LevelName)id;
            if (TORVATIA.UI.SplashDevMenu.isLogDebugInfo)
            {
                UnityEngine.Debug.Log("RC2Utill.SetCurrentLevelByMissionId : " + id + " " + CoreData.CurrentLevel.levelName);
            }
            if (onLevelSet != null)
            {
                onLevelSet();
            }
        }
    }
}
