namespace TORVATIA.SDK.AdNetwork
{
    /// <summary>
    /// One ad network as MobMediationManager sees it. Each manager answers the zone calls through
    /// its own plugin calls and raises the events from its plugin's callbacks. The ad on screen is
    /// kept here: a manager sets it when it shows an ad and clears it when the ad is hidden, and
    /// the events carry its type.
    /// </summary>
    public abstract class AdNetwork : BaseSDKManager
    {
        public event MobMediationSDK.AdVideoStarted OnAdVideoStarted;
        public event MobMediationSDK.AdVideoFinished OnAdVideoFinished;
        public event MobMediationSDK.AdRewardedSuccess OnAdRewardedSuccess;

        protected MobMediationSDK.AdType adOnScreen = MobMediationSDK.AdType.none;

        public bool IsInterstitialActive
        {
            get { return adOnScreen == MobMediationSDK.AdType.Interstitial; }
        }

        public bool IsRewardedActive
        {
            get { return adOnScreen == MobMediationSDK.AdType.Rewarded; }
        }

        public abstract bool IsInterstitialAvalible(MobMediationManager.ADZones adZone);

        public abstract void ShowInterstitial(MobMediationManager.ADZones adZone);

        public abstract bool IsRewardedVideoAvalible(MobMediationManager.ADZones adZone);

        public abstract void ShowRewardedVideo(MobMediationManager.ADZones adZone);

        protected void RaiseAdVideoStarted()
        {
            if (OnAdVideoStarted != null)
            {
                OnAdVideoStarted(adOnScreen);
            }
        }

        protected void RaiseAdVideoFinished()
        {
            if (OnAdVideoFinished != null)
            {
                OnAdVideoFinished(adOnScreen);
            }
        }

        protected void RaiseAdRewardedSuccess()
        {
            if (OnAdRewardedSuccess != null)
            {
                OnAdRewardedSuccess();
            }
        }
    }
}
