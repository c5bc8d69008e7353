using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class AttachmentItem
    {
        public Guid ID { get; set; }
        public Guid ConnectionID { get; set; }
        public string FileName { get; set; }
        public bool IsPrivate { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public string Filename
        {
            get { return FileName; }
            set { FileName = value; }
        }

        public string PrivateSubType { get; set; }

        public string CreatedBy { get; set; }

        public DateTime CreationDateTime { get; set; }

        public string Description { get; set; }

        public string GroupName { get; set; }

        public int? HistoryID { get; set; }

        public string SafePassword { get; set; }

        public string SecurityGroup { get; set; }

        public long Size { get; set; }

        public string Title { get; set; }

        public DocumentConnection Document { get; set; } = new DocumentConnection();

        public ConnectionDisplayMode DisplayMode { get; set; }
    }
}
