// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using System;
using Android.OS;

namespace Android.Views
{
    // The state a view saves: the state of its base class and what the view adds.
    public class AbsSavedState : Java.Lang.Object, IParcelable
    {
        public static readonly AbsSavedState EmptyState = new AbsSavedState();

        AbsSavedState()
        {
        }

        protected AbsSavedState(IParcelable superState)
        {
            SuperState = superState ?? throw new ArgumentNullException(nameof(superState));
        }

        protected AbsSavedState(Parcel source)
        {
            SuperState = EmptyState;
        }

        public IParcelable SuperState { get; }

        public int DescribeContents()
        {
            return 0;
        }

        public virtual void WriteToParcel(Parcel dest, ParcelableWriteFlags flags)
        {
        }
    }
}
