// The start: plays Unity's part for the game's scripts. It builds the loader's objects with the
// fields the inspector would set, registers the level scenes, opens the game scene for the mode
// and level named on the command line, runs the frame loop and quits.
using System;
using System.IO;
using System.Reflection;
using Amazon;
using AWSSDK.AWSKinesisFirehose;
using RC.DataItem;
using TORVATIA;
using TORVATIA.GumblerGame;
using TORVATIA.Level;
using TORVATIA.SDK;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    private const string USAGE = "usage: host <dev|daily|tournament> <levelId> [--seconds N] [--data DIR] [--match FILE]";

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

            Engine.Run(seconds);
            Debug.Log("Host : level " + CoreData.CurrentLevel.levelID + " gravity " + Physics2D.gravity.y + " NTP date " + (NTP.IsOk ? NTP.Instance.DateNow.ToString("O") : "none"));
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
    private static void Set(object target, string field, object value)
    {
        Type type = target.GetType();
        FieldInfo info = null;
        while (info == null && type != null)
        {
            info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            type = type.BaseType;
        }
        info.SetValue(target, value);
    }

    private static T Prefab<T>() where T : Component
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

    /// <summary>
    /// The game scene (game mode objects and the level loader) and the level scenes, each with
    /// its LevelInitial and LevelConfig.
    /// </summary>
    private static void RegisterScenes()
    {
        Engine.RegisterScene(SceneSwitcher.Scene.Game.ToString(), () =>
        {
            GameObject game = new GameObject("GameModeManager");
            game.SetActive(false);
            GameModeManager manager = game.AddComponent<GameModeManager>();
            manager.RoverMassIndicator = new GameObject("RoverMassIndicator").AddComponent<UIProgressBar>();
            manager.ChallengeMission = new GameModeManager.ChallengeMissionStruct();
            LevelManager levelManager = game.AddComponent<LevelManager>();
            Set(levelManager, "bgLoader", game.AddComponent<BackgroundLoader>());
            game.SetActive(true);
        });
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
