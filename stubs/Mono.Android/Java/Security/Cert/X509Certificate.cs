// Stands in for the Android host (Xamarin.Android's Mono.Android): java.security.cert.X509Certificate.
using System.Security.Cryptography.X509Certificates;

namespace Java.Security.Cert
{
    public class X509Certificate : Certificate
    {
        internal X509Certificate(byte[] der) : base("X.509")
        {
            Certificate = new X509Certificate2(der);
        }

        internal X509Certificate2 Certificate { get; }
    }
}
