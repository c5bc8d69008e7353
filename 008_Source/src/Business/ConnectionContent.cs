namespace Daldevel.RemoteDesktopManager.Business
{
    public enum ConnectionContent
    {
        All,
        AllActive,
        ApplicationTools,
        Computer,
        ConnectionStrings,
        Contact,
        Credentials,
        DataEntry,
        Document,
        Groups,
        Macro,
        Meta,
        Phonebook,
        SessionTools,
        Shared,
        StoreCredentialsAndCredentialDataEntries,
        Sync,
        Templates,
        VPN,
        Shared_Templates,
        Sync_Configuration
    }
}
