/*
 * Tests for the level-end screens. LevelEndScene wires the loader's rewarded-video chain, loads
 * the game scene, and exposes private screen parts by field name. Each test calls Game.Fresh and
 * then Build before anything else. It then changes CoreData.gameState, advances frames with
 * Engine.Step or Engine.Run, clicks tk2d items and asserts on what is visible, on currency
 * balances and on the resulting game state. AppLovin.NextRewardResult and AppLovin.NoFill set the
 * outcome of the next video, so each ad click in these tests resolves at once with a known result.
 */
using System;
using RC.CarElement;
using RC.Currency;
using TORVATIA;
using TORVATIA.SDK;
using TORVATIA.UI;
using UnityEngine;
using Xunit;

/// <summary>
/// The host's game scene, loaded as the game loads it: the level-end screens, the game
/// controller that opens them, and the loader's rewarded video chain (MobMediationSDK, the
/// level-end MobMediationManager, AppLovinSDK, the AppLovin plugin) with its GlobalTimeCounter.
/// </summary>
public static class LevelEndScene
{
    /// <summary>
    /// Finish, Fail and Controller are overwritten by every Build, so they always refer to the most
    /// recent scene and to nothing older.
    /// </summary>
    public static SplashFinish Finish;
    public static SplashLevelEnd Fail;
    public static GameController Controller;

    /// <summary>
    /// Build sets the mode and clears LastTakenCheckpoint first, so a checkpoint left by an earlier
    /// test cannot turn a failure into a checkpoint offer.
    /// </summary>
    public static void Build(GameMode mode)
    {
        CoreData.gameMode = mode;
        CheckPoint.LastTakenCheckpoint = null;

        GameObject loader = new GameObject("Loader");
        // The loader stays inactive while its components are added and their private fields are
        // set, so Unity runs their Awake and OnEnable only at SetActive(true), once every
        // reference is in place.
        loader.SetActive(false);
        AppLovinSDK appLovinSDK = loader.AddComponent<AppLovinSDK>();
        // The chain is filled from its end: the AppLovinManager prefab goes into AppLovinSDK, that
        // SDK goes into the level-end MobMediationManager, and that manager goes into
        // MobMediationSDK.
        Game.Set(appLovinSDK, "appLovinManager", Game.Prefab<AppLovinManager>());
        TORVATIA.SDK.MobMediationManager levelEnd = Game.Prefab<TORVATIA.SDK.MobMediationManager>();
        Game.Set(levelEnd, "applovinSDK", appLovinSDK);
        MobMediationSDK sdk = loader.AddComponent<MobMediationSDK>();
        Game.Set(sdk, "levelEndMediationManager", levelEnd);
        loader.AddComponent<GlobalTimeCounter>();
        loader.SetActive(true);
        // DontDestroyOnLoad keeps the ad chain alive across scene loads, such as the restart that
        // DevTapRestartsTheLevelOnceWithBothScreensClosed triggers.
        UnityEngine.Object.DontDestroyOnLoad(loader);
        // Init runs only after activation, when the components have already woken with their
        // references set.
        sdk.Init();

        Controller = Game.GameScene();
        // Both screens are read from the controller's private fields rather than searched for, so
        // a renamed field breaks every test here.
        Finish = Game.Get<SplashFinish>(Controller, "splashFinish");
        Fail = Game.Get<SplashLevelEnd>(Controller, "splashLevelEnd");
    }

    public static LevelEndedUIElements Ui(SplashLevelEnded screen)
    {
        // UiElements is the private field holding the distance text, coin text and ad button that
        // the finish and fail screens both use.
        return Game.Get<LevelEndedUIElements>(screen, "UiElements");
    }

    public static T Part<T>(object screen, string field)
    {
        // Part reads any private field by its exact name and type; the tests use it for sprites,
        // text meshes, buttons and flags.
        return Game.Get<T>(screen, field);
    }

    public static void Click(Component button)
    {
        // The click goes through the tk2dUIItem on the same GameObject, so the passed component's
        // object must carry one.
        button.GetComponent<tk2dUIItem>().SimulateClick();
    }

    /// <summary>
    /// The checkpoint holds energy 40, energyRealLimit 80 and mileage 60 at (30, 2, 0). The restart
    /// tests expect exactly these values to be copied into CurrentLevel and the rover to be moved
    /// to this position.
    /// </summary>
    public static CheckPoint TakenCheckpoint()
    {
        CheckPoint checkPoint = new GameObject("CheckPoint_1").AddComponent<CheckPoint>();
        checkPoint.transform.position = new Vector3(30f, 2f, 0f);
        checkPoint.checkpointSettings.energy = 40f;
        checkPoint.checkpointSettings.energyRealLimit = 80f;
        checkPoint.checkpointSettings.mileage = 60f;
        CheckPoint.LastTakenCheckpoint = checkPoint;
        return checkPoint;
    }
}

/// <summary>
/// Finish-screen tests: what opens it, what it pays, when clicks take effect and how the ad button
/// behaves.
/// </summary>
public class FinishScreenTests
{
    [Fact]
    public void DailyFinishOpensTheScreenPaysOnceAndWaitsForTheIntroBeforeClicks()
    {
        Game.Fresh();
        LevelEndScene.Build(CoreData.GameModes.DailyChallenges);
        CoreData.CurrentLevel.Coin = 7;
        CoreData.CurrentLevel.mileage = 321f;
        // The finish count is read before the finish so the later check can require an increase of
        // exactly one.
        int finishes = CoreData.GameModes.DailyChallenges.countOfFinish;

        CoreData.gameState = CoreData.GameState.finish;
        // One frame is enough to open the screen with header sprite 71, and the daily reward (10
        // crystals and one spin) is already paid at that point.
        Engine.Step();
        SplashFinish finish = LevelEndScene.Finish;
        Assert.True(finish.gameObject.activeSelf);
        Assert.Equal(71, LevelEndScene.Part<tk2dSprite>(finish, "HeaderSprite").spriteId);
        Assert.Equal(10, CurrencyManager.GetCurrency(CurrencyType.CRYSTALS).BalanceItem);
        Assert.Equal(1, CoreData.SpinsAvailable);

        // A tap during the intro is ignored, so the state stays finish.
        LevelEndScene.Click(LevelEndScene.Part<tk2dUIItem>(finish, "screenItem"));
        Assert.Equal(CoreData.GameState.finish, CoreData.gameState);

        // After 3 seconds the intro is over: the hint names the 10 crystals, and 2 XP are shown
        // and saved under Experience.
        Engine.Run(3f);
        LevelEndedUIElements ui = LevelEndScene.Ui(finish);
        Assert.True(LevelEndScene.Part<GameObject>(finish, "completeHintContainer").activeSelf);
        Assert.True(ui.CoinsTr.gameObject.activeSelf);
        Assert.True(ui.adButton.gameObject.activeSelf);
        Assert.Equal("321", ui.DistanceMesh.text);
        Assert.Contains(" 10^CFFFFFFFF" + TextPresets.CRYSTALS, LevelEndScene.Part<tk2dTextMesh>(finish, "completeHint").text);
        Assert.Contains("+2 XP", ui.CoinsMesh.text);
        Assert.Equal(2, PlayerPrefs.GetInt("Experience"));

        // Turning the screen off and on replays the intro but does not pay again. Crystals stay at
        // 10 and the finish count rises only once.
        finish.gameObject.SetActive(false);
        finish.gameObject.SetActive(true);
        Engine.Run(3f);
        Assert.Equal(10, CurrencyManager.GetCurrency(CurrencyType.CRYSTALS).BalanceItem);
        Assert.Equal(finishes + 1, CoreData.GameModes.DailyChallenges.countOfFinish);

        // Once the intro is done, the same tap goes to the main menu, and the screen is hidden on
        // the next frame.
        LevelEndScene.Click(LevelEndScene.Part<tk2dUIItem>(finish, "screenItem"));
        Assert.Equal(CoreData.GameState.mainMenu, CoreData.gameState);
        Engine.Step();
        Assert.False(finish.gameObject.activeSelf);
    }

    [Fact]
    public void DevTapRestartsTheLevelOnceWithBothScreensClosed()
    {
        Game.Fresh();
        LevelEndScene.Build(CoreData.GameModes.Dev);
        CoreData.CurrentLevel.mileage = 70f;
        CoreData.gameState = CoreData.GameState.finish;
        Engine.Run(3f);

        LevelEndScene.Click(LevelEndScene.Part<tk2dUIItem>(LevelEndScene.Finish, "screenItem"));
        Engine.Run(0.5f);

        Assert.Equal(new[] { "Game", "Day_1", "Game", "Day_1" }, Engine.LoadedScenes);
        Assert.Equal(0f, CoreData.CurrentLevel.mileage);
        GameController controller = GameController.Instance;
        Assert.NotSame(LevelEndScene.Controller, controller);
        Assert.False(LevelEndScene.Part<SplashFinish>(controller, "splashFinish").gameObject.activeSelf);
        Assert.False(LevelEndScene.Part<SplashLevelEnd>(controller, "splashLevelEnd").gameObject.activeSelf);
    }

    [Theory]
    [InlineData("dev", "REWARDAPPROVED", "50 coins", 50, 0)]
    [InlineData("dev", "USERCLOSEDEARLY", "50 coins", 0, 0)]
    [InlineData("daily", "REWARDAPPROVED", "+5 crystals", 0, 5)]
    public void AdButtonPaysTheOfferOnlyForAWatchedVideoAndHidesAfterAnyResult(string mode, string result, string offer, int coins, int videoCrystals)
    {
        Game.Fresh();
        // The cast gives both branches of the conditional the common type GameMode.
        LevelEndScene.Build(mode == "dev" ? CoreData.GameModes.Dev : (GameMode)CoreData.GameModes.DailyChallenges);
        CoreData.gameState = CoreData.GameState.finish;
        Engine.Run(3f);
        LevelEndedUIElements ui = LevelEndScene.Ui(LevelEndScene.Finish);
        Assert.True(ui.adButton.gameObject.activeSelf);
        Assert.Equal(offer, ui.adText.text);
        // The crystal balance is read after opening because a daily finish has already paid
        // crystals by then; only the video's own crystals are compared.
        int crystals = CurrencyManager.GetCurrency(CurrencyType.CRYSTALS).BalanceItem;

        // The next video resolves with this result, and AppLovin.SentEvents is expected to record
        // it.
        AppLovin.NextRewardResult = result;
        LevelEndScene.Click(ui.adButton);

        Assert.Contains(result, AppLovin.SentEvents);
        Assert.Equal(coins, CurrencyManager.GetCurrency(CurrencyType.COINS).BalanceItem);
        Assert.Equal(crystals + videoCrystals, CurrencyManager.GetCurrency(CurrencyType.CRYSTALS).BalanceItem);
        Assert.False(ui.adButton.gameObject.activeSelf);
        Assert.False(ui.adText.gameObject.activeSelf);
    }

    [Fact]
    public void NoAdButtonWhenTheRunAlreadyHadItsVideo()
    {
        Game.Fresh();
        LevelEndScene.Build(CoreData.GameModes.Dev);
        // A run that already had its video shows no ad button, yet the screen's buttonIsActive
        // flag is still true.
        CoreData.CurrentLevel.alreadyActiveVideo = true;
        CoreData.gameState = CoreData.GameState.finish;
        Engine.Run(3f);

        Assert.False(LevelEndScene.Ui(LevelEndScene.Finish).adButton.gameObject.activeSelf);
        Assert.True(LevelEndScene.Part<bool>(LevelEndScene.Finish, "buttonIsActive"));
    }
}

/// <summary>
/// Fail-screen tests: header and reason per failure, checkpoint purchase by coins or video, and the
/// ad video's refuel or coin reward.
/// </summary>
public class FailScreenTests
{
    [Theory]
    [InlineData(CoreData.GameState.pilotDown, 72, TextPresets.PILOT_DOWN)]
    [InlineData(CoreData.GameState.fuelEmpty, 73, TextPresets.FUEL_EMPTY)]
    [InlineData(CoreData.GameState.timeIsOwer, 69, TextPresets.TIME_IS_OVER)]
    [InlineData(CoreData.GameState.criticalAltitude, 72, TextPresets.PILOT_DOWN)]
    public void FailureOpensTheScreenAfterTheCrashWithItsReason(CoreData.GameState state, int sprite, string hint)
    {
        Game.Fresh();
        LevelEndScene.Build(CoreData.GameModes.Dev);

        CoreData.gameState = state;
        // The fail screen waits out the crash: it is still closed 0.5 seconds after the state
        // change and open by 1.5 seconds.
        Engine.Run(0.5f);
        Assert.False(LevelEndScene.Fail.gameObject.activeSelf);
        Engine.Run(1f);

        Assert.True(LevelEndScene.Fail.gameObject.activeSelf);
        Assert.False(LevelEndScene.Finish.gameObject.activeSelf);
        Assert.Equal(sprite, LevelEndScene.Part<tk2dSprite>(LevelEndScene.Fail, "HeaderSprite").spriteId);
        Assert.Equal(TextPresets.Get(hint), LevelEndScene.Part<tk2dTextMesh>(LevelEndScene.Fail, "failureReasonHint").text);
    }

    [Theory]
    [InlineData(0, true)]
    [InlineData(1, false)]
    public void CheckpointForCoinsRestartsWithEnoughCoinsElseShowsTheMissingPrice(int triesBefore, bool restarts)
    {
        Game.Fresh();
        LevelEndScene.Build(CoreData.GameModes.Dev);
        // window is the MessageBox's private root object; its active state shows whether the box
        // is open.
        GameObject box = Game.Get<GameObject>(MessageBox.instance, "window");
        CurrencyManager.GetCurrency(CurrencyType.COINS).BalanceItem = 150;
        CheckPoint checkPoint = LevelEndScene.TakenCheckpoint();
        checkPoint.countOfTry = triesBefore;
        // Energy 0 and mileage 90 differ from the checkpoint's 40 and 60, so the restart is seen
        // to overwrite them.
        CoreData.CurrentLevel.energy = 0f;
        CoreData.CurrentLevel.mileage = 90f;
        CoreData.gameState = CoreData.GameState.pilotDown;
        Engine.Run(3f);
        SplashLevelEnd fail = LevelEndScene.Fail;
        Assert.True(LevelEndScene.Part<Transform>(fail, "checkPointContainer").gameObject.activeSelf);
        Assert.Equal(100 * (triesBefore + 1) + TextPresets.COINS, LevelEndScene.Part<tk2dTextMesh>(fail, "checkPointBtnCoinsTextmesh").text);

        LevelEndScene.Click(LevelEndScene.Part<SimpleBtn>(fail, "checkPointBtnCoins"));

        Assert.Equal(!restarts, fail.gameObject.activeSelf);
        Assert.Equal(!restarts, box.activeSelf);
        if (restarts)
        {
            Assert.Equal(CoreData.GameState.restartFromCheckpoint, CoreData.gameState);
            Assert.Equal(50, CurrencyManager.GetCurrency(CurrencyType.COINS).BalanceItem);
            Assert.Equal(40f, CoreData.CurrentLevel.energy);
            Assert.Equal(60f, CoreData.CurrentLevel.mileage);
            // countOfTry rises from 0 to 1, which makes the next purchase cost 200.
            Assert.Equal(1, checkPoint.countOfTry);
            Assert.Equal(checkPoint.transform.position, Game.Get<Transform>(LevelEndScene.Controller, "rover").position);
        }
        else
        {
            Assert.Equal("200" + TextPresets.COINS, Game.Get<tk2dTextMesh>(MessageBox.instance, "messageMesh").text);
            Assert.Equal(150, CurrencyManager.GetCurrency(CurrencyType.COINS).BalanceItem);
            Assert.Equal(CoreData.GameState.pilotDown, CoreData.gameState);
        }
    }

    [Theory]
    [InlineData("REWARDAPPROVED", true)]
    [InlineData("REWARDREJECTED", false)]
    public void CheckpointVideoRestartsFromTheCheckpointOnlyWhenWatched(string result, bool restarts)
    {
        Game.Fresh();
        LevelEndScene.Build(CoreData.GameModes.Dev);
        LevelEndScene.TakenCheckpoint();
        CoreData.gameState = CoreData.GameState.fuelEmpty;
        Engine.Run(3f);

        AppLovin.NextRewardResult = result;
        LevelEndScene.Click(LevelEndScene.Part<SimpleBtn>(LevelEndScene.Fail, "checkPointBtnVideo"));

        Assert.Equal(!restarts, LevelEndScene.Fail.gameObject.activeSelf);
        Assert.Equal(restarts ? 40f : 0f, CoreData.CurrentLevel.energy);
        Assert.Equal(restarts ? CoreData.GameState.restartFromCheckpoint : CoreData.GameState.fuelEmpty, CoreData.gameState);
        Assert.Equal(0, CoreData.CurrentLevel.countOfRefuel);
    }

    [Theory]
    [InlineData("no video")]
    [InlineData("USERCLOSEDEARLY")]
    public void CheckpointVideoNotWatchedLeavesTheNextFuelVideoARefuel(string checkpointVideo)
    {
        Game.Fresh();
        // NoFill is set before Build so the chain starts without a video available.
        AppLovin.NoFill = checkpointVideo == "no video";
        LevelEndScene.Build(CoreData.GameModes.Dev);
        LevelEndScene.TakenCheckpoint();
        CurrencyManager.GetCurrency(CurrencyType.COINS).BalanceItem = 150;
        CoreData.CurrentLevel.energyRealLimit = 80f;
        CoreData.gameState = CoreData.GameState.fuelEmpty;
        Engine.Run(3f);

        // With no fill no video plays, so the result is left at its default.
        AppLovin.NextRewardResult = AppLovin.NoFill ? AppLovin.DefaultRewardResult : checkpointVideo;
        LevelEndScene.Click(LevelEndScene.Part<SimpleBtn>(LevelEndScene.Fail, "checkPointBtnVideo"));
        // Back from the background a video loads; the checkpoint is bought and the tank runs dry again.
        AppLovin.NoFill = false;
        Engine.SendApplicationPause(true);
        Engine.SendApplicationPause(false);
        LevelEndScene.Click(LevelEndScene.Part<SimpleBtn>(LevelEndScene.Fail, "checkPointBtnCoins"));
        // A frame passes after the restart before the tank is emptied again, so the fail screen
        // can reopen for the new failure.
        Engine.Step();
        CoreData.gameState = CoreData.GameState.fuelEmpty;
        Engine.Run(3f);
        LevelEndScene.Click(LevelEndScene.Ui(LevelEndScene.Fail).adButton);

        Assert.Equal(CoreData.GameState.returnToGame, CoreData.gameState);
        Assert.Equal(80f, CoreData.CurrentLevel.energy);
        Assert.Equal(1, CoreData.CurrentLevel.countOfRefuel);
    }

    [Theory]
    [InlineData(CoreData.GameState.fuelEmpty, "REWARDAPPROVED", 80f, 0, CoreData.GameState.returnToGame)]
    [InlineData(CoreData.GameState.pilotDown, "REWARDAPPROVED", 0f, 50, CoreData.GameState.pilotDown)]
    [InlineData(CoreData.GameState.fuelEmpty, "REWARDTIMEOUT", 0f, 0, CoreData.GameState.fuelEmpty)]
    [InlineData(CoreData.GameState.timeIsOwer, "USERCLOSEDEARLY", 0f, 0, CoreData.GameState.timeIsOwer)]
    public void AdVideoRefuelsAnEmptyTankElsePaysCoinsAndAFailedVideoGivesNothing(CoreData.GameState state, string result, float energy, int coins, CoreData.GameState after)
    {
        Game.Fresh();
        LevelEndScene.Build(CoreData.GameModes.Dev);
        CoreData.CurrentLevel.energyRealLimit = 80f;
        CoreData.gameState = state;
        Engine.Run(3f);
        LevelEndedUIElements ui = LevelEndScene.Ui(LevelEndScene.Fail);
        Assert.True(ui.adButton.gameObject.activeSelf);

        AppLovin.NextRewardResult = result;
        LevelEndScene.Click(ui.adButton);

        Assert.Equal(energy, CoreData.CurrentLevel.energy);
        Assert.Equal(energy > 0 ? 1 : 0, CoreData.CurrentLevel.countOfRefuel);
        Assert.Equal(coins, CurrencyManager.GetCurrency(CurrencyType.COINS).BalanceItem);
        Assert.Equal(coins > 0 ? 1 : 0, CoreData.TodayAdViewsCount);
        Assert.Equal(after, CoreData.gameState);
        Assert.Equal(energy == 0, LevelEndScene.Fail.gameObject.activeSelf);
        Assert.False(ui.adButton.gameObject.activeSelf);
    }

    [Fact]
    public void RefuelAfterTheRoverCrashedShowsTheScreenAgain()
    {
        Game.Fresh();
        LevelEndScene.Build(CoreData.GameModes.Dev);
        CoreData.gameState = CoreData.GameState.fuelEmpty;
        Engine.Run(3f);
        CoreData.gameState = CoreData.GameState.pilotDown;
        Engine.Step();

        LevelEndScene.Click(LevelEndScene.Ui(LevelEndScene.Fail).adButton);
        Assert.False(LevelEndScene.Fail.gameObject.activeSelf);
        Engine.Run(1.5f);

        Assert.True(LevelEndScene.Fail.gameObject.activeSelf);
        Assert.Equal(1, CoreData.CurrentLevel.countOfRefuel);
    }

    [Fact]
    public void ReplaysButtonOpensTheLevelsReplaysWhileRecording()
    {
        Game.Fresh();
        LevelEndScene.Build(CoreData.GameModes.Dev);
        CoreData.CurrentLevel.levelID = 5;
        CoreDataOptions.EveryplayActive = true;
        // Stopping before starting makes the recording begin fresh for this test.
        EveryplaySDK.StopRecording();
        EveryplaySDK.StartRecording();
        CoreData.gameState = CoreData.GameState.pilotDown;
        Engine.Run(3f);
        SimpleBtn replays = LevelEndScene.Part<SimpleBtn>(LevelEndScene.Fail, "btnWatchLevelReplays");
        Assert.True(replays.gameObject.activeSelf);

        LevelEndScene.Click(replays);

        Assert.Equal(URLPresets.EveryplayLevelRequest.Replace(TextPresets.TEXT, ((TORVATIA.Level.LevelName)5).ToString()), Assert.Single(Application.OpenedURLs));
    }
}

public class LevelEndedElementsTests
{
    /// <summary>
    /// During the intro, at 2.5 seconds, the ad button is still shifted right of its rest position
    /// and its text is hidden. By 4 seconds it is back at rest with the text shown. The record
    /// label sits 0.2 past the end of the distance text, and the ad icon shows only for a sprite id
    /// that is not -1; -1 leaves spriteId at 0.
    /// </summary>
    [Theory]
    [InlineData(-1, false)]
    [InlineData(9, true)]
    public void ScreenShowsDistanceWithTheRecordLabelAfterItAndTheAdButtonWithItsIcon(int iconSprite, bool iconShown)
    {
        Game.Fresh();
        LevelEndScene.Build(CoreData.GameModes.Dev);
        CoreData.CurrentLevel.mileage = 4321f;
        LevelEndedUIElements ui = LevelEndScene.Ui(LevelEndScene.Fail);
        ui.adIconSpriteId = iconSprite;
        Vector3 adRest = new Vector3(1f, 2f, 0f);
        ui.adButton.transform.localPosition = adRest;

        CoreData.gameState = CoreData.GameState.pilotDown;
        Engine.Run(2.5f);
        Assert.True(ui.adButton.transform.localPosition.x > adRest.x);
        Assert.False(ui.adText.gameObject.activeSelf);
        Engine.Run(1.5f);

        Assert.Equal(TextFormatter.FormatNumber(4321), ui.DistanceMesh.text);
        Assert.Equal(ui.DistanceMesh.getTextLenght() + 0.2f, ui.RecordMLabelTr.localPosition.x, 4);
        Assert.Equal(adRest, ui.adButton.transform.localPosition);
        Assert.True(ui.adText.gameObject.activeSelf);
        Assert.Equal(iconShown, ui.adIcon.gameObject.activeSelf);
        Assert.Equal(iconShown ? 9 : 0, ui.adIcon.spriteId);
    }
}
