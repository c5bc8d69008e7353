namespace Daldevel.RemoteDesktopManager
{
    public enum DefaultBoolean
    {
        DEFAULT,
        True,
        False,
        Inherited = DEFAULT
    }
}
