/*
 * Tests for the MRGS manager, the NTP time client and the Kinesis Firehose log shipper. Services
 * sets private statics by reflection, collects log messages from any thread, and waits for
 * background work by stepping frames in real time. The NTP tests run their own UDP server on
 * loopback in a background thread and control each reply. The Firehose tests read the delivery
 * folder, the persistent data path and the FirehoseQueue.dat file to see what was sent and what
 * was kept.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Amazon;
using Amazon.KinesisFirehose;
using AWSSDK.AWSKinesisFirehose;
using MRGS;
using Newtonsoft.Json.Linq;
using TORVATIA;
using TORVATIA.SDK;
using UnityEngine;
using Xunit;

internal static class Services
{
    public static void SetStatic(Type type, string field, object value)
    {
        // Public and non-public static fields are both reachable; the null target selects the
        // static field.
        type.GetField(field, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);
    }

    /// <summary>
    /// Steps frames in real time until the condition holds, for work done on other threads.
    /// </summary>
    public static void WaitFor(Func<bool> condition, double seconds = 10)
    {
        // Each round checks the condition, advances one frame and sleeps 5 ms, until the condition
        // holds or the time runs out. The final Assert then fails with "timed out".
        Stopwatch stopwatch = Stopwatch.StartNew();
        while (!condition() && stopwatch.Elapsed.TotalSeconds < seconds)
        {
            Engine.Step();
            Thread.Sleep(5);
        }
        Assert.True(condition(), "timed out");
    }

    public static List<string> CaptureLog()
    {
        List<string> messages = new List<string>();
        // The threaded event also receives messages logged from worker threads. The lock keeps
        // concurrent additions from corrupting the list.
        Application.logMessageReceivedThreaded += (message, trace, type) =>
        {
            lock (messages)
            {
                messages.Add(message);
            }
        };
        return messages;
    }
}

public class MRGSTests
{
    /// <summary>
    /// Clearing instanceCache and ConnectWasSuccess lets every test start with no manager and no
    /// Game Center result.
    /// </summary>
    private static void ResetManager(string gameCenterId)
    {
        Services.SetStatic(typeof(MRGSManager), "instanceCache", null);
        Services.SetStatic(typeof(GameCenterSDK), "ConnectWasSuccess", null);
        CoreDataSync.service_GCUserID = gameCenterId;
    }

    [Fact]
    public void InitStartsOnceAuthorizesOnConnectAndFollowsFocus()
    {
        Game.Fresh();
        ResetManager(string.Empty);
        // applicationActive is set to 1 before the counter is created, so the app counts as active
        // when the focus events arrive.
        Services.SetStatic(typeof(GlobalTimeCounter), "applicationActive", 1);
        new GameObject("Counter").AddComponent<GlobalTimeCounter>();
        List<string> log = Services.CaptureLog();
        MRGSManager prefab = Game.Prefab<MRGSManager>();
        for (int i = 0; i < 2; i++)
        {
            MRGSSDK sdk = Game.Inactive<MRGSSDK>();
            Game.Set(sdk, "manager", prefab);
            sdk.gameObject.SetActive(true);
            sdk.Init();
        }

        Assert.True(MRGSManager.WasInit);
        Assert.NotSame(prefab, MRGSManager.Instance);
        Assert.Single(log, m => m.StartsWith("MRGService.init"));
        Assert.Equal("YOUR_MRGS_GAME_ID", MRGService.getInstance().AppId);
        Assert.Null(MRGSUsers.getInstance().AuthorizedUserId);

        GameCenterSDK.SignIn("gc-1", "Player");
        Assert.Equal("gc-1", MRGSUsers.getInstance().AuthorizedUserId);

        Engine.SendApplicationFocus(false);
        Assert.False(MRGService.getInstance().IsStarted);
        Engine.SendApplicationFocus(true);
        Assert.True(MRGService.getInstance().IsStarted);
    }

    [Fact]
    public void PaymentInfoIsStoreKitShapedJson()
    {
        Game.Fresh();
        ResetManager("gc-1");
        MRGSManager.Init(Game.Prefab<MRGSManager>());

        MRGSManager.Instance.SendPaymentInfo("coins_1", "tx-9", "receipt-data", "Coins", "A few coins", 0.99, "USD");

        KeyValuePair<string, string> payment = Assert.Single(MRGSBank.getInstance().Payments);
        JObject product = JObject.Parse(payment.Key);
        JObject transaction = JObject.Parse(payment.Value);
        Assert.Equal("coins_1", (string)product["productIdentifier"]);
        Assert.Equal(0.99, (double)product["price"]);
        Assert.Equal("USD", (string)product["priceLocale"]);
        Assert.Equal("Coins", (string)product["localizedTitle"]);
        Assert.Equal("tx-9", (string)transaction["transactionIdentifier"]);
        Assert.Equal("receipt-data", (string)transaction["transactionReceipt"]);
        Assert.Equal("receipt-data", (string)transaction["payment"]["requestData"]);
        Assert.Equal(1, (int)transaction["payment"]["quantity"]);
        Assert.Equal("coins_1", (string)transaction["payment"]["productIdentifier"]);
        double now = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        Assert.InRange((double)transaction["transactionDate"], now - 60, now + 1);
    }

    [Theory]
    [InlineData("", 1)]
    [InlineData("other,another", 1)]
    [InlineData("other,player", 0)]
    public void RegistersThePlayerOnceUnlessStoredAndAuthorizes(string stored, int registrations)
    {
        Game.Fresh();
        ResetManager("player");
        // The service is initialized before the stored ids are registered.
        MRGService.getInstance().init(null, "game", "key");
        foreach (string id in stored.Split(',', StringSplitOptions.RemoveEmptyEntries))
        {
            MRGSUsers.getInstance().registerUserWithId(id);
        }
        List<string> log = Services.CaptureLog();

        MRGSManager.Init(Game.Prefab<MRGSManager>());

        Assert.Equal(registrations, log.Count(m => m.StartsWith("MRGSManager register user: [player]")));
        Assert.Equal("player", MRGSUsers.getInstance().AuthorizedUserId);
    }
}

public class NTPTests
{
    /// <summary>
    /// The client points at loopback on the given port and starts when its object is activated.
    /// </summary>
    private static NTP StartNtp(int port)
    {
        NTP ntp = Game.Inactive<NTP>();
        Game.Set(ntp, "ntpServer", "127.0.0.1");
        Game.Set(ntp, "ntpPort", port);
        ntp.gameObject.SetActive(true);
        return ntp;
    }

    /// <summary>
    /// A server of the test's own: the first reply is the bad one given, later ones are good
    /// unless alwaysBad. Returns the times the requests arrived.
    /// </summary>
    private static List<DateTime> Serve(UdpClient server, Func<byte[], byte[]> bad, bool alwaysBad)
    {
        // Each arrival is timestamped under the lock, and the lock is kept while the reply is
        // chosen. The first reply and, with alwaysBad, every reply come from bad; the rest are
        // valid replies built by NtpResponder. Receive throws once the test disposes the client,
        // which ends the thread.
        List<DateTime> arrivals = new List<DateTime>();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    IPEndPoint client = new IPEndPoint(IPAddress.Any, 0);
                    byte[] request = server.Receive(ref client);
                    byte[] reply;
                    lock (arrivals)
                    {
                        arrivals.Add(DateTime.UtcNow);
                        reply = arrivals.Count == 1 || alwaysBad ? bad(request) : NtpResponder.BuildReply(request, DateTime.UtcNow);
                    }
                    server.Send(reply, reply.Length, client);
                }
            }
            catch (Exception)
            {
                // closed by the test
            }
        }) { IsBackground = true }.Start();
        return arrivals;
    }

    [Fact]
    public void RequestSetsTheDateOnceAndDateNowFollowsFrameTime()
    {
        Game.Fresh();
        NtpResponder responder = NtpResponder.Shared;
        NTP ntp = StartNtp(responder.Port);
        NTP second = StartNtp(responder.Port);
        int changes = 0;
        Action<DateTime> onChange = date => changes++;
        NTP.DateChanged += onChange;
        int answered = responder.RequestsAnswered;
        bool done = false;
        IEnumerator Wait()
        {
            yield return ntp.CoRequestDate();
            done = true;
        }

        ntp.StartCoroutine(Wait());
        NTP.RequestDate();
        Services.WaitFor(() => done);
        NTP.DateChanged -= onChange;

        // Unity's overloaded == reports a destroyed object as null; Assert.Null would not see
        // that.
        Assert.True(second == null);
        Assert.Same(ntp, NTP.Instance);
        Assert.True(NTP.IsOk);
        Assert.True(ntp.IsDateValid);
        Assert.Equal(1, changes);
        Assert.Equal(answered + 1, responder.RequestsAnswered);
        Assert.InRange((ntp.Date - DateTime.UtcNow).TotalSeconds, -5, 5);
        TimeSpan before = ntp.DateNow - ntp.Date;
        Engine.Step(1f);
        Assert.Equal(1.0, (ntp.DateNow - ntp.Date - before).TotalSeconds, 3);
    }

    [Theory]
    [InlineData(47, 0)]
    [InlineData(49, 0)]
    [InlineData(48, 400)]
    public void RejectsABadReplyAndRetries(int size, int daysOff)
    {
        Game.Fresh();
        using (UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
        {
            List<DateTime> arrivals = Serve(server, request =>
            {
                byte[] reply = NtpResponder.BuildReply(request, DateTime.UtcNow.AddDays(daysOff));
                Array.Resize(ref reply, size);
                return reply;
            }, false);
            NTP ntp = StartNtp(((IPEndPoint)server.Client.LocalEndPoint).Port);

            NTP.RequestDate();
            Services.WaitFor(() => ntp.IsSuccess);

            Assert.Equal(2, arrivals.Count);
            Assert.InRange((ntp.Date - DateTime.UtcNow).TotalSeconds, -5, 5);
        }
    }

    [Fact]
    public void GivesUpAfterThreeTriesWithDoublingWaits()
    {
        Game.Fresh();
        using (UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
        {
            List<DateTime> arrivals = Serve(server, request => new byte[47], true);
            NTP ntp = StartNtp(((IPEndPoint)server.Client.LocalEndPoint).Port);

            NTP.RequestDate();
            Services.WaitFor(() => Game.Get<object>(ntp, "operation") == null);

            Assert.Equal(3, arrivals.Count);
            Assert.InRange((arrivals[1] - arrivals[0]).TotalSeconds, 0.9, 2.0);
            Assert.InRange((arrivals[2] - arrivals[1]).TotalSeconds, 1.9, 3.0);
            Assert.False(NTP.IsOk);
            Assert.False(ntp.IsDateValid);
        }
    }

    [Fact]
    public void ALookupThatThrowsEndsTheRequestAsAFailure()
    {
        Game.Fresh();
        NTP ntp = StartNtp(123);
        Game.Set(ntp, "ntpServer", "0.0.0.0");

        NTP.RequestDate();
        Services.WaitFor(() => Game.Get<object>(ntp, "operation") == null);

        Assert.False(NTP.IsOk);
        Assert.False(ntp.IsDateValid);
    }
}

public class FirehoseTests
{
    /// <summary>
    /// Only LogType.Log passes the level filter, and records go both to a local log and to the
    /// Firehose file.
    /// </summary>
    private static AwsKinesisConfig Config(string name, string stream = "logs")
    {
        return new AwsKinesisConfig
        {
            GameObjectName = name,
            DeviceId = "dev",
            SessionId = "ses",
            StreamName = stream,
            AccessKeyId = "id",
            SecretAccessKey = "key",
            Region = RegionEndpoint.USEast1,
            LogLevels = new[] { LogType.Log },
            WriteLocalLogs = true,
            WriteKinesisLogs = true,
        };
    }

    /// <summary>
    /// The data path is read from the shipper's private static so the tests look where it writes.
    /// </summary>
    private static string DataPath
    {
        get { return (string)Game.Static(typeof(AwsKinesisFirehose), "PERSISTENT_DATA_PATH"); }
    }

    private static string[] Delivered()
    {
        string folder = AmazonKinesisFirehoseClient.DeliveryFolderFor("logs");
        // Files are sorted by name so batches compare in order. A missing folder means nothing was
        // delivered.
        return Directory.Exists(folder) ? Directory.GetFiles(folder).OrderBy(f => f).Select(File.ReadAllText).ToArray() : new string[0];
    }

    private static string ReadShared(string path)
    {
        // FileShare.ReadWrite lets the test read while the writer thread still holds the file
        // open.
        using (StreamReader reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
        {
            return reader.ReadToEnd();
        }
    }

    [Fact]
    public void CreateShipsTheLogToTheLocalAndFirehoseFiles()
    {
        Game.Fresh();
        AwsKinesisFirehose firehose = AwsKinesisFirehose.Create(Config("Capture"));
        string hash = firehose.gameObject.name.Substring("Capture_".Length);
        // The log writer's thread opens its files.
        Services.WaitFor(() => Directory.GetFiles(DataPath, "*." + hash).Length > 0);
        string firehoseFile = Directory.GetFiles(DataPath, "*." + hash).Single();
        string localFile = Path.Combine(DataPath, hash + "_output.log");

        Debug.LogWarning("warning left out");
        Debug.Log("AWSK own message left out");
        Debug.Log("hello shipping");
        Services.WaitFor(() => ReadShared(firehoseFile).Contains("hello shipping") && ReadShared(localFile).Contains("hello shipping"));
        Engine.SendApplicationQuit();

        string line = Assert.Single(ReadShared(firehoseFile).Split('\n'), l => l.Contains("hello shipping"));
        Assert.StartsWith("dev\tses\t{{\"event\":\"LogMessage\"", line);
        Assert.Contains("\"globals\":{\"device_id\"", line);
        Assert.DoesNotContain("left out", ReadShared(firehoseFile) + ReadShared(localFile));
    }

    [Fact]
    public void RecordsWaitForTheMinuteUnlessForced()
    {
        Game.Fresh();
        AwsKinesisFirehose firehose = AwsKinesisFirehose.Create(Config("Throttle"));

        firehose.PutRecord("a");
        firehose.PutRecord("b");
        Engine.Run(0.1f);
        firehose.PutRecord("c");
        Engine.Run(0.1f);
        Assert.Equal(new[] { "a\n" }, Delivered());

        firehose.ForceSend();
        Engine.Run(0.1f);
        Assert.Equal(new[] { "a\n", "b\nc\n" }, Delivered());
    }

    [Fact]
    public void AFailedSendKeepsEveryRecordInOrder()
    {
        string dir = Game.Fresh();
        AwsKinesisFirehose firehose = AwsKinesisFirehose.Create(Config("Failing", string.Empty));

        firehose.PutRecord("a");
        firehose.PutRecord("b");
        Engine.Run(0.1f);
        firehose.PutRecord("c");
        firehose.PutRecord(new string('x', 1024000));
        Engine.SendApplicationPause(true);
        Assert.Equal("a\nb\nc\n", File.ReadAllText(Path.Combine(dir, "FirehoseQueue.dat")));

        Game.Set(firehose, "_streamName", "logs");
        firehose.ForceSend();
        Engine.Run(0.1f);
        Assert.Equal(new[] { "a\nb\nc\n" }, Delivered());
    }

    [Fact]
    public void CreateSendsTheSavedQueueAndQuitSavesTheRest()
    {
        string dir = Game.Fresh();
        string queue = Path.Combine(dir, "FirehoseQueue.dat");
        File.WriteAllText(queue, "old\n");

        AwsKinesisFirehose firehose = AwsKinesisFirehose.Create(Config("Reload"));
        firehose.PutRecord("new");
        Engine.Run(0.1f);
        Assert.Equal(new[] { "old\n" }, Delivered());

        Engine.SendApplicationQuit();
        Assert.Equal("new\n", File.ReadAllText(queue));
    }

    [Fact]
    public void LeftoverFilesOfThisConfigAreSentAndDeleted()
    {
        Game.Fresh();
        // The extension is the config's hash, the same in every run.
        string[] files = { "1.8757F4A7", "2.8757F4A7", "3.other" };
        File.WriteAllText(Path.Combine(DataPath, files[0]), "left\n");
        File.WriteAllText(Path.Combine(DataPath, files[1]), string.Empty);
        File.WriteAllText(Path.Combine(DataPath, files[2]), "kept\n");

        AwsKinesisFirehose.Create(Config("Leftover"));
        Engine.Run(0.1f);

        Assert.Equal(new[] { "left\n" }, Delivered());
        Assert.Equal(new[] { false, false, true }, files.Select(f => File.Exists(Path.Combine(DataPath, f))));
        File.Delete(Path.Combine(DataPath, files[2]));
    }
}
