// Stands in for the Android host's Android.Webkit.WebViewClient: the handler of a web view's page events.
namespace Android.Webkit
{
    public class WebViewClient : Java.Lang.Object
    {
    }
}
