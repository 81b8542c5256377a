using Amazon;
using UnityEngine;

namespace AWSSDK.AWSKinesisFirehose
{
    /// <summary>
    /// What AwsKinesisFirehose.Create needs: where the log goes, who sends it and which log
    /// types are kept.
    /// </summary>
    public class AwsKinesisConfig
    {
        public string         GameObjectName;
        public string         DeviceId;
        public string         SessionId;
        public string         StreamName;
        public string         AccessKeyId;
        public string         SecretAccessKey;
        public RegionEndpoint Region;
        public LogType[]      LogLevels;
        public bool           WriteLocalLogs;
        public bool           WriteKinesisLogs;
    }
}
