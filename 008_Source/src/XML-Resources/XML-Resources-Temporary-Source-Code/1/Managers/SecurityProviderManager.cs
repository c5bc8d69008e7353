/*
 * Keeps a fixed registry of security provider instances, filled once by the static constructor,
 * and resolves which one is active for the current data source. Provider reads the provider name
 * from the data source settings on first access and caches it. Clear drops that cache, so the next
 * read picks up changed settings. An empty or missing name resolves to the first registered entry.
 * Any other name must match a registered Name, or the lookup throws.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class SecurityProviderManager
    {
        #region Fields

        /// <summary>
        /// Registration order matters: index 0 is the fallback that Provider returns when no name
        /// is configured.
        /// </summary>
        static readonly List<ISecurityProvider> _providers = new List<ISecurityProvider>();
        /// <summary>
        /// Null means not yet resolved, and string.Empty means resolved to the index-0 fallback;
        /// only Clear sets it back to null.
        /// </summary>
        static string _securityProviderName = null;

        #endregion

        #region Initializer

        static SecurityProviderManager()
        {
            // Registered first so that it becomes the index-0 fallback for an unset provider name.
            RegisterProvider(new NoSecurityProvider());
            RegisterProvider(new BasicSecurityProvider());
            RegisterProvider(new DefaultSecurityProvider());
            RegisterProvider(new SharedPasswordSecurityProvider());
            RegisterProvider(new SharedPasswordSecurityProviderLegacy());
            RegisterProvider(new CertificateSecurityProvider());                      
        }

        #endregion

        #region Properties

        public static ISecurityProvider Provider
        {
            get
            {
                if (_securityProviderName == null)
                {
                    DataSourceSettings dataSourceConfig = null;
                    if (BusinessManager.DataSourceService != null)
                    {
                        dataSourceConfig = BusinessManager.DataSourceService.DataSourceSettings;
                    }
                    // If the data source service is not available yet, the empty name is still
                    // cached, so the fallback is returned on every read until Clear is called.
                    if (dataSourceConfig == null || string.IsNullOrEmpty(dataSourceConfig.SecurityProviderName))
                    {
                        _securityProviderName = string.Empty;
                    }
                    else
                    {
                        _securityProviderName = dataSourceConfig.SecurityProviderName;
                    }
                }


                if (String.IsNullOrEmpty(_securityProviderName))
                    return _providers[0];

                // Throws when the configured name matches no registered provider, instead of
                // falling back to index 0.
                var provider = FindSecurityProvider(_securityProviderName);

                return provider;
            }
        }

        public static ISecurityProvider[] Providers
        {
            get { return _providers.ToArray(); }
        }

        #endregion

        #region Methods

        public static void Clear()
        {
            _securityProviderName = null;
        }

        /// <summary>
        /// Unlike FindSecurityProvider, which hands back the shared registered instance, this
        /// returns the result of Clone on the matching entry; an unknown name throws.
        /// </summary>
        public static ISecurityProvider CreateSecurityProvider(string securityProviderName)
        {
            foreach (var provider in _providers)
            {
                if (provider.Name == securityProviderName)
                    return provider.Clone();
            }
            throw new Exception("Security Provider name '" + securityProviderName);
        }

        /// <summary>
        /// Linear search with exact, case-sensitive Name comparison; the first match wins if names
        /// repeat, and no match throws.
        /// </summary>
        public static ISecurityProvider FindSecurityProvider(string securityProviderName)
        {
            foreach (var provider in _providers)
            {
                if (provider.Name == securityProviderName)
                    return provider;
            }
            throw new Exception("Security Provider name '" + securityProviderName);
        }

        /// <summary>
        /// Appends to the end of the registry, so providers registered later never displace the
        /// index-0 fallback.
        /// </summary>
        public static void RegisterProvider(BaseSecurityProvider provider)
        {
            _providers.Add((ISecurityProvider)provider);
        }

        public static bool IsUsingOfflineCache { get; set; }

        
        #endregion
    }
}
