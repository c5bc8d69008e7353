using System.IO;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The settings of a text add-on entry, kept as XML in the entry.
    /// </summary>
    public class TextConfiguration
    {
        public bool EditOnOpen { get; set; }

        public static TextConfiguration FromXml(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return new TextConfiguration();
            }

            using (var reader = new StringReader(xml))
            {
                return (TextConfiguration)new XmlSerializer(typeof(TextConfiguration)).Deserialize(reader);
            }
        }
    }
}
