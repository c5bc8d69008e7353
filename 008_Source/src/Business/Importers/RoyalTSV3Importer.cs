namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// Reads a Royal TS V3 document; its entries have the same shape as the first format's.
    /// </summary>
    public static class RoyalTSV3Importer
    {
        public static Connection[] Import(string fileName)
        {
            return RoyalTSImporter.Import(fileName);
        }
    }
}
