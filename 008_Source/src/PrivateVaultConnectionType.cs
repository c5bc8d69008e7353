namespace Daldevel.RemoteDesktopManager
{
    public enum PrivateVaultConnectionType
    {
        No,
        SharedOnServer,
        LocalPrivateVault,
        PublicVault,
        DaldevelOnlineDrive,
        Custom
    }
}
