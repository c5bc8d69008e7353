namespace Daldevel.RemoteDesktopManager
{
    public enum ConnectionDetailMode
    {
        CUSTOMIZABLE
    }
}
