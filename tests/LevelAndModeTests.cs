/*
 * Tests for level loading, the dev and daily challenge modes, the mode panel in the game scene,
 * and the game-mode object groups. LevelAndModeParts builds each scene part inactive, sets private
 * fields with Game.Set and then activates it, so Unity's Awake and OnEnable run with the fields
 * already set. Game.Fresh resets state at the start of each test. The finish-count cache, the
 * tournament data, CoreDataShop.AllLevelsInfo and the achievement progress are cleared or restored
 * by the tests themselves.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RC.Currency;
using RC.DataItem;
using TORVATIA;
using TORVATIA.Level;
using TORVATIA.RoverPart;
using TORVATIA.SDK;
using TORVATIA.UI;
using UnityEngine;
using Xunit;

/// <summary>
/// The scene parts the inspector would set up for the level and mode tests.
/// </summary>
internal static class LevelAndModeParts
{
    /// <summary>
    /// A level scene's root: its LevelConfig and LevelInitial, started at once.
    /// </summary>
    public static LevelInitial Level(float top, float bottom, int md1Sprite)
    {
        // The config is attached and filled before activation; SetActive(true) then runs
        // LevelInitial's setup, which the tests check through gravity, altitudes and the sprite
        // id.
        LevelInitial level = Game.Inactive<LevelInitial>();
        LevelConfig config = level.gameObject.AddComponent<LevelConfig>();
        config.LevelTopPosition = top;
        config.LevelBottomPosition = bottom;
        config.IdMd1Sprite = md1Sprite;
        Game.Set(level, "config", config);
        level.gameObject.SetActive(true);
        return level;
    }

    /// <summary>
    /// Tests that read the level's gravity clear CoreDataShop.AllLevelsInfo first and then call
    /// this.
    /// </summary>
    public static void Info(LevelName name, float gravity)
    {
        LevelInfo info = Game.Inactive<LevelInfo>();
        Game.Set(info, "levelName", name);
        Game.Set(info, "gravityForce", gravity);
        info.gameObject.SetActive(true);
    }

    /// <summary>
    /// The game scene's LevelManager with its BackgroundLoader, started at once.
    /// </summary>
    public static void StartLevelManager(tk2dBaseSprite md1Sprite)
    {
        // LevelManager and its bgLoader share this one GameObject. md1Sprite may be null, as in
        // the failing-load test.
        GameObject game = new GameObject("Game");
        game.SetActive(false);
        BackgroundLoader loader = game.AddComponent<BackgroundLoader>();
        Game.Set(loader, "md1Sprite", md1Sprite);
        Game.Set(game.AddComponent<LevelManager>(), "bgLoader", loader);
        game.SetActive(true);
    }

    /// <summary>
    /// An inactive GameModeManager with the groups given in OBJECT_FOR_ order; the rest empty.
    /// </summary>
    public static GameModeManager Manager(params GameObject[][] groups)
    {
        GameModeManager manager = Game.Inactive<GameModeManager>();
        // Always eight slots, in OBJECT_FOR_ order, with an empty array for every group not
        // passed. For example, four arrays fill TurnOff, SpecialEvent, Tournament and Daily, and
        // the other four slots stay empty rather than null.
        GameObject[][] g = new GameObject[8][];
        for (int i = 0; i < 8; i++)
        {
            g[i] = i < groups.Length ? groups[i] : new GameObject[0];
        }
        manager.ChallengeMission.ObjectForTurnOff = g[0];
        manager.ChallengeMission.ObjectForSpecialEvent = g[1];
        manager.ChallengeMission.ObjectForTournament = g[2];
        manager.ChallengeMission.ObjectForDaily = g[3];
        manager.ChallengeMission.ObjectForComets = g[4];
        manager.ChallengeMission.ObjectForAsteroids = g[5];
        manager.ChallengeMission.ObjectForGTournamentRover = g[6];
        manager.ChallengeMission.ObjectForGTournamentParts = g[7];
        return manager;
    }

    /// <summary>
    /// The finish count is cached from PlayerPrefs; each test has new PlayerPrefs.
    /// </summary>
    public static void ReloadFinishCount()
    {
        // Sets the private static cache to -1 through reflection; the tests that call this expect
        // the next count to match the PlayerPrefs value set in the test.
        typeof(GameModeDailyChallenges).GetField("countOfFinishCache", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1);
    }
}

/// <summary>
/// LevelManager loads the mode's level; LevelInitial sets it up.
/// </summary>
public class LevelLoadingTests
{
    /// <summary>
    /// A mode whose LoadLevel throws, used to exercise LevelManager's error path.
    /// </summary>
    private class FailingMode : GameMode
    {
        protected override void init()
        {
        }

        public override AsyncOperation LoadLevel()
        {
            throw new System.InvalidOperationException("no scene");
        }
    }

    /// <summary>
    /// Filled from Unity's threaded log callback, so every access takes the lock. The static
    /// constructor attaches the handler only once, and each test clears the list before it acts.
    /// </summary>
    private static readonly List<string> log = new List<string>();

    static LevelLoadingTests()
    {
        Application.logMessageReceivedThreaded += (condition, stackTrace, type) => { lock (log) { log.Add(condition); } };
    }

    [Fact]
    public void LevelManagerLoadsTheDailyLevelAndLevelInitialSetsItUp()
    {
        Game.Fresh();
        CoreDataShop.AllLevelsInfo.Clear();
        LevelAndModeParts.Info(LevelName.Mars, 3.7f);
        CoreData.gameMode = CoreData.GameModes.DailyChallenges;
        PlayerPrefs.SetInt("DailyChallengeIndex", 6);
        CoreData.CurrentLevel.levelID = 3;
        // DailyChallengeIndex 6 loads the scene "Day_7"; the dev test likewise maps index 4 to
        // "Day_5".
        Engine.RegisterScene("Day_7", () => LevelAndModeParts.Level(40f, -20f, 4));
        tk2dSprite md1 = new GameObject("md1").AddComponent<tk2dSprite>();
        lock (log) { log.Clear(); }

        LevelAndModeParts.StartLevelManager(md1);
        Engine.Run(0.1f);

        Assert.Equal(new[] { "Day_7" }, Engine.LoadedScenes);
        Assert.True(LevelInitial.WasInit);
        Assert.Equal(4, CoreDataShop.LevelConfig.IdMd1Sprite);
        Assert.Equal(4, md1.spriteId);
        Assert.Equal(40f, CarBlackBox.TopCriticalAltitude);
        Assert.Equal(-20f, CarBlackBox.BottomCriticalAltitude);
        // Gravity comes from the Mars LevelInfo set above (3.7) and is applied downward; the
        // comparison uses 4 decimal places.
        Assert.Equal(-3.7f, Physics2D.gravity.y, 4);
        Assert.Equal(SceneSwitcher.CrossFadeState.FadeIn, SceneSwitcher.CrossFade);
        lock (log)
        {
            // The tween engine reports ready only after LevelInitial's Awake message has been
            // logged.
            Assert.True(log.IndexOf("DOTween.Init : tween engine ready") > log.IndexOf("LevelInitial.Awake : send event LevelMapWasInit(this);"));
        }
    }

    [Fact]
    public void AFailingLoadIsLoggedWithTheLevelAndTheLoadStillEnds()
    {
        Game.Fresh();
        LevelAndModeParts.Level(0f, 0f, 0);
        CoreData.gameMode = new FailingMode();
        CoreData.CurrentLevel.levelID = 2;
        CoreData.CurrentLevel.levelName = LevelName.Moon;
        lock (log) { log.Clear(); }

        LevelAndModeParts.StartLevelManager(null);
        Engine.Run(0.1f);

        // LevelConfig stays null even though a level root was built above, and the DOTween line
        // shows loading still reached its end.
        Assert.Null(CoreDataShop.LevelConfig);
        lock (log)
        {
            // The message holds the level ID, the level name and the exception's own message.
            Assert.Contains("LevelManager.loadLevelContent : Cant load level by ID: 2 and name: Moon no scene", log);
            Assert.Contains("DOTween.Init : tween engine ready", log);
        }
    }

    /// <summary>
    /// Row 1: level 3 has no LevelInfo, so the default 9.8 applies even though tournament data is
    /// set. Row 2: level 100 has a table gravity of 5, yet the tournament's 1.6 is used.
    /// </summary>
    [Theory]
    [InlineData(3, 0f, -9.8f)]
    [InlineData(100, 5f, -1.6f)]
    public void GravityFallsBackToDefaultAndTheTournamentsWins(int levelId, float tableGravity, float expected)
    {
        Game.Fresh();
        CoreDataShop.AllLevelsInfo.Clear();
        if (tableGravity > 0f)
        {
            LevelAndModeParts.Info((LevelName)levelId, tableGravity);
        }
        CoreDataSocial.Tournament.tournamentData = new CoreDataSocial.Tournament.TournamentData { Gravity = 1.6f };
        CoreData.CurrentLevel.levelID = levelId;

        LevelAndModeParts.Level(0f, 0f, 0);

        Assert.Equal(expected, Physics2D.gravity.y, 4);
        // The tournament data is static, so it is reset for later tests.
        CoreDataSocial.Tournament.tournamentData = new CoreDataSocial.Tournament.TournamentData();
    }

    [Fact]
    public void TheFirstRaceTurnsTheCrossFadeOff()
    {
        Game.Fresh();
        CoreData.MainData.TotalRaceCount = 1;
        // The cross-fade is turned on first, so the Off state can only come from the level setup
        // seeing TotalRaceCount 1.
        SceneSwitcher.TurnOnCrossFadeElement();

        LevelAndModeParts.Level(0f, 0f, 0);

        Assert.Equal(SceneSwitcher.CrossFadeState.Off, SceneSwitcher.CrossFade);
    }
}

/// <summary>
/// The dev mode.
/// </summary>
public class DevModeTests
{
    /// <summary>
    /// Dev mode offers 100 of every part type in GamePartData.AllParts, shares Moon's
    /// ChallengeData, loads "Day_" plus index + 1, hides the mass bar, and sets the state to
    /// restart on click.
    /// </summary>
    [Fact]
    public void DevModeOffersEveryPartLoadsItsDayAndRestartsOnClick()
    {
        Game.Fresh();
        PlayerPrefs.SetInt("DailyChallengeIndex", 4);
        Engine.RegisterScene("Day_5", () => new GameObject("Day_5 level"));
        GameModeManager manager = LevelAndModeParts.Manager();
        manager.RoverMassIndicator = new GameObject("mass").AddComponent<UIProgressBar>();
        manager.gameObject.SetActive(true);
        GameModeDev dev = CoreData.GameModes.Dev;

        Dictionary<CoreDataShop.PartType, int> parts = dev.InitPartBtn();
        AsyncOperation load = dev.LoadLevel();
        Engine.Step();
        dev.SplashLevelEnded_Click();

        Assert.False(manager.RoverMassIndicator.gameObject.activeSelf);
        List<CoreDataShop.PartType> all = GamePartData.AllParts.Values.SelectMany(list => list).ToList();
        Assert.Equal(all.Count, parts.Count);
        Assert.All(all, type => Assert.Equal(100, parts[type]));
        Assert.Same(CoreData.GameModes.Moon.ChallengeData, dev.ChallengeData);
        Assert.True(load.isDone);
        Assert.Equal(new[] { "Day_5" }, Engine.LoadedScenes);
        Assert.Equal(CoreData.GameState.restart, CoreData.gameState);
    }
}

/// <summary>
/// The daily challenge mode.
/// </summary>
public class DailyChallengeTests
{
    [Fact]
    public void ARunSpendsAnAttemptAndTheEndScreenPaysAndMovesOn()
    {
        Game.Fresh();
        LevelAndModeParts.ReloadFinishCount();
        GameModeDailyChallenges daily = CoreData.GameModes.DailyChallenges;
        CoreData.gameMode = daily;
        PlayerPrefs.SetInt("DailyChallengeIndex", 2);
        PlayerPrefs.SetInt("DailyChallengeRandomIndex", 9);
        CoreData.CurrentLevel.Coin = 7;
        CoreData.CurrentLevel.mileage = 123.6f;

        // With index 2: Attempts reads 2 after Finish and 3 after the end screen.
        // DailyChallengeFinishedId becomes 3 and ChallengeId becomes 4, and the random index key
        // is deleted.
        daily.TryRunGame();
        Assert.Equal(CoreData.GameState.startGame, CoreData.gameState);
        CoreData.gameState = CoreData.GameState.finish;
        daily.Finish();
        Assert.Equal(2, daily.Data.Attempts);
        Assert.Equal(1, PlayerPrefs.GetInt("CountOfFinishOfDaily"));
        Assert.Equal(3, PlayerPrefs.GetInt("DailyChallengeFinishedId"));

        LevelEndedConfiguration config = daily.SplashLevelEnded_Finish();

        // The end screen pays 10 crystals and a spin, offers 5 more through the winCrystals ad
        // zone, and restarts the daily timer, allowed up to 10 s of drift. 123.6 of mileage shows
        // as 123.
        Assert.Equal(10, CurrencyManager.GetCurrency(CurrencyType.CRYSTALS).BalanceItem);
        Assert.Equal(1, CoreData.SpinsAvailable);
        Assert.InRange(GameModeDailyChallenges.Timer.SecondsLeft, TimerPresets.RestartNewDailyTime - 10, TimerPresets.RestartNewDailyTime);
        Assert.Equal(4, daily.ChallengeId);
        Assert.Equal(3, daily.Data.Attempts);
        Assert.False(PlayerPrefs.HasKey("DailyChallengeRandomIndex"));
        Assert.Equal(SplashLevelEnded.HeaderType.challengeComplete, config.headerSprite);
        Assert.Contains(" 10^CFFFFFFFF" + TextPresets.CRYSTALS, config.hintText);
        Assert.Equal(7, config.coins);
        Assert.Equal(2, config.xp);
        Assert.Equal(123, config.distance);
        Assert.Equal(5, config.adCrystals);
        Assert.Equal(TORVATIA.SDK.AdNetwork.MobMediationManager.ADZones.winCrystals, config.adZone);
    }

    [Fact]
    public void NoAttemptsLeftShowsTheMessageAndDoesNotStart()
    {
        Game.Fresh();
        CoreData.gameMode = CoreData.GameModes.DailyChallenges;
        Game.GameScene();
        GameObject window = Game.Get<GameObject>(NoDailyLivesMessage.instance, "window");
        Assert.False(window.activeSelf);
        // With zero attempts the message window opens and the state stays mainMenu.
        PlayerPrefs.SetInt("DailyChallengeAttempts", 0);

        CoreData.GameModes.DailyChallenges.TryRunGame();

        Assert.True(window.activeSelf);
        Assert.Equal(CoreData.GameState.mainMenu, CoreData.gameState);
    }

    [Theory]
    [InlineData(26, 0f)]
    [InlineData(27, 100f)]
    public void TheTwentyEighthFinishReportsShortMonth(int finishesBefore, float progress)
    {
        Game.Fresh();
        ((IDictionary)Game.Static(typeof(GameCenterSDK), "achievementsProgress")).Clear();
        PlayerPrefs.SetInt("CountOfFinishOfDaily", finishesBefore);
        LevelAndModeParts.ReloadFinishCount();

        CoreData.GameModes.DailyChallenges.Finish();

        Assert.Equal(finishesBefore + 1, PlayerPrefs.GetInt("CountOfFinishOfDaily"));
        Assert.Equal(progress, GameCenterSDK.GetAchievementProgress(CoreDataSocial.Achievements.ShortMonth));
    }

    [Theory]
    [InlineData(CoreData.GameState.finish, 7)]
    [InlineData(CoreData.GameState.pilotDown, 0)]
    public void ExperienceIsTruncatedAndOnlyForAFinish(CoreData.GameState state, int xp)
    {
        Game.Fresh();
        // With 2500 experience, a finish shows and adds 7, while a pilotDown shows and adds
        // nothing.
        PlayerPrefs.SetInt("Experience", 2500);
        CoreData.gameState = state;

        int shown = CoreData.GameModes.DailyChallenges.GetExperienceValueByLevel();
        CoreData.GameModes.DailyChallenges.AddExperienceByLevel();

        Assert.Equal(xp, shown);
        Assert.Equal(2500 + xp, PlayerPrefs.GetInt("Experience"));
    }

    [Fact]
    public void TheMissionPanelShowsTheRewardAndClearsTheDay()
    {
        Game.Fresh();
        GameObject dailyGroup = new GameObject("daily");
        dailyGroup.SetActive(false);
        // The fourth group is the daily one; the mission panel turns it on, shows the 10-crystal
        // reward and empties the day text.
        GameModeManager manager = LevelAndModeParts.Manager(new GameObject[0], new GameObject[0], new GameObject[0], new[] { dailyGroup });
        ShadowTextMesh reward = new GameObject("reward").AddComponent<ShadowTextMesh>();
        reward.gameObject.SetActive(false);
        ShadowTextMesh day = new GameObject("day").AddComponent<ShadowTextMesh>();
        day.setText("Day 3");
        manager.ChallengeMission.RewardMesh = reward;
        manager.ChallengeMission.DayMesh = day;
        manager.gameObject.SetActive(true);

        CoreData.GameModes.DailyChallenges.ChallengeMissionOnEnable();

        Assert.True(dailyGroup.activeSelf);
        Assert.True(reward.gameObject.activeSelf);
        Assert.Contains("10^cFFFF" + TextPresets.CRYSTALS, reward.text);
        Assert.Equal(string.Empty, day.text);
    }
}

public class GameScenePanelTests
{
    [Fact]
    public void TheGameSceneStartsTheModesPanel()
    {
        Game.Fresh();
        CoreData.gameMode = CoreData.GameModes.DailyChallenges;
        // Loading the game scene turns Everyplay on and fills the daily reward text in the modes
        // panel.
        CoreDataOptions.EveryplayActive = false;

        Game.GameScene();

        Assert.True(CoreDataOptions.EveryplayActive);
        Assert.Contains("10^cFFFF" + TextPresets.CRYSTALS, GameMode.Instance.ChallengeMission.RewardMesh.text);
    }
}

/// <summary>
/// The game mode object groups.
/// </summary>
public class ObjectGroupTests
{
    [Fact]
    public void SwitchObjectsToTurnsEveryGroupOffAndTheChosenOneOn()
    {
        Game.Fresh();
        GameObject off = new GameObject("off");
        GameObject tournament = new GameObject("tournament");
        GameObject daily = new GameObject("daily");
        GameObject shared = new GameObject("shared");
        // "shared" sits in both the TurnOff and the Daily groups. It stays on after switching to
        // daily, so every group is turned off before the chosen one is turned on. Switching to
        // tournament turns it off.
        GameModeManager manager = LevelAndModeParts.Manager(new[] { off, shared }, new GameObject[0], new[] { tournament }, new[] { daily, shared });
        manager.gameObject.SetActive(true);

        GameMode.Instance.SwitchObjectsTo(GameModeManager.OBJECT_FOR_DAILY);
        Assert.Same(manager, GameMode.Instance);
        Assert.True(daily.activeSelf && shared.activeSelf);
        Assert.False(off.activeSelf || tournament.activeSelf);

        GameMode.Instance.SwitchObjectsTo(GameModeManager.OBJECT_FOR_TOURNAMENT);
        Assert.True(tournament.activeSelf);
        Assert.False(off.activeSelf || daily.activeSelf || shared.activeSelf);
    }
}
