namespace Daldevel.RemoteDesktopManager.Properties
{
    /// <summary>
    /// General strings.
    /// </summary>
    public static class GeneralResources
    {
        public static string Expired => BusinessResources.ResourceManager.GetString("Expired") ?? "Expired";
    }
}
