namespace Daldevel.RemoteDesktopManager
{
    public enum ValsaLinGatewayTransport
    {
        SMART
    }
}
