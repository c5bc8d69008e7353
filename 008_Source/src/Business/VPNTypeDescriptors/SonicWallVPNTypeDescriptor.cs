namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    /// <summary>
    /// SonicWall Mobile Connect VPN connections.
    /// </summary>
    public class SonicWallVPNTypeDescriptor : DeviceVPNTypeDescriptor
    {
        public override VPNApplication Application => VPNApplication.SonicWall;

        public override string Name => "SonicWall Mobile Connect";
    }
}
