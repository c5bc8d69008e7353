namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The second factor a LastPass account signs in with.
    /// </summary>
    public enum LastPassTwoFactorAuthenticationType
    {
        None,
        Authenticator,
        Yubikey,
        DuoSecurity
    }
}
