// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
namespace Android.Content
{
    // The clipboard: one per process, holding the last clip set.
    public class ClipboardManager : Java.Lang.Object
    {
        internal static readonly ClipboardManager Instance = new ClipboardManager();

        ClipboardManager()
        {
        }

        public ClipData PrimaryClip { get; set; }

        public bool HasPrimaryClip => PrimaryClip != null;
    }
}
