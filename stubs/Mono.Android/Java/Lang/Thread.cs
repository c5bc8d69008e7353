// Stands in for the Android host's Java.Lang.Thread: one instance per running thread, so that threads compare by
// reference as on Android.
namespace Java.Lang
{
    public class Thread : Object
    {
        [System.ThreadStatic]
        private static Thread current;

        public static Thread CurrentThread()
        {
            return current ?? (current = new Thread());
        }
    }
}
