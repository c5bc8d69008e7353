namespace Daldevel.RemoteDesktopManager
{
    public enum ApplicationType
    {
        Default,
        Agent,
        Vault,
        RemoteDesktopManager,
        PasswordVaultManager,
        Portable,
        CrossPlateform
    }
}
