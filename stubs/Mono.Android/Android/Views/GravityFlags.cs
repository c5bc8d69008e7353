// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using System;

namespace Android.Views
{
    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        Left = 3,
        Top = 48,
        Start = 8388611,
    }
}
