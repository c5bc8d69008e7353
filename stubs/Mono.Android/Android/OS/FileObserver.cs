// Stands in for the Android host's Android.OS.FileObserver: watches a file or folder (here with a
// FileSystemWatcher) between StartWatching and StopWatching and reports its events to OnEvent.
using System;
using System.IO;

namespace Android.OS
{
    public abstract class FileObserver : Java.Lang.Object
    {
        private readonly string path;
        private readonly FileObserverEvents mask;
        private FileSystemWatcher watcher;

        protected FileObserver(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        protected FileObserver(string path)
            : this(path, FileObserverEvents.AllEvents)
        {
        }

        protected FileObserver(string path, FileObserverEvents mask)
        {
            this.path = path;
            this.mask = mask;
        }

        public abstract void OnEvent(FileObserverEvents e, string path);

        public virtual void StartWatching()
        {
            if (watcher != null || path == null)
            {
                return;
            }

            bool isDirectory = Directory.Exists(path);
            watcher = new FileSystemWatcher(isDirectory ? path : Path.GetDirectoryName(Path.GetFullPath(path)));
            if (!isDirectory)
            {
                watcher.Filter = Path.GetFileName(path);
            }

            watcher.Created += (s, e) => Report(FileObserverEvents.Create, e.Name);
            watcher.Changed += (s, e) => Report(FileObserverEvents.Modify, e.Name);
            watcher.Deleted += (s, e) => Report(FileObserverEvents.Delete, e.Name);
            watcher.Renamed += (s, e) =>
            {
                Report(FileObserverEvents.MovedFrom, e.OldName);
                Report(FileObserverEvents.MovedTo, e.Name);
            };
            watcher.EnableRaisingEvents = true;
        }

        public virtual void StopWatching()
        {
            watcher?.Dispose();
            watcher = null;
        }

        private void Report(FileObserverEvents e, string name)
        {
            if ((mask & e) != 0)
            {
                OnEvent(e, name);
            }
        }
    }
}
