// Stands in for the Android host's Android.OS.Bundle: a key/value store; a getter answers the type's default when
// the key is missing or holds another type, as Android does.
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public bool ContainsKey(string key)
        {
            return key != null && values.ContainsKey(key);
        }

        public bool GetBoolean(string key)
        {
            return Get<bool>(key);
        }

        public int GetInt(string key)
        {
            return Get<int>(key);
        }

        public long GetLong(string key)
        {
            return Get<long>(key);
        }

        public string GetString(string key)
        {
            return Get<string>(key);
        }

        public string[] GetStringArray(string key)
        {
            return Get<string[]>(key);
        }

        public IParcelable GetParcelable(string key)
        {
            return Get<IParcelable>(key);
        }

        public void PutParcelable(string key, IParcelable value)
        {
            values[key] = value;
        }

        public void PutBoolean(string key, bool value)
        {
            values[key] = value;
        }

        public void PutInt(string key, int value)
        {
            values[key] = value;
        }

        public void PutLong(string key, long value)
        {
            values[key] = value;
        }

        public void PutString(string key, string value)
        {
            values[key] = value;
        }

        public void PutStringArray(string key, string[] value)
        {
            values[key] = value;
        }

        private T Get<T>(string key)
        {
            return key != null && values.TryGetValue(key, out object value) && value is T typed ? typed : default(T);
        }
    }
}
