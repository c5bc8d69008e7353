// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
namespace Android.Content
{
    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public string ClassName { get; }

        public string PackageName { get; }
    }
}
