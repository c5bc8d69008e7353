// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
    [Register("android/app/SharedPreferencesImpl$EditorImpl", DoNotGenerateAcw = true)]
    public sealed class SharedPreferencesEditor : Java.Lang.Object, ISharedPreferencesEditor
    {
        readonly SharedPreferencesImpl owner;
        readonly Dictionary<string, object> changes = new Dictionary<string, object>();

        internal SharedPreferencesEditor(SharedPreferencesImpl owner)
        {
            this.owner = owner;
        }

        public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);

        public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);

        public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);

        public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);

        public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);

        public ISharedPreferencesEditor Remove(string key) => Put(key, null);

        public bool Commit()
        {
            owner.Save(changes);
            changes.Clear();
            return true;
        }

        public void Apply()
        {
            Commit();
        }

        ISharedPreferencesEditor Put(string key, object value)
        {
            changes[key] = value;
            return this;
        }
    }
}
