// Stands in for the Android host's Android.Support.V4.App.FragmentActivity. The host here has no separate UI
// message loop: work handed to the UI thread runs at once on the calling thread.
using System;

namespace Android.Support.V4.App
{
    public class FragmentActivity : Android.Content.Context
    {
        public void RunOnUiThread(Action action)
        {
            action();
        }
    }
}
