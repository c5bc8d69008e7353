/*
 * Stores the connection list as an XML file on an SFTP, FTPS or FTP server and works through an
 * SFTPDataSourceSession that holds the connection and the downloaded bytes. Initialize must run
 * first, because it passes the file name to the session and opens the connection. GetConnections
 * parses the session's last download into the connections field, which keeps the previous result
 * when a fetch fails. SaveConnection and DeleteConnection reload that list, change it, and upload
 * the whole file again as UTF-8 XML.
 */
using Core.Graphics;
using IxdaZo;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    [Serializable]
    public class SFTPConnectionDataSource : BaseXmlConnectionDataSource
    {
        private readonly SFTPDataSourceSession sftpDataSourceSession = new SFTPDataSourceSession();
        /// <summary>
        /// Last list that was parsed. It is null until a fetch succeeds, and it is returned
        /// unchanged when a later fetch fails.
        /// </summary>
        Connection[] connections;

        public SFTPConnectionDataSource()
        {
            FtpConnection = new FtpConnection();
            // The default port is the SSH port 22.
            FtpConnection.Port = 22;
            AutoRefreshInterval = 300;
        }

        public override IImage DashboardImageLarge { get { return Core.Graphics.Image.ImageNamed(Resources.DashboardSFtpLarge); } }

        [System.Xml.Serialization.XmlIgnore]
        public override int DatabaseVersion { get { return 0; } set { } }

        public override DataSourceCategory DataSourceCategory { get { return DataSourceCategory.Cloud; } }
        public override DataSourceType DataSourceType { get { return DataSourceType.SFTP; } }

        public override DataSourceUsage DataSourceUsage { get { return DataSourceUsage.Everyone; } }

        public string Filename { get; set; }

        public FtpConnection FtpConnection { get; set; }

        public override IImage ImageLarge { get { return Core.Graphics.Image.ImageNamed(Resources.DataSourceSFtpLarge); } }

        public override IImage ImageSmall { get { return Core.Graphics.Image.ImageNamed(Resources.DataSourceSFtpSmall); } }

        public override bool IsUpgradeRequired { get { return false; } }
        public override bool NeedsAutoRefresh
        {
            get
            {
                if (IsOffline)
                    return false;
                // Offline mode turns auto-refresh off whatever the session reports.
                return sftpDataSourceSession.NeedsRefresh();
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string Password
        {
            get
            {
                // The empty case skips decryption and encryption, matching how the S3 source
                // handles its secret.
                if (string.IsNullOrEmpty(SafePassword))
                    return string.Empty;
                return EncryptionManager.DecryptBasic(SafePassword, HashKey());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafePassword = string.Empty;
                    return;
                }

                SafePassword = EncryptionManager.EncryptBasic(value, HashKey());
            }
        }

        public string Path { get; set; }

        public string SafePassword { get; set; }

        public override bool SupportMasterKey { get { return true; } }

        public override bool SupportOfflineMode { get { return false; } }

        public override string TypeName { get { return "SFTP/FTPS/FTP"; } }

        public override void Assign(BaseConnectionDataSource dataSource)
        {
            base.Assign(dataSource);

            SFTPConnectionDataSource ftpdataSource = dataSource as SFTPConnectionDataSource;
            if (ftpdataSource == null)
                return;

            ftpdataSource.Filename = Filename;
            ftpdataSource.Path = Path;
            // The target receives the result of Clone instead of sharing the same FtpConnection
            // reference.
            ftpdataSource.FtpConnection = FtpConnection.Clone();
        }

        public override bool DeleteConnection(Connection connection)
        {
            connections = GetConnections();
            // Null means no list was ever loaded, so the delete stops instead of uploading a file
            // with missing entries.
            if (connections == null)
            {
                return (false);
            }

            var connList = connections.ToList();
            // Every entry with a matching ID is dropped, including duplicates.
            connList.RemoveAll(c => c.ID == connection.ID);

            var xml = base.WriteXml(connList.ToArray());
            var bytes = System.Text.Encoding.UTF8.GetBytes(xml);
            if (sftpDataSourceSession.SaveConnection(bytes))
            {
                return true;
            }
            return false;
        }

        public override Connection[] GetConnections()
        {
            if (sftpDataSourceSession.GetConnections())
            {
                // A successful fetch with no bytes counts as an empty list. The cached connections
                // field is left untouched in this case.
                if (sftpDataSourceSession.DownloadedItem == null)
                    return new Connection[0];
                var fileString = System.Text.Encoding.UTF8.GetString(sftpDataSourceSession.DownloadedItem);
                connections = ReadXml(fileString);
            }
            return connections;
        }

        public override DataSourceSettings GetDataSourceSettings()
        {
            if (!PingManager.HasActiveInternetConnection)
                throw new Exception(MsgResources.NetworkIsUnreachable);

            return base.GetDataSourceSettings();
        }

        public override bool Initialize()
        {
            // The session needs the remote file name before it connects.
            sftpDataSourceSession.FilePath = Filename;

            var code = sftpDataSourceSession.Connect(FtpConnection);

            // A cancelled password prompt returns false quietly, whatever completion code was
            // reported.
            if (sftpDataSourceSession.PasswordPromptCanceled)
                return false;

            switch (code)
            {
                case CompletionCode.SUCCESS:
                    return true;

                case CompletionCode.FAIL_CONNECTION_REFUSED:
                    // A refused connection is raised as a network error. Other failures show the
                    // completion code to the user and return false.
                    throw new global::Android.Accounts.NetworkErrorException("UnableToDetectTheInternet");

                default:
                    UIService.ShowMessage(MsgResources.AnErrorOccurredWhileRefreshingTheList + Environment.NewLine + Environment.NewLine + code);
                    break;
            }

            return false;
        }

        public override bool? SaveConnection(Connection connection)
        {
            connections = GetConnections();
            if (connections == null)
            {
                return (false);
            }

            var connList = connections.ToList();
            // A null connection uploads the current list unchanged.
            if (connection != null)
                AddConnection(connList, connection);
            var xml = base.WriteXml(connList.ToArray());
            var bytes = System.Text.Encoding.UTF8.GetBytes(xml);
            if (sftpDataSourceSession.SaveConnection(bytes))
            {
                return true;
            }
            return false;
        }

        private static string HashKey() { return "0EA16EA09"; }

        /// <summary>
        /// Removes earlier copies of the connection in three passes and then appends it at the end.
        /// Remove drops the first item equal to it. For a group, the last remaining group with the
        /// same ID is removed. Then the last remaining item of any type with that ID is removed.
        /// For example, with [A id1, G id2 group, B id3] and a saved group with id2, G is removed
        /// at index 1, no later item matches, and the result is [A, B, G'].
        /// </summary>
        private void AddConnection(System.Collections.Generic.List<Connection> connections, Connection connection)
        {
            int folderIndex = -1;
            int connectionIndex = -1;

            var removeResult = connections.Remove(connection);

            if (connection.ConnectionType == ConnectionType.Group)
            {
                foreach (var con in connections)
                {
                    if (con.ConnectionType == ConnectionType.Group && con.ID == connection.ID)
                    {
                        folderIndex = connections.IndexOf(con);
                    }
                }
            }

            if (folderIndex != -1)
                connections.RemoveAt(folderIndex);

            foreach (var con in connections)
            {
                if (con.ID == connection.ID)
                {
                    connectionIndex = connections.IndexOf(con);
                }
            }

            if (connectionIndex != -1)
                connections.RemoveAt(connectionIndex);

            connections.Add(connection);
        }
    }
}
