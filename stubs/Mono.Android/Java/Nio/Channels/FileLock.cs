// Stands in for the Android host's Java.Nio.Channels.FileLock: holds the file until released.
using System.IO;

namespace Java.Nio.Channels
{
    public class FileLock : Java.Lang.Object
    {
        private readonly FileStream stream;

        public FileLock(FileStream stream)
        {
            this.stream = stream;
        }

        public void Release()
        {
            stream.Dispose();
        }
    }
}
