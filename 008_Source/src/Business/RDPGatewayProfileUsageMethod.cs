namespace Daldevel.RemoteDesktopManager.Business
{
    public enum RDPGatewayProfileUsageMethod
    {
        Default,
        Explicit,
        SpecificProfile
    }
}
