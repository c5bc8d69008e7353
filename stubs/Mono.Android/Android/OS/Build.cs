// Stands in for the Android host's Android.OS.Build: the facts of one fixed device.
namespace Android.OS
{
    public static class Build
    {
        public static string Brand => "google";

        public static string Manufacturer => "Google";

        public static string Model => "Pixel 3";

        public static string Serial => "unknown";

        public static class VERSION
        {
            public static string Release => "9";

            public static string Sdk => "28";

            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }
}
