// Stands in for the Android host (Xamarin.Android's Mono.Android): java.security.cert.CertPathValidatorException.Reason.
namespace Java.Security.Cert
{
    public interface ICertPathValidatorExceptionReason
    {
    }
}
