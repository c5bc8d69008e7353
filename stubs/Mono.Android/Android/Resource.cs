// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
namespace Android
{
    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Cut = 16908320;
            public const int Paste = 16908322;
        }
    }
}
