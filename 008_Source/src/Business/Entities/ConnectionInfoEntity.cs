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

        public int AttachmentCount { get; set; }

        public int AttachmentPrivateCount { get; set; }

        public IntelligentCacheAction IntelligentCacheAction { get; set; }

        public RDMOConnectionMetaData MetaData { get; set; }

        public Guid? SecurityGroup { get; set; }

        public int TodoOpenCount { get; set; }
    }
}
