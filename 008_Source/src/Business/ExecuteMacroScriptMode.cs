namespace Daldevel.RemoteDesktopManager.Business
{
    public enum ExecuteMacroScriptMode
    {
        Default,
        ForceDialogDisplayerOff
    }
}
