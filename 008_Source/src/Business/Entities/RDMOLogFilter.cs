using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// The filter of the activity logs of an online data source.
    /// </summary>
    public class RDMOLogFilter
    {
        public Guid? ConnectionId { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public DateTime? StartDateUTC { get; set; }

        public DateTime? EndDateUTC { get; set; }

        public string LoggedUserName { get; set; }

        public string MachineName { get; set; }

        public string ConnectionName { get; set; }

        public string UserName { get; set; }

        public string GroupName { get; set; }

        public string Message { get; set; }

        public string Comment { get; set; }

        public string Prompt { get; set; }
    }
}
