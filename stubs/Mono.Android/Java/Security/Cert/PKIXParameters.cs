// Stands in for the Android host (Xamarin.Android's Mono.Android): java.security.cert.PKIXParameters (trust anchors from a key store).
namespace Java.Security.Cert
{
    public class PKIXParameters
    {
        public PKIXParameters(KeyStore keystore)
        {
            KeyStore = keystore;
            RevocationEnabled = true;
        }

        internal KeyStore KeyStore { get; }

        public bool RevocationEnabled { get; set; }
    }
}
