using System;
using System.Security;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// A data source kept as XML text: the entries serialized, encrypted with the master key when one is set.
    /// </summary>
    [Serializable]
    public abstract class BaseXmlConnectionDataSource : BaseConnectionDataSource
    {
        private const string EncryptedPrefix = "RDMX1:";

        [XmlIgnore]
        public SecureString MasterKey { get; set; }

        [XmlIgnore]
        public SecureString UnlockString { get; set; }

        public bool PromptForMasterKeyPassword { get; set; }

        protected Connection[] ReadXml(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return new Connection[0];
            }

            if (xml.StartsWith(EncryptedPrefix, StringComparison.Ordinal))
            {
                var key = MasterKey.IsNullOrEmpty() ? string.Empty : StringUtils.SecureStringToString(MasterKey);
                xml = EncryptionManager.DecryptWithSalt(xml.Substring(EncryptedPrefix.Length), key, ID.ToString());
            }

            var connections = (Connection[])SerializationManager.LoadObjectFromString(xml, typeof(Connection[]), false) ?? new Connection[0];
            Loaded = true;
            return connections;
        }

        protected string WriteXml(Connection[] connections)
        {
            var xml = SerializationManager.SaveObjectToString(connections);

            if (MasterKey.IsNullOrEmpty() || string.IsNullOrEmpty(xml))
            {
                return xml;
            }

            return EncryptedPrefix + EncryptionManager.EncryptWithSalt(xml, StringUtils.SecureStringToString(MasterKey), ID.ToString());
        }


        protected virtual string SecondPassEncrypt(string value)
        {
            return value;
        }

        protected virtual string SecondPassDecrypt(string value)
        {
            return value;
        }

        [XmlIgnore]
        public string MasterKeyPassword
        {
            get => MasterKey.IsNullOrEmpty() ? null : StringUtils.SecureStringToString(MasterKey);
            set => MasterKey = string.IsNullOrEmpty(value) ? null : StringUtils.ToSecureString(value);
        }

        public bool CompressContent { get; set; }
    }
}
