/*
 * Stores the current user's personal connections as one encrypted XML blob through
 * PrivateConnectionManager, with the session kept in a RAM cache. Saving serializes the list with
 * WriteXml, encrypts it using the user info ID as both key inputs, and uploads it. Loading fetches
 * the blob for the server's cache ID, decrypts it with the same ID, parses it, and records that
 * cache ID so HasSessionChanged can compare it later. Without a user info ID nothing loads, saves
 * or counts as changed.
 */
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class PersonalXmlConnectionDataSource : XmlConnectionDataSource
    {
        public PersonalXmlConnectionDataSource()
        {
            // HasSessionChanged treats SessionCachingType.None as always changed, so this default
            // is what lets the cache-ID comparison take effect.
            SessionCachingType = SessionCachingType.RamCache;
        }

        public override bool IsReadOnly
        {
            get
            {
                if (base.IsReadOnly)
                {
                    return true;
                }

                // Writes are also blocked whenever the offline manager reports offline, even if
                // the base flag is false.
                return OfflineManager.IsOffline;
            }
            set => base.IsReadOnly = value;
        }

        public override Connection[] GetConnections()
        {
            return LoadData();
        }

        public string GetContent(IEnumerable<Connection> list)
        {
            string content = WriteXml(list.ToArray());

            // Returns null when serialization yields nothing or no user is signed in, and SaveData
            // treats that as a failed save.
            if (string.IsNullOrEmpty(content) || !SecurityManager.UserInfoID.HasValue)
            {
                return null;
            }

            content = EncryptionManager.EncryptWithSalt(content, SecurityManager.UserInfoID.Value.ToString(), SecurityManager.UserInfoID.Value.ToString());

            return content;
        }

        /// <summary>
        /// Checks that the cache id is still the same on the cloud server
        /// </summary>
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
            
            string privateconnectionCacheID = PrivateConnectionManager.GetPrivateConnectionCacheID();

            if (string.IsNullOrEmpty(privateconnectionCacheID))
            {
                // A null or empty server cache ID always forces a reload.
                return true;
            }

            return privateconnectionCacheID != this.ConnectionCacheID;
        }
        
        protected override Connection[] LoadData()
        {
            if (!SecurityManager.UserInfoID.HasValue)
            {
                return new Connection[0];
            }

            string privateconnectionCacheID = PrivateConnectionManager.GetPrivateConnectionCacheID();
            string content = PrivateConnectionManager.LoadConnectionContent(privateconnectionCacheID, false);

            content = EncryptionManager.DecryptWithSalt(content, SecurityManager.UserInfoID.Value.ToString(), SecurityManager.UserInfoID.Value.ToString());

            Connection[] connections = base.ReadXml(content);

            // Recorded only after ReadXml returns, so a decrypt or parse exception leaves the
            // previous ID in place and HasSessionChanged keeps reporting a change.
            this.ConnectionCacheID = privateconnectionCacheID;

            return connections;
        }

        protected override bool SaveData(List<Connection> list)
        {
            // Inside a batch nothing is uploaded here, and the call still reports success.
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

            return true;
        }
    }
}
