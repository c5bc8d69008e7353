// Stands in for the Java side (the JVM and the Java libraries) behind the Xamarin.Android bindings.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Android.Runtime.JavaSide
{
    // com.valsalin.valsalincore.domain.BookmarkBase and its nested settings classes.
    internal static class BookmarkCode
    {
        const string Domain = "com/valsalin/valsalincore/domain/BookmarkBase";
        const string Prefix = "bookmark.";

        public static bool TryInvoke(JavaInstance self, string cls, string name, string signature, object[] args, out object result)
        {
            result = null;
            switch (name)
            {
                case "<init>" when signature == "()V":
                    Init(self, cls);
                    return true;
                case "clone":
                    result = Copy(self);
                    return true;
                case "get":
                    result = self;
                    return true;
                case "describeContents":
                    result = 0;
                    return true;
                case "writeToParcel":
                    JavaParcelCodec.Write(self, (Parcel)((JavaInstance)args[0]).Peer);
                    return true;
                case "writeToSharedPreferences":
                    ISharedPreferencesEditor editor = ((ISharedPreferences)((JavaInstance)args[0]).Peer).Edit();
                    Flatten(self, Prefix, editor);
                    editor.Commit();
                    return true;
                case "readFromSharedPreferences":
                    foreach (KeyValuePair<string, object> p in ((ISharedPreferences)((JavaInstance)args[0]).Peer).All.Where(p => p.Key.StartsWith(Prefix)))
                    {
                        Store(self, p.Key.Substring(Prefix.Length).Split('.'), p.Value);
                    }
                    return true;
            }
            return false;
        }

        static void Init(JavaInstance self, string cls)
        {
            switch (cls)
            {
                case Domain:
                    self.Fields["port"] = 3389;
                    self.Fields["screenSettings"] = New(Domain + "$ScreenSettings");
                    self.Fields["performanceFlags"] = New(Domain + "$PerformanceFlags");
                    self.Fields["advancedSettings"] = New(Domain + "$AdvancedSettings");
                    self.Fields["debugSettings"] = New(Domain + "$DebugSettings");
                    break;
                case Domain + "$ScreenSettings":
                    self.Fields["width"] = 1024;
                    self.Fields["height"] = 768;
                    self.Fields["colors"] = 16;
                    break;
                case Domain + "$AdvancedSettings":
                    self.Fields["performance3G"] = New(Domain + "$PerformanceFlags");
                    self.Fields["screen3G"] = New(Domain + "$ScreenSettings");
                    break;
            }
        }

        static JavaInstance New(string cls)
        {
            JavaInstance created = JavaVM.New(cls);
            Init(created, cls);
            return created;
        }

        static JavaInstance Copy(JavaInstance source)
        {
            JavaInstance copy = JavaVM.New(source.ClassName);
            foreach (KeyValuePair<string, object> f in source.Fields)
            {
                copy.Fields[f.Key] = f.Value is JavaInstance nested && JavaLibrary.IsLibraryClass(nested.ClassName) ? Copy(nested) : f.Value;
            }
            return copy;
        }

        static void Flatten(JavaInstance self, string prefix, ISharedPreferencesEditor editor)
        {
            foreach (KeyValuePair<string, object> f in self.Fields)
            {
                string key = prefix + f.Key;
                switch (f.Value)
                {
                    case bool b: editor.PutBoolean(key, b); break;
                    case int i: editor.PutInt(key, i); break;
                    case float x: editor.PutFloat(key, x); break;
                    case long l: editor.PutLong(key, l); break;
                    case string s: editor.PutString(key, s); break;
                    case JavaInstance o when JavaLibrary.IsLibraryClass(o.ClassName): Flatten(o, key + ".", editor); break;
                }
            }
        }

        static void Store(JavaInstance self, string[] path, object value)
        {
            for (int n = 0; n < path.Length - 1; n++)
            {
                if (!(self.Fields.TryGetValue(path[n], out object nested) && nested is JavaInstance next))
                {
                    return;
                }
                self = next;
            }
            self.Fields[path[path.Length - 1]] = value;
        }
    }
}
