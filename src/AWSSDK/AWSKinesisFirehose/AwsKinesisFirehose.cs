/*
 * Collects Unity log messages and caller records and uploads them to an Amazon Kinesis Firehose
 * delivery stream. Create builds a persistent game object that holds the component, resends log
 * files left from earlier runs, starts a background writer thread, and hooks the threaded log
 * callback, which feeds that thread through a locked queue and an AutoResetEvent. Records passed
 * to PutRecord go into a pair of in-memory buffers. One buffer is uploaded as a single Firehose
 * record, normally no more than once per send interval, while the other collects records that
 * arrive during the upload. Both buffers are saved to disk when the app is hidden or paused, and
 * reloaded at start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Amazon;
using Amazon.KinesisFirehose;
using Amazon.KinesisFirehose.Model;
using Amazon.Runtime;
using Amazon.SecurityToken.Model;
using TORVATIA.SDK;
using TORVATIA.UI;
using UnityEngine;
using Credentials = Amazon.SecurityToken.Model.Credentials;

namespace AWSSDK.AWSKinesisFirehose
{
    public class AwsKinesisFirehose : MonoBehaviour
    {
        /// <summary>
        /// Create prefixes this name with the config hash, so each configuration writes its own
        /// local log file.
        /// </summary>
        private static readonly string LOCAL_FILE_NAME = "output.log";
        /// <summary>
        /// Unlike the log files, this name is not hashed, so every instance saves its request
        /// buffers to the same file.
        /// </summary>
        private static readonly string RequestQueueFileName = "FirehoseQueue.dat";
        private static readonly string PERSISTENT_DATA_PATH = Application.persistentDataPath;
        /// <summary>
        /// Limits both request buffers taken together, and also each Firehose-bound log file on
        /// disk.
        /// </summary>
        private static readonly int MAX_BUFFER_SIZE = 1024000; // 1 Mb 
        /// <summary>
        /// Send waits this long after the last finished upload unless lastSendDate has been reset
        /// to DateTime.MinValue.
        /// </summary>
        private static readonly TimeSpan SendTimeInterval = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Set once for each enqueued log message and once at shutdown. Because it resets itself,
        /// several Sets before the writer wakes count as a single wake, so the writer drains the
        /// whole queue each time it runs.
        /// </summary>
        protected readonly AutoResetEvent _condition = new AutoResetEvent(false);
        /// <summary>
        /// Guards _messagesQueue: the log callback fills it from any thread, and SaveLogs empties
        /// it on the writer thread.
        /// </summary>
        protected readonly object _messageQueueLock = new object();
        protected readonly object _messagesFilterLock = new object();

        /// <summary>
        /// Polled by the writer thread; set on quit or destroy.
        /// </summary>
        protected volatile bool _destroyed;
        protected string _deviceId;
        protected IAmazonKinesisFirehose _kinesisClient;
        /// <summary>
        /// A dot plus the config hash. Firehose-bound log files carry this extension, so
        /// SendKinesisFiles only resends files from the same configuration.
        /// </summary>
        protected string _kinesisFileExtension;
        protected string _localFileName;
        protected Queue<string> _messagesQueue = new Queue<string>();
        protected HashSet<LogType> _messagesFilter;

        protected string _sessionId;
        protected string _streamName;

        /// <summary>
        /// requestQueue is what Send uploads. requestQueueBack collects records that arrive while
        /// an upload is in flight, and it replaces requestQueue once the upload succeeds.
        /// </summary>
        private MemoryStream requestQueueBack;
        MemoryStream requestQueue;

        /// <summary>
        /// True from the moment Send starts an upload until OnPutRecordFinished runs.
        /// </summary>
        bool isSending;
        /// <summary>
        /// Asks for an immediate Send as soon as the current upload finishes.
        /// </summary>
        bool forceNextSend;
        DateTime lastSendDate;

        /// <summary>
        /// Every instance field that the later steps read is set first: SendKinesisFiles needs the
        /// client and the extension, and SaveLogs needs the file names, ids and extension.
        /// </summary>
        public static AwsKinesisFirehose Create(AwsKinesisConfig config)
        {
            string hashString = GenerateConfigHash(config);

            // Setup Amazon's listener game object
            GameObject amazonGameObject = new GameObject(config.GameObjectName);
            AwsKinesisFirehose awsKinesisFirehose = amazonGameObject.AddComponent<AwsKinesisFirehose>();
            awsKinesisFirehose._deviceId = config.DeviceId;
            awsKinesisFirehose._sessionId = config.SessionId;
            awsKinesisFirehose._streamName = config.StreamName;
            awsKinesisFirehose._kinesisFileExtension = "." + hashString;
            awsKinesisFirehose._localFileName = hashString + "_" + LOCAL_FILE_NAME;
            awsKinesisFirehose._messagesFilter = new HashSet<LogType>(config.LogLevels);

            amazonGameObject.name = amazonGameObject.name + '_' + hashString;
            // Keeps the component, and its log hook, alive across scene loads.
            DontDestroyOnLoad(amazonGameObject);

            // Attaches the SDK's UnityInitializer only when none exists yet, so several instances
            // share one.
            if (UnityInitializer.Instance == null)
            {
                UnityInitializer.AttachToGameObject(amazonGameObject);
            }

            AWSCredentials abstractCredentials = new Credentials
            {
                AccessKeyId = config.AccessKeyId,
                SecretAccessKey = config.SecretAccessKey
            };

            awsKinesisFirehose._kinesisClient = new AmazonKinesisFirehoseClient(abstractCredentials, config.Region);

            // This runs before the writer thread starts, so the file that thread creates for this
            // session does not exist yet and is not picked up for upload.
            awsKinesisFirehose.SendKinesisFiles();

            // SaveLogs unpacks the array in this order: local logs first, then Firehose logs.
            new System.Threading.Thread(awsKinesisFirehose.SaveLogs)
            {
                IsBackground = true
            }.Start(new bool[] { config.WriteLocalLogs, config.WriteKinesisLogs });

            // Feeds every log message, from any thread, to the writer thread.
            Application.logMessageReceivedThreaded += awsKinesisFirehose.LogMessageThreadedHandle;

            // Must run before Send or any PutRecord call, because both use requestQueue and
            // requestQueueBack without a null check.
            awsKinesisFirehose.LoadRequestQueueFromFile();
            awsKinesisFirehose.Send();

            return awsKinesisFirehose;
        }

        /// <summary>
        /// OnEnable runs inside AddComponent in Create, so the first Send is never held back by the
        /// interval.
        /// </summary>
        private void OnEnable()
        {
            lastSendDate = DateTime.MinValue;
        }

        /// <summary>
        /// Gaining focus tries an upload; losing focus saves the buffers to disk.
        /// </summary>
        private void OnApplicationFocus(bool focusStatus)
        {
            if (focusStatus)
            {
                showApplicationAction();
            }
            else
            {
                hideApplicationAction();
            }
        }

        /// <summary>
        /// Pausing saves the buffers; resuming tries an upload.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                hideApplicationAction();
            }
            else
            {
                showApplicationAction();
            }
        }

        /// <summary>
        /// Setting _condition after _destroyed wakes the writer thread. It then sees the flag,
        /// leaves its loop and closes its files.
        /// </summary>
        private void OnApplicationQuit()
        {
            hideApplicationAction();
            _destroyed = true;
            _condition.Set();
        }

        private void OnDisable()
        {
            hideApplicationAction();
        }

        /// <summary>
        /// Unhooks the log callback so a destroyed component stops receiving messages.
        /// </summary>
        private void OnDestroy()
        {
            OnApplicationQuit();
            Application.logMessageReceivedThreaded -= LogMessageThreadedHandle;
        }

        private void showApplicationAction()
        {
            Send();
        }

        private void hideApplicationAction()
        {
            SaveRequestQueueToFile();
        }

        /// <summary>
        /// Reads the whole saved file into a fresh requestQueue. Its position is left at the end,
        /// so later writes append after the saved bytes. If the file is missing or cannot be read,
        /// requestQueue is left null and then set to an empty stream. The back buffer always starts
        /// empty, because saving merged it into the file.
        /// </summary>
        void LoadRequestQueueFromFile()
        {
            try
            {
                string path = Path.Combine(Application.persistentDataPath, RequestQueueFileName);

                if (File.Exists(path))
                {
                    using (FileStream stream = File.Open(path, FileMode.Open, FileAccess.Read))
                    {
                        byte[] bytes = new byte[stream.Length];
                        stream.Read(bytes, 0, (int)stream.Length);
                        requestQueue = new MemoryStream(bytes.Length);
                        requestQueue.Write(bytes, 0, bytes.Length);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("AWSKinesisFirehose.LoadRequestQueueFromFile : exception: " + e.ToString());
            }

            if (requestQueue == null)
            {
                requestQueue = new MemoryStream();
            }

            requestQueueBack = new MemoryStream();
        }

        /// <summary>
        /// Writes requestQueue and then requestQueueBack into one file, so on reload the records
        /// keep their order and both end up in requestQueue. WriteTo copies the whole buffer
        /// whatever its position, and FileMode.Create replaces the previous snapshot.
        /// </summary>
        void SaveRequestQueueToFile()
        {
            string path = Path.Combine(Application.persistentDataPath, RequestQueueFileName);

            try
            {
                using (FileStream stream = File.Open(path, FileMode.Create, FileAccess.Write))
                {
                    requestQueue.WriteTo(stream);
                    requestQueueBack.WriteTo(stream);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("AWSKinesisFirehose.SaveRequestQueueToFile : exception: " + e.ToString());
            }
        }

        /// <summary>
        /// Each record is stored as UTF-8 followed by a newline, so one upload carries many
        /// newline-separated records. A record that would push the buffers past MAX_BUFFER_SIZE is
        /// dropped with a warning.
        /// </summary>
        public void PutRecord(string record)
        {
            byte[] recordBytes = Encoding.UTF8.GetBytes(record + '\n');

            if (!isSending)
            {
                // For example, with 1,023,990 bytes queued, a 20-byte record would make 1,024,010,
                // which is over 1,024,000, so the record is dropped.
                if (requestQueue.Length + recordBytes.Length > MAX_BUFFER_SIZE)
                {
                    Debug.LogWarning("AWSKinesisFirehose.PutRecord : buffer overflow");
                    return;
                }

                requestQueue.Write(recordBytes, 0, recordBytes.Length);
                // Send still applies the interval check, so most calls only add the record to the
                // buffer.
                Send();
            }
            else
            {
                // While an upload is in flight, both buffers count toward the limit, because on
                // failure the back buffer is merged into requestQueue.
                if (requestQueue.Length + requestQueueBack.Length + recordBytes.Length > MAX_BUFFER_SIZE)
                {
                    Debug.LogWarning("AWSKinesisFirehose.PutRecord : buffer overflow");
                    return;
                }

                requestQueueBack.Write(recordBytes, 0, recordBytes.Length);
            }
        }

        /// <summary>
        /// Skips the interval wait. If nothing is uploading, it resets lastSendDate and sends now.
        /// If an upload is running and new records are waiting, it sets forceNextSend so
        /// OnPutRecordFinished sends them right away. It does nothing when a forced send is already
        /// pending or there is nothing to send.
        /// </summary>
        public void ForceSend()
        {
            if (forceNextSend)
            {
                return;
            }

            if (isSending)
            {
                if (requestQueueBack.Length != 0)
                {
                    if (SplashDevMenu.isLogDebugInfo)
                    {
                        Debug.Log("AWSKinesisFirehose.ForceSend : next send will be forced");
                    }

                    forceNextSend = true;
                }
            }
            else
            {
                if (requestQueue.Length != 0)
                {
                    if (SplashDevMenu.isLogDebugInfo)
                    {
                        Debug.Log("AWSKinesisFirehose.ForceSend : force sending...");
                    }

                    lastSendDate = DateTime.MinValue;
                    Send();
                }
            }
        }

        /// <summary>
        /// Does nothing while an upload is running, when the buffer is empty, or before
        /// SendTimeInterval has passed since the last finished upload.
        /// </summary>
        void Send()
        {
            if (isSending)
            {
                return;
            }

            if (requestQueue.Length == 0)
            {
                return;
            }

            TimeSpan timeSinceLastSend = DateTime.UtcNow - lastSendDate;

            // Duration takes the absolute value, so a clock set backwards still has to be a full
            // minute away. For example, with lastSendDate at DateTime.MinValue the gap is
            // centuries and Send goes ahead; 30 seconds after the last upload it returns.
            if (timeSinceLastSend.Duration() < SendTimeInterval)
            {
                return;
            }

            isSending = true;

            // The whole buffer is sent as a single Firehose record.
            Record record = new Record { Data = requestQueue };
            PutRecord(record, (recordPut) =>
            {
                OnPutRecordFinished(recordPut);
            });
        }

        /// <summary>
        /// A null argument means the upload failed after its retries. Records gathered meanwhile
        /// are then appended after the unsent ones, so nothing is lost and order is kept. On
        /// success the sent buffer is dropped and the back buffer becomes the new requestQueue.
        /// </summary>
        void OnPutRecordFinished(Record successfulRecord)
        {
            if (successfulRecord == null)
            {
                if (requestQueueBack.Length > 0)
                {
                    requestQueueBack.WriteTo(requestQueue);
                    requestQueueBack = new MemoryStream();
                }
            }
            else
            {
                requestQueue = requestQueueBack;                
                requestQueueBack = new MemoryStream();
            }

            isSending = false;

            // A forced send skips the interval. Otherwise lastSendDate starts the next wait at the
            // time this upload finished.
            if (forceNextSend)
            {
                forceNextSend = false;
                lastSendDate = DateTime.MinValue;
                Send();
            }
            else
            {
                lastSendDate = DateTime.UtcNow;
            }
        }

        void PutRecord(Record record, Action<Record> onComplete)
        {
            if (SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log(string.Format("AWSKinesisFirehose.PutRecord : putting record to Kinesis Firehose stream '{1}'.", record, _streamName));
            }

            // With one retry left, a record is tried at most twice before onComplete receives
            // null.
            TryPutRecord(record, onComplete, 1);
        }

        /// <summary>
        /// On success it passes the same record to onComplete. If the call fails, it logs the error
        /// and retries while retriesLeft is above zero, then reports null.
        /// </summary>
        void TryPutRecord(Record record, Action<Record> onComplete, int retriesLeft)
        {
            PutRecordRequest request = new PutRecordRequest
            {
                DeliveryStreamName = _streamName,
                Record = record
            };

            _kinesisClient.PutRecordAsync(request,
                (responseObject) =>
                {
                    if (responseObject.Exception == null)
                    {
                        if (SplashDevMenu.isLogDebugInfo)
                        {
                            Debug.Log(string.Format("AWSKinesisFirehose.TryPutRecord : successfully put record with RecordId '{0}'.", responseObject.Response.RecordId));
                        }

                        onComplete(record);
                    }
                    else
                    {
                        Debug.LogWarning("AWSKinesisFirehose.TryPutRecord : " + responseObject.Exception.ToString());

                        if (retriesLeft > 0)
                        {
                            if (SplashDevMenu.isLogDebugInfo)
                            {
                                Debug.Log("AWSKinesisFirehose.TryPutRecord : retrying");
                            }

                            TryPutRecord(record, onComplete, retriesLeft - 1);
                        }
                        else
                        {
                            onComplete(null);
                        }
                    }
                });
        }

        void PutRecordBatch(List<Record> records, Action<List<Record>> onComplete)
        {
            if (SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log(string.Format("AWSKinesisFirehose.PutRecordBatch : Putting {0} records batch to Kinesis Firehose stream '{1}'.", records.Count, _streamName));
            }

            // Starts with an empty success list and one retry, so the batch is attempted at most
            // twice.
            TryPutRecordBatch(records, new List<Record>(), onComplete, 1);
        }

        /// <summary>
        /// Successes collected so far are passed through each retry. Only the records that failed
        /// are sent again, and onComplete always receives just the records that succeeded.
        /// </summary>
        void TryPutRecordBatch(List<Record> records, List<Record> successfulRecords, Action<List<Record>> onComplete, int retriesLeft)
        {
            PutRecordBatchRequest request = new PutRecordBatchRequest
            {
                DeliveryStreamName = _streamName,
                Records = records
            };

            _kinesisClient.PutRecordBatchAsync(request,
                (responseObject) =>
                {
                    if (responseObject.Exception == null)
                    {
                        int successfullCount = request.Records.Count - responseObject.Response.FailedPutCount;

                        if (SplashDevMenu.isLogDebugInfo)
                        {
                            Debug.Log(string.Format("AWSKinesisFirehose.TryPutRecordBatch : Successfully put {0} records out of {1}", successfullCount, request.Records.Count));
                        }

                        PutRecordBatchResponse result = responseObject.Response;

                        List<Record> failedRecords = new List<Record>();

                        // Response entries are matched to request records by index. For example,
                        // if entry 2 has no RecordId, records[2] goes to failedRecords and is
                        // retried alone.
                        for (int i = 0; i < result.RequestResponses.Count; ++i)
                        {
                            Record record = request.Records[i];
                            PutRecordBatchResponseEntry putRecordBatchResponseEntry = result.RequestResponses[i];

                            // A missing or empty RecordId marks the entry as failed.
                            if (!string.IsNullOrEmpty(putRecordBatchResponseEntry.RecordId))
                            {
                                successfulRecords.Add(record);
                            }
                            else
                            {
                                failedRecords.Add(record);
                                Debug.LogErrorFormat("AWSKinesisFirehose.TryPutRecordBatch : PutRecordBatch record failed, error code {0}, {1}",
                                                     putRecordBatchResponseEntry.ErrorCode, putRecordBatchResponseEntry.ErrorMessage);
                            }
                        }

                        if ((failedRecords.Count > 0) && (retriesLeft > 0))
                        {
                            if (SplashDevMenu.isLogDebugInfo)
                            {
                                Debug.Log("AWSKinesisFirehose.TryPutRecordBatch : retrying");
                            }

                            TryPutRecordBatch(failedRecords, successfulRecords, onComplete, retriesLeft - 1);
                        }
                        else
                        {
                            onComplete(successfulRecords);
                        }
                    }
                    else
                    {
                        Debug.LogError("AWSKinesisFirehose.TryPutRecordBatch : " + responseObject.Exception.ToString());

                        if (retriesLeft > 0)
                        {
                            if (SplashDevMenu.isLogDebugInfo)
                            {
                                Debug.Log("AWSKinesisFirehose.TryPutRecordBatch : retrying");
                            }

                            // If the whole call fails, the same records are resent, and successes
                            // from earlier attempts are kept.
                            TryPutRecordBatch(records, successfulRecords, onComplete, retriesLeft - 1);
                        }
                        else
                        {
                            onComplete(successfulRecords);
                        }
                    }
                });

        }

        /// <summary>
        /// Builds a short, stable identifier for a configuration. It joins the log levels and the
        /// other settings into one string and folds the characters with a times-31 polynomial hash
        /// that may overflow silently, then formats the result in hex. For example, "ab" gives
        /// (0×31+97)×31+98 = 3105, which is "C21".
        /// </summary>
        protected static string GenerateConfigHash(AwsKinesisConfig config)
        {
            string hashString = config.LogLevels.Aggregate(string.Empty, (current, logLevel) => current + logLevel.ToString());
            hashString += config.StreamName + config.AccessKeyId + config.SecretAccessKey + config.Region + config.WriteLocalLogs + config.DeviceId + config.GameObjectName;

            // A stable hash: string.GetHashCode() changes with every .NET process.
            int hash = hashString.Aggregate(0, (current, c) => unchecked(current * 31 + c));
            hashString = hash.ToString("X");

            return hashString;
        }

        /// <summary>
        /// Runs on whatever thread logged the message. It filters by log type, turns the message
        /// into a JSON line, enqueues it, and wakes the writer thread.
        /// </summary>
        protected void LogMessageThreadedHandle(string message, string stackTrace, LogType type)
        {
            lock (_messagesFilterLock)
            {
                if (!_messagesFilter.Contains(type))
                {
                    return;
                }
            }

            // This class's own log lines contain "AWSKinesisFirehose", which matches "AWSK" and
            // "Kinesis". Skipping them stops each logged message from being logged and queued
            // again.
            if (message.Contains("Amazon") || message.Contains("AWSK") || message.Contains("Kinesis"))
            {
                return;
            }

            Dictionary<string, object> clientParameters = new Dictionary<string, object>();
            Dictionary<string, object> parametersGlobal = new Dictionary<string, object>();
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            // Newlines are replaced with spaces so each message stays on one line in the output
            // files.
            parameters.Add("Type", type.ToString().ToUpper().Replace("\n", " ").Replace(Environment.NewLine, " "));
            parameters.Add("Time", DateTime.UtcNow.ToString("O").Replace("\n", " ").Replace(Environment.NewLine, " "));
            parameters.Add("Message", message.Replace("\n", " ").Replace(Environment.NewLine, " "));
            parameters.Add("Trace", stackTrace.Replace("\n", " ").Replace(Environment.NewLine, " "));

            clientParameters["event"] = "LogMessage";
            if (parameters != null && parameters.Count > 0)
            {
                clientParameters["params"] = parameters;
            }
            // Global analytics parameters are attached only when an Analytics instance exists and
            // returns a non-null dictionary.
            if (Analytics.Instance != null)
            {
                parametersGlobal = Analytics.Instance.GetGlobalParameters();
                if (parametersGlobal != null)
                {
                    clientParameters["globals"] = parametersGlobal;
                }
            }
            // The serialized object is wrapped in one more pair of braces and followed by ", ".
            message = "{" + MiniJSON.Json.Serialize(clientParameters) + "}, ";

            lock (_messageQueueLock)
            {
                _messagesQueue.Enqueue(message);
            }
            _condition.Set();
        }

        /// <summary>
        /// The file path travels as the async state, so PutRecordCallbackHandler knows which file
        /// to delete. Its callback runs on the main thread.
        /// </summary>
        protected void SendFile(MemoryStream stream, string fileName)
        {
            _kinesisClient.PutRecordAsync(_streamName, new Record { Data = stream }, PutRecordCallbackHandler, new AsyncOptions { ExecuteCallbackOnMainThread = true, State = fileName });
        }

        /// <summary>
        /// Sends each leftover Firehose log file with this instance's extension as one record.
        /// Empty files are deleted, and files that cannot be read are skipped and stay for a later
        /// run.
        /// </summary>
        protected void SendKinesisFiles()
        {
            string[] files = Directory.GetFiles(PERSISTENT_DATA_PATH, "*" + _kinesisFileExtension);

            foreach (string file in files)
            {
                byte[] data;

                try
                {
                    data = File.ReadAllBytes(file);
                    if (data.Length == 0)
                    {
                        File.Delete(file);
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError($"AWSKinesisFirehose.SendKinesisFiles : Reading file exception: {e}");
                    continue;
                }

                SendFile(new MemoryStream(data), file);
            }
        }


        /// <summary>
        /// On failure the file stays on disk and is tried again by the next SendKinesisFiles. On
        /// success it is deleted, and any delete error is ignored.
        /// </summary>
        protected void PutRecordCallbackHandler(AmazonServiceResult<PutRecordRequest, PutRecordResponse> responseObject)
        {
            if (responseObject.Exception != null)
            {
                Debug.LogError($"AWSKinesisFirehose.{nameof(PutRecordCallbackHandler)} : {responseObject.state} not sended {responseObject.Exception}");
                return;
            }

            string fileName = (string)responseObject.state;

            if (SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log($"AWSKinesisFirehose.{nameof(PutRecordCallbackHandler)} : {fileName} successfully sended");
            }

            try
            {
                File.Delete(fileName);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Body of the background writer thread. It opens its files, then sleeps on _condition and
        /// copies each batch of queued messages to the local log, the Firehose-bound file, or both,
        /// until _destroyed is set.
        /// </summary>
        protected void SaveLogs(object obj)
        {
            List<string> messagesBuffer = new List<string>();

            bool writeLocalLogs = ((bool[])obj)[0];
            bool writeKinesisLogs = ((bool[])obj)[1];

            FileStream localFileStream = null;
            StreamWriter localFileWriter = null;
            FileStream kinesisFileStream = null;

            if (writeLocalLogs)
            {
                // Each failed open waits for the next signal before retrying, so a retry happens
                // only after a new log message or shutdown.
                while (localFileStream == null)
                {
                    try
                    {
                        // FileMode.Create truncates the local log on every start, and
                        // FileShare.Read lets other readers open it while it is being written.
                        localFileStream = File.Open(Path.Combine(PERSISTENT_DATA_PATH, _localFileName), FileMode.Create, FileAccess.Write, FileShare.Read);
                    }
                    catch
                    {
                        _condition.WaitOne();
                    }
                }

                while (localFileWriter == null)
                {
                    try
                    {
                        localFileWriter = new StreamWriter(localFileStream);
                    }
                    catch
                    {
                        _condition.WaitOne();
                    }
                }
            }

            if (writeKinesisLogs)
            {
                while (kinesisFileStream == null)
                {
                    try
                    {
                        // Named by the current tick count plus the config extension, so each run
                        // and each rollover gets a new file that SendKinesisFiles later picks up.
                        kinesisFileStream = File.Open(Path.Combine(PERSISTENT_DATA_PATH, DateTime.UtcNow.Ticks + _kinesisFileExtension), FileMode.Create, FileAccess.Write, FileShare.Read);
                    }
                    catch
                    {
                        _condition.WaitOne();
                    }
                }
            }

            try
            {
                while ((_destroyed == false))
                {
                    _condition.WaitOne();

                    if (_destroyed == true)
                    {
                        break;
                    }

                    lock (_messageQueueLock)
                    {
                        if (_messagesQueue.Count == 0)
                        {
                            // Leaving the lock and going back to WaitOne; a wake with an empty
                            // queue does nothing.
                            continue;
                        }

                        // Copies the messages and clears the queue under the lock, so writing to
                        // disk happens without holding it.
                        messagesBuffer.AddRange(_messagesQueue);
                        _messagesQueue.Clear();
                    }

                    if (writeKinesisLogs)
                    {
                        // Each line is device id, session id and the JSON message, separated by
                        // tabs and ending in a newline.
                        IEnumerable<byte[]> messageBytes = messagesBuffer.Select(message => Encoding.UTF8.GetBytes(string.Format("{0}\t{1}\t{2}", _deviceId, _sessionId, message + '\n')));

                        foreach (byte[] message in messageBytes)
                        {
                            // Starts a new file before a line would push the current one past
                            // MAX_BUFFER_SIZE, so each file fits within that limit when uploaded
                            // as one record. A single line larger than the limit still goes into a
                            // new file on its own.
                            if (kinesisFileStream.Length + message.Length > MAX_BUFFER_SIZE)
                            {
                                kinesisFileStream.Dispose();
                                kinesisFileStream = File.Open(Path.Combine(PERSISTENT_DATA_PATH, DateTime.UtcNow.Ticks + _kinesisFileExtension), FileMode.Create, FileAccess.Write, FileShare.Read);
                            }

                            kinesisFileStream.Write(message, 0, message.Length);
                            // Flushing after each line keeps the file on disk up to date if the
                            // process stops.
                            kinesisFileStream.Flush();
                        }
                    }

                    if (localFileWriter != null)
                    {
                        foreach (string message in messagesBuffer)
                        {
                            localFileWriter.WriteLine(message);
                        }
                        localFileWriter.Flush();
                    }

                    messagesBuffer.Clear();
                }
            }
            catch
            {
                // ignored
            }
            finally
            {
                // Runs however the loop ends, including after an ignored exception, so the file
                // handles are released.
                if (kinesisFileStream != null)
                {
                    kinesisFileStream.Dispose();
                }

                if (localFileWriter != null)
                {
                    localFileWriter.Dispose();
                    localFileStream.Dispose();
                }
            }
        }
    }
}
