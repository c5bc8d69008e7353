// Stands in for the Android host's Java.IO.File: a path on the real file system.
namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            Path = path;
        }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public string Path { get; }
    }
}
