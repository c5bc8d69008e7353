// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using System;

namespace Android.Views.InputMethods
{
    [Flags]
    public enum InputContentFlags
    {
        GrantReadUriPermission = 1,
    }
}
