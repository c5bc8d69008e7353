using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The credential type the user chose.
    /// </summary>
    public class SelectCredentialTypeResult
    {
        public bool Canceled { get; set; }

        public string ConnectionSubType { get; set; }

        public CredentialResolverConnectionType CredentialType { get; set; }
    }
}
