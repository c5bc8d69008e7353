/*
 * Reads a server's configuration over HTTP GET and turns an XML response into a WebServerInfo.
 * When anything goes wrong it returns null, so callers must check for it.
 */
using System;
using System.IO;
using System.Net;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class RDMSClient
    {
        const string CONTENT_TYPE = "text/xml";
        private readonly string m_baseAddress;

        public RDMSClient(string baseAddress)
        {
            // Removes all trailing slashes, so "server/rdm//" becomes "server/rdm". The path is
            // then joined with exactly one slash.
            baseAddress = baseAddress.TrimEnd('/');

            m_baseAddress = baseAddress;
        }

        /// <summary>
        /// Returns null when there is no stream, the status is not OK, the body is not XML or an
        /// exception is thrown. Exceptions are only written to the console.
        /// </summary>
        public WebServerInfo GetServerInfo()
        {
            HttpWebRequest myRequest = CreateWebRequest(string.Format("{0}/{1}", m_baseAddress, "RDMService.svc/GetConfig"), "GET");
            WebServerInfo result = null;
            try
            {
                using (HttpWebResponse resp = (HttpWebResponse)myRequest.GetResponse())
                {
                    Stream respStream = resp.GetResponseStream();
                    if(respStream == null || resp.StatusCode != HttpStatusCode.OK)
                    {
                        return null;
                    }
                    string respString = GetStringFromStream(respStream);

                    if (respString.IsXml())
                    {
                        result = respString.LoadObjectFromString<WebServerInfo>(false);
                    }

                    return result;
                }
            }
            catch (Exception e)
            {
                Console.Write(e);
            }
            return result;
        }

        /// <summary>
        /// Reads the whole response as text. Disposing the reader also closes the response stream.
        /// </summary>
        static string GetStringFromStream(Stream stream)
        {
            using (StreamReader sr = new StreamReader(stream))
            {
                return sr.ReadToEnd();
            }
        }

        private HttpWebRequest CreateWebRequest(string url, string method)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.ContentType = CONTENT_TYPE;
            request.Method = method;

            return request;
        }
    }
}
