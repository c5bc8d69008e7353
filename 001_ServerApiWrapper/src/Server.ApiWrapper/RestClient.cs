using System;
using System.IO;
using System.Net;
using System.Text;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;
using Newtonsoft.Json;

namespace Daldevel.Server.ApiWrapper
{
    /// <summary>
    /// JSON over HTTP to the team server. Answers are a result envelope
    /// ({Result, ErrorMessage, DetailedErrorID, DetailedErrorMessage[, Data]}); HTTP error codes surface as WebException.
    /// After login the session token goes in the "TokenId" header, and some payloads are encrypted with the session key.
    /// </summary>
    public class RestClient
    {
        public const string TokenHeader = "TokenId";

        private readonly string m_baseAddress;

        public RestClient(string baseAddress)
        {
            m_baseAddress = baseAddress.EndsWith("/") ? baseAddress : baseAddress + "/";
        }

        public string BaseAddress
        {
            get { return m_baseAddress; }
        }

        public string TokenId { get; set; }

        public byte[] SessionKey { get; set; }

        public bool UseWindowsAuthentication { get; set; }

        public int Timeout { get; set; } = 30000;

        protected virtual void SetRequestHeaders(HttpWebRequest request)
        {
        }

        protected SaveInfoEntity PutRequest(string url)
        {
            return Send<SaveInfoEntity>("PUT", url, null);
        }

        protected SaveInfoEntity PutRequest<TBody>(string url, TBody body)
        {
            return Send<SaveInfoEntity>("PUT", url, Json(body));
        }

        protected TResult PutRequest<TBody, TResult>(string url, TBody body)
        {
            return Send<TResult>("PUT", url, Json(body));
        }

        protected SaveInfoEntity PostRequest(string url)
        {
            return Send<SaveInfoEntity>("POST", url, null);
        }

        protected SaveInfoEntity PostRequest<TBody>(string url, TBody body)
        {
            return Send<SaveInfoEntity>("POST", url, Json(body));
        }

        protected TResult PostRequest<TBody, TResult>(string url, TBody body)
        {
            return Send<TResult>("POST", url, Json(body));
        }

        protected DeleteInfoEntity DeleteRequest(string url)
        {
            return Send<DeleteInfoEntity>("DELETE", url, null);
        }

        /// <summary>GET of a route, the answer read as <typeparamref name="T"/>.</summary>
        public T Get<T>(string url)
        {
            return Send<T>("GET", url, null);
        }

        /// <summary>POST of a JSON body to a route, the answer read as <typeparamref name="T"/>.</summary>
        public T Post<T>(string url, object body)
        {
            return Send<T>("POST", url, Json(body));
        }

        protected InfoDataEntity<T> GetInfoDataRequest<T>(string url)
        {
            return Send<InfoDataEntity<T>>("GET", url, null);
        }

        protected InfoMultipleDataEntity<T> GetInfoMultipleDataRequest<T>(string url)
        {
            return Send<InfoMultipleDataEntity<T>>("GET", url, null);
        }

        protected InfoDataEntity<T> GetInfoDataFromBodyRequest<TBody, T>(string url, TBody body)
        {
            return Send<InfoDataEntity<T>>("POST", url, Json(body));
        }

        protected InfoMultipleDataEntity<T> GetInfoMultipleFromBodyDataRequest<TBody, T>(string url, TBody body)
        {
            return Send<InfoMultipleDataEntity<T>>("POST", url, Json(body));
        }

        protected InfoMultipleDataEntity<T> PutInfoMultipleFromBodyDataRequest<TBody, T>(string url, TBody body)
        {
            return Send<InfoMultipleDataEntity<T>>("PUT", url, Json(body));
        }

        protected byte[] GetRawData(string url)
        {
            return Call("GET", url, null, null);
        }

        protected T PostRawData<T>(string url, byte[] data, string contentType)
        {
            var answer = Call("POST", url, data, contentType ?? "application/octet-stream");
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(answer));
        }

        protected byte[] SessionEncrypt(byte[] data)
        {
            return EncryptionUtils.AesWithIVEncrypt(data, SessionKey);
        }

        protected byte[] SessionDecrypt(byte[] data)
        {
            return EncryptionUtils.AesWithIVDecrypt(data, SessionKey);
        }

        /// <summary>
        /// Hex of the encrypted UTF-8 text; the text itself while there is no session key.
        /// </summary>
        protected string SessionEncrypt(string text)
        {
            if (text == null || ArrayUtils.IsNullOrEmpty(SessionKey))
            {
                return text;
            }

            return StringUtils.ByteArrayToHexString(SessionEncrypt(Encoding.UTF8.GetBytes(text)));
        }

        protected string SessionDecrypt(string text)
        {
            if (text == null || ArrayUtils.IsNullOrEmpty(SessionKey))
            {
                return text;
            }

            return Encoding.UTF8.GetString(SessionDecrypt(StringUtils.HexStringToByteArray(text)));
        }

        private static byte[] Json<TBody>(TBody body)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
        }

        private T Send<T>(string method, string url, byte[] body)
        {
            var answer = Call(method, url, body, body == null ? null : "application/json");
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(answer));
        }

        private byte[] Call(string method, string url, byte[] body, string contentType)
        {
            var request = (HttpWebRequest)WebRequest.Create(m_baseAddress + url);
            request.Method = method;
            request.Timeout = Timeout;
            request.Accept = "application/json";
            request.UseDefaultCredentials = UseWindowsAuthentication;
            if (!String.IsNullOrEmpty(TokenId))
            {
                request.Headers.Add(TokenHeader, TokenId);
            }

            SetRequestHeaders(request);

            if (body != null)
            {
                request.ContentType = contentType;
                request.ContentLength = body.Length;
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }
            else if (method != "GET" && method != "DELETE")
            {
                request.ContentLength = 0;
            }

            using (var response = (HttpWebResponse)request.GetResponse())
            using (var stream = response.GetResponseStream())
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
