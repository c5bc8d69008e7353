// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Content
{
    // An intent: the action, the component it is for, and its extras.
    public class Intent : Java.Lang.Object
    {
        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent(Context packageContext, Type type)
        {
            ServiceType = type;
            Component = new ComponentName(packageContext?.ApplicationInfo.PackageName, type.FullName);
        }

        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; }

        // A view intent with an address resolves to the host's browser; other intents to nothing.
        public ComponentName ResolveActivity(PM.PackageManager pm)
        {
            return Action == ActionView && Data != null ? new ComponentName("com.android.browser", "com.android.browser.BrowserActivity") : null;
        }

        public ComponentName Component { get; }

        internal Type ServiceType { get; }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent PutExtra(string name, long value)
        {
            extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, IParcelable value)
        {
            extras[name] = value;
            return this;
        }

        public long GetLongExtra(string name, long defaultValue)
        {
            return extras.TryGetValue(name, out object value) && value is long l ? l : defaultValue;
        }

        public IParcelable GetParcelableExtra(string name)
        {
            return extras.TryGetValue(name, out object value) ? value as IParcelable : null;
        }

        readonly List<string> categories = new List<string>();

        public Intent(string action)
        {
            Action = action;
        }

        public ICollection<string> Categories => categories;

        public Intent AddCategory(string category)
        {
            categories.Add(category);
            return this;
        }
    }
}
