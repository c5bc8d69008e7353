using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// An entry as the server keeps it: its XML in Data.
    /// </summary>
    public class ConnectionInfoEntity
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string RepositoryID { get; set; }
        public string Data { get; set; }
    }
}
