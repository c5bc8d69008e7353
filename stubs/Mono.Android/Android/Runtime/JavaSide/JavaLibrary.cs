// Stands in for the Java side (the JVM and the Java libraries) behind the Xamarin.Android bindings.
using Android.Content;

namespace Android.Runtime.JavaSide
{
    // The Java RDP core library (com.valsalin.valsalincore, net.daldevel.ard): routes each call to its class's code.
    internal static class JavaLibrary
    {
        public static bool IsLibraryClass(string className)
        {
            return className.StartsWith("com/valsalin/") || className.StartsWith("net/daldevel/");
        }

        public static ISharedPreferences DefaultPreferences(Context context)
        {
            return context.GetSharedPreferences("preferences", FileCreationMode.Private);
        }

        public static bool TryInvoke(JavaInstance self, string name, string signature, object[] args, out object result)
        {
            string cls = self.ClassName == "java/lang/Class" ? (string)self.Value : self.ClassName;
            result = null;
            if (cls.StartsWith("com/valsalin/valsalincore/domain/BookmarkBase"))
            {
                return BookmarkCode.TryInvoke(self, cls, name, signature, args, out result);
            }
            switch (cls)
            {
                case "com/valsalin/valsalincore/application/SessionState":
                    return SessionStateCode.TryInvoke(self, name, args, out result);
                case "com/valsalin/valsalincore/application/GlobalSettings":
                    return GlobalSettingsCode.TryInvoke(name, signature, args, out result);
                case "com/valsalin/valsalincore/utils/KeyboardMapper":
                    return KeyboardMapperCode.TryInvoke(self, name, args, out result);
                case "com/valsalin/valsalincore/utils/IntListPreference":
                    return IntListPreferenceCode.TryInvoke(self, name, args, out result);
                case "com/valsalin/valsalincore/presentation/ScrollView2D":
                    return ScrollView2DCode.TryInvoke(self, name, args, out result);
                case "net/daldevel/ard/presentation/SessionView":
                    return SessionViewCode.TryInvoke(self, name, args, out result);
            }
            return false;
        }
    }
}
