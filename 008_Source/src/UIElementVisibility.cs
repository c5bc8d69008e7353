namespace Daldevel.RemoteDesktopManager
{
    public enum UIElementVisibility
    {
        VISIBLE
    }
}
