// Stand-in for the AWS SDK for Unity's parts that NuGet's AWSSDK packages lack: UnityInitializer (runs
// SDK callbacks on Unity's main thread), the callback-style async types of Amazon.Runtime, and a small
// working Kinesis Firehose client that delivers each record into a local folder instead of AWS.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Amazon.KinesisFirehose.Model;
using Amazon.Runtime;
using UnityEngine;

namespace Amazon
{
    /// <summary>
    /// Runs queued callbacks on the main thread, in its Update.
    /// </summary>
    public class UnityInitializer : MonoBehaviour
    {
        private static UnityInitializer instance;
        private static readonly Queue<KeyValuePair<int, Action>> mainThreadCallbacks = new Queue<KeyValuePair<int, Action>>();

        public static UnityInitializer Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Callbacks still queued for an initializer that was destroyed died with it.
        /// </summary>
        public static void AttachToGameObject(GameObject gameObject)
        {
            if (instance == null)
            {
                lock (mainThreadCallbacks)
                {
                    mainThreadCallbacks.Clear();
                }
            }
            instance = gameObject.AddComponent<UnityInitializer>();
        }

        /// <summary>
        /// Queues a callback for the Update of a later frame; safe from any thread.
        /// </summary>
        internal static void ExecuteOnMainThread(Action callback)
        {
            lock (mainThreadCallbacks)
            {
                mainThreadCallbacks.Enqueue(new KeyValuePair<int, Action>(Time.frameCount, callback));
            }
        }

        private void Update()
        {
            List<Action> due = new List<Action>();
            lock (mainThreadCallbacks)
            {
                while (mainThreadCallbacks.Count > 0 && mainThreadCallbacks.Peek().Key < Time.frameCount)
                {
                    due.Add(mainThreadCallbacks.Dequeue().Value);
                }
            }
            foreach (Action callback in due)
            {
                try
                {
                    callback();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}

namespace Amazon.Runtime
{
    public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> responseObject);

    public class AsyncOptions
    {
        public bool ExecuteCallbackOnMainThread { get; set; } = true;
        public object State { get; set; }
    }

    public class AmazonServiceResult<TRequest, TResponse>
    {
        public AmazonServiceResult(TRequest request, TResponse response, Exception exception, object state)
        {
            Request = request;
            Response = response;
            Exception = exception;
            this.state = state;
        }

        public TRequest Request { get; private set; }
        public TResponse Response { get; private set; }
        public Exception Exception { get; private set; }
        public object state { get; private set; }
    }
}

namespace Amazon.KinesisFirehose.Model
{
    public class Record
    {
        public MemoryStream Data { get; set; }
    }

    public class PutRecordRequest
    {
        public string DeliveryStreamName { get; set; }
        public Record Record { get; set; }
    }

    public class PutRecordResponse
    {
        public string RecordId { get; set; }
    }

    public class PutRecordBatchRequest
    {
        public string DeliveryStreamName { get; set; }
        public List<Record> Records { get; set; } = new List<Record>();
    }

    public class PutRecordBatchResponse
    {
        public int FailedPutCount { get; set; }
        public List<PutRecordBatchResponseEntry> RequestResponses { get; set; } = new List<PutRecordBatchResponseEntry>();
    }

    public class PutRecordBatchResponseEntry
    {
        public string RecordId { get; set; } = string.Empty;
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}

namespace Amazon.KinesisFirehose
{
    public interface IAmazonKinesisFirehose
    {
        void PutRecordAsync(PutRecordRequest request, AmazonServiceCallback<PutRecordRequest, PutRecordResponse> callback, AsyncOptions options = null);

        void PutRecordAsync(string deliveryStreamName, Record record, AmazonServiceCallback<PutRecordRequest, PutRecordResponse> callback, AsyncOptions options = null);

        void PutRecordBatchAsync(PutRecordBatchRequest request, AmazonServiceCallback<PutRecordBatchRequest, PutRecordBatchResponse> callback, AsyncOptions options = null);
    }

    /// <summary>
    /// Each record delivered is stored as a file named by arrival time and record id in the stream's
    /// folder. The answer comes on a later frame, on the main thread unless the options say otherwise.
    /// </summary>
    public class AmazonKinesisFirehoseClient : IAmazonKinesisFirehose
    {
        /// <summary>
        /// Where records go. When null, each stream goes to &lt;persistentDataPath&gt;/firehose/&lt;stream name&gt;.
        /// </summary>
        public static string DeliveryFolder;

        /// <summary>
        /// Credentials and region are kept but never used in this stub; the real client signs each
        /// request with them and sends it to that region's endpoint.
        /// </summary>
        public AmazonKinesisFirehoseClient(AWSCredentials credentials, RegionEndpoint region)
        {
            Credentials = credentials;
            Region = region;
        }

        public AWSCredentials Credentials { get; private set; }
        public RegionEndpoint Region { get; private set; }

        public static string DeliveryFolderFor(string deliveryStreamName)
        {
            return DeliveryFolder ?? Path.Combine(Application.persistentDataPath, "firehose", deliveryStreamName);
        }

        public void PutRecordAsync(PutRecordRequest request, AmazonServiceCallback<PutRecordRequest, PutRecordResponse> callback, AsyncOptions options = null)
        {
            PutRecordResponse response = null;
            Exception exception = null;
            try
            {
                response = new PutRecordResponse { RecordId = Store(request.DeliveryStreamName, request.Record) };
            }
            catch (Exception e)
            {
                exception = e;
            }
            Answer(callback, new AmazonServiceResult<PutRecordRequest, PutRecordResponse>(request, response, exception, options?.State), options);
        }

        public void PutRecordAsync(string deliveryStreamName, Record record, AmazonServiceCallback<PutRecordRequest, PutRecordResponse> callback, AsyncOptions options = null)
        {
            PutRecordAsync(new PutRecordRequest { DeliveryStreamName = deliveryStreamName, Record = record }, callback, options);
        }

        /// <summary>
        /// A record that cannot be stored fails alone: its entry has no record id and carries the error.
        /// </summary>
        public void PutRecordBatchAsync(PutRecordBatchRequest request, AmazonServiceCallback<PutRecordBatchRequest, PutRecordBatchResponse> callback, AsyncOptions options = null)
        {
            PutRecordBatchResponse response = new PutRecordBatchResponse();
            // This stub sets no limit on the batch; the service accepts at most 500 records per
            // PutRecordBatch call.
            foreach (Record record in request.Records)
            {
                PutRecordBatchResponseEntry entry = new PutRecordBatchResponseEntry();
                try
                {
                    entry.RecordId = Store(request.DeliveryStreamName, record);
                }
                catch (Exception e)
                {
                    entry.ErrorCode = e.GetType().Name;
                    entry.ErrorMessage = e.Message;
                    response.FailedPutCount++;
                }
                response.RequestResponses.Add(entry);
            }
            // Exception is always null in this stub, even when every record fails; the service
            // fails a whole request that lacks a stream name.
            Answer(callback, new AmazonServiceResult<PutRecordBatchRequest, PutRecordBatchResponse>(request, response, null, options?.State), options);
        }

        private static string Store(string deliveryStreamName, Record record)
        {
            if (string.IsNullOrEmpty(deliveryStreamName))
            {
                throw new ArgumentException("AmazonKinesisFirehoseClient : no delivery stream name");
            }
            if (record == null || record.Data == null)
            {
                throw new ArgumentException("AmazonKinesisFirehoseClient : record has no data");
            }
            string folder = DeliveryFolderFor(deliveryStreamName);
            Directory.CreateDirectory(folder);
            string recordId = Guid.NewGuid().ToString("N");
            File.WriteAllBytes(Path.Combine(folder, DateTime.UtcNow.Ticks.ToString("D19") + "_" + recordId), record.Data.ToArray());
            return recordId;
        }

        private static void Answer<TRequest, TResponse>(AmazonServiceCallback<TRequest, TResponse> callback, AmazonServiceResult<TRequest, TResponse> result, AsyncOptions options)
        {
            if (callback == null)
            {
                return;
            }
            if (options != null && !options.ExecuteCallbackOnMainThread)
            {
                ThreadPool.QueueUserWorkItem(_ => callback(result));
                return;
            }
            if (UnityInitializer.Instance == null)
            {
                UnityInitializer.AttachToGameObject(new GameObject("UnityInitializer"));
            }
            UnityInitializer.ExecuteOnMainThread(() => callback(result));
        }
    }
}
