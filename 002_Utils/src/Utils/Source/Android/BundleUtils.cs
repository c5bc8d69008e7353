/*
 * Extension readers and a writer for Android Bundle values that fall back to a caller default
 * instead of failing. The typed getters return the default for a null bundle or a missing key.
 * PutEnum stores an enum as its name string, GetEnum parses it back, and GetEnumSafe turns any
 * failure into the default.
 */
using System;
using Android.OS;

namespace Daldevel.Utils.Android
{
    public static class BundleUtils
    {
        public static bool GetBooleanSafe(this Bundle bundle, string bundleKey, bool defaultValue = false)
        {
            // Checking the key first keeps defaultValue meaningful, since the Bundle getter would
            // otherwise return its own zero or false for a missing key.
            if (bundle == null || !bundle.ContainsKey(bundleKey))
            {
                return defaultValue;
            }

            return bundle.GetBoolean(bundleKey);
        }

        public static T GetEnum<T>(this Bundle bundle, string bundleKey) where T : struct
        {
            // A missing key yields a null string, which makes Enum.Parse throw, and an unknown
            // name throws too; matching is case-sensitive.
            return (T)Enum.Parse(typeof(T), bundle.GetString(bundleKey));
        }

        public static T GetEnumSafe<T>(this Bundle bundle, string bundleKey, T defaultValue = default(T)) where T : struct
        {
            try
            {
                return bundle.GetEnum<T>(bundleKey);
            }
            catch
            {
                // Every exception is caught, so a null bundle, a missing key or an unparsable name
                // all yield defaultValue.
                return defaultValue;
            }
        }

        public static int GetIntSafe(this Bundle bundle, string bundleKey, int defaultValue = 0)
        {
            if (bundle == null || !bundle.ContainsKey(bundleKey))
            {
                return defaultValue;
            }

            return bundle.GetInt(bundleKey);
        }

        public static long GetLongSafe(this Bundle bundle, string bundleKey, long defaultValue = 0)
        {
            if (bundle == null || !bundle.ContainsKey(bundleKey))
            {
                return defaultValue;
            }

            return bundle.GetLong(bundleKey);
        }

        public static string[] GetStringArraySafe(this Bundle bundle, string bundleKey, string[] defaultValue = null)
        {
            if (bundle == null || !bundle.ContainsKey(bundleKey))
            {
                return defaultValue;
            }

            return bundle.GetStringArray(bundleKey);
        }

        public static string GetStringSafe(this Bundle bundle, string bundleKey, string defaultValue = null)
        {
            if (bundle == null || !bundle.ContainsKey(bundleKey))
            {
                return defaultValue;
            }

            return bundle.GetString(bundleKey);
        }

        public static void PutEnum<T>(this Bundle bundle, string bundleKey, T @enum) where T : struct
        {
            if (bundle == null)
            {
                return;
            }

            // ToString writes the member name, e.g. a member Red is stored as "Red", and a value
            // with no named member is written as its number, which Enum.Parse also accepts.
            bundle.PutString(bundleKey, @enum.ToString());
        }
    }
}
