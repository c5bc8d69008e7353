// Stands in for the Android host's Java.Net.URLConnection: a connection to a web address.
namespace Java.Net
{
    public abstract class URLConnection : Java.Lang.Object
    {
        public int ConnectTimeout { get; set; }

        public int ReadTimeout { get; set; }

        public abstract void SetRequestProperty(string key, string value);

        public abstract void Connect();
    }
}
