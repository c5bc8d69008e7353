// Stands in for the Android host's Java.IO.RandomAccessFile: opened in a mode containing "w", it creates the file
// when missing; its channel locks the file.
namespace Java.IO
{
    public class RandomAccessFile : Java.Lang.Object
    {
        public RandomAccessFile(File file, string mode)
        {
            if (mode.Contains("w") && !System.IO.File.Exists(file.Path))
            {
                System.IO.File.Create(file.Path).Dispose();
            }

            Channel = new Java.Nio.Channels.FileChannel(file.Path);
        }

        public Java.Nio.Channels.FileChannel Channel { get; }

        /// <summary>Holds no handle of its own: the channel's lock holds the file.</summary>
        public void Close()
        {
        }
    }
}
