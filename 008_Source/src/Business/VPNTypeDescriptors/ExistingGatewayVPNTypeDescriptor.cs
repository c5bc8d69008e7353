namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    /// <summary>
    /// A gateway entry, opened first, serves as the VPN.
    /// </summary>
    public class ExistingGatewayVPNTypeDescriptor : EntryVPNTypeDescriptor
    {
        public override VPNApplication Application => VPNApplication.ExistingGateway;

        public override string Name => "Existing gateway";

        protected override string LinkedEntryID(VPNConnection vpn)
        {
            return vpn.ExistingGatewayID;
        }
    }
}
