/*
 * Forwards HTML and URL encoding and decoding, and query-string parsing, to System.Web.HttpUtility
 * under the same method names. The static constructor runs before the first call to any member and
 * sets HttpEncoder.Current to HttpEncoder.Default. From then on, the forwarded calls use that
 * default encoder unless other code replaces it.
 */
using System.Web;
using System.Web.Util;
using System.Collections.Specialized;
using System.Text;


namespace Daldevel.Utils
{
    public static class HttpUtility
    {
        static HttpUtility()
        {
            HttpEncoder.Current = HttpEncoder.Default;
        }


        public static string HtmlDecode(string input)
        {
            return System.Web.HttpUtility.HtmlDecode(input);
        }


        public static string HtmlEncode(string input)
        {
            return System.Web.HttpUtility.HtmlEncode(input);
        }


        public static NameValueCollection ParseQueryString(string query)
        {
            return System.Web.HttpUtility.ParseQueryString(query);
        }


        public static string UrlDecode(string str)
        {
            return System.Web.HttpUtility.UrlDecode(str);
        }


        public static string UrlEncode(string str)
        {
            return System.Web.HttpUtility.UrlEncode(str);
        }

        public static string UrlEncode(string s, Encoding enc)
        {
            return System.Web.HttpUtility.UrlEncode(s, enc);
        }


        public static string UrlPathEncode(string s)
        {
            return System.Web.HttpUtility.UrlPathEncode(s);
        }
    }
}
