using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registry of the application services, keyed by the service interface type.
    /// </summary>
    public static class ServiceContainer
    {
        private static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public static void Register(Type key, object implementation)
        {
            lock (services)
            {
                services[key] = implementation;
            }
        }

        public static object Resolve(Type key)
        {
            lock (services)
            {
                object implementation;
                return services.TryGetValue(key, out implementation) ? implementation : null;
            }
        }

        public static T Resolve<T>()
        {
            return (T)Resolve(typeof(T));
        }
    }
}
