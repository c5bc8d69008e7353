/*
 * Holds one session's host and two launch flags and converts them to and from XML with a single
 * shared XmlSerializer. It uses UTF-8 in both directions, so text from ToXml reads back through
 * FromXml.
 */
namespace RemoteDesktopManager.AddOn.AmmyyAdminAddOn
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Text;
    using System.Xml.Serialization;

    /// <summary>
    /// Represent an Ammyy Admin configuration
    /// </summary>
    public class AmmyyAdminConfiguration
    {
        private static XmlSerializer serializer;

        /// <summary>
        /// Host starts as empty rather than null, so empty input, or XML without a Host element,
        /// still yields an empty host.
        /// </summary>
        public AmmyyAdminConfiguration()
        {
            this.Host = string.Empty;
            this.StartMinimized = false;
            this.ClientMode = false;
        }

        /// <summary>
        /// Launch Ammyy Admin client only mode
        /// </summary>
        [DefaultValue(false)]
        public bool ClientMode
        {
            get;
            set;
        }

        public string Host
        {
            get;
            set;
        }

        /// <summary>
        /// Launch Ammyy Admin minimized on start
        /// </summary>
        [DefaultValue(false)]
        public bool StartMinimized { get; set; }


        /// <summary>
        /// Created on first read and reused for every later FromXml and ToXml call.
        /// </summary>
        private static XmlSerializer Serializer
        {
            get
            {
                if (serializer == null)
                {
                    serializer = new XmlSerializer(typeof(AmmyyAdminConfiguration));
                }

                return serializer;
            }
        }

        /// <summary>
        /// Null or empty input returns a default configuration. Any other text, even whitespace
        /// only, must be valid XML for this type, or Deserialize throws InvalidOperationException.
        /// </summary>
        public static AmmyyAdminConfiguration FromXml(string parameters)
        {
            if (String.IsNullOrEmpty(parameters))
            {
                return new AmmyyAdminConfiguration();
            }

            using (MemoryStream strm = new MemoryStream(Encoding.UTF8.GetBytes(parameters)))
            {
                return (AmmyyAdminConfiguration)Serializer.Deserialize(strm);
            }
        }

        public string ToXml()
        {
            MemoryStream strm = new MemoryStream();
            try
            {
                // XmlSerializer leaves out members equal to their DefaultValue of false, so a
                // default configuration writes only the Host element.
                Serializer.Serialize(strm, this);
                return Encoding.UTF8.GetString(strm.ToArray());
            }
            finally
            {
                if (strm != null)
                {
                    ((IDisposable)strm).Dispose();
                }
            }
        }
    }
}
