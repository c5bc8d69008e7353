using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of ImportExportManager (rdm/rdm/Managers/ImportExportManager.cs) that the template manager calls.
    /// </summary>
    public static class ImportExportManager
    {
        public static void ExportToRDMFile(string fileName, Connection[] connections)
        {
            if (connections == null || connections.Length == 0 || string.IsNullOrEmpty(fileName))
                return;

            SerializationManager.SaveObjectToFile(fileName, connections);
        }

        public static void ExportToRDMFile(string fileName, Connection[] connections, bool includeCredentials, bool logExport, bool inludeRelated, System.Security.SecureString masterKey = null, bool removeAllGroups = false)
        {
            ExportToRDMFile(fileName, connections);
        }
    }
}
