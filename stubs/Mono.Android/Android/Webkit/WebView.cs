// Stands in for the Android host's Android.Webkit.WebView: a view with no engine that keeps the address it was last
// asked to load, without fetching it.
using Android.Content;

namespace Android.Webkit
{
    public class WebView : Java.Lang.Object
    {
        public WebView(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public string Url { get; private set; }

        public WebViewClient WebViewClient { get; private set; }

        public void SetWebViewClient(WebViewClient client)
        {
            WebViewClient = client;
        }

        public virtual void LoadUrl(string url)
        {
            Url = url;
            Android.Util.Log.Debug("WebView", "LoadUrl " + url);
        }
    }
}
