using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Android.Accounts;
using IxdaZo;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;
using Services.Android.IxdaZo.ClientBuilders;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// A data source kept as one XML file in a Google Drive folder.
    /// </summary>
    [Serializable]
    public class GoogleDriveConnectionDataSource : BaseXmlConnectionDataSource
    {
        private const int ExecutionTimeout = 20 * 1000;
        private const int ExecutionCheckDelay = 100;

        private GoogleDriveClient client;
        private readonly AutoResetEvent connectionEvent = new AutoResetEvent(false);
        private bool isConnected;

        public GoogleDriveConnectionDataSource()
        {
            GoogleDriveConnection = new GoogleDriveConnection();
            FileName = "data.rdm";
            AutoRefreshInterval = 300;
        }

        [XmlIgnore]
        public override int DatabaseVersion
        {
            get { return 0; }
            set { }
        }

        public override DataSourceCategory DataSourceCategory => DataSourceCategory.Cloud;

        public override DataSourceType DataSourceType => DataSourceType.GoogleDrive;

        public override DataSourceUsage DataSourceUsage => DataSourceUsage.Everyone;

        public string FileName { get; set; }

        public GoogleDriveConnection GoogleDriveConnection { get; set; }

        public override bool IsUpgradeRequired => false;

        public override bool SupportMasterKey => true;

        public override bool SupportOfflineMode => false;

        public override string TypeName => "Google Drive";

        public override void Assign(BaseConnectionDataSource dataSource)
        {
            base.Assign(dataSource);

            var googleDriveDataSource = dataSource as GoogleDriveConnectionDataSource;
            if (googleDriveDataSource == null)
            {
                return;
            }

            googleDriveDataSource.FileName = FileName;
            googleDriveDataSource.GoogleDriveConnection = GoogleDriveConnection.Clone();
        }

        public override bool Initialize()
        {
            var completionCode = Connect();
            if (completionCode == CompletionCode.SUCCESS)
            {
                return true;
            }

            UIService.ShowMessage(MsgResources.AnErrorOccurredWhileRefreshingTheList + Environment.NewLine + Environment.NewLine + completionCode);
            return false;
        }

        public override Connection[] GetConnections()
        {
            var file = FindFile();
            if (file == null)
            {
                return new Connection[0];
            }

            var data = new byte[file.Size];
            Execute(c => c.Download(file.Id, data));
            return ReadXml(Encoding.UTF8.GetString(data));
        }

        public override bool? SaveConnection(Connection connection)
        {
            var connections = GetConnections().ToList();
            if (connection != null)
            {
                DoRemove(connections, connection);
                connections.Add(connection);
            }

            return Upload(connections);
        }

        public override bool DeleteConnection(Connection connection)
        {
            var connections = GetConnections().ToList();
            DoRemove(connections, connection);
            return Upload(connections);
        }

        private bool Upload(List<Connection> connections)
        {
            var data = Encoding.UTF8.GetBytes(WriteXml(connections.ToArray()));
            return Execute(c => c.Upload(data, FileName, GoogleDriveConnection.FolderId, TransferMode.TRANSFER_MODE_OVERWRITE), false) != null;
        }

        private GoogleDriveResult.ListItem FindFile()
        {
            var result = Execute(c => c.List(GoogleDriveConnection.FolderId, false));
            return result.GetList().OfType<GoogleDriveResult.ListItem>().FirstOrDefault(i => !i.IsDirectory && i.Name == FileName);
        }

        private CompletionCode Connect()
        {
            if (isConnected)
            {
                return CompletionCode.SUCCESS;
            }

            client = new GoogleDriveClientBuilder(GoogleDriveConnection).GoogleDriveConnection();
            client.Connected += (sender, e) =>
            {
                isConnected = true;
                Services.Application.ShutdownRequested += Close;
                connectionEvent.Set();
            };
            client.Disconnected += (sender, e) =>
            {
                Services.Application.ShutdownRequested -= Close;
                isConnected = false;
                connectionEvent.Set();
            };

            connectionEvent.Reset();
            var result = client.Connect();
            if (result != CompletionCode.SUCCESS)
            {
                return result;
            }

            if (!connectionEvent.WaitOne(ExecutionTimeout))
            {
                client.Disconnect();
                return CompletionCode.FAIL_TIMEOUT;
            }

            return isConnected ? CompletionCode.SUCCESS : client.DisconnectionReason;
        }

        // The connection, and the native threads that serve it, end when the application shuts down.
        private bool Close()
        {
            client.Disconnect();
            return true;
        }

        /// <summary>
        /// Runs one transfer and waits for its result; throws (or returns null) when it fails.
        /// </summary>
        private GoogleDriveResult Execute(Func<GoogleDriveClient, IntPtr> start, bool throwIfError = true)
        {
            var connectResult = Connect();
            if (connectResult != CompletionCode.SUCCESS)
            {
                throw new NetworkErrorException(MsgResources.UnableToLoadTheData + Environment.NewLine + Environment.NewLine + connectResult);
            }

            var transferId = start(client);
            var waited = 0;
            ITransferProgress progress;
            while ((progress = client.PeekTransferProgress(transferId)) != null && !progress.Completed && waited < ExecutionTimeout)
            {
                Thread.Sleep(ExecutionCheckDelay);
                waited += ExecutionCheckDelay;
            }

            var result = client.GetCompletedTransfer(transferId) as GoogleDriveResult;
            if (result == null)
            {
                client.Abort(transferId);
            }

            if (result != null && result.Result == CompletionCode.SUCCESS)
            {
                return result;
            }

            if (!throwIfError)
            {
                return null;
            }

            throw new Exception(MsgResources.UnableToLoadTheData + Environment.NewLine + Environment.NewLine + (result?.Result ?? CompletionCode.FAIL_TIMEOUT));
        }
    }
}
