// Stands in for the Android host's Android.OS.Environment: the shared ("external") storage, a real folder
// "sdcard" under $RDM_ANDROID_HOME (default the user's home), always mounted.
namespace Android.OS
{
    public static class Environment
    {
        public const string DirectoryDownloads = "Download";

        public const string MediaMounted = "mounted";

        public static string ExternalStorageState => MediaMounted;

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            string home = System.Environment.GetEnvironmentVariable("RDM_ANDROID_HOME");
            if (string.IsNullOrEmpty(home))
            {
                home = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);
            }

            return new Java.IO.File(System.IO.Directory.CreateDirectory(System.IO.Path.Combine(home, "sdcard", type ?? string.Empty)).FullName);
        }
    }
}
