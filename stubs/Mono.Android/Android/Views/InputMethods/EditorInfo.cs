// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using Android.Text;

namespace Android.Views.InputMethods
{
    public class EditorInfo : Java.Lang.Object
    {
        public ImeFlags ImeOptions { get; set; }

        public int InitialCapsMode { get; set; }

        public InputTypes InputType { get; set; }
    }
}
