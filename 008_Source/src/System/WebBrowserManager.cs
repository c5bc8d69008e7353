/*
 * Helpers for an embedded browser and for plain HTTP access. GetAutoLoginJavaScript builds a page
 * script that fills the user name, password and domain fields through GetItemLoginJavascript and
 * can submit the form; InsertBasicAuthentication rewrites a URL to carry credentials. The
 * remaining methods send HTTP requests: HEAD for a file size, a conditional GET through
 * GetWebResponse that hands back protocol-error responses instead of throwing, plain GETs read
 * into a string or memory stream, and a POST of UTF-8 text.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static class WebBrowserManager
    {
        public static string ExtractUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return url;
            }

            if (url.StartsWith("#") || url.StartsWith("!"))
            {
                url = url.Substring(1);
            }
            if (url.Contains(";"))
            {
                return url.Split(';').FirstOrDefault();
            }
            return url;
        }

        public static string GetAutoLoginJavaScript(IWebConnection webConnection, bool autoSubmit)
        {
            if (webConnection == null)
            {
                return null;
            }
            var formId = webConnection.FormId;
            var userNameCtrlID = webConnection.UserNameControlId;
            var passwordCtrlID = webConnection.PasswordControlId;
            var passwordDomainCtrlID = webConnection.DomainControlId;
            var submitCtrlID = webConnection.SubmitControlId;
            // If either the mobile user name or the mobile password control ID is set, all five
            // desktop IDs are replaced, even by mobile IDs that are empty.
            if (!String.IsNullOrEmpty(webConnection.MobileUserNameControlId) || !String.IsNullOrEmpty(webConnection.MobilePasswordControlId))
            {
                formId = webConnection.MobileFormId;
                userNameCtrlID = webConnection.MobileUserNameControlId;
                passwordCtrlID = webConnection.MobilePasswordControlId;
                passwordDomainCtrlID = webConnection.MobileDomainControlId;
                submitCtrlID = webConnection.MobileSubmitControlId;
            }

            // Each piece is an empty string when its control ID or value is empty, so only fields
            // with both contribute script.
            var loginScript =
                GetItemLoginJavascript(userNameCtrlID, webConnection.WebBrowserUserName, formId, "text", "input");
            var passwordScript =
                GetItemLoginJavascript(passwordCtrlID, webConnection.WebBrowserPassword, formId, "password", "password");
            var domainScript =
                GetItemLoginJavascript(passwordDomainCtrlID, webConnection.WebBrowserDomain, formId, "", "");

            // With nothing to fill, null is returned and no script is injected, even when
            // autoSubmit is requested.
            if (string.IsNullOrEmpty(loginScript) && string.IsNullOrEmpty(passwordScript) && string.IsNullOrEmpty(domainScript))
            {
                return null;
            }

            string autoSubmitScript = string.Empty;

            // "NULL" and "NONE" in any case mark the absence of a submit control. A real ID gets a
            // script that clicks that element, or else submits the form with formId, or else
            // submits the page's form only when it has exactly one.
            if (!String.IsNullOrEmpty(submitCtrlID) && submitCtrlID.ToUpper() != "NULL" &&
                submitCtrlID.ToUpper() != "NONE" && autoSubmit)
            {
                autoSubmitScript = String.Format(@"
if (document.getElementById('{0}'))
{{ document.getElementById('{0}').click();}} 
else {{
if (document.getElementById('{1}'))
{{  document.getElementById('{1}').submit(); }} else {{ 
	var forms = document.getElementsByTagName('form');
	if (forms.length == 1){{ forms[0].submit(); }} 
}}}}",
                    System.Web.HttpUtility.JavaScriptStringEncode(submitCtrlID), System.Web.HttpUtility.JavaScriptStringEncode(formId));
            }

            // Reached with a NULL or NONE marker, only the single-form fallback is added; an empty
            // submit ID adds no submit script at all.
            if (string.IsNullOrEmpty(autoSubmitScript) && autoSubmit)
            {
                if (!String.IsNullOrEmpty(submitCtrlID))
                {
                    if (submitCtrlID.ToUpper() == "NULL" || submitCtrlID.ToUpper() == "NONE")
                    {
                        autoSubmitScript = String.Format(@"
var forms = document.getElementsByTagName('form');
if (forms.length == 1){{ forms[0].submit(); }}", formId);//if there is one form only, submit it automatically (for website such as gmail
                    }
                }
            }

            // Everything runs inside one immediately called function whose errors are swallowed,
            // so a missing element cannot break the hosting page.
            return @"
    CommonScript();
    function CommonScript() {
        try {" +
                 loginScript + passwordScript + domainScript +
                 autoSubmitScript + @"                    
        }
		catch (e) {}
    }
";
        }

        public static string GetItemLoginJavascript(string controlId, string value, string formId, string inputType, string controlType)
        {
            try
            {
                if (string.IsNullOrEmpty(controlId) || string.IsNullOrEmpty(value))
                {
                    return string.Empty;
                }
                // Variables are expanded before encoding, so the expanded text is escaped as a
                // JavaScript string literal too.
                value = VariableManager.ExpandVariables(value);
                value = System.Web.HttpUtility.JavaScriptStringEncode(value);
                controlId = System.Web.HttpUtility.JavaScriptStringEncode(controlId);
                formId = System.Web.HttpUtility.JavaScriptStringEncode(formId);
                // When the control ID is the word "name" in any case, elements are matched through
                // getElementsByName using that same encoded text instead of by id.
                if (controlId.ToUpper() == "NAME")
                {
                    // Input elements are filled only when they have no form, a form without an id,
                    // or the form whose id equals formId; other elements are filled regardless.
                    return String.Format(@"
var elems = document.getElementsByName(""{2}"");
for (var i = 0; i < elems.length; ++i) {{ 
    if (elems[i].tagName.toUpperCase() === 'INPUT') {{ 
        var controlForms = elems[i].form;
        if (controlForms == null || controlForms.id == ""{1}"" || controlForms.id == """" || controlForms.id == null) {{elems[i].value = ""{0}"";}}
    }} else {{elems[i].value = ""{0}"";}}
}}
", value, formId, controlId);
                }
                if (controlId.ToUpper() == "CLASS")
                {
                    return String.Format(@"
var elems = document.getElementsByClassName(""{2}"");
for (var i = 0; i < elems.length; ++i) {{ 
    if (elems[i].tagName.toUpperCase() === 'INPUT') {{ 
        var controlForms = elems[i].form;
        if (controlForms == null || controlForms.id == ""{1}"" || controlForms.id == """" || controlForms.id == null) {{elems[i].value = ""{0}"";}}
    }} else {{elems[i].value = ""{0}"";}}
}}
", value, formId, controlId);
                }

                // The default path looks the control up by id and applies the same form check.
                return string.Format(@"
var elems = document.getElementById(""{0}""); 
if (elems) {{ 
    if (elems.tagName.toUpperCase() === 'INPUT') {{ 
        var controlForms = elems.form;
        if (controlForms  == null || controlForms.id == ""{3}"" || controlForms.id == """" || controlForms.id == null) {{elems.value = ""{1}""; }}
    }} else {{ elems.value = ""{1}"";}}
}}
", controlId, value, controlType, formId);
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
                // Any error is logged at debug level and yields an empty string, so that field is
                // just left out of the combined script.
                return string.Empty;
            }
        }

        /// <summary>
        /// Insert or replace basic authentication in url
        /// </summary>
        public static string InsertBasicAuthentication(string url, string userName, string domain, string password, bool urlEncode)
        {
            // Without both a user name and a password the URL is returned unchanged.
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
            {
                return url;
            }

            var uriBuilder = new Uri(url);
            string newUrl;
            if (urlEncode || !String.IsNullOrEmpty(domain))
            {
                if (!string.IsNullOrEmpty(domain)) { userName = domain + "\\" + userName; }
                newUrl = string.Format(@"{0}://{1}:{2}@{3}", uriBuilder.Scheme, System.Web.HttpUtility.UrlEncode(userName),
                    System.Web.HttpUtility.UrlEncode(password),
                    uriBuilder.Host);
            }
            else
            {
                newUrl = string.Format(@"{0}://{1}:{2}@{3}", uriBuilder.Scheme, userName, password,
                                  uriBuilder.Host);
            }

            if (uriBuilder.IsDefaultPort == false)
            {
                newUrl += ":" + uriBuilder.Port;
            }
            newUrl += uriBuilder.PathAndQuery;

            return newUrl;
        }

        /// <summary>
        /// Get the HTTP size file (Content-Length value)
        /// </summary>
        /// <returns>File size in bytes</returns>
        public static int GetWebFileSize(string url)
        {
            // Returns 0 for an empty URL or a missing or non-numeric Content-Length, and -1 when
            // the request fails, so callers can tell the cases apart.
            if (string.IsNullOrEmpty(url) == true)
            {
                return 0;
            }

            try
            {
                WebRequest request = WebRequest.Create(url);
                // HEAD asks only for headers, so the file body is not downloaded.
                request.Method = "HEAD";

                using (WebResponse response = request.GetResponse())
                {
                    int contentLength;
                    if (int.TryParse(response.Headers.Get("Content-Length"), out contentLength))
                    {
                        return contentLength;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            catch (Exception exc)
            {
                LogManager.LogSilentError(exc);
                return -1;
            }
        }

        /// <summary>
        /// lastmodifiedUtc is sent as If-Modified-Since unless it is DateTime.MinValue, and is
        /// updated from the response only when a body is actually read.
        /// </summary>
        public static WebBrowserStreamBytesResult ReadBytesFromWebIfModifiedSince(string url, ref DateTime lastmodifiedUtc)
        {
            if (string.IsNullOrEmpty(url) == true)
            {
                return null;
            }

            var result = new WebBrowserStreamBytesResult();

            HttpWebResponse response = GetWebResponse(url, lastmodifiedUtc);
            result.HttpResponse = response;

            // For 304, 404 and 403 the result carries the response but ByteArray stays null;
            // callers check HttpResponse.StatusCode.
            if (response.StatusCode == HttpStatusCode.NotModified ||
                response.StatusCode == HttpStatusCode.NotFound ||
                response.StatusCode == HttpStatusCode.Forbidden)
            {
                return result;
            }

            using (var stream = response.GetResponseStream())
            {
                lastmodifiedUtc = response.LastModified;

                using (var memoryStream = new MemoryStream())
                {
                    stream.Copy(memoryStream);
                    result.ByteArray = memoryStream.ToArray();
                }
            }

            return result;
        }

        public static string ReadFileContentFromWeb(string filenameUrl)
        {
            if (string.IsNullOrEmpty(filenameUrl))
            {
                return null;
            }

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(filenameUrl));

            // KeepAlive is turned off so the connection is not kept open after this single read.
            request.KeepAlive = false;
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (Stream stream = response.GetResponseStream())
            {
                if (stream != null)
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }

            return null;
        }

        public static Stream ReadFileStreamFromWeb(string filenameUrl)
        {
            if (string.IsNullOrEmpty(filenameUrl))
            {
                return null;
            }

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(filenameUrl));

            request.KeepAlive = false;
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (Stream stream = response.GetResponseStream())
            {
                if (stream != null)
                {
                    // The body is copied into memory so it stays readable after the response is
                    // disposed; the position is reset so the caller reads from the start, and the
                    // caller owns this stream.
                    var memoryStream = new MemoryStream();
                    stream.Copy(memoryStream);
                    memoryStream.Position = 0;
                    return memoryStream;
                }
            }

            return null;
        }

        public static HttpWebResponse SaveFileStreamToWeb(string url, string content)
        {
            var request = (HttpWebRequest)WebRequest.Create(new Uri(url));
            var data = Encoding.UTF8.GetBytes(content);

            request.Method = "POST";
            // The body is encoded as UTF-8 first so ContentLength matches the byte count written
            // to the request stream.
            request.ContentLength = data.Length;
            request.Headers.Add("Overwrite", "T"); // Overwrites the file if it already exists (see http://www.webdav.org/specs/rfc4918.html#METHOD_PUT)
            using (var stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                return response;
            }
        }

        private static HttpWebResponse GetWebResponse(string url, DateTime lastmodifiedUtc)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(url));
                // DateTime.MinValue means no earlier timestamp is known, so the request is sent
                // unconditionally.
                if (lastmodifiedUtc != DateTime.MinValue)
                {
                    request.IfModifiedSince = lastmodifiedUtc;
                }
                // The request times out after 5000 milliseconds.
                request.Timeout = 5000;

                HttpWebResponse webResponse = (HttpWebResponse)request.GetResponse();
                return webResponse;
            }
            catch (WebException e)
            {
                // HttpWebRequest raises HTTP error statuses, including 304, as protocol errors;
                // returning the attached response lets callers inspect the status, while other
                // failures are rethrown.
                if (e.Status == WebExceptionStatus.ProtocolError)
                {
                    return (HttpWebResponse)e.Response;
                }
                throw;
            }
        }

    }

    /// <summary>
    /// Pairs the downloaded bytes with the response they came from; ByteArray is null when no body
    /// was read.
    /// </summary>
    public class WebBrowserStreamBytesResult
    {
        public WebBrowserStreamBytesResult()
        {
            
        }

        public WebBrowserStreamBytesResult(byte[] byteArray, HttpWebResponse httpResponse)
        {
            ByteArray = byteArray;
            HttpResponse = httpResponse;
        }
        public byte[] ByteArray { get; set; }
        public HttpWebResponse HttpResponse { get; set; }
    }
}
