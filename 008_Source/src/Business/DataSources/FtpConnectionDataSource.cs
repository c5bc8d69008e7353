#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Android.Accounts;
using Core.Graphics;
using IxdaZo;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business.Data;

#endregion

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// A data source stored in an Ftp server.
    /// </summary>
    [Serializable]
    public class FtpConnectionDataSource : BaseXmlConnectionDataSource
    {
        private Connection[] connections;
        private readonly FtpDataSourceSession ftpDataSourceSession;

        /// <summary>
        /// Initializes a new instance of the <see cref="FtpConnectionDataSource"/> class.
        /// </summary>
        public FtpConnectionDataSource()
        {
            // The session is created here because the field is readonly and is shared by every
            // read and write of this instance.
            ftpDataSourceSession = new FtpDataSourceSession();

            FtpConnection = new FtpConnection();

            AutoRefreshInterval = 300;
        }

        /// <summary>
        /// Gets the Image used in the dashboard.
        /// </summary>
        public override IImage DashboardImageLarge => (Image.ImageNamed(Resources.DashboardFtpLarge));

        /// <summary>
        /// Gets or Sets the Database version.
        /// </summary>
        [XmlIgnore]
        public override int DatabaseVersion
        {
            // Always 0 and the setter discards the value; the property is also excluded from XML.
            get { return 0; }
            set { }
        }

        /// <summary>
        /// Gets the category of the data source.
        /// </summary>
        public override DataSourceCategory DataSourceCategory => (DataSourceCategory.Default);

        /// <summary>
        /// Gets the type of the data source.
        /// </summary>
        public override DataSourceType DataSourceType => (DataSourceType.Ftp);

        /// <summary>
        /// Gets the usage of the data source.
        /// </summary>
        public override DataSourceUsage DataSourceUsage => (DataSourceUsage.Connections);

        /// <summary>
        /// Gets or sets the name of the file in the server.
        /// </summary>
        public string Filename { get; set; }
        /// <summary>
        /// Gets or sets the Connection for the Ftp server.
        /// </summary>
        public FtpConnection FtpConnection { get; set; }

        /// <summary>
        /// Gets the large image of the data source.
        /// </summary>
        public override IImage ImageLarge => (Image.ImageNamed(Resources.DataSourceFtpLarge));

        /// <summary>
        /// Gets the small image of the data source.
        /// </summary>
        public override IImage ImageSmall => (Image.ImageNamed(Resources.DataSourceFtpSmall));

        /// <summary>
        /// Gets a value indicating whether this data source needs an upgrade.
        /// </summary>
        public override bool IsUpgradeRequired => (false);

        /// <summary>
        /// Returns true if data source needs a refresh.
        /// </summary>
        public override bool NeedsAutoRefresh
        {
            get
            {
                // A data source that is offline never asks for an automatic refresh.
                if (IsOffline)
                {
                    return false;
                }

                return ftpDataSourceSession.NeedsRefresh();
            }
        }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get
            {
                // An empty stored value is returned as is, without decryption.
                if (string.IsNullOrEmpty(SafePassword))
                {
                    return (string.Empty);
                }

                return (EncryptionManager.DecryptBasic(SafePassword, GetPasswordKey()));
            }
            set
            {
                // Null and empty are both stored as an empty string rather than encrypted.
                if (string.IsNullOrEmpty(value))
                {
                    SafePassword = string.Empty;
                    return;
                }

                SafePassword = EncryptionManager.EncryptBasic(value, GetPasswordKey());
            }
        }

        /// <summary>
        /// Gets or sets the path to the file in the Ftp server.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets the SafePassword of the data source
        /// </summary>
        public string SafePassword { get; set; }

        /// <summary>
        /// Gets a value indicating whether this data source support master key.
        /// </summary>
        public override bool SupportMasterKey => (true);

        /// <summary>
        /// Gets a value indicating whether this data source support offline mode.
        /// </summary>
        public override bool SupportOfflineMode => (false);

        /// <summary>
        /// Gets the type name.
        /// </summary>
        public override string TypeName => ("Ftp");

        /// <summary>
        /// Assign the data source.
        /// </summary>
        /// <param name="dataSource">Data source to assign.</param>
        public override void Assign(BaseConnectionDataSource dataSource)
        {
            base.Assign(dataSource);

            FtpConnectionDataSource ftpDataSource = dataSource as FtpConnectionDataSource;
            // Other data source types receive only the base assignment.
            if (ftpDataSource == null)
            {
                return;
            }

            ftpDataSource.Filename = this.Filename;
            ftpDataSource.Path = this.Path;
            ftpDataSource.FtpConnection = FtpConnection.Clone();
        }

        /// <summary>
        /// Delete a connection.
        /// </summary>
        /// <param name="connection">Connection to delete.</param>
        /// <returns>Success</returns>
        public override bool DeleteConnection(Connection connection)
        {
            // Reloads the file first so the rewrite starts from the server's current content.
            connections = this.GetConnections();
            if (connections == null)
            {
                return (false);
            }

            var connectionsToWrite = connections.ToList();
            // Matches on ID, so every entry with that ID is removed; the file is rewritten even
            // when nothing matched.
            var position = connectionsToWrite.RemoveAll(c => c.ID == connection.ID);

            var xml = WriteXml(connectionsToWrite.ToArray());
            var bytes = Encoding.UTF8.GetBytes(xml);

            if (ftpDataSourceSession.SaveConnection(bytes))
            {
                return (true);
            }

            return (false);
        }

        /// <summary>
        /// Gets the connections in this datasource.
        /// </summary>
        /// <returns>Connections</returns>
        public override Connection[] GetConnections()
        {
            // When the session fetch fails, the array from the last successful read is returned,
            // which is null if none succeeded; callers treat null as failure.
            if (ftpDataSourceSession.GetConnections())
            {
                // An empty download yields an empty array but leaves the cached connections
                // unchanged.
                if (ftpDataSourceSession.DownloadedItem == null)
                {
                    return new Connection[0];
                }

                string xml = Encoding.UTF8.GetString(ftpDataSourceSession.DownloadedItem);
                connections = ReadXml(xml);
            }
            return (connections);
        }


        /// <summary>
        /// Returns the <see cref="DataSourceSettings"/> for the data source.
        /// </summary>
        /// <returns>Data source settings.</returns>
        public override DataSourceSettings GetDataSourceSettings()
        {
            // Fails fast with a readable message before any network call made by the base class.
            if (!PingManager.HasActiveInternetConnection)
            {
                throw new Exception(MsgResources.NetworkIsUnreachable);
            }

            return base.GetDataSourceSettings();
        }

        /// <summary>
        /// Initialize the datasource instance.
        /// </summary>
        /// <returns>State</returns>
        public override bool Initialize()
        {
            // FilePath must be set before Connect so the session targets the configured file.
            ftpDataSourceSession.FilePath = this.Filename;

            var completionCode = ftpDataSourceSession.Connect(FtpConnection);

            // A canceled password prompt is checked before the completion code, so it fails
            // quietly with no message and no exception.
            if (ftpDataSourceSession.PasswordPromptCanceled)
            {
                return (false);
            }

            switch (completionCode)
            {
                case CompletionCode.SUCCESS:
                // The file is created by the first save, so a missing file still counts as a
                // successful start.
                case CompletionCode.FAIL_PATH_DOES_NOT_EXIST:// a new datasource
                    return (true);
                case CompletionCode.FTP_FAIL_LOGGIN_DENIED:
                    throw new NetworkErrorException("The specified login/password is not authorized for the requested Ftp.");
                // Any other code is shown to the user and reported as failure rather than thrown.
                default:
                    UIService.ShowMessage(
                        MsgResources.AnErrorOccurredWhileRefreshingTheList + Environment.NewLine + Environment.NewLine +
                        completionCode);
                    return (false);
            }
        }

        /// <summary>
        /// Saves a connection.
        /// </summary>
        /// <param name="connection">Connection to save.</param>
        /// <returns>Success.</returns>
        public override bool? SaveConnection(Connection connection)
        {
            connections = this.GetConnections();
            if (connections == null)
            {
                return (false);
            }

            var connectionsToWrite = connections.ToList();
            // A null connection rewrites the current list unchanged.
            if (connection != null)
            {
                InternalUpsert(connectionsToWrite, connection);
            }

            var xml = WriteXml(connectionsToWrite.ToArray());
            var bytes = Encoding.UTF8.GetBytes(xml);

            // The whole file is replaced in one upload; only true or false are returned here,
            // never null.
            if (ftpDataSourceSession.SaveConnection(bytes))
            {
                return (true);
            }

            return (false);
        }

        #region Private Methods
        private static string GetPasswordKey()
        {
            return ("PasswordKey");
        }

        /// <summary>
        /// Removes the stored copy of this connection and appends the new one, so an edited entry
        /// always moves to the end of the list.
        /// </summary>
        private void InternalUpsert(List<Connection> connections, Connection connection)
        {
            var positionToReplace = -1;
            var templatePosition = -1;

            // This removes the same instance if present; entries with the same ID that are other
            // objects are handled by the loops below.
            connections.Remove(connection);

            // A group first drops the last group entry with the same ID, then the loop below drops
            // the last remaining entry with that ID of any type.
            if (connection.ConnectionType == ConnectionType.Group)
            {
                foreach (var itemConnection in connections)
                {
                    if (itemConnection.ConnectionType == ConnectionType.Group && itemConnection.ID == connection.ID)
                    {
                        templatePosition = connections.IndexOf(itemConnection);
                    }
                    
                }
            }

            // Removal waits until after the loop because changing a List during foreach throws
            // InvalidOperationException.
            if (templatePosition != -1)
            {
                connections.RemoveAt(templatePosition);
            }

            foreach (var itemConnection in connections)
            {
                if (itemConnection.ID == connection.ID)
                {
                    positionToReplace = connections.IndexOf(itemConnection);
                }
            }

            if (positionToReplace != -1)
            {
                connections.RemoveAt(positionToReplace);
            }

            connections.Add(connection);
        }
        #endregion
    }
}
