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

        public KeyEvent(long downTime, long eventTime, KeyEventActions action, Keycode code, int repeat, MetaKeyStates metaState)
        {
            EventTime = eventTime;
            Action = action;
            KeyCode = code;
            MetaState = metaState;
        }

        public KeyEventActions Action { get; }

        public MetaKeyStates MetaState { get; }

        public bool IsCtrlPressed => (MetaState & MetaKeyStates.CtrlOn) != 0;

        public bool IsShiftPressed => (MetaState & MetaKeyStates.ShiftOn) != 0;

        /// <summary>The char the key types on a US keyboard with the meta state, or 0.</summary>
        public int UnicodeChar
        {
            get
            {
                char c = DisplayLabel;
                if (c >= 'A' && c <= 'Z' && !IsShiftPressed)
                {
                    return char.ToLowerInvariant(c);
                }

                return c;
            }
        }

        /// <summary>The label printed on the key.</summary>
        public char DisplayLabel
        {
            get
            {
                if (KeyCode >= Keycode.A && KeyCode <= Keycode.Z)
                {
                    return (char)('A' + (KeyCode - Keycode.A));
                }

                if (KeyCode >= Keycode.Num0 && KeyCode <= Keycode.Num9)
                {
                    return (char)('0' + (KeyCode - Keycode.Num0));
                }

                return KeyCode == Keycode.Space ? ' ' : '\0';
            }
        }

        public Keycode KeyCode { get; }

        public string Characters { get; }

        public long EventTime { get; }
    }
}
