// Stands in for the Java side (the JVM and the Java libraries) behind the Xamarin.Android bindings.
using System.Collections.Generic;
using Android.Content;

namespace Android.Runtime.JavaSide
{
    // com.valsalin.valsalincore.application.GlobalSettings: static options, kept in the app's preferences once init(Context) ran.
    internal static class GlobalSettingsCode
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static ISharedPreferences preferences;

        public static bool TryInvoke(string name, string signature, object[] args, out object result)
        {
            result = null;
            if (name == "init")
            {
                preferences = JavaLibrary.DefaultPreferences((Context)((JavaInstance)args[0]).Peer);
                return true;
            }
            string key = char.ToLowerInvariant(name[3]) + name.Substring(4);
            if (name.StartsWith("get"))
            {
                result = Get(key, signature.EndsWith("Z") ? (object)false : 0);
                return true;
            }
            if (name.StartsWith("set"))
            {
                values[key] = args[0];
                if (preferences != null)
                {
                    ISharedPreferencesEditor editor = preferences.Edit();
                    if (args[0] is bool b)
                    {
                        editor.PutBoolean(key, b);
                    }
                    else
                    {
                        editor.PutInt(key, (int)args[0]);
                    }
                    editor.Commit();
                }
                return true;
            }
            return false;
        }

        public static object Get(string key, object fallback)
        {
            if (preferences != null && preferences.Contains(key))
            {
                return preferences.All[key];
            }
            return values.TryGetValue(key, out object v) ? v : fallback;
        }
    }
}
