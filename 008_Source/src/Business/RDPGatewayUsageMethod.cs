namespace Daldevel.RemoteDesktopManager.Business
{
    public enum RDPGatewayUsageMethod
    {
        Default,
        Always,
        Detect,
        Never,
        NoneDetect,
        UseTheseGatewayServerSettings
    }
}
