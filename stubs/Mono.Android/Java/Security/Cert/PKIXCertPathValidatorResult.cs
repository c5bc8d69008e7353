// Stands in for the Android host (Xamarin.Android's Mono.Android): java.security.cert.PKIXCertPathValidatorResult.
namespace Java.Security.Cert
{
    public class PKIXCertPathValidatorResult : ICertPathValidatorResult
    {
        internal PKIXCertPathValidatorResult(TrustAnchor trustAnchor)
        {
            TrustAnchor = trustAnchor;
        }

        public TrustAnchor TrustAnchor { get; }
    }
}
