namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How a remote desktop gateway asks for credentials.
    /// </summary>
    public enum RDPGatewayCredentialsSource
    {
        AskPassword,
        SmartCard,
        SelectLater,
        CookieBasedAuthentication
    }
}
