namespace Daldevel.RemoteDesktopManager
{
    public enum RDPEngineMac
    {
        RDP
    }
}
