// Stands in for the Android host's Android.Content.Context. The app's private folders are real folders under
// $RDM_ANDROID_HOME (default: the user's home folder): "files" and "cache".
using System;
using System.IO;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public virtual Context ApplicationContext => Android.App.Application.Context;

        public Java.IO.File CacheDir => GetFolder("cache");

        public Java.IO.File FilesDir => GetFolder("files");

        private static Java.IO.File GetFolder(string name)
        {
            string root = Environment.GetEnvironmentVariable("RDM_ANDROID_HOME");
            if (string.IsNullOrEmpty(root))
            {
                root = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            }

            return new Java.IO.File(Directory.CreateDirectory(Path.Combine(root, name)).FullName);
        }
    }
}
