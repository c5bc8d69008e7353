/*
 * Adapts the static VPNManager to the IVPNService and connection-type service interfaces.
 * Descriptor lookup, opening and closing VPNs, and listing opened connections are forwarded
 * unchanged, while two queries return fixed answers.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class VPNService : IBaseConnectionTypeService<VPNApplication, VPNTypeDescriptor>, IVPNService
    {
        public VPNService()
        {

        }

        public VPNTypeDescriptor[] Descriptors
        {
            get { return VPNManager.Descriptors; }
        }

        public string ServiceName
        {
            get { return "VPNService"; }
        }

        /// <summary>
        /// This explicit implementation for the non-generic interface returns the same
        /// VPNTypeDescriptor array, seen through array covariance as IConnectionTypeDescriptor[].
        /// </summary>
        IConnectionTypeDescriptor[] IBaseConnectionTypeService.Descriptors
        {
            get { return Descriptors; }
        }

        public bool CloseVPN(Connection connection, bool forceClose = false)
        {
            return VPNManager.CloseVPN(connection, forceClose);
        }

        public VPNTypeDescriptor Find(VPNApplication connectionType, string connectionSubType)
        {
            return VPNManager.FindDescriptor(connectionType, connectionSubType);
        }

        public string[] GetAllVPNGroupName(Connection[] connections)
        {
            return VPNManager.GetAllVPNGroupName(connections);
        }

        public OpenedConnection[] GetOpenedConnections()
        {
            return VPNManager.GetOpenedConnections();
        }

        /// <summary>
        /// Returns true for every descriptor, null included, without consulting VPNManager.
        /// </summary>
        public bool IsExcludedType(VPNTypeDescriptor vpnTypeDescriptor)
        {
            return true;
        }

        /// <summary>
        /// Returns false for every connection; the argument is not read.
        /// </summary>
        public bool IsLinkableVPN(Connection connection)
        {
            return false;
        }

        public VpnResult OpenVPN(Connection connection)
        {
            return VPNManager.OpenVPN(connection);
        }

        /// <summary>
        /// Passes waitTime to VPNManager unchanged; its unit is defined there.
        /// </summary>
        public void ShowWaitVPN(int waitTime)
        {
            VPNManager.ShowWaitVPN(waitTime);
        }
    }
}
