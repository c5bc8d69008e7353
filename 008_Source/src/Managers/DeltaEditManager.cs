namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Names of the parts an offline copy keeps its entries in: the entries as loaded (shadow), the entries edited
    /// offline (session), and the data each edit was made from (delta).
    /// </summary>
    public static class DeltaEditManager
    {
        public static class NewElement
        {
            public const string SHADOW_TAG = "Shadow";

            public const string SESSION_TAG = "Session";

            public const string DELTA_TAG = "Delta";
        }
    }
}
