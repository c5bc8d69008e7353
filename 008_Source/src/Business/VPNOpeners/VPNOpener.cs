namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    /// <summary>
    /// Opens and closes the VPNs of one VPN application.
    /// </summary>
    public abstract class VPNOpener
    {
        protected VPNOpener(VPNApplication application, string applicationSubType)
        {
            Application = application;
            ApplicationSubType = applicationSubType;
        }

        public VPNApplication Application { get; }

        public string ApplicationSubType { get; }

        public abstract VpnResult Open(Connection connection);

        public abstract bool Close(string name, Connection connection);
    }
}
