using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Access is decided from the edition, the data source settings and the security role, and is
    /// re-evaluated on every read.
    /// </summary>
    public static class PasswordTemplateManager
    {
        /// <summary>
        /// Validate if we can access the password template
        /// </summary>
        public static bool HasAccess
        {
            get
            {
                // Local access is checked first, so the shared role lookup is skipped whenever
                // local templates are usable.
                if (HasLocalAccess)
                    return true;

                return HasSharedAccess;
            }
        }

        /// <summary>
        /// Has access to local password template.
        /// - Option activated in the datasource settings
        /// - Not an advanced data source.
        /// </summary>
        public static bool HasLocalAccess
        {
            get
            {
                if (PreferenceHelper.IsFreeEdition)
                    return false;

                // Local access is granted when the setting allows it, or otherwise whenever the
                // data source is not advanced.
                if (DataSourceManager.DataSourceSettings.AllowLocalPasswordTemplates)
                    return true;

                return !DataSourceManager.IsAdvancedDataSource;
            }
        }

        /// <summary>
        /// Has shared password template access.
        /// - Is not Offline
        /// - Allowed shared password templates
        /// - PasswordTemplateManager Right
        /// </summary>
        public static bool HasSharedAccess
        {
            get
            {
                if (PreferenceHelper.IsFreeEdition)
                    return false;

                if (!DataSourceManager.DataSourceSettings.AllowSharedPasswordTemplates)
                    return false;

                // Shared templates also need an online, settings-capable data source before the
                // role right is consulted.
                if (!OfflineManager.IsOffline && DataSourceManager.DataSource.IsDataSourceSettingsSupported)
                    return SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.PasswordTemplateManager, false);

                return false;
            }
        }
    }
}
