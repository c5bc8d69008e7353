// Stands in for the Android host's Java.Net.URL: a web address that opens HTTP connections.
namespace Java.Net
{
    public class URL : Java.Lang.Object
    {
        private readonly string spec;

        public URL(string spec)
        {
            this.spec = spec;
        }

        public URLConnection OpenConnection()
        {
            return new HttpURLConnection(spec);
        }
    }
}
