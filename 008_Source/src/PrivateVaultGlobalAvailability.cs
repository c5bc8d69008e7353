namespace Daldevel.RemoteDesktopManager
{
    public enum PrivateVaultGlobalAvailability
    {
        ALLOW_ALL,
        Default,
        Limited
    }
}
