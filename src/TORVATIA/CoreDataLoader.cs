using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace TORVATIA
{
    public static class CoreDataLoader
    {
        /// <summary>
        /// Shipped beside the game: each daily mission's id and its rover.
        /// </summary>
        public static string DailyMissionsPath = Path.Combine(AppContext.BaseDirectory, "Resources", "DailyMissions.json");

        /// <summary>
        /// Fills CoreData.CarConstructor.PreloadedRoverZone with the mission's rover. The rover is
        /// written as tournament rovers are: rows split on '#', cells on '|', each "type:rotation",
        /// 5 rows of 10 cells.
        /// </summary>
        public static void LoadDailyMission(int missionId)
        {
            Dictionary<int, string> missions = JsonConvert.DeserializeObject<Dictionary<int, string>>(File.ReadAllText(DailyMissionsPath));
            string rover;
            if (!missions.TryGetValue(missionId, out rover))
            {
                Debug.LogError("CoreDataLoader.LoadDailyMission : no rover for mission " + missionId);
                return;
            }

            string[] rows = rover.Split('#');
            for (int i = 0; i < RoverDataModel.ROWS; i++)
            {
                string[] items = rows[i].Split('|');
                for (int j = 0; j < RoverDataModel.COLUMNS; j++)
                {
                    string[] cell = items[j].Split(':');
                    CoreDataShop.PartType type = (CoreDataShop.PartType)Convert.ToInt32(cell[0]);
                    CoreData.CarConstructor.PreloadedRoverZone[i, j] = new CoreData.CarConstructor.PartShortInfo(type, (float)Convert.ToDouble(cell[1]));
                }
            }

            if (UI.SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("CoreDataLoader.LoadDailyMission : mission " + missionId + " rover " + rover);
            }
        }
    }
}
