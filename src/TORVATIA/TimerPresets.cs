namespace TORVATIA
{
    public static class TimerPresets
    {
        /// <summary>
        /// Seconds until a new daily challenge opens after one is finished.
        /// </summary>
        public const double RestartNewDailyTime = 24 * 60 * 60;
    }
}
