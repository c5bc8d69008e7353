// Stands in for the Android host's Android.OS.Looper. The main looper belongs to the thread that first asks for it,
// which is the host's start thread.
namespace Android.OS
{
    public class Looper : Java.Lang.Object
    {
        private static readonly object sync = new object();
        private static Looper mainLooper;

        private Looper(Java.Lang.Thread thread)
        {
            Thread = thread;
        }

        public static Looper MainLooper
        {
            get
            {
                lock (sync)
                {
                    return mainLooper ?? (mainLooper = new Looper(Java.Lang.Thread.CurrentThread()));
                }
            }
        }

        public Java.Lang.Thread Thread { get; }
    }
}
