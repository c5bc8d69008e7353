// Stands in for the Android host (Xamarin.Android's Mono.Android): java.security.cert.CertPathValidator (PKIX). It checks each certificate's
// validity period and builds the chain up to a trust anchor of the parameters' key store.
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace Java.Security.Cert
{
    public class CertPathValidator
    {
        CertPathValidator()
        {
        }

        public static string DefaultType => "PKIX";

        public static CertPathValidator GetInstance(string algorithm)
        {
            return new CertPathValidator();
        }

        public ICertPathValidatorResult Validate(CertPath certPath, PKIXParameters @params)
        {
            var certificates = certPath.Certificates.OfType<X509Certificate>().Select(c => c.Certificate).ToList();
            DateTime now = DateTime.Now;
            foreach (var certificate in certificates)
            {
                if (certificate.NotAfter < now)
                {
                    throw new CertPathValidatorException("certificate expired", CertPathValidatorException.BasicReason.Expired);
                }

                if (certificate.NotBefore > now)
                {
                    throw new CertPathValidatorException("certificate not yet valid", CertPathValidatorException.BasicReason.NotYetValid);
                }
            }

            var chain = new X509Chain();
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
            chain.ChainPolicy.ExtraStore.AddRange(@params.KeyStore.Certificates.ToArray());
            chain.ChainPolicy.ExtraStore.AddRange(certificates.Skip(1).ToArray());
            chain.Build(certificates[0]);

            var root = chain.ChainElements[chain.ChainElements.Count - 1].Certificate;
            var anchor = @params.KeyStore.Certificates.FirstOrDefault(c => c.Thumbprint == root.Thumbprint);
            if (anchor == null || chain.ChainStatus.Any(s => s.Status != X509ChainStatusFlags.NoError && s.Status != X509ChainStatusFlags.UntrustedRoot))
            {
                throw new CertPathValidatorException("no trust anchor", PKIXReason.NoTrustAnchor);
            }

            return new PKIXCertPathValidatorResult(new TrustAnchor(anchor));
        }
    }
}
