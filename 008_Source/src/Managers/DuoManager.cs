namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The Duo account the server reports, used by the Duo log-in dialog.
    /// </summary>
    public static class DuoManager
    {
        public static string IntegrationKey { get; private set; }

        public static string SecretKey { get; private set; }

        public static string ApiHostname { get; private set; }

        public static void SetSettings(string integrationKey, string secretKey, string apiHostname)
        {
            IntegrationKey = integrationKey;
            SecretKey = secretKey;
            ApiHostname = apiHostname;
        }
    }
}
