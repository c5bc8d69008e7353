namespace Daldevel.Utils
{
    /// <summary>
    /// Facts about the system the application runs on.
    /// </summary>
    public static class SystemUtils
    {
        public static string OSInfo => System.Environment.OSVersion.VersionString;
    }
}
