namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Where a macro, script or tool entry is offered.
    /// </summary>
    public enum MacroScriptToolVisibility
    {
        Invisible,
        Visible
    }
}
