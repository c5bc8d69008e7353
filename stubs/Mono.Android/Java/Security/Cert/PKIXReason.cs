// Stands in for the Android host (Xamarin.Android's Mono.Android): java.security.cert.PKIXReason.
namespace Java.Security.Cert
{
    public sealed class PKIXReason : ICertPathValidatorExceptionReason
    {
        PKIXReason()
        {
        }

        public static PKIXReason NoTrustAnchor { get; } = new PKIXReason();
    }
}
