/*
 * Keeps the whole connection list of this data source as one serialized object in an Amazon S3
 * bucket, under the key named by KeyName. InitAws builds an S3 client once, checks it by listing
 * buckets, and caches it in amazonS3Client, which the get and put helpers then share.
 * GetConnections downloads and deserializes that object. SaveConnection and DeleteConnection read
 * the full list, change it in memory, and upload the full array again, replacing the stored
 * object. S3 error codes go through HandleAWSExceptionAsync, which shows a message for the codes
 * it knows and reports whether it dealt with the error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    [Serializable]
    public class S3ConnectionDataSource : BaseConnectionDataSource
    {
        /// <summary>
        /// Client created and cached by InitAws. It stays null until a client has been built and
        /// its bucket listing has succeeded, so a failed attempt is retried on the next call.
        /// </summary>
        private IAmazonS3 amazonS3Client;
        public S3ConnectionDataSource()
        {
        }
        public string AccessKeyId { get; set; }

        public string BucketName { get; set; }
        public override IImage DashboardImageLarge { get { return Core.Graphics.Image.ImageNamed(Resources.DashboardS3Large); } }
        [System.Xml.Serialization.XmlIgnore]
        public override int DatabaseVersion { get { return 0; } set { } }

        public override DataSourceCategory DataSourceCategory { get { return DataSourceCategory.Cloud; } }
        public override DataSourceCategoryDetail DataSourceCategoryDetail { get { return DataSourceCategoryDetail.None; } }

        public override DataSourceType DataSourceType { get { return DataSourceType.S3; } }

        public override DataSourceUsage DataSourceUsage { get { return DataSourceUsage.Everyone; } }

        public override Core.Graphics.IImage ImageLarge { get { return Core.Graphics.Image.ImageNamed(Resources.DataSourceS3Large); } }
        public override IImage ImageSmall { get { return Core.Graphics.Image.ImageNamed(Resources.DataSourceS3Small); } }
        public override bool IsUpgradeRequired { get { return false; } }

        public string KeyName { get; set; }

        /// <summary>
        /// Encrypted form of the secret key. This is the value that gets serialized, while
        /// SecretAccessKey is excluded from XML and only decrypts or encrypts through this
        /// property.
        /// </summary>
        public string SafeSecretAccessKey { get; set; }
        [System.Xml.Serialization.XmlIgnore]
        public string SecretAccessKey
        {
            get
            {
                // An empty stored value reads as an empty string and is not passed to the
                // decryptor.
                if (string.IsNullOrEmpty(SafeSecretAccessKey))
                    return string.Empty;
                return EncryptionManager.DecryptBasic(SafeSecretAccessKey, HashKey());
            }
            set
            {
                // Clearing the secret stores an empty string rather than an encrypted empty value.
                if (string.IsNullOrEmpty(value))
                {
                    SafeSecretAccessKey = string.Empty;
                    return;
                }

                SafeSecretAccessKey = EncryptionManager.EncryptBasic(value, HashKey());
            }
        }
        public override string TypeName { get { return "Amazon S3"; } }
        /// <summary>
        /// Returns true only when certificate validation reported no SSL policy errors.
        /// </summary>
        public static bool TrustAllCertificateValidation(object sender, System.Security.Cryptography.X509Certificates.X509Certificate cert, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            return errors == System.Net.Security.SslPolicyErrors.None;
        }
        public override void Assign(BaseConnectionDataSource dataSource)
        {
            base.Assign(dataSource);

            // Values flow from this instance into the argument. The secret passes through the
            // SecretAccessKey property, so it is decrypted here and encrypted again on the target.
            S3ConnectionDataSource s3ConnectionDataSource = dataSource as S3ConnectionDataSource;
            if (s3ConnectionDataSource == null)
                return;


            s3ConnectionDataSource.KeyName = this.KeyName;
            s3ConnectionDataSource.BucketName = this.BucketName;
            s3ConnectionDataSource.SecretAccessKey = this.SecretAccessKey;
            s3ConnectionDataSource.AccessKeyId = this.AccessKeyId;
        }
        public override bool DeleteConnection(Connection connection)
        {
            // With no working client there is nothing to change, so the delete reports failure
            // before reading.
            if (InitAws() == null)
                return false;

            var connections = new List<Daldevel.RemoteDesktopManager.Business.Connection>();
            var connnectionsArray = this.GetConnections();
            if (!Daldevel.Utils.ArrayUtils.IsNullOrEmpty(connnectionsArray)) connections.AddRange(connnectionsArray);

            DoRemove(connections, connection);

            // The upload rewrites the whole object with the list that remains after removal.
            return PerformPutToS3Async(SerializationManager.SaveObjectToString(connections.ToArray()));
        }
        private static string HashKey() { return "2C632319D"; }
        /// <summary>
        /// Blocks until the download finishes. An empty or missing body gives an empty array
        /// instead of a deserialization attempt, for example right after a NoSuchKey prompt has
        /// created an empty object.
        /// </summary>
        public override Connection[] GetConnections()
        {

            var xml = PerformGetFromS3Async();
            if (string.IsNullOrEmpty(xml))
                return new Connection[0];
            return (Connection[])SerializationManager.LoadObjectFromString(xml, typeof(Connection[]));

        }
        public override DataSourceSettings GetDataSourceSettings()
        {
            // Fails early with an exception when the internet check in IsInternetConnected returns
            // false.
            if (!IsInternetConnected())
                throw new Exception("Unable to detect the internet connection.");

            return base.GetDataSourceSettings();
        }
        public override bool? SaveConnection(Connection connection)
        {
            if (InitAws() == null)
                return false;

            var connections = new List<Daldevel.RemoteDesktopManager.Business.Connection>();
            var connnectionsArray = this.GetConnections();
            if (!Daldevel.Utils.ArrayUtils.IsNullOrEmpty(connnectionsArray)) connections.AddRange(connnectionsArray);

            // The entry is removed first and then appended, so saving an existing connection
            // replaces it instead of duplicating it, and the connection ends up last in the list.
            DoRemove(connections, connection);

            connections.Add(connection);

            return PerformPutToS3Async(SerializationManager.SaveObjectToString(connections.ToArray()));
        }

        public override void SetDefaultSettings()
        {
            base.SetDefaultSettings();

            // Blank or whitespace-only values are replaced. Values the user has already set stay
            // as they are.
            if (string.IsNullOrWhiteSpace(KeyName))
                KeyName = "es.db";

            if (string.IsNullOrWhiteSpace(Name))
                Name = "Amazon S3";
        }
        protected bool IsInternetConnected()
        {
            if (!PingManager.HasActiveInternetConnection)
            {
                // The error is shown only when the source is not in offline mode and is the
                // currently selected data source. The method still returns false in every case
                // where there is no connection.
                if (!IsOffline)
                {
                    if (DataSourceManager.DataSourceID == ID.ToString())
                        UIService.ShowErrorMessage(string.Format(MsgResources.XUnableToDetectTheInternet, this.Name));
                }

                return false;
            }

            return true;
        }
        async Task<PutObjectResponse> PutObjectAsync(PutObjectRequest request)
        {
            return await amazonS3Client.PutObjectAsync(request);
        }
        IAmazonS3 InitAws()
        {
            if (amazonS3Client != null)
            {
                return amazonS3Client;
            }

            try
            {
                AmazonS3Config myconfig = new AmazonS3Config();
                // US East 1 is the fixed region. The RDM_S3_SERVICE_URL environment variable can
                // redirect the client to another endpoint, and in that case path-style addressing
                // is switched on.
                myconfig.RegionEndpoint = RegionEndpoint.USEast1;
                var serviceUrl = System.Environment.GetEnvironmentVariable("RDM_S3_SERVICE_URL");
                if (!string.IsNullOrEmpty(serviceUrl))
                {
                    myconfig.ServiceURL = serviceUrl;
                    myconfig.ForcePathStyle = true;
                }

                amazonS3Client = new AmazonS3Client(this.AccessKeyId, this.SecretAccessKey, myconfig);
                // Listing buckets makes a real request with the given credentials, so bad keys
                // fail here rather than on the first get or put.
                amazonS3Client.ListBucketsAsync().GetAwaiter().GetResult();

                return amazonS3Client;
            }
            catch (AmazonS3Exception s3Exception)
            {
                // Credential or bucket errors show a message to the user. Every S3 failure makes
                // this method return null, whether the handler dealt with it or not.
                var handled = HandleAWSExceptionAsync(s3Exception, "creating AmazonS3Client");
                return null;
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                return null;
            }

        }
        /// <summary>
        /// Runs synchronously by blocking on GetObjectAsync. Handled S3 errors give an empty
        /// string, an S3 error the handler does not claim is rethrown, and other exceptions
        /// propagate to the caller.
        /// </summary>
        private string PerformGetFromS3Async()
        {
            amazonS3Client = InitAws();
            if (amazonS3Client == null)
                return string.Empty;

            try
            {
                var gor = new GetObjectRequest()
                {
                    BucketName = this.BucketName,
                    Key = KeyName
                };

                if (OptionManager.Options.IsDebugLevel(DebugLevel.Debug))
                {
                    LogManager.LogDebug(string.Format("Loading file: {0} from bucket: {1}", KeyName, BucketName), DebugLevel.Debug);
                }

                using (GetObjectResponse response = amazonS3Client.GetObjectAsync(gor).GetAwaiter().GetResult())
                using (Stream responseStream = response.ResponseStream)
                using (MemoryStream resultStream = new MemoryStream())
                {
                    // The response body is buffered into memory and rewound to position 0 before
                    // being read as text.
                    Daldevel.Utils.StreamUtils.Copy(responseStream, resultStream);
                    resultStream.Position = 0;
                    using (StreamReader reader = new StreamReader(resultStream))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            catch (AmazonS3Exception s3Exception)
            {
                var handled = HandleAWSExceptionAsync(s3Exception, "calling GetObjectAsync");
                if (!handled)
                    throw;
            }

            return string.Empty;
        }
        /// <summary>
        /// Returns true when the error code is one it shows a message for: bad credentials, a
        /// missing bucket, or a missing key. Unknown or empty codes return false, so callers may
        /// rethrow them.
        /// </summary>
        private bool HandleAWSExceptionAsync(AmazonS3Exception s3Exception, string senderName)
        {
            if (s3Exception == null)
            {
                LogManager.LogError("S3Exception is null!");
                return false;
            }

            if (string.IsNullOrEmpty(s3Exception.ErrorCode))
                return false;

            if (s3Exception.ErrorCode.Equals("InvalidParameterException") || s3Exception.ErrorCode.Equals("InvalidAccessKeyId"))
            {
                UIService.ShowErrorMessage(MsgResources.PleaseCheckTheProvidedAWSCredentials);
                return true;
            }
            else if (s3Exception.ErrorCode.Equals("NoSuchBucket"))
            {
                UIService.ShowErrorMessage(MsgResources.S3BucketNotFound);
                return true;
            }
            else if (s3Exception.ErrorCode.Equals("NoSuchKey"))
            {
                // When the user accepts, an empty object is uploaded at KeyName, so later reads
                // find the key and return an empty list.
                if (UIService.ShowOKCancelConfirmationMessage(MsgResources.S3FileNotFoundDoYouWantUsToCreateIt))
                {
                    PerformPutToS3Async(string.Empty);
                }
                return true;
            }
            else
            {
                LogManager.LogSilentError(string.Format("AWS ErrorCode:{0}, Sender Name:{1}, Exception:{2}!", s3Exception.ErrorCode, senderName, s3Exception.Message));
                return false;
            }
        }
        /// <summary>
        /// Uploads newValue as the full content of the object. Only an HTTP 200 response counts as
        /// success, and any exception is logged and gives false.
        /// </summary>
        private bool PerformPutToS3Async(string newValue)
        {
            amazonS3Client = InitAws();

            try
            {
                var pos = new PutObjectRequest();
                pos.AutoCloseStream = true;
                pos.ContentBody = newValue;
                pos.BucketName = this.BucketName;
                pos.Key = KeyName;

                PutObjectResponse response = PutObjectAsync(pos).GetAwaiter().GetResult();

                if (response == null || response.HttpStatusCode != System.Net.HttpStatusCode.OK)
                {
                    LogManager.LogSilentError("S3 Customer Passwords upload error");
                    return false;
                }
                return true;
            }
            catch (AmazonS3Exception s3Exception)
            {
                var handled = HandleAWSExceptionAsync(s3Exception, "calling PutObjectAsync");
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }
            return false;
        }
    }
}
