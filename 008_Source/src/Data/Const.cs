namespace Daldevel.RemoteDesktopManager.Data
{
    /// <summary>
    /// Constant values kept in the entries.
    /// </summary>
    public static class Const
    {
        public const string Default = "";
    }
}
