// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using System;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }
}
