using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Forms;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    /// <summary>
    /// Opens the entries of one type.
    /// </summary>
    public interface IConnector
    {
        void ApplyOpenConnectionMode(Connection connection, OpenConnectionMode mode);

        ConnectionResult Connect(Connection connection, OpenConnectionMode mode, IForm window);
    }
}
