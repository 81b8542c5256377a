using System;
using System.Collections.Generic;
using RC.Currency;
using TORVATIA.Level;
using TORVATIA.SDK;
using TORVATIA.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TORVATIA
{
    /// <summary>
    /// Base of the game modes. The screens and managers ask the current mode (CoreData.gameMode)
    /// what to do at each step of a run; the modes override the steps they do differently.
    /// </summary>
    public abstract class GameMode
    {
        /// <summary>
        /// What a mode keeps between runs: the attempts left.
        /// </summary>
        public interface IDataOfGameMode
        {
            int Attempts { get; set; }
        }

        /// <summary>
        /// Data of a mode that does not limit its runs; it only counts what it is given.
        /// </summary>
        public class DefaultDataOfGameMode : IDataOfGameMode
        {
            public int Attempts { get; set; }
        }

        private static GameModeManager instance;

        /// <summary>
        /// The scene's GameModeManager, found once and found again after it is destroyed.
        /// </summary>
        public static GameModeManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = UnityEngine.Object.FindObjectOfType<GameModeManager>();
                }
                return instance;
            }
        }

        protected CoreData.GameModeId            id;
        protected bool                           savable;
        protected IDataOfGameMode                data;
        protected SplashLevelEnded.HeaderType    headerSprite;

        protected GameMode()
        {
            init();
        }

        /// <summary>
        /// Sets the mode's id, whether its rover is saved, its data and its finish header.
        /// </summary>
        protected abstract void init();

        public CoreData.GameModeId Id { get { return id; } }

        public virtual IDataOfGameMode Data { get { return data; } }

        public SplashLevelEnded.HeaderType HeaderSprite { get { return headerSprite; } }

        public virtual bool CanUseUpgradeMenu { get { return true; } }

        /// <summary>
        /// The configuration the finish screen took last; its video offer is what the screen
        /// offers and pays.
        /// </summary>
        public LevelEndedConfiguration FinishConfiguration { get; set; }

        #region Steps

        public virtual void OnEnable()
        {
            CoreDataOptions.EveryplayActive = true;
        }

        /// <summary>
        /// The part buttons to offer and how many of each. The base drives the preloaded rover
        /// as it is, so it offers none and hides the mass indicator.
        /// </summary>
        public virtual Dictionary<CoreDataShop.PartType, int> InitPartBtn()
        {
            Instance.RoverMassIndicator.gameObject.SetActive(false);
            return null;
        }

        /// <summary>
        /// Loads the current level's scene, named after its level name, beside the game scene.
        /// </summary>
        public virtual AsyncOperation LoadLevel()
        {
            return SceneManager.LoadSceneAsync(CoreData.CurrentLevel.levelName.ToString(), LoadSceneMode.Additive);
        }

        /// <summary>
        /// The player's upgrade level of the part, kept in PlayerPrefs; 1 before any upgrade.
        /// </summary>
        public virtual int GetPartLevel(CoreDataShop.PartType partType)
        {
            return PlayerPrefs.GetInt("PartLevel_" + partType, 1);
        }

        public virtual string GetLocationName()
        {
            return CoreData.CurrentLevel.levelName.ToString();
        }

        /// <summary>
        /// The menu page of the current level, or the given page when the level is not listed.
        /// </summary>
        public virtual int SetActivePointerOfPage(Dictionary<LevelName, int> nameLevelPerPosition, int pagesAreaObjectsPointer)
        {
            int position;
            if (nameLevelPerPosition.TryGetValue(CoreData.CurrentLevel.levelName, out position))
            {
                return position;
            }
            return pagesAreaObjectsPointer;
        }

        /// <summary>
        /// A savable mode keeps the whole build as the preloaded rover.
        /// </summary>
        public virtual void SaveConstructionZone(PartSlot[,] constructionZoneGM, PartSlot slot = null)
        {
            if (!savable)
            {
                return;
            }
            for (int i = 0; i < RoverDataModel.ROWS; i++)
            {
                for (int j = 0; j < RoverDataModel.COLUMNS; j++)
                {
                    PartSlot partSlot = constructionZoneGM[i, j];
                    CoreData.CarConstructor.PreloadedRoverZone[i, j] = partSlot == null
                        ? null
                        : new CoreData.CarConstructor.PartShortInfo(partSlot.CurrentPartType, partSlot.GetRotatePosition);
                }
            }
        }

        /// <summary>
        /// Builds the zone from the preloaded rover.
        /// </summary>
        public virtual void InitConstructionZone(PartSlot[,] constructionZoneGM, Action<PartSlot> slotWasUpdated)
        {
            RoverDataModel model = Instance.RoverDataModel.GetComponent<RoverDataModel>();
            BuildAreaUIView buildAreaUIView = Instance.BuildAreaUIView.GetComponent<BuildAreaUIView>();
            initConstructionZoneByRoverZone(model, buildAreaUIView, constructionZoneGM, slotWasUpdated);
        }

        /// <summary>
        /// Gives each cell a slot holding the part of CoreData.CarConstructor.PreloadedRoverZone;
        /// a cabin cell only moves the model's cabin there. Then the centre of mass is updated.
        /// </summary>
        protected void initConstructionZoneByRoverZone(RoverDataModel model, BuildAreaUIView buildAreaUIView,
            PartSlot[,] constructionZoneGM, Action<PartSlot> slotWasUpdated)
        {
            for (int i = 0; i < RoverDataModel.ROWS; i++)
            {
                for (int j = 0; j < RoverDataModel.COLUMNS; j++)
                {
                    CoreData.CarConstructor.PartShortInfo info = CoreData.CarConstructor.PreloadedRoverZone[i, j];
                    if (info != null && info.ObjectType == CoreDataShop.PartType.cabin)
                    {
                        model.SetCabinPosition(i, j);
                        continue;
                    }

                    PartSlot partSlot = new PartSlot(i, j);
                    partSlot.WasUpdated += slotWasUpdated;
                    if (info != null && info.ObjectType != CoreDataShop.PartType.none)
                    {
                        partSlot.SetType(info.ObjectType, model.GetPartSideConnectors(info.ObjectType), info.RotatePosition, false);
                    }
                    constructionZoneGM[i, j] = partSlot;
                }
            }
            buildAreaUIView.UpdateCenterOfMass();
        }

        public virtual void TryRunGame()
        {
            CoreData.gameState = CoreData.GameState.startGame;
        }

        /// <summary>
        /// Counts the race and records it where recording is on.
        /// </summary>
        public virtual void StartGame()
        {
            CoreData.MainData.TotalRaceCount++;
            EveryplaySDK.StartRecording();
        }

        public virtual void Finish()
        {
        }

        /// <summary>
        /// Clears the run and loads the game scene again, so the level loads afresh.
        /// </summary>
        public virtual void Restart()
        {
            CoreData.CurrentLevel.clearLevel();
            SceneSwitcher.SwitchToScene(SceneSwitcher.Scene.Game, Instance);
        }

        public virtual void Pause()
        {
        }

        public virtual void ToMainMenu()
        {
        }

        public virtual void ReturnToGame()
        {
        }

        /// <summary>
        /// Raises the record to the current mileage when the run went further.
        /// </summary>
        public virtual void OnMileageChanged(ref float oldRecordMileage)
        {
            if (CoreData.CurrentLevel.mileage > oldRecordMileage)
            {
                oldRecordMileage = CoreData.CurrentLevel.mileage;
            }
        }

        #endregion

        #region Challenge mission panel

        public virtual void ChallengeMissionOnEnable()
        {
        }

        public virtual void ChallengeMissionOnDisable()
        {
        }

        public virtual void ChallengeMissionUpdate()
        {
        }

        #endregion

        #region Level-ended screens

        public virtual void SplashLevelEnded_Click()
        {
            CoreData.gameState = CoreData.GameState.mainMenu;
        }

        /// <summary>
        /// The finish screen's configuration: the mode's header, the run's coins, experience and
        /// distance.
        /// </summary>
        public virtual LevelEndedConfiguration SplashLevelEnded_Finish()
        {
            LevelEndedConfiguration config = new LevelEndedConfiguration();
            config.headerSprite = headerSprite;
            config.coins = CoreData.CurrentLevel.Coin;
            config.xp = GetExperienceValueByLevel();
            config.distance = (int)CoreData.CurrentLevel.mileage;
            return config;
        }

        /// <summary>
        /// Shows the run's coins, when there are any, and its distance.
        /// </summary>
        public virtual void SplashLevelEnded_OnEnable(LevelEndedUIElements ui)
        {
            int coins = CoreData.CurrentLevel.Coin;
            ui.CoinsMesh.setText(coins > 0 ? TextFormatter.FormatNumber(coins) + TextPresets.COINS : string.Empty);
            ui.SpecialObjTr = ui.RecordTr;
            ui.StandartConfigure((int)CoreData.CurrentLevel.mileage);
        }

        public virtual void SplashFinish_OnEnable()
        {
        }

        public virtual void SplashFinish_AppsFlyerSdkOnSplashFinish()
        {
        }

        private bool finishVideoPaysCrystals
        {
            get { return FinishConfiguration != null && FinishConfiguration.adCrystals > 0; }
        }

        /// <summary>
        /// Offers one video per run, when a video is ready: the crystals of the finish
        /// configuration's offer, whose text the screen wrote, else the coins bonus.
        /// </summary>
        public virtual bool SplashFinish_WatchAdsBtn(LevelEndedUIElements ui)
        {
            if (CoreData.CurrentLevel.alreadyActiveVideo || !MobMediationSDK.IsRewardedVideoAvalible())
            {
                return false;
            }
            if (!finishVideoPaysCrystals)
            {
                ui.adText.text = CoreData.GetVideoViewBonus() + TextPresets.COINS;
                ui.adText.Commit();
            }
            return true;
        }

        /// <summary>
        /// Pays what the watched video offered: the offer's crystals or the coins bonus.
        /// </summary>
        public virtual void SplashFinish_onAdRewardedVideoResult()
        {
            CoreData.TodayAdViewsCount++;
            if (finishVideoPaysCrystals)
            {
                CurrencyManager.AddMoney(FinishConfiguration.adCrystals, CurrencyType.CRYSTALS, CurrencyManager.REASON_OF_CHANGE.rewarded_video_level_end);
            }
            else
            {
                CurrencyManager.AddMoney(CoreData.GetVideoViewBonus(), CurrencyType.COINS, CurrencyManager.REASON_OF_CHANGE.rewarded_video_level_end);
            }
            CoreData.CurrentLevel.alreadyActiveVideo = true;
        }

        public virtual void SplashLevelEnd_OnEnable()
        {
        }

        /// <summary>
        /// The fail screen's hint names the reason; its video refuels an empty tank, else pays
        /// coins.
        /// </summary>
        public virtual void SplashLevelEnd_FailureReason(tk2dTextMesh hint, tk2dTextMesh adText)
        {
            switch (CoreData.gameState)
            {
                case CoreData.GameState.fuelEmpty:  hint.text = TextPresets.Get(TextPresets.FUEL_EMPTY); break;
                case CoreData.GameState.timeIsOwer: hint.text = TextPresets.Get(TextPresets.TIME_IS_OVER); break;
                default:                            hint.text = TextPresets.Get(TextPresets.PILOT_DOWN); break;
            }
            hint.Commit();

            adText.text = CoreData.gameState == CoreData.GameState.fuelEmpty
                ? TextPresets.Get(TextPresets.REFUEL)
                : CoreData.GetVideoViewBonus() + TextPresets.COINS;
            adText.Commit();
        }

        /// <summary>
        /// A replay link is offered while the run is being recorded.
        /// </summary>
        public virtual bool SplashLevelEnd_WatchReplayBtn
        {
            get { return EveryplaySDK.VideoBufferIsActive; }
        }

        /// <summary>
        /// Offers one video per run, when a video is ready.
        /// </summary>
        public virtual bool SplashLevelEnd_WatchAdsBtn(CoreData.GameState state, LevelEndedUIElements ui)
        {
            return !CoreData.CurrentLevel.alreadyActiveVideo && MobMediationSDK.IsRewardedVideoAvalible();
        }

        public virtual string GetLevelNameForShareVideo(int levelId)
        {
            return ((LevelName)levelId).ToString();
        }

        #endregion

        #region Experience

        /// <summary>
        /// Experience for the metres driven, at the level's rate; none for a level without info.
        /// </summary>
        public virtual int GetExperienceValueByLevel()
        {
            LevelInfo levelInfo;
            if (!CoreDataShop.AllLevelsInfo.TryGetValue(CoreData.CurrentLevel.levelName, out levelInfo))
            {
                return 0;
            }
            return levelInfo.getExpByMeters(CoreData.CurrentLevel.mileage);
        }

        public virtual void AddExperienceByLevel()
        {
            ExperienceManager.AddExperience(new ExperienceItem(GetExperienceValueByLevel()), ExperienceManager.REASON_OF_CHANGE.level_complete.ToString());
        }

        #endregion
    }
}
