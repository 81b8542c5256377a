using System.Collections;
using UnityEngine;

namespace TORVATIA.UI
{
    /// <summary>
    /// Base of the two level-end screens (SplashFinish, SplashLevelEnd). Each enable resets the
    /// elements, lets the game mode fill the shared ones and plays the screen's intro; a click on
    /// the screen is handed on to the game mode once the intro has played. When the level was
    /// finished, the game mode's finish configuration is taken once and shown; taking it is what
    /// pays a daily challenge's reward.
    /// </summary>
    public abstract class SplashLevelEnded : MonoBehaviour
    {
        /// <summary>
        /// The header sprites of a finished level, as sprite ids.
        /// </summary>
        public enum HeaderType
        {
            levelComplete     = 70,
            challengeComplete = 71,
        }

        /// <summary>
        /// The screen's name, also the placement tag of the videos it shows.
        /// </summary>
        public enum SplashName
        {
            SplashFinish,
            SplashLevelEnd,
        }

        [SerializeField]
        protected LevelEndedUIElements UiElements;
        [SerializeField]
        protected tk2dSprite HeaderSprite;
        [SerializeField]
        protected tk2dBaseSprite fadeSlicedSprite;
        [SerializeField]
        protected tk2dSlicedSprite mdlfadeSlicedSprite;
        [SerializeField]
        protected Transform lowerCenterAnchor;
        [SerializeField]
        protected Transform checkPointContainer;
        [SerializeField]
        protected SplashName splashName;
        /// <summary>
        /// Where the finish configuration's hint is written (the finish screen's hint).
        /// </summary>
        [SerializeField]
        protected tk2dTextMesh finishHintMesh;
        /// <summary>
        /// The item a click on the screen lands on; without one set in the inspector, the item
        /// on the screen's own object.
        /// </summary>
        [SerializeField]
        private tk2dUIItem screenItem;

        protected Vector3 headerSpriteLocalPosition;
        protected bool buttonIsActive;

        private bool positionsWereSaved;
        private bool finishConfigurationWasTaken;
        private Vector3 lowerCenterAnchorScale;
        private Vector3 coinsScale;
        private Vector3 recordScale;
        private Vector3 adButtonPosition;
        private Color fadeColor;

        private void Awake()
        {
            if (screenItem == null)
                screenItem = GetComponent<tk2dUIItem>();
            if (screenItem == null)
                screenItem = gameObject.AddComponent<tk2dUIItem>();
        }

        protected virtual void Start()
        {
            screenItem.OnClick += onScreenClick;
        }

        protected virtual void OnDestroy()
        {
            if (screenItem != null)
                screenItem.OnClick -= onScreenClick;
        }

        protected virtual void OnEnable()
        {
            if (!positionsWereSaved)
            {
                savePositionOfElement();
                positionsWereSaved = true;
            }
            setStartElementState();

            CoreData.gameMode.SplashLevelEnded_OnEnable(UiElements);

            if (CoreData.gameState == CoreData.GameState.finish && !finishConfigurationWasTaken)
                showFinishConfiguration();

            StartCoroutine(startAnimationPlay());
        }

        protected virtual void OnDisable()
        {
            buttonIsActive = false;
        }

        /// <summary>
        /// Keeps the resting scale, place and colour of the elements the intro tweens, so every
        /// intro starts from them even when the last one was cut short.
        /// </summary>
        protected virtual void savePositionOfElement()
        {
            lowerCenterAnchorScale = lowerCenterAnchor.localScale;
            coinsScale = UiElements.CoinsTr.localScale;
            recordScale = UiElements.RecordTr.localScale;
            adButtonPosition = UiElements.adButton.transform.localPosition;
            fadeColor = fadeSlicedSprite.color;
        }

        /// <summary>
        /// Hides what the intro shows and puts the tweened elements back at rest.
        /// </summary>
        protected virtual void setStartElementState()
        {
            buttonIsActive = false;

            lowerCenterAnchor.localScale = lowerCenterAnchorScale;
            UiElements.CoinsTr.localScale = coinsScale;
            UiElements.RecordTr.localScale = recordScale;
            UiElements.adButton.transform.localPosition = adButtonPosition;
            fadeSlicedSprite.color = fadeColor;

            mdlfadeSlicedSprite.gameObject.SetActive(false);
            fadeSlicedSprite.gameObject.SetActive(false);
            lowerCenterAnchor.gameObject.SetActive(false);
            UiElements.CoinsTr.gameObject.SetActive(false);
        }

        /// <summary>
        /// The screen's intro; it sets buttonIsActive at its end.
        /// </summary>
        protected abstract IEnumerator startAnimationPlay();

        protected void CloseSplash()
        {
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("SplashLevelEnded.CloseSplash : " + splashName);

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Takes the game mode's configuration of the finished level (the mode pays its reward
        /// then) and shows it: header, hint, coins and experience, distance, and the crystals of
        /// the video.
        /// </summary>
        private void showFinishConfiguration()
        {
            finishConfigurationWasTaken = true;
            LevelEndedConfiguration config = CoreData.gameMode.SplashLevelEnded_Finish();
            CoreData.gameMode.FinishConfiguration = config;
            if (config == null)
                return;

            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("SplashLevelEnded.showFinishConfiguration : coins " + config.coins + " xp " + config.xp + " distance " + config.distance);

            HeaderSprite.SetSprite((int)config.headerSprite);
            UiElements.StandartConfigure(config.distance);

            string earned = config.coins > 0 ? "+" + TextFormatter.FormatNumber(config.coins) + TextPresets.COINS : string.Empty;
            if (config.xp > 0)
                earned += (earned.Length > 0 ? "  " : string.Empty) + "+" + TextFormatter.FormatNumber(config.xp) + " XP";
            UiElements.CoinsMesh.setText(earned);

            if (finishHintMesh != null)
            {
                finishHintMesh.text = config.hintText;
                finishHintMesh.Commit();
            }
            SplashFinish finish = this as SplashFinish;
            if (finish != null)
                finish.needEnableHintAnimation = !string.IsNullOrEmpty(config.hintText);

            if (config.adCrystals > 0)
            {
                UiElements.adText.text = "+" + config.adCrystals + TextPresets.CRYSTALS;
                UiElements.adText.Commit();
            }
        }

        /// <summary>
        /// Clicks wait for the intro's end. The player leaves the screen with the click, so the
        /// next finish is shown afresh.
        /// </summary>
        private void onScreenClick()
        {
            if (!buttonIsActive)
                return;

            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("SplashLevelEnded.onScreenClick : " + splashName);

            finishConfigurationWasTaken = false;
            CoreData.gameMode.SplashLevelEnded_Click();
        }
    }
}
