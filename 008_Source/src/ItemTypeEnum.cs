namespace Daldevel.RemoteDesktopManager
{
    public enum ItemTypeEnum
    {
        PASSWORD,
        RDP,
        Connection,
        ConnectionGroup,
        Credential,
        CredentialEntry,
        DataEntry,
        Document,
        EventLogsEnumerator,
        HttpActions,
        LocalSystem,
        NetmonTraffic,
        ProtocolTab,
        SessionTool,
        SystemTools,
        TemplateConnection,
        VPN,
        Vault,
        VaultAccount,
        VaultFile,
        WebBrowser
    }
}
