// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using Android.Runtime;

namespace Android.Views
{
    [Register("android/view/KeyEvent", DoNotGenerateAcw = true)]
    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEvent(long time, string characters, int deviceId, KeyEventFlags flags)
        {
            EventTime = time;
            Action = KeyEventActions.Multiple;
            Characters = characters;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }

        public string Characters { get; }

        public long EventTime { get; }
    }
}
