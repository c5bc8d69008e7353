// Stands in for the Android host (Xamarin.Android's Mono.Android): java.security.cert.Certificate.
namespace Java.Security.Cert
{
    public abstract class Certificate
    {
        protected Certificate(string type)
        {
            Type = type;
        }

        public string Type { get; }
    }
}
