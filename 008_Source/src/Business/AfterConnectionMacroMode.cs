namespace Daldevel.RemoteDesktopManager.Business
{
    public enum AfterConnectionMacroMode
    {
        Inline,
        Script
    }
}
