// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
namespace Java.Lang
{
    /// <summary>
    /// java.lang.Exception, a managed exception here.
    /// </summary>
    public class Exception : System.Exception
    {
        public Exception()
        {
        }

        public Exception(string message) : base(message)
        {
        }
    }
}
