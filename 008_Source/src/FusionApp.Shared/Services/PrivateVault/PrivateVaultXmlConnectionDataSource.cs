/*
 * Keeps the private vault's connections as one encrypted XML blob through
 * PrivateConnectionManager. Its offline mode and session caching settings are borrowed from the
 * current ConnectionManager.DataSource. HasSessionChanged fetches the server cache ID into
 * LastCacheID, and the next LoadData reuses that value instead of fetching it again, then clears
 * it so later loads ask the server afresh. Content is encrypted with the lowercase user info ID,
 * and decryption falls back to the uppercase form. Offline loads and saves use the same LoadData
 * and SaveConnection paths.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// That's a special case of Xml. It reuses a lot of code but have some exception
    /// </summary>
    public class PrivateVaultXmlConnectionDataSource : XmlConnectionDataSource
    {
        public PrivateVaultXmlConnectionDataSource()
        {
        }
        
        /// <summary>
        /// Reports custom offline handling, which LoadConnectionsFromCustomOfflineFile and
        /// SaveConnectionCustomOffline below serve.
        /// </summary>
        public override bool IsCustomOffline => true;

        public override bool IsReadOnly
        {
            get
            {
                if (base.IsReadOnly)
                {
                    return true;
                }

                // Writable only while online or in a writable offline state, unless the base flag
                // already forces read-only.
                return !OfflineManager.IsOnlineOrWritableOffline;
            }
            set => base.IsReadOnly = value;
        }

        /// <summary>
        /// These settings are read live from the active data source on every access and are marked
        /// XmlIgnore so they are not serialized with this one.
        /// </summary>
        [XmlIgnore]
        public override OfflineMode OfflineMode => ConnectionManager.DataSource.OfflineMode;

        [XmlIgnore]
        public override SessionCachingType SessionCachingType => ConnectionManager.DataSource.SessionCachingType;

        public override bool SupportOfflineMode => ConnectionManager.DataSource.SupportOfflineMode;

        /// <summary>
        /// Holds a cache ID fetched by HasSessionChanged so that LoadData can skip a second lookup;
        /// an empty value means none is pending.
        /// </summary>
        protected string LastCacheID { get; private set; }

        public override Connection[] GetConnections()
        {
           return LoadData();
        }

        public string GetContent(IEnumerable<Connection> list)
        {
            string content = WriteXml(list.ToArray());

            if (string.IsNullOrEmpty(content) || !SecurityManager.UserInfoID.HasValue)
            {
                return null;
            }

            // Lowercasing the ID makes the key independent of how the ID renders its letters;
            // DecryptContent also accepts content encrypted with the uppercase form.
            content = EncryptionManager.EncryptWithSalt(content, SecurityManager.UserInfoID.Value.ToString().ToLowerInvariant(), SecurityManager.UserInfoID.Value.ToString().ToLowerInvariant());
            return content;
        }
  
        public override bool HasSessionChanged()
        {
            if (!SecurityManager.UserInfoID.HasValue)
            {
                return false;
            }

            if (SessionCachingType == SessionCachingType.None)
            {
                return true;
            }

            // The fetched ID is stored as well as compared, so a following LoadData loads exactly
            // the version this check saw.
            LastCacheID = PrivateConnectionManager.GetPrivateConnectionCacheID();

            // Unlike the personal source, a null or empty server ID is compared as is, so it
            // counts as unchanged only if ConnectionCacheID equals it.
            return LastCacheID != this.ConnectionCacheID;
        }
  
        /// <summary>
        /// Load stored connections on the local client (offline).
        /// </summary>
        public override IEnumerable<Connection> LoadConnectionsFromCustomOfflineFile()
        {
            return LoadData();
        }
        
        /// <summary>
        /// Call when saving a connection while offline
        /// </summary>
        /// <param name="connection">The connection to save.</param>
        /// <returns>Returns true if the connection has been saved.</returns>
        public override bool? SaveConnectionCustomOffline(Connection connection)
        {
            // Delegates to the regular SaveConnection; this class keeps no separate offline
            // storage.
            return SaveConnection(connection);
        }

        protected override Connection[] LoadData()
        {
            if (!SecurityManager.UserInfoID.HasValue)
            {
                return new Connection[0];
            }

            string privateconnectionCacheID = LastCacheID;

            if (string.IsNullOrEmpty(privateconnectionCacheID))
            {
                privateconnectionCacheID = PrivateConnectionManager.GetPrivateConnectionCacheID();
            }

            string content = PrivateConnectionManager.LoadConnectionContent(privateconnectionCacheID, false);

            content = DecryptContent(content);

            Connection[] connections = base.ReadXml(content);

            this.ConnectionCacheID = privateconnectionCacheID;
            // Cleared after use, so a later load that has no HasSessionChanged call before it
            // fetches the current ID itself.
            LastCacheID = string.Empty;

            return connections;
        }

        // Tries to decrypt with UserInfoId "in lowercase" otherwise tries in uppercase
        private static string DecryptContent(string content)
        {
            if (!SecurityManager.UserInfoID.HasValue)
            {
                return string.Empty;
            }

            var userId = SecurityManager.UserInfoID.Value;

            // A CryptographicException with the lowercase ID triggers a retry with the uppercase
            // ID, while other exceptions from the first attempt propagate. If the retry also
            // fails, the first exception is logged at debug level and an empty string is returned,
            // which is then passed on to ReadXml.
            try
            {
                var comp = userId.ToString().ToLowerInvariant();
                return EncryptionManager.DecryptWithSalt(content, comp, comp);
            }
            catch (CryptographicException ex)
            {
                var comp = userId.ToString().ToUpperInvariant();

                try
                {
                    return EncryptionManager.DecryptWithSalt(content, comp, comp);
                }
                catch
                {
                    LogManager.LogDebug(ex);
                }

                return string.Empty;
            }
        }

        protected override bool SaveData(List<Connection> list)
        {
            if (IsInBatch)
                return true;

            if (!SecurityManager.UserInfoID.HasValue)
            {
                return false;
            }

            string content = this.GetContent(list);

            if (string.IsNullOrEmpty(content))
            {
                return false;
            }

            PrivateConnectionManager.SaveConnectionContent(content);

            PrivateConnectionManager.Refresh();

            return true;
        }
    }
}
