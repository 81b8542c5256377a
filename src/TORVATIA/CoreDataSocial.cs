namespace TORVATIA
{
    /// <summary>
    /// Remote settings: ad timing and mediation weights, the tournament data and the achievement
    /// ids.
    /// </summary>
    public static class CoreDataSocial
    {
        /// <summary>
        /// Seconds without interstitials after the start or a return to the app.
        /// </summary>
        public static int AdWarmup = 60;

        /// <summary>
        /// Seconds between two ads.
        /// </summary>
        public static int AdTimer = 120;

        /// <summary>
        /// New users see no interstitials for this many game starts and this many hours.
        /// </summary>
        public static int AdBeforeStartsIteration = 3;
        public static int AdBeforeHours = 24;

        public static bool AdApplovinEnabled   = true;
        public static bool AdUnityAdsEnabled   = false;
        public static bool AdSupersonicEnabled = false;

        public static int ad_mediate_applovin_ratio   = 100;
        public static int ad_mediate_unityads_ratio   = 0;
        public static int ad_mediate_supersonic_ratio = 0;

        public static class Tournament
        {
            public class TournamentData
            {
                public float Gravity = 9.8f;
            }

            public static TournamentData tournamentData = new TournamentData();
        }

        public static class Achievements
        {
            public const string ShortMonth = GPGSIds.achievement_short_month;
        }
    }
}
