/*
 * Holds serial registration data and converts it to and from XML through one XmlSerializer that
 * all instances share. Assigning Serial normalizes its line breaks, and FirstSerial exposes only
 * the first line of the result.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Daldevel.Utils;

namespace Core.ConnectionTypeDescriptors.AddOns
{
    [Serializable]
    public class SerialDataEntryConfiguration
    {
        private static XmlSerializer serializer;
        private string serial;

        /// <summary>
        /// Empty strings match the DefaultValue("") attributes, and XmlSerializer leaves out
        /// members equal to their default, so a fresh instance writes almost no elements.
        /// </summary>
        public SerialDataEntryConfiguration()
        {
            Serial = string.Empty;
            RegistrationName = string.Empty;
            Software = string.Empty;
            Version = string.Empty;
        }

        public string FirstSerial => StringUtils.FirstLine(Serial);

        public string RegistrationName { get; set; }

        [DefaultValue("")]
        public string Serial
        {
            get { return serial; }
            set { serial = SanitizeSerial(value); }
        }

        [DefaultValue("")]
        public string Software { get; set; }

        [DefaultValue("")]
        public string Version { get; set; }

        /// <summary>
        /// Creating an XmlSerializer is costly, so it is built on first use and then reused.
        /// </summary>
        private static XmlSerializer Serializer => serializer ?? (serializer = new XmlSerializer(typeof(SerialDataEntryConfiguration)));

        public static SerialDataEntryConfiguration FromXml(string parameters)
        {
            // Null or empty input yields a default instance instead of a deserialization error.
            if (string.IsNullOrEmpty(parameters))
            {
                return new SerialDataEntryConfiguration();
            }
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(parameters)))
            {
                return (SerialDataEntryConfiguration)Serializer.Deserialize(stream);
            }
        }

        public string ToXml()
        {
            using (var stream = new MemoryStream())
            {
                Serializer.Serialize(stream, this);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static string SanitizeSerial(string serial)
        {
            if (string.IsNullOrEmpty(serial))
            {
                return serial;
            }

            // Any CRLF leaves the string as it is, even if lone CR or LF also appear.
            if (serial.Contains("\r\n"))
            {
                return serial;
            }

            // LF (\n) and CR (\r)
            if (serial.IndexOf("\n", System.StringComparison.Ordinal) < 0 && serial.IndexOf("\r", System.StringComparison.Ordinal) < 0)
            {
                return serial;
            }

            // CRLF becomes LF first so the final step does not double it; for example, "a\rb\nc"
            // becomes "a\nb\nc" and then "a\r\nb\r\nc".
            return (serial.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "\r\n"));
        }
    }
}
