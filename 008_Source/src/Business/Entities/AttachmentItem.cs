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
    }
}
