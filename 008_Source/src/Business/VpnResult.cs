namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What opening an entry's VPN gave: whether it opened, whether it was up already, its name and the entries it serves.
    /// </summary>
    public class VpnResult
    {
        public VPNApplication Application { get; set; }

        public string ApplicationSubType { get; set; }

        public VPNCloseMode CloseMode { get; set; }

        public int DynamicPort { get; set; } = -1;

        public string Name { get; set; }

        public bool Opened { get; set; }

        public Connection Owner { get; set; }

        public bool Ready { get; set; }

        public Connection VPNConnection { get; set; }
    }
}
