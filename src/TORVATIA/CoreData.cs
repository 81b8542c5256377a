using System;
using System.Collections.Generic;
using RC.Currency;
using TORVATIA.Level;
using UnityEngine;

namespace TORVATIA
{
    /// <summary>
    /// The game's shared state: the current game state and mode, the run data of the current
    /// level, the player's counters and the car constructor's zones.
    /// </summary>
    public static class CoreData
    {
        public enum GameState
        {
            mainMenu,
            startGame,
            returnToGame,
            restart,
            restartFromCheckpoint,
            finish,
            fuelEmpty,
            pilotDown,
            timeIsOwer,
            criticalAltitude,
        }

        public enum GameModeId
        {
            Moon,
            Dailychallenge,
            Dev,
            GTournament,
        }

        /// <summary>
        /// One object per mode. Moon comes first, because the daily and dev modes share its
        /// challenge data.
        /// </summary>
        public static class GameModes
        {
            public static readonly GameModeChallenges Moon = new GameModeChallenges();
            public static readonly GameModeGTournament GumblerGame = new GameModeGTournament();
            public static readonly GameModeDev Dev = new GameModeDev();
            public static readonly GameModeDailyChallenges DailyChallenges = new GameModeDailyChallenges();
        }

        /// <summary>
        /// The values of SwitchObjectsTo for the two tournament build areas.
        /// </summary>
        public static class BuildAreaType
        {
            public const int gTournamentRoverPreset = GameModeManager.OBJECT_FOR_GTOURNAMENT_ROVER;
            public const int gTournamentPartPreset  = GameModeManager.OBJECT_FOR_GTOURNAMENT_PARTS;
        }

        public static GameState gameState = GameState.mainMenu;
        public static GameMode  gameMode  = GameModes.Moon;
        public static LevelData CurrentLevel = new LevelData();
        public static List<LevelName> ActiveSpecialEvents = new List<LevelName>();

        /// <summary>
        /// The data of one run on the current level. clearLevel resets it for the next run and
        /// keeps the level's id, name and length.
        /// </summary>
        public class LevelData
        {
            public int          levelID;
            public LevelName    levelName;
            public float        maxLevelLenght;
            public float        mileage;
            public float        progress;
            public float        totalDistanceTravelled;
            public float        flightTime;
            public int          Coin;
            public float        energy;
            public float        energyLimit;
            public float        energyRealLimit;
            public bool         turboIsActivated;
            public bool         anyPartWasBroken;
            public bool         alreadyActiveVideo;
            public int          countOfRefuel;
            public int          totalDeathsByGazoline;
            public int          CountOfUsingCheckpoint;
            public List<double> RealTimePoint = new List<double>();

            public void addCrystals(int count)
            {
                CurrencyManager.AddMoney(count, CurrencyType.CRYSTALS, CurrencyManager.REASON_OF_CHANGE.level_crystals);
            }

            public void clearLevel()
            {
                mileage                = 0;
                progress               = 0;
                totalDistanceTravelled = 0;
                flightTime             = 0;
                Coin                   = 0;
                energy                 = 0;
                energyLimit            = 0;
                energyRealLimit        = 0;
                turboIsActivated       = false;
                anyPartWasBroken       = false;
                alreadyActiveVideo     = false;
                countOfRefuel          = 0;
                totalDeathsByGazoline  = 0;
                CountOfUsingCheckpoint = 0;
                RealTimePoint          = new List<double>();
            }
        }

        /// <summary>
        /// The player's counters, kept in PlayerPrefs.
        /// </summary>
        public static class MainData
        {
            public static int TotalRaceCount
            {
                get { return PlayerPrefs.GetInt("TotalRaceCount", 0); }
                set { PlayerPrefs.SetInt("TotalRaceCount", value); }
            }

            public static int CountOfStartingGame
            {
                get { return PlayerPrefs.GetInt("CountOfStartingGame", 0); }
                set { PlayerPrefs.SetInt("CountOfStartingGame", value); }
            }

            /// <summary>
            /// The count of in-app purchases the player made.
            /// </summary>
            public static int SeqiAP
            {
                get { return PlayerPrefs.GetInt("SeqiAP", 0); }
                set { PlayerPrefs.SetInt("SeqiAP", value); }
            }
        }

        /// <summary>
        /// The car constructor's zones, 5 rows of 10 cells. A null cell holds no part.
        /// </summary>
        public static class CarConstructor
        {
            public class PartShortInfo
            {
                public CoreDataShop.PartType ObjectType;
                public float                 RotatePosition;

                public PartShortInfo(CoreDataShop.PartType objectType, float rotatePosition)
                {
                    ObjectType     = objectType;
                    RotatePosition = rotatePosition;
                }
            }

            public static PartShortInfo[,] PreloadedRoverZone      = new PartShortInfo[RoverDataModel.ROWS, RoverDataModel.COLUMNS];
            public static PartShortInfo[,] ConstructionZoneGumbler = new PartShortInfo[RoverDataModel.ROWS, RoverDataModel.COLUMNS];

            private static bool preloadedRoverZoneGumblerIsClear = true;

            /// <summary>
            /// True while ConstructionZoneGumbler holds no build to restore: setting it to true
            /// empties that build.
            /// </summary>
            public static bool PreloadedRoverZoneGumblerIsClear
            {
                get { return preloadedRoverZoneGumblerIsClear; }
                set
                {
                    preloadedRoverZoneGumblerIsClear = value;
                    if (value)
                        ConstructionZoneGumbler = new PartShortInfo[RoverDataModel.ROWS, RoverDataModel.COLUMNS];
                }
            }
        }

        /// <summary>
        /// The time since the first run; the install date is kept in PlayerPrefs from the first
        /// read on.
        /// </summary>
        public static TimeSpan TimeAfterInstall
        {
            get
            {
                if (!PlayerPrefs.HasKey("InstallDate"))
                {
                    PlayerPrefs.SetString("InstallDate", DateTime.UtcNow.Ticks.ToString());
                }
                long installTicks = long.Parse(PlayerPrefs.GetString("InstallDate"));
                return DateTime.UtcNow - new DateTime(installTicks, DateTimeKind.Utc);
            }
        }

        public static int SpinsAvailable
        {
            get { return PlayerPrefs.GetInt("SpinsAvailable", 0); }
            set { PlayerPrefs.SetInt("SpinsAvailable", value); }
        }

        /// <summary>
        /// Counts the rewarded videos of the current day; a new day starts again from zero.
        /// </summary>
        public static int TodayAdViewsCount
        {
            get
            {
                if (PlayerPrefs.GetString("TodayAdViewsDate", string.Empty) != DateTime.Now.ToString("yyyy-MM-dd"))
                {
                    return 0;
                }
                return PlayerPrefs.GetInt("TodayAdViewsCount", 0);
            }
            set
            {
                PlayerPrefs.SetString("TodayAdViewsDate", DateTime.Now.ToString("yyyy-MM-dd"));
                PlayerPrefs.SetInt("TodayAdViewsCount", value);
            }
        }

        /// <summary>
        /// The coins a rewarded video pays, as the WATCH_VIDEO purchase sets it.
        /// </summary>
        public static int GetVideoViewBonus()
        {
            return CoreDataShop.Purchases[CoreDataShop.PurchaseType.WATCH_VIDEO].Count;
        }
    }
}
