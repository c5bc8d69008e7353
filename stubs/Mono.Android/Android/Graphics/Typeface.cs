// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
namespace Android.Graphics
{
    public class Typeface : Java.Lang.Object
    {
        Typeface(string family, bool isFixedPitch)
        {
            Family = family;
            IsFixedPitch = isFixedPitch;
        }

        public static Typeface Default { get; } = new Typeface("sans-serif", false);

        public static Typeface Monospace { get; } = new Typeface("monospace", true);

        public string Family { get; }

        internal bool IsFixedPitch { get; }
    }
}
