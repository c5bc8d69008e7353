using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Registers the add-ons built into the application: each adds its entry type to the session catalogue.
    /// </summary>
    public static class AddOnManager
    {
        public static void Load()
        {
            RegisterIntegrated(new global::RemoteDesktopManager.AddOn.AzureStorageExplorerAddOn.AzureStorageExplorerAddOn());
            RegisterIntegrated(new global::RemoteDesktopManager.AddOn.AmmyyAdminAddOn.AmmyyAdminAddOn());
        }

        public static void RegisterIntegrated(ISessionAddOn sessionAddOn)
        {
            ConnectionTypeManager.RegisterConnectionType(sessionAddOn, false);
        }
    }
}
