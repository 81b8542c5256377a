// Stand-in for the Gumbler tournament platform SDK: keeps whether the platform is enabled, opens a
// match from settings the host (or a test) gives it through the callbacks handed to it on start or
// install, and records every result reported to it. The platform is another app, so its callbacks
// arrive on a later frame. A final result reported while Offline stays pending as the old result.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class GumblerUserInfo
{
    private string userName = string.Empty;

    public void setUserName(string name)
    {
        userName = name ?? string.Empty;
    }

    public string getUserName()
    {
        return userName;
    }
}

public class GumblerReplaySettings
{
    private readonly string formattedCurrentStake;

    public GumblerReplaySettings(string formattedCurrentStake)
    {
        this.formattedCurrentStake = formattedCurrentStake ?? string.Empty;
    }

    public string getFormattedCurrentStake()
    {
        return formattedCurrentStake;
    }
}

/// <summary>
/// A match as the platform opens it. The parameterless one is an empty match: no settings, no
/// replay.
/// </summary>
public class GumblerMatch
{
    private readonly Dictionary<string, string> gameSettings;
    private readonly bool replayable;
    private readonly GumblerReplaySettings replaySettings;

    public GumblerMatch() : this(null, false, null)
    {
    }

    public GumblerMatch(Dictionary<string, string> gameSettings, bool replayable, string formattedStake)
    {
        this.gameSettings = new Dictionary<string, string>(gameSettings ?? new Dictionary<string, string>());
        this.replayable = replayable;
        replaySettings = new GumblerReplaySettings(formattedStake);
    }

    public bool getReplayable()
    {
        return replayable;
    }

    public GumblerReplaySettings getReplaySettings()
    {
        return replaySettings;
    }

    public Dictionary<string, string> getGameSettings()
    {
        return new Dictionary<string, string>(gameSettings);
    }
}

public class GumblerMatchResult
{
    public GumblerMatchResult(object data)
    {
    }
}

public class GumblerReportAndReplayResult
{
    private readonly bool replaying;

    public GumblerReportAndReplayResult(bool replaying)
    {
        this.replaying = replaying;
    }

    public bool getIsReplaying()
    {
        return replaying;
    }
}

public static class Gumbler
{
    public const string KindOngoing = "ongoing";
    public const string KindFinal = "final";
    public const string KindAutoLoss = "autoloss";
    public const string KindReplay = "replay";

    private static readonly List<KeyValuePair<string, Dictionary<string, string>>> results = new List<KeyValuePair<string, Dictionary<string, string>>>();
    private static readonly Queue<KeyValuePair<int, Action>> callbacks = new Queue<KeyValuePair<int, Action>>();
    private static GumblerCallbackRunner runner;

    private static Action<bool> isEnabledCallback;
    private static Action<GumblerMatch> openMatchCallback;
    private static Action<GumblerReportAndReplayResult> reportAndReplayCallback;
    private static GumblerMatch matchToOpen;
    private static GumblerMatch currentMatch;
    private static KeyValuePair<string, Dictionary<string, string>>? oldResult;

    /// <summary>
    /// Whether the platform is installed and enabled for this game. Without it, start-or-install
    /// asks for an install and opens no match.
    /// </summary>
    public static bool Enabled = true;

    public static bool DevelopmentMode = true;

    /// <summary>
    /// While set, results cannot reach the platform: a final one stays pending as the old result.
    /// </summary>
    public static bool Offline;

    public static bool InstallRequested { get; private set; }
    public static GumblerUserInfo UserInfo { get; private set; }
    public static Dictionary<string, string> StartSettings { get; private set; }
    public static string CustomLocale { get; private set; }
    public static string Campaign { get; private set; }

    /// <summary>
    /// Every result that reached the platform, in order, as (kind, data).
    /// </summary>
    public static IReadOnlyList<KeyValuePair<string, Dictionary<string, string>>> Results
    {
        get { return results; }
    }

    public static void Reset()
    {
        results.Clear();
        callbacks.Clear();
        isEnabledCallback = null;
        openMatchCallback = null;
        reportAndReplayCallback = null;
        matchToOpen = null;
        currentMatch = null;
        oldResult = null;
        Enabled = true;
        DevelopmentMode = true;
        Offline = false;
        InstallRequested = false;
        UserInfo = null;
        StartSettings = null;
        CustomLocale = null;
        Campaign = null;
    }

    /// <summary>
    /// The match the platform opens next: at once if the game has already started the platform,
    /// otherwise on start-or-install.
    /// </summary>
    public static void SetMatchSettings(Dictionary<string, string> settings, bool replayable, string formattedStake)
    {
        matchToOpen = new GumblerMatch(settings, replayable, formattedStake);
        OpenPendingMatch();
    }

    /// <summary>
    /// Reads {"settings":{...}, "replayable":true, "stake":"$1.00"}. A setting that is not a string
    /// (e.g. "leveldata":{"levelName":7003}) is kept as its JSON text.
    /// </summary>
    public static void LoadMatchFile(string path)
    {
        JObject root = JObject.Parse(File.ReadAllText(path));
        Dictionary<string, string> settings = new Dictionary<string, string>();
        JObject jsonSettings = root["settings"] as JObject;
        if (jsonSettings != null)
        {
            foreach (JProperty setting in jsonSettings.Properties())
            {
                settings[setting.Name] = setting.Value.Type == JTokenType.String ? (string)setting.Value : setting.Value.ToString(Formatting.None);
            }
        }
        SetMatchSettings(settings, root.Value<bool?>("replayable") ?? false, root.Value<string>("stake"));
    }

    public static bool getIsGumblerDevelopmentMode()
    {
        return DevelopmentMode;
    }

    public static bool isGumblerEnabled()
    {
        return Enabled;
    }

    public static void startOrInstallGumbler(GumblerUserInfo userInfo, Dictionary<string, string> gameSettings,
        Action<bool> isGumblerEnabledCallback, Action<GumblerMatch> openMatch, Action<GumblerReportAndReplayResult> reportAndReplayResult)
    {
        UserInfo = userInfo;
        StartSettings = gameSettings;
        isEnabledCallback = isGumblerEnabledCallback;
        openMatchCallback = openMatch;
        reportAndReplayCallback = reportAndReplayResult;
        bool enabled = Enabled;
        Post(() => isEnabledCallback?.Invoke(enabled));
        if (!enabled)
        {
            InstallRequested = true;
            Debug.Log("Gumbler.startOrInstallGumbler : platform not enabled, install requested");
            return;
        }
        OpenPendingMatch();
    }

    /// <summary>
    /// True while the game runs a match the platform opened.
    /// </summary>
    public static bool isGumblerGame()
    {
        return currentMatch != null;
    }

    public static GumblerMatch getMatch()
    {
        return currentMatch ?? new GumblerMatch();
    }

    public static void reportMatchResult(long scoreValue, string scoreString)
    {
        reportMatchResultJson(ScoreResult(scoreValue, scoreString));
    }

    public static void reportMatchResultJson(Dictionary<string, string> result)
    {
        Report(KindFinal, result);
    }

    public static void reportOngoingMatchResult(long scoreValue, string scoreString, string gameStateString)
    {
        Dictionary<string, string> result = ScoreResult(scoreValue, scoreString);
        result["gameState"] = gameStateString;
        reportOngoingMatchResultJson(result);
    }

    /// <summary>
    /// An ongoing result that cannot reach the platform is dropped; a later one replaces it anyway.
    /// </summary>
    public static void reportOngoingMatchResultJson(Dictionary<string, string> result)
    {
        if (!Offline)
        {
            Report(KindOngoing, result);
        }
    }

    public static void reportMatchResultAutoLoss(string reason)
    {
        Report(KindAutoLoss, ReasonResult(reason));
    }

    public static void reportMatchResultJsonAndReplay(Dictionary<string, string> result)
    {
        ReportAndReplay(result);
    }

    public static void reportMatchResultAutoLossAndReplay(string reason)
    {
        ReportAndReplay(ReasonResult(reason));
    }

    public static bool hasOldMatchResult()
    {
        return oldResult.HasValue;
    }

    public static GumblerMatchResult getOldMatchResult()
    {
        return new GumblerMatchResult(oldResult.HasValue ? oldResult.Value.Value : null);
    }

    public static void reportOldMatchResult()
    {
        if (oldResult.HasValue && !Offline)
        {
            results.Add(oldResult.Value);
            oldResult = null;
        }
    }

    public static void sendEvent(string eventName)
    {
        Debug.Log("Gumbler.sendEvent : " + eventName);
    }

    public static void setCustomLocale(string customLocale)
    {
        CustomLocale = customLocale;
    }

    public static void setCampaign(string campaign)
    {
        Campaign = campaign;
    }

    /// <summary>
    /// Delivers the callbacks posted on earlier frames, in order.
    /// </summary>
    internal static void DeliverCallbacks()
    {
        while (callbacks.Count > 0 && callbacks.Peek().Key < Time.frameCount)
        {
            callbacks.Dequeue().Value();
        }
    }

    private static void OpenPendingMatch()
    {
        if (matchToOpen == null || openMatchCallback == null || !Enabled)
        {
            return;
        }
        GumblerMatch match = matchToOpen;
        matchToOpen = null;
        currentMatch = match;
        Post(() => openMatchCallback?.Invoke(match));
    }

    /// <summary>
    /// The result is recorded; a replayable match is then opened again with the same settings.
    /// </summary>
    private static void ReportAndReplay(Dictionary<string, string> result)
    {
        if (!Report(KindReplay, result))
        {
            return;
        }
        bool replaying = currentMatch != null && currentMatch.getReplayable();
        Post(() => reportAndReplayCallback?.Invoke(new GumblerReportAndReplayResult(replaying)));
        if (replaying)
        {
            matchToOpen = new GumblerMatch(currentMatch.getGameSettings(), true, currentMatch.getReplaySettings().getFormattedCurrentStake());
            OpenPendingMatch();
        }
    }

    private static bool Report(string kind, Dictionary<string, string> result)
    {
        if (Offline)
        {
            oldResult = Entry(kind, result);
            Debug.Log("Gumbler.Report : offline, " + kind + " result kept pending");
            return false;
        }
        results.Add(Entry(kind, result));
        Debug.Log("Gumbler.Report : " + kind + " result " + Newtonsoft.Json.JsonConvert.SerializeObject(result));
        return true;
    }

    private static KeyValuePair<string, Dictionary<string, string>> Entry(string kind, Dictionary<string, string> result)
    {
        return new KeyValuePair<string, Dictionary<string, string>>(kind, new Dictionary<string, string>(result ?? new Dictionary<string, string>()));
    }

    private static Dictionary<string, string> ScoreResult(long scoreValue, string scoreString)
    {
        return new Dictionary<string, string> { { "scoreValue", scoreValue.ToString() }, { "scoreString", scoreString } };
    }

    private static Dictionary<string, string> ReasonResult(string reason)
    {
        return new Dictionary<string, string> { { "reason", reason } };
    }

    private static void Post(Action callback)
    {
        callbacks.Enqueue(new KeyValuePair<int, Action>(Time.frameCount, callback));
        if (runner == null)
        {
            GameObject go = new GameObject("[Gumbler]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<GumblerCallbackRunner>();
        }
    }
}

internal sealed class GumblerCallbackRunner : MonoBehaviour
{
    private void Update()
    {
        Gumbler.DeliverCallbacks();
    }
}
