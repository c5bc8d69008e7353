// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using Android.Runtime;

namespace Java.Lang
{
    [Register("java/lang/Cloneable", "", "")]
    public interface ICloneable : IJavaObject
    {
    }
}
