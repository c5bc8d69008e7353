// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using System;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        TextVariationVisiblePassword = 0x90,
        TextFlagMultiLine = 0x20000,
        TextFlagNoSuggestions = 0x80000,
    }
}
