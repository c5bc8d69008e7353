// Stands in for the Java side (the JVM and the Java libraries) behind the Xamarin.Android bindings.
using System.Linq;
using Android.OS;

namespace Android.Runtime.JavaSide
{
    // Writes a library object's fields (nested library objects included) to a Parcel and reads them back.
    internal static class JavaParcelCodec
    {
        public static void Write(JavaInstance self, Parcel parcel)
        {
            var fields = self.Fields.Where(f => Writable(f.Value)).OrderBy(f => f.Key).ToList();
            parcel.WriteInt(fields.Count);
            foreach (var f in fields)
            {
                parcel.WriteString(f.Key);
                switch (f.Value)
                {
                    case bool b: parcel.WriteInt(1); parcel.WriteInt(b ? 1 : 0); break;
                    case int i: parcel.WriteInt(2); parcel.WriteInt(i); break;
                    case float x: parcel.WriteInt(3); parcel.WriteFloat(x); break;
                    case long l: parcel.WriteInt(4); parcel.WriteLong(l); break;
                    case string s: parcel.WriteInt(5); parcel.WriteString(s); break;
                    case JavaInstance o: parcel.WriteInt(6); parcel.WriteString(o.ClassName); Write(o, parcel); break;
                }
            }
        }

        public static void Read(JavaInstance self, Parcel parcel)
        {
            for (int n = parcel.ReadInt(); n > 0; n--)
            {
                string key = parcel.ReadString();
                switch (parcel.ReadInt())
                {
                    case 1: self.Fields[key] = parcel.ReadInt() != 0; break;
                    case 2: self.Fields[key] = parcel.ReadInt(); break;
                    case 3: self.Fields[key] = parcel.ReadFloat(); break;
                    case 4: self.Fields[key] = parcel.ReadLong(); break;
                    case 5: self.Fields[key] = parcel.ReadString(); break;
                    default:
                        JavaInstance nested = JavaVM.New(parcel.ReadString());
                        Read(nested, parcel);
                        self.Fields[key] = nested;
                        break;
                }
            }
        }

        static bool Writable(object value)
        {
            return value is bool || value is int || value is float || value is long || value is string
                || (value is JavaInstance o && JavaLibrary.IsLibraryClass(o.ClassName));
        }
    }
}
