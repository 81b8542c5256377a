/*
 * Runs a tournament level whose rules come from GumblerGameController.tournamentData. In
 * partspreset the player builds a rover from a fixed stock of parts that must pass checks before
 * launch; in roverpreset the layout arrives as an encoded string and starts without checks. The
 * shared flag PreloadedRoverZoneGumblerIsClear picks between restoring the grid from
 * ConstructionZoneGumbler and building it empty: SaveConstructionZone and Restart clear it, while
 * Pause, Finish, ToMainMenu and SplashLevelEnded_Click set it. StartGame starts the LevelStopwatch
 * and reports a zero result to GumblerSDK. Exit paths store the stopwatch time in RealTimePoint,
 * and the last point plus the mileage form the reported result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TORVATIA;
using RC.CarElement;
using RC.DataItem;
using TORVATIA.SDK;
using TORVATIA.UI;
using UnityEngine;
using TORVATIA.GumblerGame;
using UnityEngine.SceneManagement;

namespace TORVATIA
{
    public class GameModeGTournament : GameMode
    {
        /// <summary>
        /// Used as the first sprite id for both the pause and the main-menu buttons in
        /// InitConstructionZone.
        /// </summary>
        private static readonly int BTN_BACK = 105;

        public override bool CanUseUpgradeMenu { get { return false; } }

        /// <summary>
        /// The mode is not savable, so no progress for it is kept through the save path, and a
        /// fresh DefaultDataOfGameMode backs it.
        /// </summary>
        protected override void init()
        {
            id = CoreData.GameModeId.GTournament;
            savable = false;
            headerSprite = SplashLevelEnded.HeaderType.challengeComplete;

            data = new DefaultDataOfGameMode();
        }

        /// <summary>
        /// Only turns off the recording option; base OnEnable is not called here.
        /// </summary>
        public override void OnEnable()
        {
            CoreDataOptions.EveryplayActive = false;
        }

        /// <summary>
        /// Only partspreset returns a stock: each integer key of UserParts is cast to a part type
        /// with its quantity. Roverpreset, an unknown type or missing tournament data hide the mass
        /// indicator and return null.
        /// </summary>
        public override Dictionary<CoreDataShop.PartType, int> InitPartBtn()
        {
            if (GumblerGameController.tournamentData != null)
            {
                switch (GumblerGameController.tournamentData.tournamentType)
                {
                    case GumblerGameController.GTournamentType.partspreset:
                        Dictionary<CoreDataShop.PartType, int> partsQuantity = new Dictionary<CoreDataShop.PartType, int>();
                        foreach (var item in GumblerGameController.tournamentData.UserParts)
                        {
                            partsQuantity.Add((CoreDataShop.PartType)item.Key, item.Value);
                        }

                        return partsQuantity;

                    case GumblerGameController.GTournamentType.roverpreset:
                        Instance.RoverMassIndicator.gameObject.SetActive(false);
                        return null;
                }
            }

            Instance.RoverMassIndicator.gameObject.SetActive(false);
            return null;
        }

        /// <summary>
        /// Tournament levels use ids offset by 7000, so levelID 7003 loads the scene
        /// "GTournament_3" additively on top of the current scene.
        /// </summary>
        public override AsyncOperation LoadLevel()
        {
            int sceneNumber = CoreData.CurrentLevel.levelID - 7000;
            return SceneManager.LoadSceneAsync("GTournament_" + sceneNumber, LoadSceneMode.Additive);
        }

        /// <summary>
        /// Every part type reports level 5 here, whatever the player owns elsewhere.
        /// </summary>
        public override int GetPartLevel(CoreDataShop.PartType partType)
        {
            return 5;
        }

        public override string GetLocationName()
        {
            return CoreData.CurrentLevel.levelID.ToString();
        }

        /// <summary>
        /// Both parameters are ignored; the result is the number of active special events, which is
        /// 0 when there are none.
        /// </summary>
        public override int SetActivePointerOfPage(Dictionary<Level.LevelName, int> nameLevelPerPosition,
    int pagesAreaObjectsPointer)
        {
            if (CoreData.ActiveSpecialEvents.Count != 0)
                return CoreData.ActiveSpecialEvents.Count;
            else
                return 0;
        }

        /// <summary>
        /// Only the single slot passed in is copied into ConstructionZoneGumbler; the grid argument
        /// is ignored and a null slot does nothing. Clearing the flag makes the next
        /// initConstructionZone restore this saved layout instead of building an empty grid.
        /// </summary>
        public override void SaveConstructionZone(PartSlot[,] constructionZoneGM, PartSlot slot = null)
        {
            if (slot == null) return;
            CoreData.CarConstructor.ConstructionZoneGumbler[slot.PosI, slot.PosJ] = new CoreData.CarConstructor.PartShortInfo(slot.CurrentPartType, slot.GetRotatePosition);
            CoreData.CarConstructor.PreloadedRoverZoneGumblerIsClear = false;
        }

        /// <summary>
        /// Sets up the buttons first, then fills the grid by tournament type. If the model, the
        /// view or tournamentData is missing, or the type matches neither case, constructionZoneGM
        /// is left as it was.
        /// </summary>
        public override void InitConstructionZone(PartSlot[,] constructionZoneGM, Action<PartSlot> slotWasUpdated)
        {
            RoverDataModel model = Instance.RoverDataModel.GetComponent<RoverDataModel>();
            var buildAreaUIView = Instance.BuildAreaUIView.GetComponent<BuildAreaUIView>();

            GameController gameController = Instance.gameObject.GetComponent<GameController>();
            if (gameController != null)
            {
                gameController.BtnPause.btnFirstSpriteID = BTN_BACK;
                gameController.BtnMainMenu.btnFirstSpriteID = BTN_BACK;

                // With replays allowed, the reset button and its price text are shown; otherwise
                // only the reset button is hidden and the price mesh keeps its current state.
                if (GumblerGameController.ReplayButtonAvalible)
                {
                    gameController.BtnReset.gameObject.SetActive(true);
                    gameController.RestartPriceMesh.gameObject.SetActive(true);
                    gameController.RestartPriceMesh.setText(GumblerGameController.ReplayPrice);
                }
                else
                {
                    gameController.BtnReset.gameObject.SetActive(false);
                }
            }

            if (model != null && buildAreaUIView != null)
            {
                if (GumblerGameController.tournamentData != null)
                {
                    switch (GumblerGameController.tournamentData.tournamentType)
                    {
                        case GumblerGameController.GTournamentType.roverpreset:
                            initConstructionZoneRoverPreset(ref model, ref buildAreaUIView,
                                ref constructionZoneGM, ref slotWasUpdated);
                            break;
                        case GumblerGameController.GTournamentType.partspreset:
                            initConstructionZonePartPreset(ref model, ref buildAreaUIView,
                                ref constructionZoneGM, ref slotWasUpdated);
                            break;
                    }
                }
            }
        }

        private void initConstructionZoneRoverPreset(
            ref RoverDataModel model,
            ref BuildAreaUIView buildAreaUIView,
            ref PartSlot[,] constructionZoneGM,
            ref Action<PartSlot> slotWasUpdated)
        {
            // The string holds ROWS rows split by '#', each with COLUMNS cells split by '|', each
            // cell "type:rotation". For example, "5:90" gives part type 5 rotated 90. A string
            // with fewer rows or cells than the grid would throw on indexing.
            if (!GumblerGameController.tournamentData.RoverConstruction.Equals(string.Empty))
            {
                List<string> rows = GumblerGameController.tournamentData.RoverConstruction.Split('#').ToList();

                for (var i = 0; i < RoverDataModel.ROWS; i++)
                {
                    string[] items = rows[i].Split('|');
                    for (var j = 0; j < RoverDataModel.COLUMNS; j++)
                    {
                        CoreDataShop.PartType type = (CoreDataShop.PartType)Convert.ToInt32(items[j].Split(':')[0]);
                        float rotatePosition = (float)Convert.ToDouble(items[j].Split(':')[1]);
                        CoreData.CarConstructor.PreloadedRoverZone[i, j] = new CoreData.CarConstructor.PartShortInfo(type, rotatePosition);
                    }
                }
            }
            else
            {
                // With no encoded layout, PreloadedRoverZone is filled by the loader call instead;
                // the grid is then built from it either way.
                CoreDataLoader.LoadDailyMission(2);
            }

            initConstructionZoneByRoverZone(model, buildAreaUIView,
                constructionZoneGM, slotWasUpdated);
        }

        /// <summary>
        /// The grid must be fully populated before InitChildPartSlots runs, because child links
        /// index neighbouring cells. The centre of mass is updated last, once parts and links are
        /// in place.
        /// </summary>
        private void initConstructionZonePartPreset(
            ref RoverDataModel model,
            ref BuildAreaUIView buildAreaUIView,
            ref PartSlot[,] constructionZoneGM,
            ref Action<PartSlot> slotWasUpdated)
        {
            initConstructionZone(model, constructionZoneGM, slotWasUpdated);

            // A clear flag means the grid was just built empty, so the cabin is placed at its
            // default spot; a restored grid got its cabin from the saved data.
            if (CoreData.CarConstructor.PreloadedRoverZoneGumblerIsClear)
            {
                model.SetCabinPosition();
            }

            InitChildPartSlots(constructionZoneGM);
            buildAreaUIView.UpdateCenterOfMass();
        }

        /// <summary>
        /// Rebuilds each occupied slot's list of child slots, the cells its part covers. Each cell
        /// of the part's matrix is rotated by the slot's rotation and its offset is added to the
        /// slot position, Yoffset to the row and Xoffset to the column. Every offset must land
        /// inside the grid, since it indexes the array directly.
        /// </summary>
        private void InitChildPartSlots(PartSlot[,] constructionZoneGM)
        {
            for (var i = 0; i < RoverDataModel.ROWS; i++)
            {
                for (var j = 0; j < RoverDataModel.COLUMNS; j++)
                {
                    if (constructionZoneGM[i, j] == null)
                        continue;
                    PartSlot slot = constructionZoneGM[i, j];
                    if (slot.CurrentPartType != CoreDataShop.PartType.Locked
                        && slot.CurrentPartType != CoreDataShop.PartType.none)
                    {
                        Part part = GameController.Instance.partManager.GetPartPref(slot.CurrentPartType);
                        slot.allChildSlots.Clear();
                        foreach (var item in part.PartMatrix)
                        {
                            Part.PartMatrixCell newPartMatrixCell = item.GetCellByRotation(slot.GetRotatePosition, item);
                            slot.allChildSlots.Add(
                                constructionZoneGM[slot.PosI + newPartMatrixCell.Yoffset, slot.PosJ + newPartMatrixCell.Xoffset]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Restores the grid only when the flag is not clear. Cells already holding a slot are kept
        /// and the new slot is dropped; empty saved cells get an empty slot; saved parts are set
        /// with their connectors and rotation and counted through UsePart. With the flag clear,
        /// every cell is overwritten with a fresh empty slot.
        /// </summary>
        private void initConstructionZone(RoverDataModel model,
            PartSlot[,] constructionZoneGM,
            Action<PartSlot> slotWasUpdated)
        {
            for (var i = 0; i < RoverDataModel.ROWS; i++)
            {
                for (var j = 0; j < RoverDataModel.COLUMNS; j++)
                {
                    PartSlot partSlot = new PartSlot(i, j);
                    partSlot.WasUpdated += slotWasUpdated;

                    if (!CoreData.CarConstructor.PreloadedRoverZoneGumblerIsClear)
                    {
                        if (constructionZoneGM[i, j] != null) continue;
                        if (CoreData.CarConstructor.ConstructionZoneGumbler[i, j] == null)
                        {
                            constructionZoneGM[i, j] = partSlot;
                            continue;
                        }
                        else
                        {
                            CoreDataShop.PartType type = CoreData.CarConstructor.ConstructionZoneGumbler[i, j].ObjectType;
                            // The cabin cell is not assigned here; placing the cabin is left to
                            // model.SetCabinPosition.
                            if (type == CoreDataShop.PartType.cabin)
                            {
                                model.SetCabinPosition(i, j);
                                continue;
                            }

                            float rotatePosition = CoreData.CarConstructor.ConstructionZoneGumbler[i, j].RotatePosition;
                            partSlot.SetType(type, model.GetPartSideConnectors(type), rotatePosition, false);
                            model.UsePart(type);
                        }
                    }
                    constructionZoneGM[i, j] = partSlot;
                }
            }
        }

        /// <summary>
        /// Called from StartGame so the match shows a zero score and time while the run is ongoing.
        /// </summary>
        public static void GTournamenLevelStart()
        {
            Dictionary<string, string> rezults = new Dictionary<string, string>();
            rezults["scoreValue"] = "0";
            rezults["scoreString"] = "0m";
            rezults["timeValue"] = "0";
            rezults["timeString"] = "0s";

            GumblerSDK.ReportOngoingMatchResultJson(rezults);
        }

        /// <summary>
        /// Without any recorded time point nothing is reported. Otherwise the last point is used:
        /// mileage 12.5 and time 42.5 give scoreValue "12500", scoreString "12.5m", timeValue
        /// "42500" and timeString "42.5s", the numbers truncated to long.
        /// </summary>
        public static void GTournamenLevelEnd()
        {
            if (CoreData.CurrentLevel.RealTimePoint.Count <= 0)
            {
                Debug.Log("GameModeGTournament.GTournamenLevelEnd : return record time point < 0");
                return;
            }
            double lastTimePoint = CoreData.CurrentLevel.RealTimePoint[CoreData.CurrentLevel.RealTimePoint.Count - 1];
            Dictionary<string, string> rezults = new Dictionary<string, string>();

            rezults["scoreValue"] = ((long)(CoreData.CurrentLevel.mileage * 1000)).ToString();
            rezults["scoreString"] = CoreData.CurrentLevel.mileage.ToString() + "m";
            rezults["timeValue"] = ((long)(lastTimePoint * 1000)).ToString();
            rezults["timeString"] = lastTimePoint.ToString() + "s";

            GumblerSDK.ReportMatchResultJson(rezults);
        }

        /// <summary>
        /// tournamentData must be set here, as its type is read without a null check.
        /// </summary>
        public override void ChallengeMissionOnEnable()
        {
            switch (GumblerGameController.tournamentData.tournamentType)
            {
                case GumblerGameController.GTournamentType.roverpreset:
                    GameMode.Instance.SwitchObjectsTo(CoreData.BuildAreaType.gTournamentRoverPreset);
                    break;
                case GumblerGameController.GTournamentType.partspreset:
                    GameMode.Instance.SwitchObjectsTo(CoreData.BuildAreaType.gTournamentPartPreset);
                    break;
            }

            // Sizes the lock collider to the visible screen in world units. For example, zoom 1,
            // width 1024 px and 64 pixels per meter give 16 along x; z stays 1.
            Instance.ChallengeMission.LockConstructZoneCollider.size = new Vector3(
                CameraConfig.CameraZoomFactor * CameraConfig.ScreenWidth / CameraConfig.PixelsPerMeter,
                CameraConfig.CameraZoomFactor * CameraConfig.ScreenHeight / CameraConfig.PixelsPerMeter, 1);

            base.ChallengeMissionOnEnable();
        }

        public override void ChallengeMissionOnDisable()
        {
            base.ChallengeMissionOnDisable();
        }

        /// <summary>
        /// A broken part is handled through the same game state as an empty tank.
        /// </summary>
        private void carBroken(Part part)
        {
            CoreData.gameState = CoreData.GameState.fuelEmpty;
        }

        /// <summary>
        /// Only partspreset is validated, in this order: some energy module is used, every
        /// available part is placed, and every placed part connects. Any failure shows a message
        /// and returns without changing gameState; roverpreset starts at once.
        /// </summary>
        public override void TryRunGame()
        {
            RoverDataModel model = Instance.RoverDataModel.GetComponent<RoverDataModel>();
            var buildAreaUIView = Instance.BuildAreaUIView.GetComponent<BuildAreaUIView>();

            switch (GumblerGameController.tournamentData.tournamentType)
            {
                case GumblerGameController.GTournamentType.partspreset:
                    int usesParts = 0;
                    int availablePartsCount = 0;
                    string okRez = string.Empty;

                    // Only the types listed in UserParts are counted. For example, 6 available and
                    // 5 used blocks the start below, while 6 and 6 passes.
                    foreach (KeyValuePair<int, int> item in GumblerGameController.tournamentData.UserParts)
                    {
                        availablePartsCount += item.Value;
                        usesParts += model.GetCountOfUsedPart((CoreDataShop.PartType)item.Key);
                    }

                    // Passes if any one of these eight energy types is used; otherwise the player
                    // is pointed at the battery_base button.
                    if (model.GetCountOfUsedPart(CoreDataShop.PartType.battery_base) <= 0
                        && model.GetCountOfUsedPart(CoreDataShop.PartType.battery_accumulator) <= 0
                        && model.GetCountOfUsedPart(CoreDataShop.PartType.battery_starterpack) <= 0
                        && model.GetCountOfUsedPart(CoreDataShop.PartType.tank_bigfoot) <= 0
                        && model.GetCountOfUsedPart(CoreDataShop.PartType.battery_halloween) <= 0
                        && model.GetCountOfUsedPart(CoreDataShop.PartType.battery_snowmobile) <= 0
                        && model.GetCountOfUsedPart(CoreDataShop.PartType.battery_carbon) <= 0
                        && model.GetCountOfUsedPart(CoreDataShop.PartType.battery_spXmas) <= 0)
                    {
                        buildAreaUIView.SetArrowToPartButton(CoreDataShop.PartType.battery_base);
                        Instance.ContructorMessageBooble.ShowBooble(
                            TextPresets.Get(TextPresets.Need_attach_energy_module), 1.0f);
                        Debug.Log("GameModeGTournament.TryRunGame (406c8f-3) : Need attach energy module)");
                        return;
                    }

                    if (availablePartsCount > usesParts)
                    {
                        okRez = TextPresets.Get(TextPresets.You_must_use_all_the_available_parts_in_your_rover);
                        Instance.ContructorMessageBooble.ShowBooble(okRez, 2.0f);
                        return;
                    }

                    // The loops run over columns, then rows, so GetPartSlot gets (row, column) as
                    // (j, i). An occupied slot fails if FindCabin cannot reach the cabin from it
                    // or it has no connections. A failure returns at once, leaving later slots'
                    // IsCovered unreset.
                    for (var i = 0; i < RoverDataModel.COLUMNS; i++)
                    {
                        for (var j = 0; j < RoverDataModel.ROWS; j++)
                        {
                            PartSlot partSlot = model.GetPartSlot(j, i);
                            partSlot.IsCovered = false;
                            if (partSlot.CurrentPartType != CoreDataShop.PartType.none
                                && partSlot.CurrentPartType != CoreDataShop.PartType.Locked)
                            {
                                if (!model.FindCabin(partSlot) || model.GetNumberOfConnections(partSlot) == 0)
                                {
                                    okRez = TextPresets.Get(TextPresets.You_must_connect_all_parts);

                                    Instance.ContructorMessageBooble.ShowBooble(okRez, 2.0f);
                                    return;
                                }
                            }
                        }
                    }

                    CoreData.gameState = CoreData.GameState.startGame;
                    break;
                case GumblerGameController.GTournamentType.roverpreset:
                    CoreData.gameState = CoreData.GameState.startGame;
                    break;
            }
        }

        /// <summary>
        /// The stopwatch name "LevelStopwatch" is the key every exit method below reads and
        /// deletes.
        /// </summary>
        public override void StartGame()
        {
            GlobalTimeCounter.AddRealStopwatch("LevelStopwatch");
            GTournamenLevelStart();

            Analytics.Instance.LogEventStartGumbler(CoreData.CurrentLevel.levelID,
                GumblerGameController.tournamentData.RoverConstruction);
        }

        /// <summary>
        /// Left empty, so the record mileage passed in is never updated in this mode.
        /// </summary>
        public override void OnMileageChanged(ref float oldRecordMileage) { }

        /// <summary>
        /// Does nothing unless a match exists and is replayable. Clearing the flag makes the
        /// rebuilt grid restore the saved layout.
        /// </summary>
        public override void Restart()
        {
            GumblerMatch m = GumblerSDK.GetMatch();
            if (m != null && m.getReplayable())
            {
                CoreData.CarConstructor.PreloadedRoverZoneGumblerIsClear = false;
                SceneSwitcher.TurnOnCrossFadeElement();

                if (GlobalTimeCounter.IsRealStopwatchEnabled("LevelStopwatch"))
                {
                    CoreData.CurrentLevel.RealTimePoint.Add(GlobalTimeCounter.GetTimeOfrealStopwatch("LevelStopwatch"));
                    GlobalTimeCounter.DeleteRealStopwatch("LevelStopwatch");
                }

                // With no recorded time point (no run started since the last clearLevel) the time
                // reported is 0.
                double lastTimePoint = CoreData.CurrentLevel.RealTimePoint.Count > 0 ? CoreData.CurrentLevel.RealTimePoint[CoreData.CurrentLevel.RealTimePoint.Count - 1] : 0;

                // The report is built before clearLevel runs, because it reads mileage and
                // RealTimePoint from CurrentLevel.
                Dictionary<string, string> rezults = new Dictionary<string, string>();

                rezults["scoreValue"] = ((long)(CoreData.CurrentLevel.mileage * 1000)).ToString();
                rezults["scoreString"] = CoreData.CurrentLevel.mileage.ToString() + "m";
                rezults["timeValue"] = ((long)(lastTimePoint * 1000)).ToString();
                rezults["timeString"] = lastTimePoint.ToString() + "s";

                GumblerSDK.ReportMatchResultJsonAndReplay(rezults);

                EveryplaySDK.StopRecording();
                CoreData.CurrentLevel.clearLevel();
                CarBlackBox.ClearAllStats();
            }
        }

        /// <summary>
        /// Setting the flag makes the next grid init build an empty grid instead of restoring the
        /// saved one.
        /// </summary>
        public override void Pause()
        {
            CoreData.CarConstructor.PreloadedRoverZoneGumblerIsClear = true;
        }

        /// <summary>
        /// The stopwatch is deleted without storing a time, so the reported time is the last point
        /// stored earlier, for example by SplashLevelEnd_OnEnable.
        /// </summary>
        public override void SplashLevelEnded_Click()
        {
            GTournamenLevelEnd();
            CoreData.gameState = CoreData.GameState.mainMenu;
            GlobalTimeCounter.DeleteRealStopwatch("LevelStopwatch");
            CoreData.CarConstructor.PreloadedRoverZoneGumblerIsClear = true;
        }

        /// <summary>
        /// The level's full length is credited as mileage before analytics are logged.
        /// </summary>
        public override void Finish()
        {
            CoreData.CurrentLevel.mileage = CoreData.CurrentLevel.maxLevelLenght;
            // The enabled check makes each stopwatch add at most one time point: after deletion,
            // later exit methods skip this step.
            if (GlobalTimeCounter.IsRealStopwatchEnabled("LevelStopwatch"))
            {
                CoreData.CurrentLevel.RealTimePoint.Add(GlobalTimeCounter.GetTimeOfrealStopwatch("LevelStopwatch"));
                GlobalTimeCounter.DeleteRealStopwatch("LevelStopwatch");
            }
            Analytics.Instance.LogEventFinishGumbler(CoreData.CurrentLevel.levelID, CoreData.gameState, CoreData.CurrentLevel.mileage);
            CoreData.CarConstructor.PreloadedRoverZoneGumblerIsClear = true;
        }

        /// <summary>
        /// The time point must be stored before GTournamenLevelEnd runs, as it reads the last point
        /// and skips reporting when there is none.
        /// </summary>
        public override void ToMainMenu()
        {
            if (GlobalTimeCounter.IsRealStopwatchEnabled("LevelStopwatch"))
            {
                CoreData.CurrentLevel.RealTimePoint.Add(GlobalTimeCounter.GetTimeOfrealStopwatch("LevelStopwatch"));
                GlobalTimeCounter.DeleteRealStopwatch("LevelStopwatch");
            }
            GTournamenLevelEnd();
            CoreData.CarConstructor.PreloadedRoverZoneGumblerIsClear = true;                
        }

        /// <summary>
        /// Shows only the big time frame on the finish splash and moves the record-time transform
        /// to y -7.1, keeping x and z. Without a time point the frame's text is left unchanged.
        /// </summary>
        public override void SplashFinish_OnEnable()
        {
            if (GlobalTimeCounter.IsRealStopwatchEnabled("LevelStopwatch"))
            {
                CoreData.CurrentLevel.RealTimePoint.Add(GlobalTimeCounter.GetTimeOfrealStopwatch("LevelStopwatch"));
                GlobalTimeCounter.DeleteRealStopwatch("LevelStopwatch");
            }

            GameModeManager.EndLevelStruct endLevel = GameMode.Instance.EndLevel;

            tk2dSprite FinishNewTimeRecord = endLevel.FinishNewTimeRecord;
            ShadowTextMesh FinishBigTimeFrame = endLevel.FinishBigTimeFrame;
            ShadowTextMesh FinishSmallTimeFrame = endLevel.FinishSmallTimeFrame;
            Transform FinishRecordTimeTr = endLevel.FinishRecordTimeTr;
            tk2dTextMesh FinishCompleteHint = endLevel.FinishCompleteHint;

            FinishCompleteHint.gameObject.SetActive(false);
            FinishNewTimeRecord.gameObject.SetActive(false);
            FinishRecordTimeTr.gameObject.SetActive(true);
            FinishBigTimeFrame.gameObject.SetActive(true);
            FinishSmallTimeFrame.gameObject.SetActive(false);

            FinishRecordTimeTr.localPosition = new Vector3(FinishRecordTimeTr.localPosition.x, -7.1f, FinishRecordTimeTr.localPosition.z);
            if (CoreData.CurrentLevel.RealTimePoint.Count > 0)
            {
                double currTime = CoreData.CurrentLevel.RealTimePoint[CoreData.CurrentLevel.RealTimePoint.Count - 1];
                FinishBigTimeFrame.setText(
                    TextPresets.Get(TextPresets.TIME_N)
                        .Replace(TextPresets.NUM, TextFormatter.FormatTimeForStopwatcher(currTime)),
                    ColorPresets.NORMAL);
            }
        }

        /// <summary>
        /// Does the same as SplashFinish_OnEnable for the fail splash, without moving the
        /// transform, and logs the finish analytics first.
        /// </summary>
        public override void SplashLevelEnd_OnEnable()
        {
            if (GlobalTimeCounter.IsRealStopwatchEnabled("LevelStopwatch"))
            {
                CoreData.CurrentLevel.RealTimePoint.Add(GlobalTimeCounter.GetTimeOfrealStopwatch("LevelStopwatch"));
                GlobalTimeCounter.DeleteRealStopwatch("LevelStopwatch");
            }
            Analytics.Instance.LogEventFinishGumbler(CoreData.CurrentLevel.levelID, CoreData.gameState, CoreData.CurrentLevel.mileage);

            GameModeManager.EndLevelStruct endLevel = GameMode.Instance.EndLevel;

            tk2dSprite FailNewTimeRecord = endLevel.FailNewTimeRecord;
            ShadowTextMesh FailBigTimeFrame = endLevel.FailBigTimeFrame;
            ShadowTextMesh FailSmallTimeFrame = endLevel.FailSmallTimeFrame;
            Transform FailRecordTimeTr = endLevel.FailRecordTimeTr;
            tk2dTextMesh FailCompleteHint = endLevel.FailCompleteHint;

            FailCompleteHint.gameObject.SetActive(false);
            FailNewTimeRecord.gameObject.SetActive(false);
            FailRecordTimeTr.gameObject.SetActive(true);
            FailBigTimeFrame.gameObject.SetActive(true);
            FailSmallTimeFrame.gameObject.SetActive(false);

            if (CoreData.CurrentLevel.RealTimePoint.Count > 0)
            {
                double currTime = CoreData.CurrentLevel.RealTimePoint[CoreData.CurrentLevel.RealTimePoint.Count - 1];
                FailBigTimeFrame.setText(
                    TextPresets.Get(TextPresets.TIME_N)
                        .Replace(TextPresets.NUM, TextFormatter.FormatTimeForStopwatcher(currTime)),
                    ColorPresets.NORMAL);
            }
        }

        /// <summary>
        /// Coins and the new-record sprite are hidden. Mileage is passed as an int, truncated, so
        /// 123.9 shows as 123.
        /// </summary>
        public override void SplashLevelEnded_OnEnable(LevelEndedUIElements ui)
        {
            ui.NewRecordSprite.gameObject.SetActive(false);
            ui.CoinsTr.gameObject.SetActive(false);
            ui.CoinsMesh.setText(string.Empty);
            // The record-time transform takes the place of the special object on this screen.
            ui.SpecialObjTr = ui.RecordTimeTr;
            ui.StandartConfigure((int)CoreData.CurrentLevel.mileage);
        }
    }
}
