namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The second factors the first data source asks for, as the options give them at load.
    /// </summary>
    public static class TwoFactorAuthenticationManager
    {
        public static bool IsYubikeyEnabled { get; set; }

        public static bool IsGoogleAuthenticatorEnabled { get; set; }

        public static bool IsDuoEnabled { get; set; }
    }
}
