using Daldevel.RemoteDesktopManager.Business.VPNOpeners;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    /// <summary>
    /// A VPN type opened by a VPN client application of the device, with the entry's VPN credentials.
    /// </summary>
    public abstract class DeviceVPNTypeDescriptor : VPNTypeDescriptor
    {
        private DeviceVPNOpener opener;

        public override bool SupportCredentials => true;

        public override VPNOpener CreateOpener()
        {
            return opener ?? (opener = new DeviceVPNOpener(Application, ApplicationSubType));
        }

        public override bool IsOpened(Connection connection)
        {
            return opener != null && opener.IsOpened(connection);
        }

        public override OpenedConnection[] GetOpenedConnections()
        {
            return opener?.GetOpenedConnections();
        }

        public override void SetUserName(Connection connection, string userName)
        {
            connection.VPN.UserName = userName;
        }

        public override void SetDomain(Connection connection, string domain)
        {
            connection.VPN.Domain = domain;
        }

        public override void SetPassword(Connection connection, string password)
        {
            connection.VPN.Password = password;
        }
    }
}
