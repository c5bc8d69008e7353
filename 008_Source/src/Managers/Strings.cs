namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The team-server versions from which a server offers a feature.
    /// </summary>
    public static class Strings
    {
        public static string azure_mfa_version_support => "5.0";

        public static string radius_version_support => "4.2";

        public static string repositories_version_support => "3.0";

        public static string twilio_version_support => "4.1";

        public static string twofactor_version_support => "2.0";

        public static string unlock_version_support => "3.5";

        public static string user_profile_version_support => "4.0";

        public static string vasco_version_support => "4.2";
    }
}
