using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class GroupInfoEntity
    {
        public Guid ID { get; set; }
        public string Name { get; set; }

        public string Description { get; set; }

        public string ToXml()
        {
            using (var writer = new System.IO.StringWriter())
            {
                new System.Xml.Serialization.XmlSerializer(typeof(GroupInfoEntity)).Serialize(writer, this);
                return writer.ToString();
            }
        }
    }
}
