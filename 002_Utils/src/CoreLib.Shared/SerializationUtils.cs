/*
 * Converts objects to and from XML with XmlSerializer, using byte arrays, strings and files. All
 * loaders treat missing input the same way: a missing file, a null or empty string or empty bytes
 * gives either a new instance of the type or null/default, chosen by a flag. The save methods
 * suppress the default namespace declarations. SaveObjectToFile writes the text produced by
 * SaveObjectToString.
 */
using System;
using System.Xml.Serialization;
using System.IO;

namespace Daldevel.Utils
{
    public static class SerializationUtils
    {
        public static bool IsXml(this string content)
        {
            if (String.IsNullOrEmpty(content))
            {
                return false;
            }

            // A plain prefix test: leading whitespace, or an XML declaration spelled any other
            // way, makes this false.
            return content.StartsWith("<?xml ");
        }

        public static T LoadObjectFromBytes<T>(byte[] bytes, bool createAnInstanceIfNotExists = true)
        {
            if (ArrayUtils.IsNullOrEmpty(bytes))
            {
                if (createAnInstanceIfNotExists)
                {
                    // T needs a public parameterless constructor, otherwise Activator throws.
                    return (T)Activator.CreateInstance(typeof(T));
                }
                return default(T);
            }

            var serializer = new XmlSerializer(typeof(T));

            // XmlSerializer reads the encoding from the bytes themselves. Malformed XML or an
            // unexpected root element throws InvalidOperationException.
            using (var stream = new MemoryStream(bytes))
            {
                var obj = (T)serializer.Deserialize(stream);
                return obj;
            }
        }

        public static object LoadObjectFromFile(string fileName, Type type)
        {
            // This overload and LoadObjectFromFile<T>(fileName) never create an instance, so a
            // missing file returns null.
            return LoadObjectFromFile(fileName, type, false);
        }

        public static T LoadObjectFromFile<T>(string fileName)
        {
            return (T)LoadObjectFromFile(fileName, typeof(T), false);
        }

        public static object LoadObjectFromFile(string fileName, Type type, bool createAnInstanceIfNotExists)
        {
            if (!File.Exists(fileName))
            {
                if (createAnInstanceIfNotExists)
                {
                    return Activator.CreateInstance(type);
                }

                return null;
            }

            var serializer = new XmlSerializer(type);

            // Opened read-only. A file that exists but cannot be opened or parsed raises the
            // stream's or the serializer's exception.
            using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                var result = serializer.Deserialize(stream);
                return result;
            }
        }

        /// <summary>
        /// The new() constraint only restricts T; the instance is still created through Activator.
        /// </summary>
        public static T LoadObjectFromFile<T>(string fileName, bool createAnInstanceIfNotExists) where T : new()
        {
            if (!File.Exists(fileName))
            {
                if (createAnInstanceIfNotExists)
                {
                    return (T)Activator.CreateInstance(typeof(T));
                }

                return default(T);
            }

            var serializer = new XmlSerializer(typeof(T));

            using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                var result = (T)serializer.Deserialize(stream);
                return result;
            }
        }

        public static object LoadObjectFromString(string str, Type type, bool createAnInstanceIfNotExists)
        {
            if (String.IsNullOrEmpty(str))
            {
                if (createAnInstanceIfNotExists)
                {
                    return Activator.CreateInstance(type);
                }

                return null;
            }

            var serializer = new XmlSerializer(type);

            // The string is encoded to UTF-8 bytes and parsed from memory.
            using (var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(str)))
            {
                var result = serializer.Deserialize(stream);
                return result;
            }
        }

        public static T LoadObjectFromString<T>(this string str, bool createAnInstanceIfNotExists) where T : new()
        {
            if (String.IsNullOrEmpty(str))
            {
                if (createAnInstanceIfNotExists)
                {
                    return (T)Activator.CreateInstance(typeof(T));
                }

                return default(T);
            }

            var serializer = new XmlSerializer(typeof(T));

            using (var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(str)))
            {
                var result = (T)serializer.Deserialize(stream);
                return result;
            }
        }

        public static byte[] SaveObjectToBytes(object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            var serializer = new XmlSerializer(value.GetType());

            var ns = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops XmlSerializer from adding the
            // xsi and xsd declarations to the root element.
            ns.Add(String.Empty, String.Empty);

            using (var stream = new MemoryStream())
            {
                serializer.Serialize(stream, value, ns);
                return stream.ToArray();
            }
        }

        public static void SaveObjectToFile(string fileName, object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (String.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName");
            }

            var str = SaveObjectToString(value);

            // An empty result leaves any existing file untouched.
            if (String.IsNullOrEmpty(str))
            {
                return;
            }

            // Replaces the file's contents if it already exists.
            File.WriteAllText(fileName, str, System.Text.Encoding.UTF8);
        }

        public static string SaveObjectToString(object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            var serializer = new XmlSerializer(value.GetType());

            var ns = new XmlSerializerNamespaces();
            ns.Add(String.Empty, String.Empty);

            using (var stream = new MemoryStream())
            {
                serializer.Serialize(stream, value, ns);
                // The serialized bytes are decoded as UTF-8 to form the returned string.
                return System.Text.Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }
}
