using System;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// XML serialization of the application's objects, over SerializationUtils.
    /// </summary>
    public static class SerializationManager
    {
        public static bool IsXml(string content)
        {
            return SerializationUtils.IsXml(content);
        }

        public static T LoadObjectFromBytes<T>(byte[] bytes, bool createAnInstanceIfNotExists = true)
        {
            return SerializationUtils.LoadObjectFromBytes<T>(bytes, createAnInstanceIfNotExists);
        }

        public static object LoadObjectFromBytes(byte[] bytes, Type type)
        {
            if (ArrayUtils.IsNullOrEmpty(bytes))
            {
                return null;
            }

            return SerializationUtils.LoadObjectFromString(StringUtils.RemoveBOM(System.Text.Encoding.UTF8.GetString(bytes)), type, false);
        }

        public static object LoadObjectFromFile(string fileName, Type type, bool createAnInstanceIfNotExists = true)
        {
            return SerializationUtils.LoadObjectFromFile(fileName, type, createAnInstanceIfNotExists);
        }

        public static T LoadObjectFromFile<T>(string fileName, bool createAnInstanceIfNotExists = true)
        {
            return (T)LoadObjectFromFile(fileName, typeof(T), createAnInstanceIfNotExists);
        }

        public static object LoadObjectFromString(string str, Type type, bool createAnInstanceIfNotExists = true)
        {
            return SerializationUtils.LoadObjectFromString(str, type, createAnInstanceIfNotExists);
        }

        public static object LoadObjectFromString(string str, Type type, bool createAnInstanceIfNotExists, Type[] extraTypes)
        {
            if (extraTypes == null || string.IsNullOrEmpty(str))
            {
                return LoadObjectFromString(str, type, createAnInstanceIfNotExists);
            }

            using (var reader = new System.IO.StringReader(str))
            {
                return new System.Xml.Serialization.XmlSerializer(type, extraTypes).Deserialize(reader);
            }
        }

        public static T LoadObjectFromString<T>(string str, bool createAnInstanceIfNotExists = true)
        {
            return (T)LoadObjectFromString(str, typeof(T), createAnInstanceIfNotExists);
        }

        public static byte[] SaveObjectToBytes(object value)
        {
            return SerializationUtils.SaveObjectToBytes(value);
        }

        public static void SaveObjectToFile(string fileName, object value)
        {
            SerializationUtils.SaveObjectToFile(fileName, value);
        }

        public static string SaveObjectToString(object value)
        {
            return SerializationUtils.SaveObjectToString(value);
        }

        public static string RemoveBOM(string value)
        {
            return string.IsNullOrEmpty(value) ? value : value.TrimStart('\uFEFF');
        }

        /// <summary>
        /// True when the file holds no XML element (empty, blank or only a declaration).
        /// </summary>
        public static bool IsEmptyXmlFile(string fileName)
        {
            var document = new System.Xml.XmlDocument();

            try
            {
                document.Load(fileName);
            }
            catch (System.Xml.XmlException)
            {
                string content = System.IO.File.ReadAllText(fileName);
                int declarationEnd = content.StartsWith("<?xml") ? content.IndexOf("?>", StringComparison.Ordinal) : -1;
                return content.IndexOf('<', declarationEnd < 0 ? 0 : declarationEnd + 2) < 0;
            }

            return document.DocumentElement == null;
        }

        public static bool UseConnectionLoaderManager { get; set; }

        // The offline file keeps the data source settings under this name (a compound-file stream name: 31 characters at most).
        public const string ConnectionDataSourceDictionaryItems = "DataSourceSettings";
    }
}
