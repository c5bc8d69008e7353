// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using System;

namespace Android.Views.InputMethods
{
    [Flags]
    public enum ImeFlags
    {
        NoExtractUi = 0x10000000,
        NoEnterAction = 0x40000000,
    }
}
