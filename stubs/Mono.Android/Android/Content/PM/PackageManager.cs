// Stands in for the Android host's Android.Content.PM.PackageManager: the one installed package is the app itself,
// its version that of the program that runs it.
using System.Reflection;

namespace Android.Content.PM
{
    public class PackageManager
    {
        private readonly string packageName;

        public PackageManager(string packageName)
        {
            this.packageName = packageName;
        }

        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            if (packageName != this.packageName)
            {
                throw new System.ArgumentException("Package not installed: " + packageName);
            }

            Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            return new PackageInfo { PackageName = packageName, VersionName = assembly.GetName().Version.ToString() };
        }
    }
}
