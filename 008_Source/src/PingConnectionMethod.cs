namespace Daldevel.RemoteDesktopManager
{
    public enum PingConnectionMethod
    {
        ARP,
        Ping,
        ScanPort,
        PingThenScanPort,
        Tcp = ScanPort,
        TCP = ScanPort,
        Port = ScanPort
    }
}
