using System.Security;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services.Managers
{
    /// <summary>
    /// What a quick connect opens: the host, the entry type or template, and the credentials.
    /// </summary>
    public class QuickConnectParameter
    {
        public Connection Connection { get; set; }

        public OpenConnectionMode ConnectionMode { get; set; }

        public string CredentialID { get; set; }

        public string Domain { get; set; }

        public string DynamicCredentialID { get; set; }

        public string HostName { get; set; }

        public SecureString Password { get; set; }

        public int Port { get; set; }

        public string QuickConnectType { get; set; }

        public string RDGateway { get; set; }

        public string TabTitle { get; set; }

        public string UserName { get; set; }
    }
}
