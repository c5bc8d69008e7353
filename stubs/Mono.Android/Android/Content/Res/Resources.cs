// Stands in for the Android host's Android.Content.Res.Resources: the application's compiled resources. An id is the
// value of a constant in the application's generated Resource class (Resource.Array.X); a string array is read from the
// application assembly's embedded res/values/arrays.xml (<resources><string-array name="X"><item>..</item>...).
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public string[] GetStringArray(int id)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }

                foreach (var arrays in types.Where(t => t.Name == "Array" && t.DeclaringType != null && t.DeclaringType.Name == "Resource"))
                {
                    var field = arrays.GetFields(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(f => f.IsLiteral && Equals(f.GetRawConstantValue(), id));
                    if (field == null)
                    {
                        continue;
                    }

                    string resourceName = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("res.values.arrays.xml", StringComparison.OrdinalIgnoreCase));
                    if (resourceName == null)
                    {
                        break;
                    }

                    using (var stream = assembly.GetManifestResourceStream(resourceName))
                    {
                        var array = XDocument.Load(stream).Root.Elements("string-array").FirstOrDefault(e => (string)e.Attribute("name") == field.Name);
                        if (array != null)
                        {
                            return array.Elements("item").Select(e => e.Value).ToArray();
                        }
                    }
                }
            }

            throw new NotFoundException("Array resource ID #0x" + id.ToString("x"));
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message)
                : base(message)
            {
            }
        }
    }
}
