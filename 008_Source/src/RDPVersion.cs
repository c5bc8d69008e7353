namespace Daldevel.RemoteDesktopManager
{
    public enum RDPVersion
    {
        RDC_91
    }
}
