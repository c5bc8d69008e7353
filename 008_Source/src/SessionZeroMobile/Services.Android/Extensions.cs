/*
 * Small extension helpers for the Android services: a WebView navigation shim, a mapping from the
 * app's proxy tunnel types to the protocol library's proxy types, and a copy of a System.Data
 * table into the portable Core table.
 */
using System.Runtime.CompilerServices;
using Android.Webkit;
using IxdaZo;
using Core;
using DataColumn = System.Data.DataColumn;
using DataRow = System.Data.DataRow;
using DataTable = System.Data.DataTable;

namespace Daldevel.RemoteDesktopManager.Services
{
    public static class Extensions
    {
        public static void Navigate(this WebView browser, string address)
        {
            browser.LoadUrl(address);
        }

        /// <summary>
        /// Only the three SOCKS variants map explicitly; every other tunnel type falls back to
        /// HTTP.
        /// </summary>
        public static ProxyType ToProtocolsProxyType(this ProxyTunnelType proxyType)
        {
            return proxyType switch
            {
                ProxyTunnelType.Socks4 => ProxyType.SOCKS4,
                ProxyTunnelType.Socks4a => ProxyType.SOCKS4a,
                ProxyTunnelType.Socks5 => ProxyType.SOCKS5,
                _ => ProxyType.HTTP
            };
        }

        /// <summary>
        /// Columns are copied by name and type before any row, so each row's ItemArray lines up
        /// with the new columns by position; a null table yields null and an empty one yields
        /// columns with no rows.
        /// </summary>
        public static Core.DataTable ToPortableDataTable( this System.Data.DataTable dataTable)
        {
            if (dataTable == null) return null;

            var portableDataTable = new Core.DataTable();
            foreach (DataColumn col in dataTable.Columns)
            {
                portableDataTable.Columns.Add(col.ColumnName, col.DataType);
            }

            foreach (DataRow row in dataTable.Rows)
            {
                portableDataTable.Rows.Add(row.ItemArray);
            }

            return portableDataTable;
        }
    }
}
