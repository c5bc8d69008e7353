// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using Android.OS;

namespace Android.App
{
    public class Notification : Java.Lang.Object, IParcelable
    {
        public int DescribeContents()
        {
            return 0;
        }

        public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags)
        {
        }
    }
}
