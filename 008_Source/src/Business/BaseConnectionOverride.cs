namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The settings of an entry that a user or this machine overrides (none by default).
    /// </summary>
    public class BaseConnectionOverride
    {

        public Connection CredentialsConnection { get; set; }

        public CredentialsConnection Credentials { get; set; } = new CredentialsConnection();

        public string CredentialConnectionID { get; set; }

        public string CredentialConnectionGroup { get; set; }

        public string CredentialDynamicDescription { get; set; }

        public string CredentialDynamicValue { get; set; }

        public string PersonalCredentialConnectionID { get; set; }

        public string UserName { get; set; }

        public string Domain { get; set; }

        public string Password { get; set; }

        public System.Guid ConnectionID { get; set; }

        public bool OverrideCredential { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public bool IsEmpty => !OverrideCredential;
    }
}
