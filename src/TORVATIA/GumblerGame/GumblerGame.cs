/*
 * Turns a match opened by the Gumbler platform into a game session. GumblerGameController
 * subscribes startTournament to GumblerSDK.openMatchEvent while it is enabled. When a match
 * arrives, it either reports a pending old result and stops, or it reads the match's string
 * settings into the static tournamentData, records replay availability, switches to the game scene
 * and selects the level. StartGumblerGame is the outgoing side: it asks the platform to start or
 * install, passing a version setting and the player's name. Other code reads tournamentData,
 * ReplayButtonAvalible and ReplayPrice as shared static state.
 */
using System;
using UnityEngine;
using TORVATIA.UI;
using RC2;
using Newtonsoft.Json;
using System.Collections.Generic;
using TORVATIA.SDK;

namespace TORVATIA.GumblerGame
{
    /// <summary>
    /// Filled field by field from the match settings in startTournament rather than deserialised as
    /// a whole; the JsonProperty names match the setting keys read there.
    /// </summary>
    public class GumblerTournamentData
    {
        [JsonProperty(PropertyName = "rover")]
        public string RoverConstruction;

        [JsonProperty(PropertyName = "leveldata")]
        public LevelData CurrLevelData;

        /// <summary>
        /// Stays none, the enum's zero value, when the settings carry no tournamenttype key.
        /// </summary>
        [JsonProperty(PropertyName = "tournamenttype")]
        public GumblerGameController.GTournamentType tournamentType;

        /// <summary>
        /// Keeps this empty dictionary when there is no userparts key; otherwise it is replaced by
        /// the parsed JSON object, whose keys must be integer strings, e.g. {"3":2} gives key 3
        /// with value 2.
        /// </summary>
        [JsonProperty(PropertyName = "userparts")]
        public Dictionary<int, int> UserParts = new Dictionary<int, int>();

        /// <summary>
        /// Parsed from the leveldata setting; the JSON property is named levelName but must hold an
        /// integer, e.g. {"levelName":12} gives levelId 12.
        /// </summary>
        public class LevelData
        {
            [JsonProperty(PropertyName = "levelName")]
            public int levelId;
        }
    }

    public class GumblerGameController : MonoBehaviour
    {
        /// <summary>
        /// Replaced with a fresh object for each started match, and left as it was when
        /// startTournament only reports an old result.
        /// </summary>
        public static GumblerTournamentData tournamentData;

        #region GumblerGame Data

        public enum GTournamentType
        {
            none,
            roverpreset,
            partspreset,
        }

        private static bool replayButtonAvalibleCache = false;
        private static string replayPriceCache = string.Empty;

        #endregion

        #region Properties

        public static bool ReplayButtonAvalible { get { return replayButtonAvalibleCache; } }
        public static string ReplayPrice { get { return replayPriceCache; } }

        #endregion

        #region MonoBehaviour

        private void OnEnable ()
        {
            GumblerSDK.openMatchEvent += startTournament;
        }

        private void OnDisable ()
        {
            GumblerSDK.openMatchEvent -= startTournament;
        }

        #endregion

        #region Methods 

        #region GumblerGame
        public static void StartGumblerGame ()
        {
            startGumblerGame();
        }

        private void startTournament (GumblerMatch match)
        {
            // Reset first so that an old-result report or a non-replayable match leaves the replay
            // button off; the price is only overwritten for a replayable match, so it is
            // meaningful only while ReplayButtonAvalible is true.
            replayButtonAvalibleCache = false;

            // A pending result is reported and this match is not set up at all: no new
            // tournamentData, no scene switch and no level choice.
            if (GumblerSDK.HasOldMatchResult ())
            {
                GumblerSDK.ReportOldMatchResult ();

                return;
            }

            if (match.getReplayable ())
            {
                replayButtonAvalibleCache = match.getReplayable ();
                replayPriceCache = match.getReplaySettings ().getFormattedCurrentStake ();
            }

            tournamentData = new GumblerTournamentData ();
            Dictionary<string, string> gumblerMatchSettings = match.getGameSettings ();
            string gumblerDictString = string.Empty;
            // Builds a single log line, e.g. rover=abc and tournamenttype=partspreset give "key:
            // rover value: abc key: tournamenttype value: partspreset ".
            foreach (KeyValuePair<string, string> pair in gumblerMatchSettings)
            {
                gumblerDictString += "key: " + pair.Key + " value: " + pair.Value + " ";
            }

            Debug.Log ("GumblerGameController.startTournament : gameSettings: " + gumblerDictString);

            if (gumblerMatchSettings.ContainsKey ("tournamenttype"))
            {
                // The parse ignores case, so "PartsPreset" maps to partspreset; Enum.Parse throws
                // on a name that is not a member.
                tournamentData.tournamentType = (GTournamentType)Enum.Parse (typeof(GTournamentType), gumblerMatchSettings ["tournamenttype"], true);
                Debug.Log ("GumblerGame.startTournament : tournamentType: " + tournamentData.tournamentType);
            }

            if (gumblerMatchSettings.ContainsKey ("rover"))
            {
                tournamentData.RoverConstruction = gumblerMatchSettings ["rover"];
                Debug.Log ("GumblerGame.startTournament : rover: " + tournamentData.RoverConstruction);
            }

            if (gumblerMatchSettings.ContainsKey ("userparts"))
            {
                tournamentData.UserParts = JsonConvert.DeserializeObject<Dictionary<int, int>> (gumblerMatchSettings ["userparts"]);
                Debug.Log ("GumblerGame.startTournament : UserParts: " + tournamentData.UserParts.Count);
            }

            if (gumblerMatchSettings.ContainsKey ("leveldata"))
            {
                // A JSON null value yields a null CurrLevelData, which is why both the log below
                // and the level choice check for null.
                tournamentData.CurrLevelData = JsonConvert.DeserializeObject<GumblerTournamentData.LevelData> (gumblerMatchSettings ["leveldata"]);
                if (tournamentData.CurrLevelData != null)
                {
                    Debug.Log ("GumblerGame.startTournament : levelId: " + tournamentData.CurrLevelData.levelId);
                }
            }
                
                

            CoreData.gameMode = CoreData.GameModes.GumblerGame;

            SceneSwitcher.SwitchToScene (SceneSwitcher.Scene.Game, this);

            // Falls back to mission id 7001 when the settings had no leveldata or it parsed to
            // null.
            if (tournamentData.CurrLevelData != null)
            {
                RC2Utill.SetCurrentLevelByMissionId (tournamentData.CurrLevelData.levelId, null);
            }
            else
            { 
                RC2Utill.SetCurrentLevelByMissionId (7001, null);
            }
            
            
        }

        /// <summary>
        /// Resets the replay cache and sends a fixed version setting plus the Game Center name when
        /// that name is non-empty. GumblerSDK.StartOrInstallGumbler does nothing unless
        /// GumblerManager has initialised, and the platform's answer arrives later through
        /// GumblerManager's callbacks.
        /// </summary>
        private static void startGumblerGame ()
        {
            replayButtonAvalibleCache = false;
            Dictionary<string,string> GumblerSettings = new Dictionary<string, string> ();
            GumblerSettings.Add ("version", "1.25.1");
            GumblerUserInfo userInformation = new GumblerUserInfo ();
            string userName = GameCenterSDK.GetUserName ();
            if (!userName.Equals (string.Empty))
            {
                userInformation.setUserName (userName);
            }
            GumblerSDK.StartOrInstallGumbler (userInformation, GumblerSettings);
        }




        #endregion
        #endregion
    }
}
