namespace Daldevel.RemoteDesktopManager.Business
{
    public class VpnResult
    {

        public bool Opened { get; set; }

        public VPNCloseMode CloseMode { get; set; }

        public string Name { get; set; }
    }
}
