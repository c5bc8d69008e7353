namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The feature that asks for the online sign-in.
    /// </summary>
    public enum RDMOLoginDialogSource
    {
        UserLicense,
        OnlineBackup,
        CustomInstaller
    }
}
