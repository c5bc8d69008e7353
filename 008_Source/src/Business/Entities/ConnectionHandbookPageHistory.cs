using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class ConnectionHandbookPageHistory
    {
        public int ID { get; set; }
        public Guid PageID { get; set; }
        public string Title { get; set; }

        public string HistoryType { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string ConnectionHandbookPageID
        {
            get { return PageID.ToString(); }
            set { PageID = new Guid(value); }
        }

        public string ConnectionID { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string Name
        {
            get { return Title; }
            set { Title = value; }
        }

        public string Data { get; set; }

        public DateTime ModifiedDate { get; set; }

        public string ModifiedUsername { get; set; }

        public string ModifiedLoggedUsername { get; set; }
    }
}
