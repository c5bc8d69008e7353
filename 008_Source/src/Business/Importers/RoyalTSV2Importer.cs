namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// Reads a Royal TS V2 document; its entries have the same shape as the first format's.
    /// </summary>
    public static class RoyalTSV2Importer
    {
        public static Connection[] Import(string fileName)
        {
            return RoyalTSImporter.Import(fileName);
        }
    }
}
