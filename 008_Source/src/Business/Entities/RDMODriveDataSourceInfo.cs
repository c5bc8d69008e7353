namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// A file of the online drive.
    /// </summary>
    public class RDMODriveDataSourceInfo
    {
        public string Name { get; set; }

        public string FileName { get; set; }
    }
}
