/*
 * Lets callers subscribe to Android file-system events through a C# event instead of subclassing
 * FileObserver; OnEvent passes each event's mask and path to whatever handlers are attached.
 */
using Android.OS;

namespace Services.Android.Helpers
{
    public class FileObserverHelper : FileObserver
    {
        public delegate void OnFileEventHandler(FileObserverEvents e, string path);

        public event OnFileEventHandler OnFileEvent;

        public FileObserverHelper(System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            
        }

        public FileObserverHelper(string path) : base(path)
        {
          
        }

        public FileObserverHelper(string path, FileObserverEvents mask) : base(path, mask)
        {
            
        }

        public override void OnEvent(FileObserverEvents e, string path)
        {
            // With no subscriber attached the event is dropped silently.
            OnFileEvent?.Invoke(e, path);
        }
    }
}
