using System;
using System.ComponentModel;
using System.Reflection;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Reads and writes the settings of a business object by name.
    /// </summary>
    public static class BusinessHelper
    {
        /// <summary>
        /// The value of the property <paramref name="propertyName"/> of the object found at <paramref name="containerName"/>
        /// (a dotted property path from <paramref name="source"/>, empty for the object itself); null when there is none.
        /// </summary>
        public static object GetProperty(object source, string containerName, string propertyName)
        {
            var container = FindContainer(source, containerName);
            var property = FindProperty(container, propertyName);
            return property != null && property.CanRead ? property.GetValue(container, null) : null;
        }

        /// <summary>
        /// Sets the property <paramref name="propertyName"/> of the object found at <paramref name="path"/>, converting
        /// <paramref name="value"/> to its type. Returns true when the property was set.
        /// </summary>
        public static bool SetProperty(object source, string path, string propertyName, object value)
        {
            var container = FindContainer(source, path);
            var property = FindProperty(container, propertyName);
            if (property == null || !property.CanWrite)
            {
                return false;
            }

            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            object converted = value;
            if (value != null && !type.IsInstanceOfType(value))
            {
                var converter = TypeDescriptor.GetConverter(type);
                converted = value is string text && converter.CanConvertFrom(typeof(string))
                    ? converter.ConvertFromInvariantString(text)
                    : Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
            }

            property.SetValue(container, converted, null);
            return true;
        }

        private static object FindContainer(object source, string path)
        {
            var container = source;
            if (!string.IsNullOrEmpty(path))
            {
                foreach (var name in path.Split('.'))
                {
                    var property = FindProperty(container, name);
                    container = property != null && property.CanRead ? property.GetValue(container, null) : null;
                }
            }
            return container;
        }

        private static PropertyInfo FindProperty(object container, string name)
        {
            return container == null || string.IsNullOrEmpty(name)
                ? null
                : container.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
        }

        /// <summary>
        /// The address without the network interface of an IPv6 link-local address ("fe80::1%eth0" gives "fe80::1").
        /// </summary>
        public static string TrimNetworkInterface(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return address;
            }

            int start = address.IndexOf('%');

            if (start < 0)
            {
                return address;
            }

            int end = address.IndexOf(']', start);

            return end < 0 ? address.Substring(0, start) : address.Remove(start, end - start);
        }

        /// <summary>
        /// The host with the port that follows it ("host:port", "[v6]:port") left out.
        /// </summary>
        public static string TrimPort(string host)
        {
            int index = PortSeparatorIndex(host);
            return index < 0 ? host : host.Substring(0, index);
        }

        /// <summary>
        /// The port written after the host, or <paramref name="defaultPort"/> when it has none.
        /// </summary>
        public static int ExtractPort(string host, int defaultPort)
        {
            int index = PortSeparatorIndex(host);
            int port;
            return index >= 0 && int.TryParse(host.Substring(index + 1), out port) ? port : defaultPort;
        }

        /// <summary>
        /// The host followed by the port, when there is one.
        /// </summary>
        public static string AddPortToHost(string host, int port)
        {
            return port > 0 ? host + ":" + port : host;
        }

        private static int PortSeparatorIndex(string host)
        {
            if (string.IsNullOrEmpty(host))
            {
                return -1;
            }

            int index = host.LastIndexOf(':');
            if (index < 0)
            {
                return -1;
            }

            if (host.StartsWith("["))
            {
                return index > host.IndexOf(']') ? index : -1;
            }

            return host.IndexOf(':') == index ? index : -1;
        }
    }
}
