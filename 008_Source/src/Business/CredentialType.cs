namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The kinds of credential entry by what they hold; a login is the user name, domain and password kind.
    /// </summary>
    public enum CredentialType
    {
        Login = CredentialResolverConnectionType.None
    }
}
