// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using System;

namespace Android.OS
{
    [Flags]
    public enum ParcelableWriteFlags
    {
        None = 0,
        ReturnValue = 1,
    }
}
