/*
 * Gets UTC time from an NTP server in the background and exposes it to the game as a clock that
 * keeps running between requests. A call to RequestDate or CoRequestDate on the single live NTP
 * component creates a ThreadOperationWithRetry. That object runs ThreadFunc on a thread-pool
 * thread and retries failures with doubling delays. On the main thread, coWaitForOperation polls
 * the operation each frame, then publishes the outcome through IsSuccess, IsDateValid, Date and
 * the DateChanged event. Update adds real elapsed seconds after a success, so DateNow is the
 * server time plus the time since it arrived. Only one request is in flight at a time, because the
 * operation field stays set until its result has been taken.
 */
using System;
using TORVATIA.UI;
using System.Collections;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

public class NTP : MonoBehaviour
{
    [SerializeField]
    private string ntpServer = "pool.ntp.org";
    [SerializeField]
    private int ntpPort = 123;

    /// <summary>
    /// Shared with the worker thread, which uses it to pick one of the resolved server addresses at
    /// random.
    /// </summary>
    private System.Random rand = new System.Random();

    /// <summary>
    /// Starts with an empty handler so the Date setter can raise it without a null check; it fires
    /// only when a result is published through that setter.
    /// </summary>
    public static event Action<DateTime> DateChanged = delegate { };

    /// <summary>
    /// Set by the first NTP to wake; ThreadFunc reads the server name, port and random generator
    /// from it on the worker thread.
    /// </summary>
    public static NTP Instance
    {
        get;
        private set;
    }

    public static bool IsOk
    {
        get
        {
            // False until a request has completed successfully, and false again while a new
            // request is pending, since requestDate clears IsSuccess when it starts one.
            return Instance != null && Instance.IsSuccess;
        }
    }

    /// <summary>
    /// Non-null exactly while a request is pending; requestDate refuses to start another until
    /// coWaitForOperation sets it back to null.
    /// </summary>
    private ThreadOperationWithRetry<DateTime> operation;
    private DateTime date;
    /// <summary>
    /// Real seconds since the last successful result was published; reset to zero when a request
    /// starts and grown by Update only while IsSuccess is true.
    /// </summary>
    private float TimeAfterSuccessRequest;
    
    public DateTime DateNow
    {
        get
        {
            // Example: a result of 12:00:00.000 UTC plus 90.5 accumulated seconds gives
            // 12:01:30.500. After a failed request the counter stays at zero, so this returns the
            // last received date unchanged.
            return date.AddSeconds(TimeAfterSuccessRequest);
        }
    }
  
    public bool IsDateValid
    {
        get;
        private set;
    }

    public bool IsSuccess
    {
        get;
        private set;
    }

    private bool UseComputerClock
    {
        get
        {
            return false;
        }
    }

    public DateTime Date
    {
        get { return date; }
        private set
        {
            date = value;
            DateChanged(value);
        }
    }

    /// <summary>
    /// One attempt, run on a thread-pool thread: resolve the host, send one 48-byte request over
    /// UDP, read a 48-byte reply and turn its transmit timestamp into a UTC DateTime. Each expected
    /// failure is logged and returned as IsSuccess = false so the wrapper can retry; exceptions not
    /// caught here become failures in ThreadOperationWithRetry.
    /// </summary>
    private static ThreadOperationWithRetry<DateTime>.OperationResult ThreadFunc()
    {
		if (SplashDevMenu.isLogDebugInfo)
		{
			UnityEngine.Debug.Log($"NTP.ThreadFunc : started, threadID:{Thread.CurrentThread.ManagedThreadId}");

		}
        var stopwatch = Stopwatch.StartNew();
        IPHostEntry ipHostEntry;

        try
        {
            ipHostEntry = Dns.GetHostEntry(Instance.ntpServer);
        }
        catch (SocketException ex)
        {
            UnityEngine.Debug.LogWarning("NTP.ThreadFunc : Dns.GetHostEntry exception: " + ex);
            return new ThreadOperationWithRetry<DateTime>.OperationResult { IsSuccess = false };
        }

        stopwatch.Stop();
        // Picks one resolved address at random, so repeated attempts can reach different servers
        // behind the same name; Next(n) returns 0 to n-1.
        var randomIndex = Instance.rand.Next(ipHostEntry.AddressList.Length);
        var chosenAddress = ipHostEntry.AddressList[randomIndex];

        if (SplashDevMenu.isLogDebugInfo)
		{
			UnityEngine.Debug.Log(string.Format("NTP.ThreadFunc : Dns.GetHostEntry duration {0}, chosen address {1}:{2} ({3}/{4})", stopwatch.Elapsed, chosenAddress, Instance.ntpPort, randomIndex + 1, ipHostEntry.AddressList.Length));
		}

        // Every byte except the two header bytes set below stays zero.
        byte[] ntpData = new byte[48]; // RFC 2030
        ntpData[0] = 0x1B;
        ntpData[2] = 6;
        
        var udpClient = new UdpClient();
        var ipEndpoint = new IPEndPoint(chosenAddress, Instance.ntpPort);
        // Connect only fixes the default remote endpoint of the UDP socket, so Send needs no
        // address.
        udpClient.Connect(ipEndpoint);
        // Timeouts are in milliseconds: 5 seconds for sending and, set below, 10 seconds for the
        // reply; an expired receive throws a SocketException, which is handled as a failed
        // attempt.
        udpClient.Client.SendTimeout = 5000;
        int bytesSent;

        try
        {
            var innerStopwatch = Stopwatch.StartNew();
            bytesSent = udpClient.Send(ntpData, ntpData.Length);
            innerStopwatch.Stop();
            if (SplashDevMenu.isLogDebugInfo)
			{
				UnityEngine.Debug.Log($"NTP.ThreadFunc : udpClient.Send duration: {innerStopwatch.Elapsed}");
			}
		}
		catch (SocketException ex)
        {
            UnityEngine.Debug.LogWarning("NTP.ThreadFunc : udpClient.Send exception: " + ex);
            udpClient.Close();
            return new ThreadOperationWithRetry<DateTime>.OperationResult { IsSuccess = false };
        }

        if (bytesSent != ntpData.Length)
        {
            UnityEngine.Debug.LogWarning("NTP.ThreadFunc : udpClient.Send failed, bytesSent is " + bytesSent);
            udpClient.Close();
            return new ThreadOperationWithRetry<DateTime>.OperationResult { IsSuccess = false };
        }

        udpClient.Client.ReceiveTimeout = 10000;

        byte[] receivedData;

        try
        {
            var innerStopwatch = Stopwatch.StartNew();
            // Receive overwrites ipEndpoint with the sender of the datagram.
            receivedData = udpClient.Receive(ref ipEndpoint);
            innerStopwatch.Stop();
            if (SplashDevMenu.isLogDebugInfo)
			{
				UnityEngine.Debug.Log($"NTP.ThreadFunc : udpClient.Receive duration: {innerStopwatch.Elapsed}");
			}
		}
		catch (SocketException ex)
        {
            UnityEngine.Debug.LogWarning("NTP.ThreadFunc : udpClient.Receive exception: " + ex);
            udpClient.Close();
            return new ThreadOperationWithRetry<DateTime>.OperationResult { IsSuccess = false };
        }

        udpClient.Close();

        // A reply of any other size is rejected, since the timestamp is read from the fixed
        // offsets 40 to 47.
        if (receivedData.Length != 48)
        {
            UnityEngine.Debug.LogWarning(string.Format("NTP.ThreadFunc : udpClient.Receive received {0} bytes, but expected 48", receivedData.Length));
            return new ThreadOperationWithRetry<DateTime>.OperationResult { IsSuccess = false };
        }
        
        // Each four bytes are assembled big-endian, most significant byte first.
        uint intpart = (uint)(receivedData[40] << 24 | receivedData[41] << 16 | receivedData[42] << 8 | receivedData[43]); //Integer part of transmit timestamp  
        uint fractpart = (uint)(receivedData[44] << 24 | receivedData[45] << 16 | receivedData[46] << 8 | receivedData[47]); // Fractional part of transmit timestamp  
        // Example: 0x80000000 in bytes 44 to 47 is 2147483648, and 2147483648 / 2^32 gives 0.5
        // seconds.
        double fractionOfSecond = (fractpart / 4294967296d); // Each tick is 1/(2^32) of a second  
        
        DateTime dateTime = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc); // epoch  
        // The seconds count from the epoch above, so an integer part of 3,600 lands one hour past
        // it.
        dateTime = dateTime.AddSeconds(intpart + fractionOfSecond);

        // sanity check
        DateTime now = DateTime.UtcNow;

        // A reply more than 365 days away from the device clock, in either direction, counts as a
        // failed attempt and is retried like a network error.
        if (Math.Abs((dateTime - now).TotalDays) > 365)
        {
            UnityEngine.Debug.LogWarning(string.Format("NTP.ThreadFunc : dates mismatch, local {0}, remote {1}", now, dateTime));
            return new ThreadOperationWithRetry<DateTime>.OperationResult { IsSuccess = false };
        }
        if (SplashDevMenu.isLogDebugInfo)
		{
			UnityEngine.Debug.Log(string.Format("NTP.ThreadFunc : done, received date: {0} {1:HH:mm:ss:fff}", dateTime.ToShortDateString(), dateTime));
		}

        return new ThreadOperationWithRetry<DateTime>.OperationResult { IsSuccess = true, Result = dateTime };
    }

    /// <summary>
    /// Keeps one NTP across scene loads: a later copy destroys its own GameObject before it can
    /// claim Instance.
    /// </summary>
    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }


        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Time.unscaledDeltaTime ignores Time.timeScale, so DateNow keeps real time while the game is
    /// slowed or paused.
    /// </summary>
    void Update()
    {
        if (IsSuccess)
        {
            TimeAfterSuccessRequest += Time.unscaledDeltaTime;
        }
    }
    
    /// <summary>
    /// Does nothing before an NTP has woken; otherwise the instance ignores the call while its
    /// object is inactive or a request is pending.
    /// </summary>
    public static void RequestDate()
    {
        if(Instance != null)
        {
            Instance.requestDate();
        }
    }

    void requestDate()
    {
        // The result is collected by a coroutine, which needs an active, enabled component.
        if (!isActiveAndEnabled)
        {
            return;
        }

        if (UseComputerClock)
        {
            setDateFromComputerClock();
			return;
        }
        if (SplashDevMenu.isLogDebugInfo)
		{
			UnityEngine.Debug.Log("NTP.RequestDate");
		}

        // Calls made while a request is pending are ignored; the pending request's result serves
        // them too.
        if (operation == null)
        {
            IsSuccess = false;
            TimeAfterSuccessRequest = 0;
            // Two retries after the first try, with a 1-second first delay: up to three attempts,
            // waiting 1 s and then 2 s between them.
            operation = new ThreadOperationWithRetry<DateTime>(ThreadFunc, 2, TimeSpan.FromSeconds(1));
            StartCoroutine(coWaitForOperation());
        }
    }

    /// <summary>
    /// Lets a caller yield until the current request, new or already pending, has been published;
    /// it ends at once when the object is inactive. Failure is not reported here, so callers check
    /// IsSuccess or IsOk afterwards.
    /// </summary>
    public IEnumerator CoRequestDate()
    {
        if (!isActiveAndEnabled)
        {
            yield break;
        }

        if (UseComputerClock)
        {
            setDateFromComputerClock();
            yield break;
        }

        requestDate();

        // Waits for operation to become null, which coWaitForOperation does only after it has
        // copied the result.
        while (operation != null)
        {
            yield return null;
        }
        if (SplashDevMenu.isLogDebugInfo)
		{
			UnityEngine.Debug.Log("NTP.CoRequestDate : done");
		}
    }

    /// <summary>
    /// Main-thread half of a request: it polls IsDone once per frame, then copies the result, so
    /// Date and DateChanged are touched only from Unity's thread. On failure Date and IsDateValid
    /// keep their previous values.
    /// </summary>
    IEnumerator coWaitForOperation()
    {
        // isDone is volatile and is written after Result, so once it reads true the Result read
        // below sees the finished value.
        while (!operation.IsDone)
        {
            yield return null;
        }

        var result = operation.Result;

        IsSuccess = result.IsSuccess;

        if (result.IsSuccess)
        {
            IsDateValid = true;
            Date = result.Result;
        } 
        
        // Clearing the operation last both allows the next request and ends the wait in
        // CoRequestDate.
        operation = null;
    }

    void setDateFromComputerClock()
    {
        IsSuccess = true;
        IsDateValid = true;
        Date = DateTime.UtcNow;
    }
}

/// <summary>
/// Runs a function on the thread pool as soon as it is constructed, retrying until it succeeds or
/// maxRetries retries are used. The last attempt's result, success or not, is stored in Result
/// before IsDone turns true, so callers poll IsDone and must not read Result earlier.
/// </summary>
class ThreadOperationWithRetry<T>
{
    volatile bool isDone;

    public struct OperationResult
    {
        public bool IsSuccess
        {
            get;
            set;
        }

        public T Result
        {
            get;
            set;
        }
    }

    public ThreadOperationWithRetry(Func<OperationResult> func, int maxRetries, TimeSpan firstRetryTimeout)
    {
        ThreadPool.QueueUserWorkItem(
            s =>
            {
                var retriesCount = 0;

                while (true)
                {
                    var stopwatch = Stopwatch.StartNew();
                    OperationResult result;
                    // An exception thrown by func, such as a lookup with no addresses, is a failed
                    // attempt, so isDone is still set once the retries run out.
                    try
                    {
                        result = func();
                    }
                    catch (Exception ex)
                    {
                        UnityEngine.Debug.LogWarning("NTP.ThreadOperationWithRetry : thread func exception: " + ex);
                        result = new OperationResult { IsSuccess = false };
                    }
                    stopwatch.Stop();
					if (SplashDevMenu.isLogDebugInfo)
					{
						UnityEngine.Debug.Log("NTP.ThreadOperationWithRetry : thread func duration: " + stopwatch.Elapsed);
					}

                    if (result.IsSuccess)
                    {
                        Result = result;
                        break;
                    }

                    // With maxRetries 2 the loop allows attempts at retriesCount 0, 1 and 2, so
                    // three calls in total before the last failure is kept.
                    if (retriesCount >= maxRetries)
                    {
                        if (SplashDevMenu.isLogDebugInfo)
						{
							UnityEngine.Debug.Log("NTP.ThreadOperationWithRetry : max retries reached");
						}
                        Result = result;
                        break;
                    }

                    // The delay uses the count before it is incremented, so the first wait is
                    // exactly firstRetryTimeout.
                    var delay = GetExponentialDelay(firstRetryTimeout, retriesCount);
                    retriesCount++;
					if (SplashDevMenu.isLogDebugInfo)
					{
						UnityEngine.Debug.Log($"NTP.ThreadOperationWithRetry : retry #{retriesCount}, delay {delay}");
					}

                    // Sleeping blocks this pool thread, not Unity's main thread.
                    Thread.Sleep(delay);
                }

                isDone = true;
            }
        );
    }

    public bool IsDone
    {
        get { return isDone; }
    }

    public OperationResult Result
    {
        get;
        private set;
    }

    /// <summary>
    /// Doubles the base delay per retry by multiplying its ticks by 2 to the power retryCount.
    /// Example: a 1-second base gives 1 s, 2 s and 4 s for retryCount 0, 1 and 2.
    /// </summary>
    TimeSpan GetExponentialDelay(TimeSpan firstRetryDelay, int retryCount)
    {
        var exponentialDelay = TimeSpan.FromTicks((long)((firstRetryDelay.Ticks) * Math.Pow(2, retryCount)));
        return exponentialDelay;
    }
}
