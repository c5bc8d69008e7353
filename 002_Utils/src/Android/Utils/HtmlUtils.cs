/*
 * Thin wrappers: HTML encoding goes through System.Web.HttpUtility, and URL encoding through Uri's
 * data-string escaping, which returns null or empty input unchanged.
 */
using System;

using Daldevel.Utils;

namespace Daldevel.Utils
{
    public static class HtmlUtils
    {
        public static string HtmlDecode(string input)
        {
            return System.Web.HttpUtility.HtmlDecode(input);
        }

        public static string HtmlEncode(string input)
        {
            return System.Web.HttpUtility.HtmlEncode(input);
        }

        public static string UrlDecode(string input)
        {
            if (String.IsNullOrEmpty(input))
                return input;

            // Uri unescaping leaves '+' as it is rather than turning it into a space.
            return Uri.UnescapeDataString(input);
        }

        public static string UrlEncode(string input)
        {
            if (String.IsNullOrEmpty(input))
                return input;

            return Uri.EscapeDataString(input);
        }
    }
}
