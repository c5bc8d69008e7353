namespace Daldevel.RemoteDesktopManager
{
    public enum HostValue
    {
    }
}
