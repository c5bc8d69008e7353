/*
 * Keeps connections in a single XML file on a WebDAV server and reaches it through a WebDavHelper
 * instance owned by this data source. Initialize must run first: it points the helper at Directory
 * and FileName, resolves the password (prompting when AlwaysAskForPassword is set) and connects.
 * GetConnections downloads the file as UTF-8 XML and caches the parsed array in _connections.
 * SaveConnection and DeleteConnection reload that list, change it in memory and upload the whole
 * serialized list again. The password is persisted only in encrypted form in SafePassword, and
 * Password decrypts or encrypts it on access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Android.Accounts;
using Core.Graphics;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class WebDavConnectionDataSource : BaseXmlConnectionDataSource
    {
        
        public override IImage DashboardImageLarge => Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.DashboardFtpLarge);

        [XmlIgnore]
        public override int DatabaseVersion
        {
            // Fixed at 0; any assigned value is discarded.
            get => 0;
            set
            {
            }
        }

        public override DataSourceCategory DataSourceCategory => DataSourceCategory.File;

        public override DataSourceCategoryDetail DataSourceCategoryDetail => DataSourceCategoryDetail.None;

        public override DataSourceType DataSourceType => DataSourceType.WebDavFile;

        public override DataSourceUsage DataSourceUsage => DataSourceUsage.UserSpecific;

        public string Directory { get; set; }

        /// <summary>
        /// Resolves the device's public Downloads folder on every read.
        /// </summary>
        public string DownloadPath => Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath  ;

        public string FileName { get; set; }

        public string Host { get; set; }

        public override IImage ImageLarge => Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.SessionWebDavLarge);

        public override IImage ImageSmall => Image.ImageNamed(Daldevel.RemoteDesktopManager.Properties.Resources.SessionWebDavSmall);

        public override bool IsUpgradeRequired => false;

        public string KeyName { get; set; }

        public override bool NeedsAutoRefresh
        {
            get
            {
                // No refresh is requested while offline; otherwise the helper decides.
                if (IsOffline)
                {
                    return false;
                }
                return _webDavHelper.NeedsRefresh();
            }
        }

        /// <summary>
        /// Not serialized; only SafePassword is persisted, and each access encrypts or decrypts it
        /// with GetPasswordKey. An empty value maps to an empty SafePassword rather than to an
        /// encrypted empty string.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get
            {
                if (string.IsNullOrEmpty(SafePassword))
                {
                    return string.Empty;
                }
                return Daldevel.RemoteDesktopManager.Kernel.EncryptionService.DecryptBasic(SafePassword, GetPasswordKey());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafePassword = string.Empty;
                }
                else
                {
                    SafePassword = Daldevel.RemoteDesktopManager.Kernel.EncryptionService.EncryptBasic(value, GetPasswordKey());
                }
            }
        }

        public int Port { get; set; }

        public string SafePassword { get; set; }

        public override bool SupportMasterKey => false;

        public override bool SupportOfflineMode => false;

        public override string TypeName => "WebDav";

        public string Username { get; set; }

        public bool UseSsl { get; set; }

        private Connection[] _connections;

        private readonly WebDavHelper _webDavHelper = new WebDavHelper();

        public WebDavConnectionDataSource()
        {
            AutoRefreshInterval = 300;
        }

        public override void Assign(BaseConnectionDataSource dataSource)
        {
            base.Assign(dataSource);

            // Copies this instance's WebDAV settings onto the given data source, not from it; a
            // target of another type gets only what base.Assign does.
            var source = dataSource as WebDavConnectionDataSource;

            if (source == null)
            {
                return;
            }

            source.Name = Name;
            source.Host = Host;
            source.UseSsl = UseSsl;
            source.Username = Username;
            // An unset port of 0 is stored as 80, and any other value is kept, so 443 stays 443.
            source.Port = Port == 0 ? 80 : Port;
            // Goes through both Password accessors, so the password is decrypted here and
            // re-encrypted into the target's SafePassword.
            source.Password = Password;
            source.Directory = Directory;
            source.FileName = FileName;
            source.AlwaysAskForPassword = AlwaysAskForPassword;
        }

        public override bool DeleteConnection(Connection connection)
        {
            // Reloads from the server first so the delete applies to the latest file contents; a
            // null result means nothing was ever loaded, and the delete fails.
            _connections = GetConnections();
            if (_connections == null)
            {
                return false;
            }

            var cons = _connections.ToList();
            // Removes every entry with the connection's ID, including groups that share it.
            int i = cons.RemoveAll(c => c.ID == connection.ID);
            string content = WriteXml(cons.ToArray());
            byte[] data = System.Text.Encoding.UTF8.GetBytes(content);
            if (_webDavHelper.SaveConnection(data))
                return true;
                  
            return false;
        }

        public override Connection[] GetConnections()
        {
            // When the helper's download fails, the last parsed array is returned unchanged, and
            // that is null before any successful load. A successful call with no downloaded bytes
            // yields an empty array and leaves the cache untouched.
            if (_webDavHelper.GetConnections())
            {
                if (_webDavHelper.DownloadedItem == null)
                    return new Connection[0];

                string content = System.Text.Encoding.UTF8.GetString(_webDavHelper.DownloadedItem);
                _connections = ReadXml(content);
            }

            return _connections;
        }

        public override DataSourceSettings GetDataSourceSettings()
        {
            // Fails fast with a network error message when no internet connection is detected,
            // before the base settings are read.
            if (!PingManager.HasActiveInternetConnection)
            {
                throw new Exception(MsgResources.NetworkIsUnreachable);
            }

            return base.GetDataSourceSettings();
        }

        public override bool Initialize()
        {
            _webDavHelper.DirectoryName = Directory;
            // A null FileName is passed to the helper as an empty string.
            _webDavHelper.CompleteDirectories = FileName ?? string.Empty;

            global::IxdaZo.SecretString passwordAsSecretString;

            if (AlwaysAskForPassword)
            {
                // The entered password is also written back to Password, which stores it encrypted
                // in SafePassword.
                var credentials = UIService.ShowRDMSLogin(this.Username, "", AlwaysAskForPassword, true);
                Password = credentials.Password;
                passwordAsSecretString = global::IxdaZo.Classes.SecretStringUtils.FromString(credentials.Password);
            }
            else
            {
                passwordAsSecretString = global::IxdaZo.Classes.SecretStringUtils.FromString(Password);
            }

            var result = _webDavHelper.Connect(this.Host, this.Port, this.UseSsl, this.Username, passwordAsSecretString);

            switch (result)
            {
                // A locked file still counts as a successful connection. A host that is not found
                // is raised as an exception, and every other code is shown to the user with its
                // value and returns false.
                case global::IxdaZo.CompletionCode.SUCCESS:
                case global::IxdaZo.CompletionCode.WEBDAV_FAIL_LOCKED:
                    return true;
                case global::IxdaZo.CompletionCode.FAIL_HOST_NOT_FOUND:
                    throw new NetworkErrorException("Invalid Host");
            }

            UIService.ShowMessage(MsgResources.AnErrorOccurredWhileRefreshingTheList + System.Environment.NewLine + System.Environment.NewLine + result);
            return false;
        }

        public override bool? SaveConnection(Connection connection)
        {
            _connections = GetConnections();
            if (_connections == null)
            {
                return false;
            }

            var cons = _connections.ToList();

            // A null connection skips the merge, so the current list is written back unchanged.
            if (connection != null)
            {
                AddConnection(cons, connection);
            }

            string content = WriteXml(cons.ToArray());
            byte[] data = System.Text.Encoding.UTF8.GetBytes(content);
            if (_webDavHelper.SaveConnection(data))
                return true;

            return false;
        }

        private static string GetPasswordKey()
        {
            return "WEBDAV_PASSWORD_KEY_PLACEHOLDER";
        }

        private void AddConnection(List<Connection> cons, Connection connection)
        {
            // Each scan below keeps only the last matching index it finds, so each removal step
            // takes out at most one entry.
            int connectionIndex = -1;
            int groupIndex = -1;

            // Removes an element equal to the incoming one by the list's own equality check,
            // before the ID-based removals.
            cons.Remove(connection);

            //Remove previous entry for the same conection
            if (connection.ConnectionType == ConnectionType.ConnectionGroup)
            {
                // Example: with [A id1, B id2 group, C id2], saving a group with id2 gives
                // groupIndex 1 and removes B. The next scan then finds C at index 1 and removes
                // it, which leaves [A, new group].
                foreach (var con in cons)
                {
                    if (con.ConnectionType == ConnectionType.ConnectionGroup && con.ID == connection.ID)
                    {
                        groupIndex = cons.IndexOf(con);
                    }
                }
            }

            if (groupIndex != -1)
                cons.RemoveAt(groupIndex);

            foreach (var con in cons)
            {
                if (con.ID == connection.ID)
                    connectionIndex = cons.IndexOf(con);
            }

            if (connectionIndex != -1)
                cons.RemoveAt(connectionIndex);

            // The saved connection always ends up last in the list.
            cons.Add(connection);
        }
    }
}
