namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class LogMessageEntity
    {
        public int Category { get; set; }

        public int MessageType { get; set; }

        public string UserName { get; set; }

        public string Text { get; set; }

        public System.DateTime DateTime { get; set; }
    }
}
