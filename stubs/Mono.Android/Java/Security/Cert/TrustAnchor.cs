// Stands in for the Android host (Xamarin.Android's Mono.Android): java.security.cert.TrustAnchor.
using System.Security.Cryptography.X509Certificates;

namespace Java.Security.Cert
{
    public class TrustAnchor
    {
        internal TrustAnchor(X509Certificate2 trustedCert)
        {
            TrustedCert = trustedCert;
        }

        internal X509Certificate2 TrustedCert { get; }
    }
}
