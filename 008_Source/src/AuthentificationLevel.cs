namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// What a remote desktop connection does when the server cannot be authenticated (the value an .rdp file writes
    /// after "authentication level:i:"); the second names are the remote desktop client's.
    /// </summary>
    public enum AuthentificationLevel
    {
        NoAuthentification = 0,
        Authentification = 1,
        NoConnectAuthentification = 2,
        DoNotEnforce = NoAuthentification,
        WarnOnFailure = Authentification,
        Enforced = NoConnectAuthentification
    }
}
