// Stands in for the Android host's Android.Content.PM.PackageInfo: an installed package's name and version.
namespace Android.Content.PM
{
    public class PackageInfo
    {
        public string PackageName { get; set; }

        public string VersionName { get; set; }
    }
}
