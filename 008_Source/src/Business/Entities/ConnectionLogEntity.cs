using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class ConnectionLogEntity
    {
        public Guid? ConnectionID { get; set; }

        public string Username { get; set; }

        public string LoggedUserName { get; set; }

        public string ConnectionUsername { get; set; }

        public string MachineName { get; set; }

        public DateTime? StartDateTime { get; set; }

        public string Prompt { get; set; }

        public Guid ID { get; set; }

        public string Status { get; set; }

        public string Comment { get; set; }

        public string ClosePrompt { get; set; }

        public string Message { get; set; }

        public string ConnectionName { get; set; }

        public string GroupName { get; set; }

        public DateTime? EndDateTime { get; set; }
    }
}
