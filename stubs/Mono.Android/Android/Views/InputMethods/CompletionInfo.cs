// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
namespace Android.Views.InputMethods
{
    public class CompletionInfo : Java.Lang.Object
    {
    }
}
