// Stands in for the Android host (Xamarin.Android's Mono.Android): java.security.cert.CertPathValidatorResult.
namespace Java.Security.Cert
{
    public interface ICertPathValidatorResult
    {
    }
}
