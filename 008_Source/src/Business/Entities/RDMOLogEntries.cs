namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// Activity logs of an online data source, as a data-table XML document.
    /// </summary>
    public class RDMOLogEntries
    {
        public string Data { get; set; }
    }
}
