// Stands in for the Android host (Xamarin.Android's Mono.Android): android.os.Build; this host reports API level 33.
namespace Android.OS
{
    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)33;
        }
    }
}
