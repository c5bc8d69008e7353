// Stands in for the Java side (the JVM and the Java libraries) behind the Xamarin.Android bindings.
using Android.Content;

namespace Android.Runtime.JavaSide
{
    // com.valsalin.valsalincore.utils.IntListPreference: a list preference whose value is kept as an int.
    internal static class IntListPreferenceCode
    {
        public static bool TryInvoke(JavaInstance self, string name, object[] args, out object result)
        {
            result = null;
            if (name == "<init>")
            {
                self.Fields["context"] = args[0];
                return true;
            }
            if (name != "setValue" && name != "getValue")
            {
                return false;
            }
            ISharedPreferences preferences = JavaLibrary.DefaultPreferences((Context)self.Get<JavaInstance>("context", null).Peer);
            string key = self.Get<string>("key", null);
            if (name == "setValue")
            {
                preferences.Edit().PutInt(key, int.Parse((string)args[0])).Commit();
            }
            else
            {
                result = preferences.Contains(key) ? preferences.GetInt(key, 0).ToString() : null;
            }
            return true;
        }
    }
}
