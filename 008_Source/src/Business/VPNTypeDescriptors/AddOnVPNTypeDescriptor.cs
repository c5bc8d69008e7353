using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    /// <summary>
    /// A VPN type that an add-on adds, told apart by the add-on's id.
    /// </summary>
    public class AddOnVPNTypeDescriptor : VPNTypeDescriptor
    {
        private readonly IVPNAddOn vpnAddOn;

        public AddOnVPNTypeDescriptor(IVPNAddOn vpnAddOn)
        {
            this.vpnAddOn = vpnAddOn;
        }

        public override VPNApplication Application => VPNApplication.AddOn;

        public override string SubType => vpnAddOn.AddOnID.ToString();

        public override string Name => vpnAddOn.Name;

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
