// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
namespace Android.Views
{
    public enum Keycode
    {
        Unknown = 0,
        Back = 4,
        VolumeUp = 24, VolumeDown = 25,
        AltRight = 58,
        Menu = 82,
        ForwardDel = 112,
        CtrlRight = 114,
        MoveHome = 122, MoveEnd = 123,
        Numpad0 = 144, Numpad1, Numpad2, Numpad3, Numpad4, Numpad5, Numpad6, Numpad7, Numpad8, Numpad9,
        NumpadSubtract = 156, NumpadAdd = 157, NumpadDot = 158, NumpadEnter = 160,
        Num0 = 7, Num1, Num2, Num3, Num4, Num5, Num6, Num7, Num8, Num9,
        DpadUp = 19, DpadDown, DpadLeft, DpadRight,
        A = 29, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        AltLeft = 57,
        ShiftLeft = 59,
        Tab = 61,
        Space = 62,
        Enter = 66,
        Del = 67,
        Escape = 111,
        CtrlLeft = 113,
        F1 = 131, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
    }
}
