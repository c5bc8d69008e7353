// Stands in for the Android host (Xamarin.Android's Mono.Android): java.security.cert.CertPath, a chain starting at the end-entity certificate.
using System.Collections.Generic;

namespace Java.Security.Cert
{
    public class CertPath
    {
        internal CertPath(IList<Certificate> certificates)
        {
            Certificates = new List<Certificate>(certificates);
        }

        public IList<Certificate> Certificates { get; }
    }
}
