// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
    // Preferences kept in an XML file (one element per typed value), loaded when opened, written on commit.
    [Register("android/app/SharedPreferencesImpl", DoNotGenerateAcw = true)]
    public sealed class SharedPreferencesImpl : Java.Lang.Object, ISharedPreferences
    {
        readonly string file;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public SharedPreferencesImpl(string file)
        {
            this.file = file;
            if (!System.IO.File.Exists(file))
            {
                return;
            }
            foreach (XElement e in XDocument.Load(file).Root.Elements())
            {
                string key = (string)e.Attribute("name");
                switch (e.Name.LocalName)
                {
                    case "boolean": values[key] = (bool)e.Attribute("value"); break;
                    case "int": values[key] = (int)e.Attribute("value"); break;
                    case "long": values[key] = (long)e.Attribute("value"); break;
                    case "float": values[key] = (float)e.Attribute("value"); break;
                    default: values[key] = e.Value; break;
                }
            }
        }

        public IDictionary<string, object> All => new Dictionary<string, object>(values);

        public bool Contains(string key) => values.ContainsKey(key);

        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);

        public float GetFloat(string key, float defValue) => Get(key, defValue);

        public int GetInt(string key, int defValue) => Get(key, defValue);

        public long GetLong(string key, long defValue) => Get(key, defValue);

        public string GetString(string key, string defValue) => Get(key, defValue);

        public ISharedPreferencesEditor Edit() => new SharedPreferencesEditor(this);

        T Get<T>(string key, T defValue) => values.TryGetValue(key, out object v) && v is T t ? t : defValue;

        internal void Save(IDictionary<string, object> changes)
        {
            foreach (KeyValuePair<string, object> c in changes)
            {
                if (c.Value == null)
                {
                    values.Remove(c.Key);
                }
                else
                {
                    values[c.Key] = c.Value;
                }
            }
            var root = new XElement("map", values.Select(v => v.Value is string s
                ? new XElement("string", new XAttribute("name", v.Key), s)
                : new XElement(v.Value is bool ? "boolean" : v.Value is int ? "int" : v.Value is long ? "long" : "float",
                    new XAttribute("name", v.Key), new XAttribute("value", v.Value))));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            new XDocument(root).Save(file);
        }
    }
}
