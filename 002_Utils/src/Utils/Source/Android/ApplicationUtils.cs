/*
 * Keeps a static record of the foreground activity and uses it to get work onto the Android main
 * thread. Callers update it through SetCurrentActivity, and each update raises OnActivityChanged
 * with the old and new activity. Both RunOnUIThread methods run the action at once when already on
 * the main looper's thread, and otherwise post it through the stored activity.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;

namespace Daldevel.Utils.Android
{
    public static class ApplicationUtils
    {
        /// <summary>
        /// A simple holder of the last known <see cref="Activity"/> that is running in front of your application.
        /// </summary>
        private static FragmentActivity currentActivity;

        public static event ActivityChangeEventHandler OnActivityChanged;

        public delegate void ActivityChangeEventHandler(FragmentActivity previousActivity, FragmentActivity currentActivity);

        public static FragmentActivity CurrentActivity => ApplicationUtils.currentActivity;

        public static Context GetApplicationContext()
        {
            return Application.Context.ApplicationContext;
        }

        /// <summary>
        /// Tell the behavior to run on the UI Thread.
        /// </summary>
        /// <returns><c>true</c>, if system is ready to execute, <c>false</c> otherwise.</returns>
        public static bool RunOnUIThread(Action<FragmentActivity> action)
        {
            // With no stored activity nothing runs, even on the main thread, and false tells the
            // caller the action was dropped.
            if (CurrentActivity == null)
            {
                return false;
            }

            if (Looper.MainLooper.Thread == Java.Lang.Thread.CurrentThread())
            {
                action(currentActivity);
            }
            else
            {
                // The lambda reads the field when it runs, so the action gets whichever activity
                // is current at that moment, not when it was posted.
                CurrentActivity.RunOnUiThread(() => action(currentActivity));
            }

            return true;

        }

        public static bool RunOnUIThreadNoActivity(Action action)
        {
            if (Looper.MainLooper.Thread == Java.Lang.Thread.CurrentThread())
            {
                action();
            }
            else
            {
                // Only the off-thread path needs an activity, because posting goes through it.
                if (CurrentActivity == null)
                {
                    return false;
                }

                CurrentActivity.RunOnUiThread(action);
            }

            return true;
        }

        public static void SetCurrentActivity(FragmentActivity activity)
        {
            var previousActivity = currentActivity;
            currentActivity = activity;

            // The event fires on every call, including when the same activity or null is set
            // again.
            OnActivityChanged?.Invoke(previousActivity, currentActivity);
        }
    }
}
