namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public enum TwoFactorUsageType
    {
        NA = 0,
        Optional = 1,
        Required = 2
    }
}
