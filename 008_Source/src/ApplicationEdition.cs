namespace Daldevel.RemoteDesktopManager
{
    public enum ApplicationEdition
    {
        Trial,
        Free,
        Standard,
        Enterprise
    }
}
