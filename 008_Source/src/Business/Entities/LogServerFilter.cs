namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class LogServerFilter
    {

        public int? Category { get; set; }

        public int? MessageType { get; set; }

        public string UserName { get; set; }

        public string Text { get; set; }

        public System.DateTime? FromDate { get; set; }

        public System.DateTime? ToDate { get; set; }

        public string RepositoryID { get; set; }
    }
}
