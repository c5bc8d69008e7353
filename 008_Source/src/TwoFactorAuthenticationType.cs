namespace Daldevel.RemoteDesktopManager
{
    public enum TwoFactorAuthenticationType
    {
        None,
        NA = None,
        GoogleAuthenticator,
        Yubikey,
        Email,
        Sms,
        Duo,
        AuthAnvil,
        SafeNet,
        Radius,
        AzureMultifactorAuthentication,
        WebAuthn,
    }
}
