namespace Daldevel.RemoteDesktopManager
{
    public enum TwoFactorAuthenticationType
    {
        None,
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
