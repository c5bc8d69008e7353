using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The VPN application catalogue.
    /// </summary>
    public interface IVPNService : IBaseConnectionTypeService<VPNApplication, VPNTypeDescriptor>
    {
        VpnResult OpenVPN(Connection connection);

        bool CloseVPN(Connection connection, bool forceClose = false);

        OpenedConnection[] GetOpenedConnections();
    }
}
