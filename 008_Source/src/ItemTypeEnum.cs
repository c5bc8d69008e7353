namespace Daldevel.RemoteDesktopManager
{
    public enum ItemTypeEnum
    {
        PASSWORD,
        RDP,
        Connection,
        ConnectionGroup,
        Credential,
        DataEntry,
        Document,
        SessionTool,
        TemplateConnection,
        VPN
    }
}
