using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RC.Currency;
using UnityEngine;

namespace TORVATIA.SDK
{
    /// <summary>
    /// The game's analytics events. Each event is written to the log as one JSON line with its
    /// name, its values and the globals every event carries; AwsKinesisFirehose ships that log.
    /// GetGlobalParameters is also called from the log's background thread, so it reads no Unity
    /// API.
    /// </summary>
    public class Analytics
    {
        private const string DEVICE_ID_KEY = "AnalyticsDeviceId";

        private static readonly Lazy<Analytics> instanceCache = new Lazy<Analytics>(() => new Analytics());

        public static Analytics Instance
        {
            get { return instanceCache.Value; }
        }

        private readonly string deviceId;
        private readonly string sessionId = Guid.NewGuid().ToString("N");

        /// <summary>
        /// The device id is made on the first run and kept in PlayerPrefs; the session id is new
        /// for every run.
        /// </summary>
        private Analytics()
        {
            deviceId = PlayerPrefs.GetString(DEVICE_ID_KEY, string.Empty);
            if (deviceId.Equals(string.Empty))
            {
                deviceId = Guid.NewGuid().ToString("N");
                PlayerPrefs.SetString(DEVICE_ID_KEY, deviceId);
                PlayerPrefs.Save();
            }
        }

        public Dictionary<string, object> GetGlobalParameters()
        {
            Dictionary<string, object> globals = new Dictionary<string, object>();
            globals["device_id"] = deviceId;
            globals["session_id"] = sessionId;
            if (CoreData.gameMode != null)
            {
                globals["game_mode"] = CoreData.gameMode.GetType().Name;
            }
            if (CoreData.CurrentLevel != null)
            {
                globals["level_id"] = CoreData.CurrentLevel.levelID;
            }
            return globals;
        }

        public void LogEventStartGumbler(int levelId, string roverConstruction)
        {
            logEvent("start_gumbler", "level_id", levelId, "rover", roverConstruction);
        }

        public void LogEventFinishGumbler(int levelId, CoreData.GameState gameState, float mileage)
        {
            logEvent("finish_gumbler", "level_id", levelId, "game_state", gameState.ToString(), "mileage", mileage);
        }

        public void LogEventWatchReplay(string window)
        {
            logEvent("watch_replay", "window", window);
        }

        public void LogEventCheckpointUse(int levelId, string checkpointName, int checkpointPosition, int countOfTry)
        {
            logEvent("checkpoint_use", "level_id", levelId, "checkpoint", checkpointName, "position", checkpointPosition, "count_of_try", countOfTry);
        }

        public void LogEventStartWatchAd(string window, string adType)
        {
            logEvent("start_watch_ad", "window", window, "ad_type", adType);
        }

        public void LogEventFinishWatchAd(string window, string adType, string reward, int amount = 0)
        {
            logEvent("finish_watch_ad", "window", window, "ad_type", adType, "reward", reward, "amount", amount);
        }

        public void LogEventBalanceChange(CurrencyManager.REASON_OF_CHANGE reason, int amount, int balance)
        {
            logEvent("balance_change", "reason", reason.ToString(), "amount", amount, "balance", balance);
        }

        /// <summary>
        /// namesAndValues alternates value names and their values.
        /// </summary>
        private void logEvent(string eventName, params object[] namesAndValues)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
            {
                values[(string)namesAndValues[i]] = namesAndValues[i + 1];
            }

            Dictionary<string, object> record = new Dictionary<string, object>();
            record["event"] = eventName;
            record["params"] = values;
            record["globals"] = GetGlobalParameters();
            Debug.Log("Analytics.LogEvent : " + JsonConvert.SerializeObject(record));
        }
    }
}
