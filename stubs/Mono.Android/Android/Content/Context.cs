// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using System;
using System.IO;
using Android.App;
using Android.Runtime;

namespace Android.Content
{
    // The app's context: its files and cache folders lie under $RDM_ANDROID_HOME (default the user's home).
    [Register("android/content/Context", DoNotGenerateAcw = true)]
    public class Context : Java.Lang.Object
    {
        public virtual Context ApplicationContext => Android.App.Application.Context;

        public virtual Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();

        public virtual Java.IO.File FilesDir => new Java.IO.File(Folder("files"));

        public Java.IO.File CacheDir => new Java.IO.File(Folder("cache"));

        public virtual PM.ApplicationInfo ApplicationInfo => new PM.ApplicationInfo { PackageName = "net.daldevel.remotedesktopmanager", DataDir = Folder(".") };

        public virtual PM.PackageManager PackageManager => new PM.PackageManager(ApplicationInfo.PackageName);

        public const string ClipboardService = "clipboard";

        public const string ConnectivityService = "connectivity";

        public const string WifiService = "wifi";

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case ClipboardService:
                    return ClipboardManager.Instance;
                case ConnectivityService:
                    return new Android.Net.ConnectivityManager();
                case WifiService:
                    return new Android.Net.Wifi.WifiManager();
                default:
                    return null;
            }
        }

        // The host has no other activity to hand an intent to: the request is logged.
        public virtual void StartActivity(Intent intent)
        {
            Android.Util.Log.Debug("ActivityManager", "START act=" + intent.Action + " dat=" + intent.Data);
        }

        public virtual ComponentName StartService(Intent service)
        {
            return Android.App.Service.Start(service);
        }

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            return new SharedPreferencesImpl(Path.Combine(FilesDir.Path, "shared_prefs", name + ".xml"));
        }

        static string Folder(string name)
        {
            string home = Environment.GetEnvironmentVariable("RDM_ANDROID_HOME");
            if (string.IsNullOrEmpty(home))
            {
                home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            }
            return Directory.CreateDirectory(Path.Combine(home, name)).FullName;
        }

        // Broadcasts go to the receivers registered for their action; the app registers none, so they end here.
        public virtual void SendBroadcast(Intent intent)
        {
        }
    }
}
