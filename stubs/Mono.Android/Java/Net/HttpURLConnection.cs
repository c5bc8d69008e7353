// Stands in for the Android host's Java.Net.HttpURLConnection: an HTTP GET through System.Net.
using System.Net;

namespace Java.Net
{
    public class HttpURLConnection : URLConnection
    {
        private readonly HttpWebRequest request;
        private int responseCode = -1;

        public HttpURLConnection(string url)
        {
            request = (HttpWebRequest)WebRequest.Create(url);
        }

        public int ResponseCode
        {
            get
            {
                Connect();
                return responseCode;
            }
        }

        public override void SetRequestProperty(string key, string value)
        {
            if (string.Equals(key, "User-Agent", System.StringComparison.OrdinalIgnoreCase))
            {
                request.UserAgent = value;
            }
            else if (string.Equals(key, "Connection", System.StringComparison.OrdinalIgnoreCase))
            {
                request.KeepAlive = !string.Equals(value, "close", System.StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                request.Headers[key] = value;
            }
        }

        public override void Connect()
        {
            if (responseCode != -1)
            {
                return;
            }

            if (ConnectTimeout > 0)
            {
                request.Timeout = ConnectTimeout;
            }

            if (ReadTimeout > 0)
            {
                request.ReadWriteTimeout = ReadTimeout;
            }

            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    responseCode = (int)response.StatusCode;
                }
            }
            catch (WebException e) when (e.Response is HttpWebResponse http)
            {
                responseCode = (int)http.StatusCode;
            }
            catch (WebException e)
            {
                throw new SocketException(e.Message);
            }
        }
    }
}
