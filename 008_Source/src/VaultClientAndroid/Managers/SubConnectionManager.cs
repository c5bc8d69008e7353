/*
 * Decides whether sub-connections are allowed by combining the edition, the data source's
 * AllowSubConnection setting and, when that setting is inherited, whether the application runs as
 * a vault.
 */
using Daldevel.Utils; 
using Android.Content; 
using Android.Runtime; 
using Android.Views.InputMethods; 
using Daldevel.RemoteDesktopManager; 
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Managers 
{
    public static class SubConnectionManager
    {
        public static bool IsSupported
        {
            get
            {
                // The free edition disables sub-connections regardless of the data source setting.
                if (SupportManager.IsFreeEdition)
                {
                    return false;
                }

                // Inherited gives false in vault mode and true otherwise. False gives false, and
                // any other value, including True, gives true.
                switch (DataSourceManager.DataSourceSettings.AllowSubConnection)
                {
                    case DefaultBoolean.Inherited:

                        if (Kernel.ApplicationService.IsVault)
                        {
                            return false;
                        }

                        return true;

                    case DefaultBoolean.False:
                        return false;

                    default:
                        return true;
                }
            }
        }
    }
}
