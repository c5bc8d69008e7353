namespace RemoteDesktopManager.AddOn
{
    public enum SessionAddOnConnectionCategory
    {
        General,
        Document,
        Terminal,
        VNC,
        OtherTool
    }
}
