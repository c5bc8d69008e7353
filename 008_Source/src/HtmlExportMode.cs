namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The look of an HTML export: collapsible sections, a light page with small icons, or a flat page with variables resolved.
    /// </summary>
    public enum HtmlExportMode
    {
        Default,
        Light,
        NonCollapsible
    }
}
