namespace Daldevel.RemoteDesktopManager
{
    public enum DefaultBoolean
    {
        DEFAULT,
        True,
        False,
        Default = DEFAULT,
        Yes = True,
        No = False,
        Inherited = DEFAULT
    }
}
