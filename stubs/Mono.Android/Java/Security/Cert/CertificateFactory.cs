// Stands in for the Android host (Xamarin.Android's Mono.Android): java.security.cert.CertificateFactory for X.509 (DER or PEM input).
using System.Collections.Generic;
using System.IO;

namespace Java.Security.Cert
{
    public class CertificateFactory
    {
        CertificateFactory()
        {
        }

        public static CertificateFactory GetInstance(string type)
        {
            return new CertificateFactory();
        }

        public Certificate GenerateCertificate(Stream inStream)
        {
            var buffer = new MemoryStream();
            inStream.CopyTo(buffer);
            return new X509Certificate(buffer.ToArray());
        }

        public CertPath GenerateCertPath(IList<Certificate> certificates)
        {
            return new CertPath(certificates);
        }
    }
}
