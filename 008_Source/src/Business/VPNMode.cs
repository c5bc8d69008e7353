namespace Daldevel.RemoteDesktopManager.Business
{
    public enum VPNMode
    {
        None,
        Default,
        Ask,
        DetectNetworkAdapter,
        Inherited,
        OpenIPSecVPN,
        OpenIPSecVPNSilenty,
        Standard
    }
}
