namespace Daldevel.RemoteDesktopManager
{
    public enum RDPLogOffMethod
    {
        RDM
    }
}
