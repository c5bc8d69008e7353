namespace Daldevel.RemoteDesktopManager
{
    public enum CredentialRepositoryDestination
    {
        Host,
        All,
        ApplicationSendKey,
        Connection,
        DataEntry,
        Entry,
        Gateway,
        Jump,
        Putty,
        UserDepot,
        UserName,
        VPN,
        // the names some callers give the destinations above
        Default = Host,
        DataEntrySendKey = ApplicationSendKey,
        PuttyProxy = Putty,
        RDPGateway = Gateway,
        Vpn = VPN
    }
}
