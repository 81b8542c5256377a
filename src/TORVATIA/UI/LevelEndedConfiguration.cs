namespace TORVATIA.UI
{
    /// <summary>
    /// What the finish screen shows for a finished level, as the game mode gives it: the header,
    /// the hint, the coins and experience earned, the distance, and the crystals a video pays.
    /// </summary>
    public class LevelEndedConfiguration
    {
        public SplashLevelEnded.HeaderType headerSprite = SplashLevelEnded.HeaderType.levelComplete;
        public string hintText = string.Empty;
        public int coins;
        public int xp;
        public int distance;

        /// <summary>
        /// Crystals the video of the ad zone pays; 0 when no video is offered for crystals.
        /// </summary>
        public int adCrystals;
        public SDK.AdNetwork.MobMediationManager.ADZones adZone;

        public void AdForCrystal(int count, SDK.AdNetwork.MobMediationManager.ADZones zone)
        {
            adCrystals = count;
            adZone = zone;
        }
    }
}
