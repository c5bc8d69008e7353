using System;
using System.Xml.Serialization;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    #region Configuration Class

    // **WARNING** Do not name your namespace differently than 'Business'
    [Serializable]
    public class KeyData
    {
        public KeyData() { }

        public KeyData(string key)
        {
            Key = key;
        }

        // dont change those names as they are stored in the data source like this
        public string EncryptedKey { get; set; }
        /// <summary>
        /// Key is never serialized; only EncryptedKey is stored. Every read decrypts it again and
        /// every write re-encrypts it with the shared basic key, so both sides must use the same
        /// key.
        /// </summary>
        [XmlIgnore]
        public string Key
        {
            get
            {
                // ReSharper disable once PossibleNullReferenceException
                return EncryptionService.DecryptBasic(EncryptedKey, SharedPasswordSecurityProvider.BasicKey());
            }
            set
            {
                // ReSharper disable once PossibleNullReferenceException
                EncryptedKey = EncryptionService.EncryptBasic(value, SharedPasswordSecurityProvider.BasicKey());
            }
        }
    }

    #endregion
}
