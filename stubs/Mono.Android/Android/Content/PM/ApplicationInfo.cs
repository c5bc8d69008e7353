// Stands in for the Android host's Android.Content.PM.ApplicationInfo: the installed package's name and data folder.
namespace Android.Content.PM
{
    public class ApplicationInfo
    {
        public string PackageName { get; set; }

        public string DataDir { get; set; }
    }
}
