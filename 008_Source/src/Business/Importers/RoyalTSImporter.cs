using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// Reads the entries of a Royal TS document (XML, gzip-compressed or not): folders become groups, connections entries.
    /// </summary>
    public static class RoyalTSImporter
    {
        public static Connection[] Import(string fileName)
        {
            var document = Load(fileName);
            var list = new List<Connection>();

            foreach (var element in document.Descendants().Where(e => e.Name.LocalName.StartsWith("Royal", StringComparison.Ordinal) && e.Name.LocalName.EndsWith("Connection", StringComparison.Ordinal)))
            {
                var groups = element.Ancestors().Where(e => e.Name.LocalName == "RoyalFolder").Select(e => Value(e, "Name")).Reverse();
                var connection = new Connection
                {
                    ID = Guid.NewGuid(),
                    Name = Value(element, "Name"),
                    Host = Value(element, "URI"),
                    Group = string.Join("\\", groups.Where(g => !string.IsNullOrEmpty(g))),
                    ConnectionType = element.Name.LocalName.Contains("SSH") || element.Name.LocalName.Contains("Terminal") ? ConnectionType.SSH : ConnectionType.RDPConfigured
                };
                list.Add(connection);
            }

            return list.ToArray();
        }

        private static string Value(XElement element, string name)
        {
            var attribute = element.Attribute(name);
            if (attribute != null)
            {
                return attribute.Value;
            }

            var child = element.Elements().FirstOrDefault(e => e.Name.LocalName == name);
            return child == null ? null : child.Value;
        }

        private static XDocument Load(string fileName)
        {
            var bytes = File.ReadAllBytes(fileName);
            if (bytes.Length > 2 && bytes[0] == 0x1f && bytes[1] == 0x8b)
            {
                using (var stream = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
                {
                    return XDocument.Load(stream);
                }
            }

            using (var stream = new MemoryStream(bytes))
            {
                return XDocument.Load(stream);
            }
        }
    }
}
