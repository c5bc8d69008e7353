using System;

namespace Daldevel.RemoteDesktopManager.Business.Connections
{
    public class ConnectionHandbookPage
    {
        public Guid ID { get; set; }
        public Guid ConnectionID { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string Name
        {
            get { return Title; }
            set { Title = value; }
        }

        [Newtonsoft.Json.JsonIgnore]
        public string Data
        {
            get { return Content; }
            set { Content = value; }
        }

        public int SortPriority { get; set; }

        public bool Default { get; set; }

        public DateTime CreationDate { get; set; }

        public string CreationUsername { get; set; }

        public string CreationLoggedUsername { get; set; }

        public DateTime ModifiedDate { get; set; }

        public string ModifiedUsername { get; set; }

        public string ModifiedLoggedUsername { get; set; }
    }
}
