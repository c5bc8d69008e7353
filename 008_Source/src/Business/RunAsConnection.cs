namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The credentials an entry's program is run as.
    /// </summary>
    public class RunAsConnection
    {
        public string CredentialConnectionID { get; set; }

        public CredentialResolverConnectionType CredentialSource { get; set; }
    }
}
