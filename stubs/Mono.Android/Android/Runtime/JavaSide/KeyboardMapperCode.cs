// Stands in for the Java side (the JVM and the Java libraries) behind the Xamarin.Android bindings.
using Android.Views;

namespace Android.Runtime.JavaSide
{
    // com.valsalin.valsalincore.utils.KeyboardMapper: Android keys to Windows virtual keys, sticky modifiers
    // (a press turns a modifier on for the next key, a second press locks it, a third turns it off).
    internal static class KeyboardMapperCode
    {
        const int On = 1, Locked = 2, Off = 3;
        static readonly int[] Modifiers = { 0xA0, 0xA2, 0xA4, 0x5B };

        public static bool TryInvoke(JavaInstance self, string name, object[] args, out object result)
        {
            result = null;
            switch (name)
            {
                case "init":
                    self.Fields["context"] = args[0];
                    return true;
                case "reset":
                    self.Fields["listener"] = args[0];
                    ClearModifiers(self);
                    return true;
                case "getModifierState":
                    result = self.Get("modifier" + args[0], Off);
                    return true;
                case "clearlAllModifiers":
                    ClearModifiers(self);
                    return true;
                case "sendAltF4":
                    Key(self, 0xA4, true);
                    Key(self, 0x73, true);
                    Key(self, 0x73, false);
                    Key(self, 0xA4, false);
                    return true;
                case "processCustomKeyEvent":
                    int code = (int)args[0];
                    if (System.Array.IndexOf(Modifiers, code) >= 0)
                    {
                        int state = self.Get("modifier" + code, Off);
                        int next = state == Off ? On : state == On ? Locked : Off;
                        self.Fields["modifier" + code] = next;
                        if (state == Off || next == Off)
                        {
                            Key(self, code, next != Off);
                        }
                        Notify(self, "modifiersChanged", "()V");
                    }
                    else
                    {
                        Key(self, code, true);
                        Key(self, code, false);
                        ReleaseOnModifiers(self);
                    }
                    return true;
                case "processAndroidKeyEvent":
                    result = ProcessAndroidKey(self, (KeyEvent)((JavaInstance)args[0]).Peer);
                    return true;
            }
            return false;
        }

        static bool ProcessAndroidKey(JavaInstance self, KeyEvent e)
        {
            if (e.Action == KeyEventActions.Multiple)
            {
                foreach (char c in e.Characters ?? "")
                {
                    Notify(self, "processUnicodeKey", "(I)V", (int)c);
                }
                return e.Characters != null;
            }
            int vk = VirtualKey(e.KeyCode);
            if (vk == 0)
            {
                return false;
            }
            Key(self, vk, e.Action == KeyEventActions.Down);
            if (e.Action == KeyEventActions.Up)
            {
                ReleaseOnModifiers(self);
            }
            return true;
        }

        static int VirtualKey(Keycode code)
        {
            int c = (int)code;
            if (code >= Keycode.A && code <= Keycode.Z)
            {
                return 0x41 + c - (int)Keycode.A;
            }
            if (code >= Keycode.Num0 && code <= Keycode.Num9)
            {
                return 0x30 + c - (int)Keycode.Num0;
            }
            if (code >= Keycode.F1 && code <= Keycode.F12)
            {
                return 0x70 + c - (int)Keycode.F1;
            }
            switch (code)
            {
                case Keycode.Enter: return 0x0D;
                case Keycode.Del: return 0x08;
                case Keycode.Tab: return 0x09;
                case Keycode.Space: return 0x20;
                case Keycode.Escape: return 0x1B;
                case Keycode.DpadLeft: return 0x25;
                case Keycode.DpadUp: return 0x26;
                case Keycode.DpadRight: return 0x27;
                case Keycode.DpadDown: return 0x28;
                case Keycode.ShiftLeft: return 0xA0;
                case Keycode.CtrlLeft: return 0xA2;
                case Keycode.AltLeft: return 0xA4;
            }
            return 0;
        }

        static void ReleaseOnModifiers(JavaInstance self)
        {
            foreach (int m in Modifiers)
            {
                if (self.Get("modifier" + m, Off) == On)
                {
                    self.Fields["modifier" + m] = Off;
                    Key(self, m, false);
                    Notify(self, "modifiersChanged", "()V");
                }
            }
        }

        static void ClearModifiers(JavaInstance self)
        {
            foreach (int m in Modifiers)
            {
                if (self.Get("modifier" + m, Off) != Off)
                {
                    Key(self, m, false);
                }
                self.Fields["modifier" + m] = Off;
            }
        }

        static void Key(JavaInstance self, int vk, bool down)
        {
            Notify(self, "processVirtualKey", "(IZ)V", vk, down);
        }

        static void Notify(JavaInstance self, string name, string signature, params object[] args)
        {
            var listener = self.Get<JavaInstance>("listener", null);
            if (listener != null)
            {
                JavaVM.Invoke(listener, name, signature, args);
            }
        }
    }
}
