namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The table of log strings the build kept apart from the code, read by index. The table itself is not part of
    /// the sources, so every index reads as an empty string.
    /// </summary>
    public static class StringDecryptor
    {
        public static string Get(int index)
        {
            return string.Empty;
        }
    }
}
