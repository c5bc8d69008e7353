namespace Daldevel.RemoteDesktopManager
{
    public enum AmazonRegionEndpoint
    {
        NORTHAMERICA_CAL
    }
}
