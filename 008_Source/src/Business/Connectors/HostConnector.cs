using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Forms;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    /// <summary>
    /// Opens an entry through the host's user interface, which runs the session.
    /// </summary>
    public class HostConnector : IConnector
    {
        public void ApplyOpenConnectionMode(Connection connection, OpenConnectionMode mode)
        {
            if (mode == OpenConnectionMode.OpenEmbedded || mode == OpenConnectionMode.OpenEmbeddedWithCredentials)
            {
                connection.OpenEmbedded = true;
            }
            else if (mode == OpenConnectionMode.OpenInWindow)
            {
                connection.OpenEmbedded = false;
            }
        }

        public ConnectionResult Connect(Connection connection, OpenConnectionMode mode, IForm window)
        {
            Kernel.UIService.ExecuteEntry(connection, mode);
            return new CustomConnectionResult { Connection = connection };
        }
    }
}
