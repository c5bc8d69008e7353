// Stands in for the Android host's Java.Nio.Channels.FileChannel: Lock takes the file for this process alone (the
// file is opened with no sharing) and fails with OverlappingFileLockException while anyone else holds it open.
using System.IO;

namespace Java.Nio.Channels
{
    public class FileChannel : Java.Lang.Object
    {
        private readonly string path;

        public FileChannel(string path)
        {
            this.path = path;
        }

        public FileLock Lock()
        {
            try
            {
                return new FileLock(new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None));
            }
            catch (IOException e) when (!(e is FileNotFoundException))
            {
                throw new OverlappingFileLockException();
            }
        }

        /// <summary>As Lock, but answers null while another holds the file.</summary>
        public FileLock TryLock()
        {
            try
            {
                return Lock();
            }
            catch (OverlappingFileLockException)
            {
                return null;
            }
        }
    }
}
