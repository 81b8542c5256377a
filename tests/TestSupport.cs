using System;
using System.Collections;
using System.IO;
using TORVATIA;
using UnityEngine;
using Xunit;

// Unity's state is global, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What every test starts from: a fresh engine, an empty data folder, the stand-ins reset and
/// the game's static state back to a new start. Also plays the inspector's part.
/// </summary>
public static class Game
{
    public static string Fresh()
    {
        string dir = Path.Combine(Path.GetTempPath(), "rover-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Engine.Reset();
        Engine.PersistentDataPath = dir;
        AppLovin.Reset();
        MRGS.MRGService.Reset();
        Gumbler.Reset();
        foreach (string name in new[] { "alarmsEnd", "stopwatchStarts", "timers" })
        {
            ((IDictionary)Static(typeof(GlobalTimeCounter), name)).Clear();
        }
        CoreData.gameState = CoreData.GameState.mainMenu;
        CoreData.gameMode = CoreData.GameModes.Moon;
        CoreData.CurrentLevel = new CoreData.LevelData();
        return dir;
    }

    public static void Set(object target, string field, object value)
    {
        Program.Set(target, field, value);
    }

    public static T Get<T>(object target, string field)
    {
        return Program.Get<T>(target, field);
    }

    public static object Static(Type type, string field)
    {
        return Program.Field(type, field).GetValue(null);
    }

    /// <summary>
    /// A component on an inactive object, so that its fields can be set before Awake runs;
    /// SetActive(true) on its gameObject starts it.
    /// </summary>
    public static T Inactive<T>(string name = null) where T : Component
    {
        GameObject go = new GameObject(name ?? typeof(T).Name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// The host's game scene with its level, loaded as the game loads it; its race controller.
    /// </summary>
    public static GameController GameScene()
    {
        Program.RegisterScenes();
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(SceneSwitcher.Scene.Game.ToString());
        Engine.Run(0.1f);
        return GameController.Instance;
    }

    public static T Prefab<T>() where T : Component
    {
        return Program.Prefab<T>();
    }
}
