using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class LogFilterEntity
    {
        public Guid? ConnectionID { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public Guid? ConnectionId { get => ConnectionID; set => ConnectionID = value; }

        public string ClosePrompt { get; set; }

        public string Comment { get; set; }

        public string ConnectionName { get; set; }

        public DateTime? EndDate { get; set; }

        public DateTime? EndDateUTC { get; set; }

        public string GroupName { get; set; }

        public string LoggedUserName { get; set; }

        public string MachineName { get; set; }

        public string Message { get; set; }

        public string Prompt { get; set; }

        public System.Guid? RepositoryID { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? StartDateUTC { get; set; }

        public string UserName { get; set; }
    }
}
