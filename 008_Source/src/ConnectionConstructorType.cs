namespace Daldevel.RemoteDesktopManager
{
    public enum ConnectionConstructorType
    {
        NEW_BEHAVIOR
    }
}
