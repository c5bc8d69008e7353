namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// What a remote desktop connection does when the server cannot be authenticated.
    /// </summary>
    public enum AuthentificationLevel
    {
        NoAuthentification,
        Authentification,
        NoConnectAuthentification
    }
}
