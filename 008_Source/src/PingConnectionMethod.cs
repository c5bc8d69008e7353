namespace Daldevel.RemoteDesktopManager
{
    public enum PingConnectionMethod
    {
        ARP,
        Ping,
        Tcp,
        TCP = Tcp
    }
}
