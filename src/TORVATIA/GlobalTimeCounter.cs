using System;
using System.Collections.Generic;
using UnityEngine;

namespace TORVATIA
{
    /// <summary>
    /// Alarms, named timers and stopwatches, and the app's foreground/background event.
    /// Alarms and stopwatches count Unity's unscaled time (Time.realtimeSinceStartup), so a
    /// paused game or an ad's zero time scale does not stop them. Timers count dates: the NTP
    /// server's date for ServerTime once NTP has it, else the device's clock (System.DateTime).
    /// </summary>
    public class GlobalTimeCounter : MonoBehaviour
    {
        public enum TimerType
        {
            LocalTime,
            ServerTime,
        }

        /// <summary>
        /// Counts down target seconds from Run; the end date is kept in PlayerPrefs, so a running
        /// timer goes on after a restart of the app.
        /// </summary>
        public class Timer
        {
            public TimerType type;
            public double    target;

            private readonly string name;

            public Timer(string name)
            {
                this.name = name;
            }

            public void Run(double passedSeconds)
            {
                DateTime end = Now(type).AddSeconds(target - passedSeconds);
                PlayerPrefs.SetString("Timer_" + name, end.Ticks.ToString());
            }

            /// <summary>
            /// Zero when the timer has run out or was never run.
            /// </summary>
            public double SecondsLeft
            {
                get
                {
                    string endTicks = PlayerPrefs.GetString("Timer_" + name, string.Empty);
                    if (endTicks.Equals(string.Empty))
                    {
                        return 0;
                    }
                    return Math.Max(0, (new DateTime(long.Parse(endTicks)) - Now(type)).TotalSeconds);
                }
            }

            private static DateTime Now(TimerType type)
            {
                if (type == TimerType.ServerTime && NTP.IsOk)
                {
                    return NTP.Instance.DateNow;
                }
                return DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Raised with 1 when the app comes back and with 0 when it goes to the background.
        /// </summary>
        public static event Action<int> OnApplicationActive;

        private static readonly Dictionary<string, float> alarmsEnd       = new Dictionary<string, float>();
        private static readonly Dictionary<string, float> stopwatchStarts = new Dictionary<string, float>();
        private static readonly Dictionary<string, Timer> timers          = new Dictionary<string, Timer>();
        private static int applicationActive = 1;

        /// <summary>
        /// The alarm is active for the given seconds from now. With keepActive an alarm that is
        /// still active keeps its end; otherwise it is set again.
        /// </summary>
        public static void AddNewAlarm(string name, float seconds, bool keepActive)
        {
            if (keepActive && AlarmIsActive(name))
            {
                return;
            }
            alarmsEnd[name] = Time.realtimeSinceStartup + seconds;
            if (UI.SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("GlobalTimeCounter.AddNewAlarm : " + name + " for " + seconds + " s");
            }
        }

        public static bool AlarmIsActive(string name)
        {
            float end;
            return alarmsEnd.TryGetValue(name, out end) && Time.realtimeSinceStartup < end;
        }

        public static Timer GetOrCreateTimer(string name)
        {
            Timer timer;
            if (!timers.TryGetValue(name, out timer))
            {
                timer = new Timer(name);
                timers[name] = timer;
            }
            return timer;
        }

        /// <summary>
        /// Starts the stopwatch from zero, also when it was already running.
        /// </summary>
        public static void AddRealStopwatch(string name)
        {
            stopwatchStarts[name] = Time.realtimeSinceStartup;
        }

        public static bool IsRealStopwatchEnabled(string name)
        {
            return stopwatchStarts.ContainsKey(name);
        }

        /// <summary>
        /// Seconds since the stopwatch started; zero for a stopwatch that does not run.
        /// </summary>
        public static double GetTimeOfrealStopwatch(string name)
        {
            float start;
            if (!stopwatchStarts.TryGetValue(name, out start))
            {
                return 0;
            }
            return Time.realtimeSinceStartup - start;
        }

        public static void DeleteRealStopwatch(string name)
        {
            stopwatchStarts.Remove(name);
        }

        private void OnApplicationPause(bool paused)
        {
            setApplicationActive(paused ? 0 : 1);
        }

        private void OnApplicationFocus(bool focus)
        {
            setApplicationActive(focus ? 1 : 0);
        }

        /// <summary>
        /// Pause and focus both arrive on a switch; the event is raised once per change.
        /// </summary>
        private static void setApplicationActive(int isActive)
        {
            if (isActive == applicationActive)
            {
                return;
            }
            applicationActive = isActive;
            if (OnApplicationActive != null)
            {
                OnApplicationActive(isActive);
            }
        }
    }
}
