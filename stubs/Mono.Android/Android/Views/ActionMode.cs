// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using Android.Runtime;

namespace Android.Views
{
    public abstract class ActionMode : Java.Lang.Object
    {
        public interface ICallback : IJavaObject
        {
            bool OnActionItemClicked(ActionMode mode, IMenuItem item);

            bool OnCreateActionMode(ActionMode mode, IMenu menu);

            void OnDestroyActionMode(ActionMode mode);

            bool OnPrepareActionMode(ActionMode mode, IMenu menu);
        }
    }
}
