/*
 * Collects the distinct software names and software languages found in the data entries of a set
 * of connections. Both methods keep only Data connections whose ConnectionTypeName is not empty
 * and skip values equal to the empty string. A null or empty input array yields ArrayUtils.Empty.
 */
using System.Collections.Generic; 
using System.Linq; 
using Android.Content; 
using Daldevel.RemoteDesktopManager.Business; 
using Daldevel.Utils; 
using Android.Runtime;

namespace Daldevel.RemoteDesktopManager.Managers 
{
    public static class SoftwareManager
    {
        public static string[] GetAllSoftwareLanguages(Connection[] connections)
        {
            if (connections.IsNullOrEmpty())
            {
                return ArrayUtils.Empty;
            }

            List<string> collection = new List<string>();

            // Both conditions must hold: for example, a Data connection with an empty
            // ConnectionTypeName is skipped even if its data entry holds a language.
            foreach (Connection connection in connections.Where(c => (c.ConnectionType == ConnectionType.Data) && (c.ConnectionTypeName != string.Empty)))
            {
                if (connection.DataEntry.SoftwareLanguage != string.Empty)
                    collection.Add(connection.DataEntry.SoftwareLanguage);
            }

            // Distinct uses the default string comparer, so it is case-sensitive: "En" and "en"
            // both stay in the result.
            return collection.Distinct().ToArray();
        }

        public static string[] GetAllSoftwareNames(Connection[] connections)
        {
            if (connections.IsNullOrEmpty())
            {
                return ArrayUtils.Empty;
            }

            List<string> collection = new List<string>();

            foreach (Connection connection in connections.Where(c => (c.ConnectionType == ConnectionType.Data) && (c.ConnectionTypeName != string.Empty)))
            {
                if(connection.DataEntry.Software != string.Empty)
                    collection.Add(connection.DataEntry.Software);
            }

            // Same filtering and deduplication as for languages, applied to the Software value.
            return collection.Distinct().ToArray();
        }
    }
}
