using System;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// XML serialization of the app's objects, over SerializationUtils.
    /// </summary>
    public static class SerializationManager
    {
        public static byte[] SaveObjectToBytes(object value)
        {
            return SerializationUtils.SaveObjectToBytes(value);
        }

        public static object LoadObjectFromBytes(byte[] bytes, Type type)
        {
            if (ArrayUtils.IsNullOrEmpty(bytes))
            {
                return null;
            }

            return SerializationUtils.LoadObjectFromString(StringUtils.RemoveBOM(System.Text.Encoding.UTF8.GetString(bytes)), type, false);
        }
    }
}
