namespace Daldevel.RemoteDesktopManager
{
    public enum DefaultBoolean
    {
        DEFAULT,
        True
    }
}
