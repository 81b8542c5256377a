// The start: plays Unity's part for the game's scripts. It builds the loader's objects with the
// fields the inspector would set, registers the level scenes, opens the game scene for the mode
// and level named on the command line, runs the frame loop and quits.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Amazon;
using AWSSDK.AWSKinesisFirehose;
using RC.CarElement;
using RC.DataItem;
using TORVATIA;
using TORVATIA.GumblerGame;
using TORVATIA.Level;
using TORVATIA.RoverPart;
using TORVATIA.SDK;
using TORVATIA.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    private const float FRAME_TIME = 0.02f;
    private const string USAGE = "usage: host <dev|daily|tournament> <levelId> [--seconds N] [--data DIR] [--match FILE] [--end STATE]";

    public static int Main(string[] args)
    {
        if (args.Length < 2 || Array.IndexOf(new[] { "dev", "daily", "tournament" }, args[0]) < 0)
        {
            Console.Error.WriteLine(USAGE);
            return 2;
        }
        string mode = args[0];
        int levelId = int.Parse(args[1]);
        float seconds = float.Parse(Option(args, "--seconds", "8"), System.Globalization.CultureInfo.InvariantCulture);
        Engine.PersistentDataPath = Path.GetFullPath(Option(args, "--data", Path.Combine(Path.GetTempPath(), "rover-host")));
        Directory.CreateDirectory(Engine.PersistentDataPath);
        string match = Option(args, "--match", null);
        string end = Option(args, "--end", null);
        if (mode == "tournament" && match == null)
        {
            Console.Error.WriteLine("tournament needs --match FILE (the platform match's settings)");
            return 2;
        }

        using (NtpResponder ntpResponder = NtpResponder.Start())
        {
            Engine.Reset();
            RegisterScenes();
            StartLoader(ntpResponder.Port);

            if (mode == "tournament")
            {
                Gumbler.LoadMatchFile(match);
                GumblerGameController.StartGumblerGame();
            }
            else
            {
                CoreData.gameMode = mode == "dev" ? (GameMode)CoreData.GameModes.Dev : CoreData.GameModes.DailyChallenges;
                // The challenge on is the one of the level named on the command line.
                PlayerPrefs.SetInt("DailyChallengeIndex", levelId - 1);
                RC2.RC2Utill.SetCurrentLevelByMissionId(levelId, null);
                SceneManager.LoadSceneAsync(SceneSwitcher.Scene.Game.ToString());
            }

            // Unity's frames come at real time, so the NTP reply and the ad loader's cooldown
            // arrive within the run as they would in the game.
            // With --end the player presses go at 20% of the time, the run ends as the race
            // would (finish, fuelEmpty, pilotDown, ...) at 40%, and the player taps the level-end
            // screen at 90%, all only when go started the run.
            for (float time = 0f; time < seconds; time += FRAME_TIME)
            {
                if (end != null && time < seconds * 0.2f && time + FRAME_TIME >= seconds * 0.2f)
                {
                    CoreData.gameMode.TryRunGame();
                    if (CoreData.gameState != CoreData.GameState.startGame)
                    {
                        Debug.Log("Host : go was refused, so the run does not start and no end is played");
                        end = null;
                    }
                }
                if (end != null && time < seconds * 0.4f && time + FRAME_TIME >= seconds * 0.4f)
                {
                    CoreData.gameState = (CoreData.GameState)Enum.Parse(typeof(CoreData.GameState), end);
                }
                if (end != null && time < seconds * 0.9f && time + FRAME_TIME >= seconds * 0.9f)
                {
                    TapLevelEndScreen();
                }
                Engine.Step(FRAME_TIME);
                System.Threading.Thread.Sleep((int)(FRAME_TIME * 1000));
            }
            Debug.Log("Host : level " + CoreData.CurrentLevel.levelID + " gravity " + Physics2D.gravity.y + " NTP date " + (NTP.IsOk ? NTP.Instance.DateNow.ToString("O") : "none"));
            ShowGameScene();
            Engine.SendApplicationQuit();
            Engine.Step();
            foreach (string file in Directory.GetFiles(Engine.PersistentDataPath, "*", SearchOption.AllDirectories))
            {
                Console.WriteLine("Host : file " + file + " (" + new FileInfo(file).Length + " bytes)");
            }
        }
        return 0;
    }

    private static string Option(string[] args, string name, string fallback)
    {
        int index = Array.IndexOf(args, name);
        return index >= 0 && index + 1 < args.Length ? args[index + 1] : fallback;
    }

    /// <summary>
    /// The inspector's part: sets a serialized field, private or not, on a component.
    /// </summary>
    public static void Set(object target, string field, object value)
    {
        Field(target.GetType(), field).SetValue(target, value);
    }

    /// <summary>
    /// Reads a field as the inspector shows it, private or not.
    /// </summary>
    public static T Get<T>(object target, string field)
    {
        return (T)Field(target.GetType(), field).GetValue(target);
    }

    /// <summary>
    /// The field of that name on the type or its bases, instance or static, public or not.
    /// </summary>
    public static FieldInfo Field(Type type, string field)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo info = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null)
            {
                return info;
            }
        }
        throw new ArgumentException(type.Name + " has no field " + field);
    }

    public static T Prefab<T>() where T : Component
    {
        return Engine.CreatePrefab(typeof(T).Name).AddComponent<T>();
    }

    private static void StartLoader(int ntpPort)
    {
        var adMediation = Prefab<TORVATIA.SDK.AdNetwork.MobMediationManager>();
        Set(adMediation, "applovinManager", Prefab<AppLovinManager>());
        Set(adMediation, "unityADSManager", Prefab<UnityADSManager>());
        Set(adMediation, "supersonicManager", Prefab<SupersonicManager>());

        GameObject loader = new GameObject("Loader");
        loader.SetActive(false);
        var appLovinSDK = loader.AddComponent<AppLovinSDK>();
        Set(appLovinSDK, "appLovinManager", Prefab<AppLovinManager>());
        var unityADSSDK = loader.AddComponent<UnityADSSDK>();
        Set(unityADSSDK, "unityADSManager", Prefab<UnityADSManager>());
        var levelEndMediation = Prefab<TORVATIA.SDK.MobMediationManager>();
        Set(levelEndMediation, "applovinSDK", appLovinSDK);
        Set(levelEndMediation, "unityADSSDK", unityADSSDK);
        var mobMediationSDK = loader.AddComponent<MobMediationSDK>();
        Set(mobMediationSDK, "mobMediationManager", adMediation);
        Set(mobMediationSDK, "levelEndMediationManager", levelEndMediation);
        var gumblerSDK = loader.AddComponent<GumblerSDK>();
        Set(gumblerSDK, "gumblerManager", Prefab<GumblerManager>());
        var mrgsSDK = loader.AddComponent<MRGSSDK>();
        Set(mrgsSDK, "manager", Prefab<MRGSManager>());
        NTP ntp = loader.AddComponent<NTP>();
        Set(ntp, "ntpServer", "127.0.0.1");
        Set(ntp, "ntpPort", ntpPort);
        loader.AddComponent<GlobalTimeCounter>();
        loader.AddComponent<GameLoaderController>();
        loader.AddComponent<GumblerGameController>();
        loader.SetActive(true);
        UnityEngine.Object.DontDestroyOnLoad(loader);

        AwsKinesisFirehose.Create(new AwsKinesisConfig
        {
            GameObjectName = "AwsKinesisFirehose",
            DeviceId = "host-device",
            SessionId = Guid.NewGuid().ToString("N"),
            StreamName = "YOUR_FIREHOSE_STREAM",
            AccessKeyId = "YOUR_AWS_ACCESS_KEY_ID",
            SecretAccessKey = "YOUR_AWS_SECRET_ACCESS_KEY",
            Region = RegionEndpoint.USEast1,
            LogLevels = new[] { LogType.Log, LogType.Warning, LogType.Error, LogType.Exception },
            WriteLocalLogs = true,
            WriteKinesisLogs = true,
        });

        foreach (BaseSDK sdk in new BaseSDK[] { mobMediationSDK, appLovinSDK, unityADSSDK, gumblerSDK, mrgsSDK })
        {
            sdk.Init();
        }
        GameCenterSDK.SignIn("host-player", "Host Player");
        NTP.RequestDate();
    }

    private static void TapLevelEndScreen()
    {
        foreach (SplashLevelEnded screen in new SplashLevelEnded[] { UnityEngine.Object.FindObjectOfType<SplashFinish>(), UnityEngine.Object.FindObjectOfType<SplashLevelEnd>() })
        {
            if (screen != null)
            {
                ShowTexts(screen.transform);
                Debug.Log("Host : tap on " + screen.name);
                if (!Get<bool>(screen, "buttonIsActive"))
                {
                    Debug.LogWarning("Host : " + screen.name + " still plays its intro and takes no click: give a longer --seconds");
                }
                Get<tk2dUIItem>(screen, "screenItem").SimulateClick();
            }
        }
    }

    /// <summary>
    /// What the game scene shows at the end: the texts of the mode's panel and the race's
    /// controls, the level-end screen open, and the rover's grid as "type:rotation" cells.
    /// </summary>
    private static void ShowGameScene()
    {
        GameModeManager manager = GameMode.Instance;
        if (manager == null)
        {
            return;
        }
        ShowTexts(manager.transform);
        SplashLevelEnded open = UnityEngine.Object.FindObjectOfType<SplashLevelEnded>();
        Debug.Log("Host : level-end screen open: " + (open == null ? "none" : open.name));
        foreach (Component message in new Component[] { MessageBox.instance, NoDailyLivesMessage.instance })
        {
            Debug.Log("Host : " + message.name + " window " + (Get<GameObject>(message, "window").activeSelf ? "shown" : "hidden"));
        }
        List<string> rows = new List<string>();
        PartSlot[,] grid = manager.RoverDataModel.GetComponent<RoverDataModel>().ConstructionZone;
        for (int i = 0; i < RoverDataModel.ROWS; i++)
        {
            List<string> cells = new List<string>();
            for (int j = 0; j < RoverDataModel.COLUMNS; j++)
            {
                cells.Add(grid[i, j] == null ? "0:0" : (int)grid[i, j].CurrentPartType + ":" + grid[i, j].GetRotatePosition);
            }
            rows.Add(string.Join("|", cells));
        }
        Debug.Log("Host : rover grid " + string.Join("#", rows));
    }

    /// <summary>
    /// Logs each text shown under the object: active, and not empty.
    /// </summary>
    private static void ShowTexts(Transform parent)
    {
        foreach (Transform child in parent)
        {
            if (!child.gameObject.activeInHierarchy)
            {
                continue;
            }
            tk2dTextMesh mesh = child.GetComponent<tk2dTextMesh>();
            ShadowTextMesh shadowMesh = child.GetComponent<ShadowTextMesh>();
            string text = mesh != null ? mesh.text : shadowMesh != null ? shadowMesh.text : string.Empty;
            if (text.Length > 0)
            {
                Debug.Log("Host : " + parent.root.name + " shows " + child.name + " \"" + text + "\"");
            }
            ShowTexts(child);
        }
    }

    /// <summary>
    /// A level-end screen as the scene holds it: every element it refers to is an object of its
    /// own under the screen, and the finish screen's hint is where the finish configuration's
    /// hint is written. Inactive until the game controller opens it.
    /// </summary>
    public static T Screen<T>(SplashLevelEnded.SplashName name) where T : SplashLevelEnded
    {
        GameObject go = new GameObject(name.ToString());
        go.SetActive(false);
        T screen = go.AddComponent<T>();
        LevelEndedUIElements ui = new LevelEndedUIElements();
        Fill(ui, go.transform);
        Fill(screen, go.transform);
        Set(screen, "UiElements", ui);
        Set(screen, "splashName", name);
        if (screen is SplashFinish)
        {
            Set(screen, "finishHintMesh", Get<tk2dTextMesh>(screen, "completeHint"));
        }
        return screen;
    }

    /// <summary>
    /// Gives each object field the inspector has not set yet an object of its own under the
    /// parent.
    /// </summary>
    private static void Fill(object target, Transform parent)
    {
        for (Type type = target.GetType(); type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                bool isObject = typeof(Component).IsAssignableFrom(field.FieldType) || field.FieldType == typeof(GameObject);
                if (!isObject || field.FieldType == typeof(MonoBehaviour) || field.GetValue(target) != null)
                {
                    continue;
                }
                GameObject element = new GameObject(field.Name);
                element.transform.SetParent(parent, false);
                object value = field.FieldType == typeof(GameObject) ? element
                    : field.FieldType == typeof(Transform) ? element.transform
                    : (object)element.AddComponent(field.FieldType);
                field.SetValue(target, value);
            }
        }
    }

    /// <summary>
    /// A message object of the scene: active, so that its Awake sets its instance, with its
    /// window an inactive object under it that holds the rest of its elements.
    /// </summary>
    private static void Message<T>(Transform parent) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.transform.SetParent(parent, false);
        T message = go.AddComponent<T>();
        GameObject window = new GameObject("window");
        window.transform.SetParent(go.transform, false);
        window.SetActive(false);
        Set(message, "window", window);
        Fill(message, window.transform);
    }

    /// <summary>
    /// The game scene: the game mode objects with the mode's panel (its object groups empty), the
    /// constructor and its messages, the message box and the no-lives message, the race's
    /// controller with its buttons, a blank prefab of each part and the two level-end screens,
    /// and the level loader. The time rows the tournament fills are the screens' own.
    /// </summary>
    public static GameModeManager GameScene()
    {
        GameObject game = new GameObject("GameModeManager");
        game.SetActive(false);
        GameModeManager manager = game.AddComponent<GameModeManager>();
        Fill(manager, game.transform);
        manager.RoverDataModel.AddComponent<RoverDataModel>();
        manager.BuildAreaUIView.AddComponent<BuildAreaUIView>();
        GameObject[] none = new GameObject[0];
        object mission = new GameModeManager.ChallengeMissionStruct
        {
            ObjectForTurnOff = none, ObjectForSpecialEvent = none, ObjectForTournament = none, ObjectForDaily = none,
            ObjectForComets = none, ObjectForAsteroids = none, ObjectForGTournamentRover = none, ObjectForGTournamentParts = none,
        };
        Fill(mission, game.transform);
        manager.ChallengeMission = (GameModeManager.ChallengeMissionStruct)mission;
        Message<MessageBox>(game.transform);
        Message<NoDailyLivesMessage>(game.transform);

        SplashFinish finish = Screen<SplashFinish>(SplashLevelEnded.SplashName.SplashFinish);
        SplashLevelEnd fail = Screen<SplashLevelEnd>(SplashLevelEnded.SplashName.SplashLevelEnd);
        object endLevel = new GameModeManager.EndLevelStruct
        {
            FinishNewTimeRecord = Get<tk2dSprite>(finish, "newTimeRecord"),
            FinishBigTimeFrame = Get<ShadowTextMesh>(finish, "bigTimeFrame"),
            FinishSmallTimeFrame = Get<ShadowTextMesh>(finish, "smallTimeFrame"),
            FinishRecordTimeTr = Get<Transform>(finish, "recordTimeTr"),
            FinishCompleteHint = Get<tk2dTextMesh>(finish, "completeHint"),
            FailRecordTimeTr = Get<Transform>(fail, "recordTimeTr"),
        };
        Fill(endLevel, fail.transform);
        manager.EndLevel = (GameModeManager.EndLevelStruct)endLevel;

        GameController controller = game.AddComponent<GameController>();
        Set(controller, "splashFinish", finish);
        Set(controller, "splashLevelEnd", fail);
        Set(controller, "rover", new GameObject("Rover").transform);
        Fill(controller, game.transform);
        foreach (List<CoreDataShop.PartType> types in GamePartData.AllParts.Values)
        {
            foreach (CoreDataShop.PartType type in types)
            {
                Part part = Engine.CreatePrefab(type.ToString()).AddComponent<Part>();
                part.Info.Type = type;
                controller.partManager.PartPrefabs.Add(part);
            }
        }
        LevelManager levelManager = game.AddComponent<LevelManager>();
        Set(levelManager, "bgLoader", game.AddComponent<BackgroundLoader>());
        game.SetActive(true);
        return manager;
    }

    /// <summary>
    /// The game scene and the level scenes, each with its LevelInitial and LevelConfig.
    /// </summary>
    public static void RegisterScenes()
    {
        Engine.RegisterScene(SceneSwitcher.Scene.Game.ToString(), () => GameScene());
        for (int id = 1; id <= 28; id++)
        {
            RegisterLevelScene("Day_" + id);
        }
        for (int n = 1; n <= 9; n++)
        {
            RegisterLevelScene("GTournament_" + n);
        }
    }

    private static void RegisterLevelScene(string name)
    {
        Engine.RegisterScene(name, () =>
        {
            GameObject level = new GameObject(name);
            level.SetActive(false);
            LevelConfig config = level.AddComponent<LevelConfig>();
            config.LevelTopPosition = 40f;
            config.LevelBottomPosition = -20f;
            Set(level.AddComponent<LevelInitial>(), "config", config);
            level.SetActive(true);
        });
    }
}
