using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ImportExportManager
    {
        /// <summary>
        /// Writes entries (templates) to an .rdm file as they are: with their credentials, without logging and without related entries.
        /// </summary>
        public static void ExportToRDMFile(string fileName, Connection[] connections)
        {
            ExportToRDMFile(fileName, connections, true, false, false);
        }
    }
}
