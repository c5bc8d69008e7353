namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntryConnection
    {
        public string CredentialConnectionID { get; set; }

        public DataEntryType DataEntryType { get; set; }

        public string SendKeyCredentialConnectionID { get; set; }

        public string SoftwareSerials { get; set; }

        public string UserName { get; set; }

        public string Domain { get; set; }

        public string Password { get; set; }

        public string WebUserName { get; set; }

        public string WebDomain { get; set; }

        public string WebPassword { get; set; }

        public System.Collections.Generic.List<DataEntryConnectionTypeInfo> ConnectionTypes { get; set; } = new System.Collections.Generic.List<DataEntryConnectionTypeInfo>();

        public DataEntryConnectionTypeInfo[] ConnectionTypeInfos => ConnectionTypes.ToArray();

        public bool HasType(DataEntryConnectionType dataEntryConnectionType)
        {
            return ConnectionTypes.Exists(info => info.DataEntryConnectionType == dataEntryConnectionType);
        }

        public DataEntryAction DefaultAction { get; set; }

        public string Url { get; set; }

        public string UrlMain => Url;

        public string PersonalConnectionID { get; set; }

        public string CredentialConnectionGroup { get; set; }

        public string ApplicationSendKeyUsername { get; set; }

        public string ApplicationSendKeyPassword { get; set; }

        /// <summary>
        /// The type of the information entry (its first type when it has several).
        /// </summary>
        public DataEntryConnectionType CommonConnectionType()
        {
            return ConnectionTypes.Count > 0 ? ConnectionTypes[0].DataEntryConnectionType : default(DataEntryConnectionType);
        }

        public string CommonConnectionSubType()
        {
            return ConnectionTypes.Count > 0 ? ConnectionTypes[0].SubConnectionType : string.Empty;
        }

        public string Software { get; set; } = string.Empty;

        public string SoftwareLanguage { get; set; } = string.Empty;

        public string DownloadUrl { get; set; }

        public string Employee { get; set; }

        public string Host { get; set; }

        public SecureNoteType SecureNoteType { get; set; }

        public string SecureNoteRtf { get; set; }

        public System.DateTime? CreditCardExpirationDate { get; set; }
    }
}
