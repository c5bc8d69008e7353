namespace Daldevel.RemoteDesktopManager
{
    public enum PuttyApplication
    {
        EXTERNAL
    }
}
