// Stands in for the Android host (Xamarin.Android's Mono.Android): java.security.spec.KeySpec, the marker interface of key specifications.
namespace Java.Security.Spec
{
    public interface IKeySpec
    {
    }
}
