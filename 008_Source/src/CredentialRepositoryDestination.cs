namespace Daldevel.RemoteDesktopManager
{
    public enum CredentialRepositoryDestination
    {
        Default,
        All,
        ApplicationSendKey,
        Connection,
        DataEntry,
        DataEntrySendKey,
        Entry,
        Gateway,
        Host,
        Jump,
        Putty,
        PuttyProxy,
        RDPGateway,
        UserDepot,
        UserName,
        VPN,
        Vpn
    }
}
