using System.IO;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The user's own settings in a data source, kept as XML.
    /// </summary>
    public class DataSourceUserSettings
    {
        public string ToXml()
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(DataSourceUserSettings)).Serialize(writer, this);
                return writer.ToString();
            }
        }
    }
}
