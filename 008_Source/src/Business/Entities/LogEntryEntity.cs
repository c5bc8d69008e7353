using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class LogEntryEntity
    {
        public Guid ID { get; set; }
        public Guid ConnectionID { get; set; }
        public string Message { get; set; }
        public string UserName { get; set; }

        public string MachineName { get; set; }

        public ConnectionLogMessage MessageType { get; set; }

        public string ConnectionName { get; set; }

        public string ConnectionTypeName { get; set; }

        public string ConnectionUserName { get; set; }

        public string Comment { get; set; }

        public DateTime StartDateTime { get; set; }

        public DateTime? EndDateTime { get; set; }

        public string GroupName { get; set; }

        public string Prompt { get; set; }

        public string SecurityGoup { get; set; }

        public bool? SupportClose { get; set; }

        public int? CloseMode { get; set; }

        public int? OpenMode { get; set; }

        public string HostName { get; set; }

        public bool? IsEmbedded { get; set; }

        public System.Guid? RepositoryID { get; set; }
    }
}
