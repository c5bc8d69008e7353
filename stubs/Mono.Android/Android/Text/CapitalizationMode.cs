// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using System;

namespace Android.Text
{
    [Flags]
    public enum CapitalizationMode
    {
        Characters = 4096,
        Words = 8192,
        Sentences = 16384,
    }
}
