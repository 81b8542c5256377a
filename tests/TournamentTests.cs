/*
 * Drives the tournament mode end to end through its static entry points and checks the state it
 * leaves behind. Tournament.Platform resets the shared static state and rebuilds the SDK loader,
 * and Open adds match settings and starts a match. Scene builds a GameModeManager whose inspector
 * fields are all populated, and Save and Init write a build into the constructor's saved zone and
 * read it back into a RoverDataModel. Each test calls Game.Fresh and then Platform or Open first,
 * because the controller, CoreData and the CarConstructor zones are statics shared across tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using RC.CarElement;
using TORVATIA;
using TORVATIA.GumblerGame;
using TORVATIA.Level;
using TORVATIA.SDK;
using TORVATIA.UI;
using UnityEngine;
using Xunit;
using PT = TORVATIA.CoreDataShop.PartType;
using TT = TORVATIA.GumblerGame.GumblerGameController.GTournamentType;
using CC = TORVATIA.CoreData.CarConstructor;

// The platform as the host builds it, a match opened through it, and the constructor's scene.
internal static class Tournament
{
    /// <summary>
    /// Clears everything a previous test may have left: no tournament data, the SDK disabled, fresh
    /// 5 by 10 constructor zones, and the saved build marked clear.
    /// </summary>
    public static void Platform()
    {
        GumblerGameController.tournamentData = null;
        GumblerSDK.isEnabled = false;
        CC.PreloadedRoverZone = new CC.PartShortInfo[5, 10];
        CC.ConstructionZoneGumbler = new CC.PartShortInfo[5, 10];
        CC.PreloadedRoverZoneGumblerIsClear = true;
        GameObject loader = new GameObject("Loader");
        // The loader stays inactive while its components are added, so Unity defers their Awake
        // until gumblerManager has been set on the SDK.
        loader.SetActive(false);
        GumblerSDK sdk = loader.AddComponent<GumblerSDK>();
        Game.Set(sdk, "gumblerManager", Game.Prefab<GumblerManager>());
        loader.AddComponent<GumblerGameController>();
        loader.SetActive(true);
        // Keeps the loader alive through the scene loads that StartGumblerGame triggers, such as
        // "Game" and "GTournament_4".
        UnityEngine.Object.DontDestroyOnLoad(loader);
        sdk.Init();
    }

    /// <summary>
    /// Resets the platform, hands it one match's settings and starts that match. The replay price
    /// is always "$2.00" here, which the replayable rover-preset test expects on the restart label.
    /// </summary>
    public static void Open(string type, string rover = "", string parts = "{}", bool replayable = false)
    {
        Platform();
        // StartGumblerGame loads "Game", so an empty scene is registered for it.
        Engine.RegisterScene("Game", () => { });
        Gumbler.SetMatchSettings(new Dictionary<string, string> { { "tournamenttype", type }, { "rover", rover }, { "userparts", parts } }, replayable, "$2.00");
        GumblerGameController.StartGumblerGame();
        // Gives the engine 0.1 seconds to finish the scene loads and the match start.
        Engine.Run(0.1f);
    }

    // Every inspector field set; each object group holds one object named after its field.
    public static GameModeManager Scene()
    {
        // The object stays inactive until every field and part prefab is in place, so the
        // components' Awake sees a complete scene.
        GameObject go = new GameObject("GameModeManager");
        go.SetActive(false);
        GameModeManager manager = (GameModeManager)Fill(go.AddComponent<GameModeManager>());
        GameController controller = (GameController)Fill(go.AddComponent<GameController>());
        manager.RoverDataModel.AddComponent<RoverDataModel>();
        manager.BuildAreaUIView.AddComponent<BuildAreaUIView>();
        // One prefab each for the three part types these tests place.
        foreach (PT type in new[] { PT.cabin, PT.wheel_base, PT.battery_base })
        {
            Part part = Game.Prefab<Part>();
            part.Info.Type = type;
            // The battery gets a second matrix cell at (1,0), so it spans two slots and gets a
            // child slot when placed.
            if (type == PT.battery_base)
                part.PartMatrix.Add(new Part.PartMatrixCell(1, 0));
            controller.partManager.PartPrefabs.Add(part);
        }
        go.SetActive(true);
        return manager;
    }

    /// <summary>
    /// Populates every public instance field of target through reflection and returns target, so it
    /// can be called inline on AddComponent's result.
    /// </summary>
    private static object Fill(object target)
    {
        foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            Type type = field.FieldType;
            GameObject go = new GameObject(field.Name);
            // Struct fields are read as a boxed copy, populated recursively and written back, so
            // nested groups such as EndLevel get their objects too. Any other reference field
            // keeps its current value.
            field.SetValue(target, type == typeof(GameObject) ? go
                : type == typeof(GameObject[]) ? new[] { go }
                : type == typeof(Transform) ? go.transform
                : typeof(Component).IsAssignableFrom(type) ? go.AddComponent(type)
                : type.IsValueType ? Fill(field.GetValue(target))
                : field.GetValue(target));
        }
        return target;
    }

    // Each part "type:row:column:rotation", saved slot by slot as the constructor does.
    public static void Save(string build)
    {
        foreach (string item in build.Split(' '))
        {
            string[] cell = item.Split(':');
            // Rows and columns are zero-based grid indices, and the type number is cast straight
            // to PartType. "5:1:3:90", for example, puts the part with number 5 at row 1, column
            // 3, rotated 90.
            PartSlot slot = new PartSlot(int.Parse(cell[1]), int.Parse(cell[2]));
            // The slot is set with every side connectable and without the flag the constructor
            // uses to save on its own, so the following call does the saving.
            slot.SetType((PT)int.Parse(cell[0]), PartSlot.Sides.All, float.Parse(cell[3]), false);
            CoreData.GameModes.GumblerGame.SaveConstructionZone(null, slot);
        }
    }

    /// <summary>
    /// Loads the saved build into the scene's RoverDataModel. The optional callback receives each
    /// slot the mode updates as it rebuilds the zone.
    /// </summary>
    public static RoverDataModel Init(GameModeManager manager, Action<PartSlot> slotWasUpdated = null)
    {
        RoverDataModel model = manager.RoverDataModel.GetComponent<RoverDataModel>();
        CoreData.GameModes.GumblerGame.InitConstructionZone(model.ConstructionZone, slotWasUpdated);
        return model;
    }
}

/// <summary>
/// Covers how a match reaches the game: from a match file or from settings, with an old result
/// still pending, and with the platform disabled.
/// </summary>
public class TournamentMatchTests
{
    [Fact]
    public void HostStart_MatchFileFillsTournamentDataModeSceneAndLevel()
    {
        // Gives the test its own directory for the match file.
        string dir = Game.Fresh();
        Tournament.Platform();
        Engine.RegisterScene("Game", () =>
        {
            GameObject game = new GameObject("Game");
            game.SetActive(false);
            Game.Set(game.AddComponent<LevelManager>(), "bgLoader", game.AddComponent<BackgroundLoader>());
            game.SetActive(true);
        });
        Engine.RegisterScene("GTournament_4", () => { });
        string file = Path.Combine(dir, "match.json");
        // userparts is itself a JSON string inside the settings, so its quotes are escaped twice.
        File.WriteAllText(file, "{\"settings\":{\"tournamenttype\":\"PartsPreset\",\"rover\":\"\",\"userparts\":\"{\\\"3\\\":2,\\\"5\\\":1}\",\"leveldata\":{\"levelName\":7004}},\"replayable\":true,\"stake\":\"$1.50\"}");
        Gumbler.LoadMatchFile(file);
        GameCenterSDK.SignIn("p1", "Tess");

        GumblerGameController.StartGumblerGame();
        Engine.Run(0.2f);

        Assert.Equal("1.25.1", Gumbler.StartSettings["version"]);
        Assert.Equal("Tess", Gumbler.UserInfo.getUserName());
        Assert.True(GumblerSDK.isEnabled);
        GumblerTournamentData data = GumblerGameController.tournamentData;
        Assert.Equal(TT.partspreset, data.tournamentType);
        // The nested userparts string is decoded into an int-to-int map.
        Assert.Equal(new Dictionary<int, int> { { 3, 2 }, { 5, 1 } }, data.UserParts);
        Assert.Same(CoreData.GameModes.GumblerGame, CoreData.gameMode);
        Assert.Equal(7004, CoreData.CurrentLevel.levelID);
        // "Game" loads first, then the tournament scene.
        Assert.Equal(new[] { "Game", "GTournament_4" }, Engine.LoadedScenes);
        // replayable and stake from the match file decide whether the replay button is offered and
        // at what price.
        Assert.True(GumblerGameController.ReplayButtonAvalible);
        Assert.Equal("$1.50", GumblerGameController.ReplayPrice);
    }

    [Theory]
    [InlineData("RoverPreset", "{\"levelName\":7005}", TT.roverpreset, 7005)]
    [InlineData("PARTSPRESET", null, TT.partspreset, 7001)]
    [InlineData("partspreset", "null", TT.partspreset, 7001)]
    public void MatchSettings_AreParsedIntoTournamentData(string type, string level, TT expected, int levelId)
    {
        Game.Fresh();
        Tournament.Platform();
        Dictionary<string, string> settings = new Dictionary<string, string> { { "tournamenttype", type }, { "rover", "2:0#3:90" }, { "userparts", "{\"3\":4,\"12\":1}" } };
        // When leveldata is missing or the string "null", the level falls back to 7001.
        if (level != null)
            settings["leveldata"] = level;
        Gumbler.SetMatchSettings(settings, false, null);

        GumblerGameController.StartGumblerGame();
        Engine.Run(0.1f);

        GumblerTournamentData data = GumblerGameController.tournamentData;
        // The tournament type is matched without regard to case, as "PARTSPRESET" and
        // "partspreset" both show.
        Assert.Equal(expected, data.tournamentType);
        Assert.Equal("2:0#3:90", data.RoverConstruction);
        Assert.Equal(new Dictionary<int, int> { { 3, 4 }, { 12, 1 } }, data.UserParts);
        Assert.Equal(levelId, CoreData.CurrentLevel.levelID);
    }

    [Fact]
    public void OpenedMatch_WithPendingOldResult_ReportsItInstead()
    {
        Game.Fresh();
        Tournament.Platform();
        // A report made while offline is kept as pending.
        Gumbler.Offline = true;
        GumblerSDK.ReportMatchResultJson(new Dictionary<string, string> { { "scoreValue", "5" } });
        Gumbler.Offline = false;
        // The settings given here are ignored: the pending result is sent instead, no tournament
        // data is created, and the mode stays Moon.
        Gumbler.SetMatchSettings(new Dictionary<string, string> { { "tournamenttype", "roverpreset" } }, true, "$1");

        GumblerGameController.StartGumblerGame();
        Engine.Run(0.1f);

        Assert.Equal("5", Assert.Single(Gumbler.Results).Value["scoreValue"]);
        Assert.Null(GumblerGameController.tournamentData);
        Assert.Same(CoreData.GameModes.Moon, CoreData.gameMode);
    }

    [Fact]
    public void PlatformNotEnabled_RaisesEventAndOpensNoMatch()
    {
        Game.Fresh();
        Tournament.Platform();
        bool? heard = null;
        // Records the value the event passes, so null would mean the event never fired.
        Action<bool> listener = enabled => heard = enabled;
        GumblerSDK.isEnableEvent += listener;
        Gumbler.Enabled = false;
        Gumbler.SetMatchSettings(new Dictionary<string, string> { { "tournamenttype", "roverpreset" } }, false, null);

        GumblerGameController.StartGumblerGame();
        Engine.Run(0.1f);
        GumblerSDK.isEnableEvent -= listener;

        Assert.False(heard);
    }
}

/// <summary>
/// Exercises the GumblerGame mode: the part buttons, building the grid for each tournament type,
/// the start checks, the race buttons, replay, score reports and the end screens.
/// </summary>
public class TournamentModeTests
{
    /// <summary>
    /// A property rather than a field, because CurrentLevel is replaced by each test's match.
    /// </summary>
    private static CoreData.LevelData Level { get { return CoreData.CurrentLevel; } }
    private static readonly GameMode mode = CoreData.GameModes.GumblerGame;

    [Theory]
    [InlineData("partspreset")]
    [InlineData("roverpreset")]
    [InlineData(null)]
    public void InitPartBtn_OffersUserPartsOnlyForPartsPreset(string type)
    {
        Game.Fresh();
        // A null type opens no match at all, only the platform.
        if (type == null)
            Tournament.Platform();
        else
            Tournament.Open(type, parts: "{\"3\":2,\"5\":1}");
        GameModeManager manager = Tournament.Scene();

        Dictionary<PT, int> buttons = mode.InitPartBtn();

        // The user-part keys 3 and 5 are expected to come back as wheel_base and battery_base.
        // Without a parts preset there are no buttons.
        if (type == "partspreset")
            Assert.Equal(new Dictionary<PT, int> { { PT.wheel_base, 2 }, { PT.battery_base, 1 } }, buttons);
        else
            Assert.Null(buttons);
        Assert.Equal(type == "partspreset", manager.RoverMassIndicator.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public void InitConstructionZone_RoverPreset_BuildsPresetOrDailyMission2(bool empty, bool replayable)
    {
        Game.Fresh();
        // Ten "0:0" cells joined by "|": each cell is "type:rotation" and cell k starts at index
        // 4k.
        string row = string.Join("|", Array.ConvertAll(new string[10], _ => "0:0"));
        // Row 2 has cells 4 and 5 (indices 16 to 22) replaced by "2:0|5:90", and row 3 has cell 5
        // (indices 20 to 22) replaced by "3:0". Rows are joined by "#", giving cabin (2,4),
        // battery (2,5) at 90 degrees and wheel (3,5).
        string rover = string.Join("#", row, row, row.Remove(16, 7).Insert(16, "2:0|5:90"), row.Remove(20, 3).Insert(20, "3:0"), row);
        Tournament.Open("roverpreset", empty ? "" : rover, replayable: replayable);
        GameModeManager manager = Tournament.Scene();

        RoverDataModel model = Tournament.Init(manager);

        GameController controller = manager.GetComponent<GameController>();
        // Both buttons are expected to use the same first sprite id in this mode.
        Assert.Equal(new[] { 105, 105 }, new[] { controller.BtnPause.btnFirstSpriteID, controller.BtnMainMenu.btnFirstSpriteID });
        Assert.Equal(replayable, controller.BtnReset.gameObject.activeSelf);
        // The reset button and its price appear only for a replayable match.
        Assert.Equal(replayable ? "$2.00" : string.Empty, controller.RestartPriceMesh.text);
        Assert.Equal(PT.cabin, model.GetPartSlot(2, 4).CurrentPartType);
        // With an empty rover string, the expected layout puts the battery and the wheel at column
        // 3 instead.
        PartSlot battery = model.GetPartSlot(2, empty ? 3 : 5);
        Assert.Equal(PT.battery_base, battery.CurrentPartType);
        Assert.Equal(empty ? 0f : 90f, battery.GetRotatePosition);
        Assert.Equal(PT.wheel_base, model.GetPartSlot(3, empty ? 3 : 5).CurrentPartType);
    }

    [Theory]
    [InlineData(4, 10, true)]
    [InlineData(5, 9, true)]
    [InlineData(6, 11, false)]
    public void InitConstructionZone_RoverPresetReadsFiveRowsOfTen(int rows, int cells, bool throws)
    {
        Game.Fresh();
        string row = string.Join("|", Array.ConvertAll(new string[cells], _ => "3:0"));
        Tournament.Open("roverpreset", string.Join("#", Array.ConvertAll(new string[rows], _ => row)));
        GameModeManager manager = Tournament.Scene();

        Exception error = Record.Exception(() => Tournament.Init(manager));

        // Fewer than five rows or fewer than ten cells must fail with an index error. Extra rows
        // and cells, as in the 6 by 11 case, are ignored.
        Assert.Equal(throws, error is IndexOutOfRangeException || error is ArgumentOutOfRangeException);
        Assert.Equal(throws, error != null);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void InitConstructionZone_PartsPreset_RestoresSavedBuildUnlessCleared(bool paused)
    {
        Game.Fresh();
        Tournament.Open("partspreset", parts: "{\"3\":1,\"5\":1}");
        GameModeManager manager = Tournament.Scene();
        // Cabin at (1,4), battery at (1,3) rotated 90, and a third part at (2,2).
        Tournament.Save("2:1:4:0 5:1:3:90 3:2:2:0");
        Assert.False(CC.PreloadedRoverZoneGumblerIsClear);
        // Pausing is expected to drop the saved build, so only the cabin comes back, and that
        // restore goes through the update callback.
        if (paused)
            mode.Pause();
        List<PartSlot> updated = new List<PartSlot>();

        RoverDataModel model = Tournament.Init(manager, updated.Add);

        Vector3 centre = manager.BuildAreaUIView.GetComponent<BuildAreaUIView>().CenterOfMass;
        if (paused)
        {
            Assert.Equal(PT.cabin, Assert.Single(updated).CurrentPartType);
            Assert.Equal(PT.none, model.GetPartSlot(1, 3).CurrentPartType);
            Assert.Equal(0, model.GetCountOfUsedPart(PT.battery_base));
            Assert.Equal(new Vector3(4f, 2f, 0f), centre);
            return;
        }
        Assert.Empty(updated);
        Assert.Equal(PT.cabin, model.GetPartSlot(1, 4).CurrentPartType);
        PartSlot battery = model.GetPartSlot(1, 3);
        Assert.Equal(PT.battery_base, battery.CurrentPartType);
        // The rotated two-cell battery claims (0,3) as its only child slot.
        Assert.Same(model.GetPartSlot(0, 3), Assert.Single(battery.allChildSlots));
        Assert.Equal(new[] { 1, 1 }, new[] { model.GetCountOfUsedPart(PT.battery_base), model.GetCountOfUsedPart(PT.wheel_base) });
        // The centre of mass moves from (4,2,0) for the cabin alone to (3,1,0) with the whole
        // build.
        Assert.Equal(new Vector3(3f, 1f, 0f), centre);
    }

    /// <summary>
    /// One wheel and one battery are allowed. Each failing case breaks one rule: a battery is
    /// missing, the wheel is unused, the wheel faces the wrong way at (2,5), or the parts sit apart
    /// from the cabin at column 0.
    /// </summary>
    [Theory]
    [InlineData("partspreset", "2:2:4:0 5:2:2:0 3:3:2:0", null)]
    [InlineData("partspreset", "2:2:4:0 5:2:2:0 3:2:5:90", null)]
    [InlineData("partspreset", "2:2:4:0 3:3:4:0", "Attach an energy module")]
    [InlineData("partspreset", "2:2:4:0 5:2:2:0", "You must use all the available parts in your rover")]
    [InlineData("partspreset", "2:2:4:0 5:2:2:0 3:2:5:0", "You must connect all parts")]
    [InlineData("partspreset", "2:2:4:0 5:0:0:0 3:1:0:0", "You must connect all parts")]
    [InlineData("roverpreset", "2:2:4:0", null)]
    public void TryRunGame_ChecksEnergyAllPartsUsedAndConnections(string type, string build, string message)
    {
        Game.Fresh();
        Tournament.Open(type, parts: "{\"3\":1,\"5\":1}");
        GameModeManager manager = Tournament.Scene();
        Tournament.Save(build);
        Tournament.Init(manager);

        mode.TryRunGame();

        // A failed check keeps the game in the main menu instead of starting the race.
        Assert.Equal(message == null ? CoreData.GameState.startGame : CoreData.GameState.mainMenu, CoreData.gameState);
        // Without a message the bubble's text mesh is never created, so null stands for no
        // message.
        tk2dTextMesh booble = Game.Get<tk2dTextMesh>(manager.ContructorMessageBooble, "textMesh");
        Assert.Equal(message, booble == null ? null : booble.text);
        if (message == "Attach an energy module")
            Assert.Equal(PT.battery_base, manager.BuildAreaUIView.GetComponent<BuildAreaUIView>().ArrowPartType);
    }

    [Fact]
    public void RaceButtons_PauseMainMenuAndReset_ReachTheModeAndThePlatform()
    {
        Game.Fresh();
        Tournament.Open("roverpreset", replayable: true);
        GameController controller = Game.GameScene();
        Tournament.Save("3:3:4:0");
        mode.TryRunGame();
        Engine.Run(0.5f);

        // Pausing mid-race clears the saved build.
        LevelEndScene.Click(controller.BtnPause);
        Assert.True(CC.PreloadedRoverZoneGumblerIsClear);
        LevelEndScene.Click(controller.BtnMainMenu);
        Assert.Equal(CoreData.GameState.mainMenu, CoreData.gameState);
        // Leaving for the main menu reports an ongoing result and then a final one.
        Assert.Equal(new[] { Gumbler.KindOngoing, Gumbler.KindFinal }, Gumbler.Results.Select(r => r.Key));
        int gameLoads = Engine.LoadedScenes.Count(name => name == "Game");
        // Reset reports a replay and reloads "Game", which creates a new GameController.
        LevelEndScene.Click(controller.BtnReset);
        Engine.Run(0.2f);

        Assert.Equal(Gumbler.KindReplay, Gumbler.Results[2].Key);
        Assert.Equal(gameLoads + 1, Engine.LoadedScenes.Count(name => name == "Game"));
        Assert.NotSame(controller, GameController.Instance);
    }

    [Fact]
    public void ReplayAfterPause_RestoresOnlyTheBuildMadeAfterThePause()
    {
        Game.Fresh();
        Tournament.Open("partspreset", parts: "{\"3\":2,\"5\":1}", replayable: true);
        GameController controller = Game.GameScene();
        // These placements come before the pause, so they are expected to be lost.
        Place(PT.battery_base, 2, 3);
        Place(PT.wheel_base, 3, 3);
        LevelEndScene.Click(controller.BtnPause);

        controller = Game.GameScene();
        // After the pause the new scene holds only the default cabin.
        Assert.Equal("cabin@2,4", Build());
        Place(PT.battery_base, 2, 5);
        Place(PT.wheel_base, 3, 4);
        Place(PT.wheel_base, 3, 5);
        mode.TryRunGame();
        Engine.Run(0.5f);
        LevelEndScene.Click(controller.BtnReset);
        Engine.Run(0.2f);

        Assert.NotSame(controller, GameController.Instance);
        // The build made after the pause survives the reset and replay.
        Assert.Equal("cabin@2,4 battery_base@2,5 wheel_base@3,4 wheel_base@3,5", Build());
    }

    /// <summary>
    /// Reads the current scene's model each time, since a reload replaces GameMode.Instance.
    /// </summary>
    private static RoverDataModel Model
    {
        get { return GameMode.Instance.RoverDataModel.GetComponent<RoverDataModel>(); }
    }

    // The constructor's placing of a part in the game scene's grid.
    private static void Place(PT type, int row, int column)
    {
        // The true flag saves the slot into ConstructionZoneGumbler, as the host-scene test
        // checks. UsePart then counts the part against the allowance.
        Model.GetPartSlot(row, column).SetType(type, Model.GetPartSideConnectors(type), 0f, true);
        Model.UsePart(type);
    }

    // The game scene's grid as "type@row,column" for each placed part.
    private static string Build()
    {
        // Slots are listed in the grid's row-major order, which is the order the expected strings
        // use.
        return string.Join(" ", Model.ConstructionZone.Cast<PartSlot>().Where(slot => slot.CurrentPartType != PT.none)
            .Select(slot => slot.CurrentPartType + "@" + slot.PosI + "," + slot.PosJ));
    }

    [Fact]
    public void HostScene_ConstructorOffersThePartsBuildsTheGridAndSavesChangedSlots()
    {
        Game.Fresh();
        Tournament.Open("partspreset", parts: "{\"3\":2,\"5\":1}");
        Game.GameScene();
        GameModeManager manager = GameMode.Instance;
        RoverDataModel model = manager.RoverDataModel.GetComponent<RoverDataModel>();

        // The part allowance from the settings reaches the constructor's buttons.
        Assert.Equal(new Dictionary<PT, int> { { PT.wheel_base, 2 }, { PT.battery_base, 1 } }, manager.BuildAreaUIView.GetComponent<BuildAreaUIView>().PartButtons);
        Assert.Equal(PT.cabin, model.GetPartSlot(2, 4).CurrentPartType);
        Assert.Equal(PT.cabin, CC.ConstructionZoneGumbler[2, 4].ObjectType);
        // Setting a slot with the save flag copies it into the constructor's zone straight away.
        model.GetPartSlot(3, 4).SetType(PT.wheel_base, PartSlot.Sides.Top, 0f, true);
        Assert.Equal(PT.wheel_base, CC.ConstructionZoneGumbler[3, 4].ObjectType);

        mode.TryRunGame();
        Assert.Equal("Attach an energy module", Game.Get<tk2dTextMesh>(manager.ContructorMessageBooble, "textMesh").text);
    }

    [Theory]
    [InlineData(true, true, "250500")]
    [InlineData(true, false, "123456")]
    [InlineData(false, false, null)]
    public void FinishedOrAbandonedRun_ReportsScoreAndTimeInThousandths(bool started, bool finished, string score)
    {
        Game.Fresh();
        Tournament.Open("roverpreset");
        Tournament.Scene();
        // A finished run scores the level length in thousandths: 250.5 becomes "250500".
        Level.maxLevelLenght = 250.5f;
        if (started)
        {
            // Go: the rover preset starts at once and the race's controller starts the run.
            mode.TryRunGame();
            Engine.Step();
        }
        Engine.Run(1.5f);
        // An abandoned run scores its mileage instead: 123.4567 times 1000 is cut to "123456".
        Level.mileage = 123.4567f;

        if (finished)
        {
            mode.Finish();
            mode.SplashLevelEnded_Click();
        }
        else
            mode.ToMainMenu();

        Assert.True(CC.PreloadedRoverZoneGumblerIsClear);
        Assert.Equal(started ? 2 : 0, Gumbler.Results.Count);
        if (!started)
            return;
        Assert.Equal(Gumbler.KindOngoing, Gumbler.Results[0].Key);
        // The ongoing report sent at the start carries no time yet.
        Assert.Equal("0", Gumbler.Results[0].Value["timeValue"]);
        Assert.Equal(Gumbler.KindFinal, Gumbler.Results[1].Key);
        Assert.Equal(score, Gumbler.Results[1].Value["scoreValue"]);
        // About 1.5 seconds of race is reported as roughly 1500 thousandths.
        Assert.InRange(long.Parse(Gumbler.Results[1].Value["timeValue"]), 1490, 1510);
    }

    [Theory]
    [InlineData(true, true)]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public void Restart_ReportsAndReplaysOnlyAReplayableMatch(bool replayable, bool started)
    {
        Game.Fresh();
        Tournament.Open("roverpreset", replayable: replayable);
        Tournament.Scene();
        GumblerTournamentData first = GumblerGameController.tournamentData;
        if (started)
        {
            mode.StartGame();
            Engine.Run(0.5f);
        }
        // Mileage set before the restart decides the replay's score.
        Level.mileage = 40f;

        mode.Restart();
        Engine.Run(0.1f);

        // A started run adds its ongoing report, and a replayable match adds the replay report.
        Assert.Equal((replayable ? 1 : 0) + (started ? 1 : 0), Gumbler.Results.Count);
        // Only a replay resets the mileage and opens a new match with new tournament data.
        Assert.Equal(replayable ? 0f : 40f, Level.mileage);
        Assert.Equal(replayable, first != GumblerGameController.tournamentData);
        if (!replayable)
            return;
        Assert.Equal(Gumbler.KindReplay, Gumbler.Results.Last().Key);
        // 40 metres is reported as "40000".
        Assert.Equal("40000", Gumbler.Results.Last().Value["scoreValue"]);
        Assert.Equal(started, Gumbler.Results.Last().Value["timeValue"] != "0");
        // The build stays saved so the replay can restore it.
        Assert.False(CC.PreloadedRoverZoneGumblerIsClear);
    }

    [Fact]
    public void EndScreens_ShowTheRunsTime()
    {
        Game.Fresh();
        Tournament.Open("roverpreset");
        GameModeManager.EndLevelStruct end = Tournament.Scene().EndLevel;
        mode.StartGame();
        Engine.Run(1.5f);

        mode.SplashFinish_OnEnable();
        mode.SplashLevelEnd_OnEnable();

        // Only one time point is recorded, and it is about 1.5 seconds.
        double time = Assert.Single(Level.RealTimePoint);
        string text = "Time: " + TextFormatter.FormatTimeForStopwatcher(time);
        Assert.InRange(time, 1.49, 1.51);
        Assert.Equal(text, end.FinishBigTimeFrame.text);
        Assert.Equal(text, end.FailBigTimeFrame.text);
        Assert.False(end.FinishSmallTimeFrame.gameObject.activeSelf);
        // With the small time frame hidden, the record-time frame is expected at y = -7.1.
        Assert.Equal(-7.1f, end.FinishRecordTimeTr.localPosition.y);
    }

    [Theory]
    [InlineData("roverpreset")]
    [InlineData("partspreset")]
    public void ChallengeMissionOnEnable_ShowsTypesGroupAndSizesLock(string type)
    {
        Game.Fresh();
        Tournament.Open(type);
        GameModeManager manager = Tournament.Scene();
        // The lock collider is expected to cover the screen in world units: 1920 / 100 × 1 = 19.2
        // by 1080 / 100 × 1 = 10.8.
        CameraConfig.CameraZoomFactor = 1f;
        CameraConfig.ScreenWidth = 1920f;
        CameraConfig.ScreenHeight = 1080f;
        CameraConfig.PixelsPerMeter = 100f;

        mode.ChallengeMissionOnEnable();

        Assert.Equal(type == "roverpreset", manager.ChallengeMission.ObjectForGTournamentRover[0].activeSelf);
        Assert.Equal(type == "partspreset", manager.ChallengeMission.ObjectForGTournamentParts[0].activeSelf);
        Assert.Equal(new Vector3(19.2f, 10.8f, 1f), manager.ChallengeMission.LockConstructZoneCollider.size);
    }
}
