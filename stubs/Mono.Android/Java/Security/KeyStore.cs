// Stands in for the Android host (Xamarin.Android's Mono.Android): java.security.KeyStore. The default store holds the system's trusted CA
// certificates (the PEM bundle of the ca-certificates package).
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Java.Security
{
    public class KeyStore
    {
        public interface ILoadStoreParameter
        {
        }

        public const string SystemBundlePath = "/etc/ssl/certs/ca-certificates.crt";

        KeyStore(string type)
        {
            Type = type;
        }

        public static string DefaultType => "AndroidCAStore";

        public string Type { get; }

        internal List<X509Certificate2> Certificates { get; } = new List<X509Certificate2>();

        public static KeyStore GetInstance(string type)
        {
            return new KeyStore(type);
        }

        public void Load(ILoadStoreParameter param)
        {
            Certificates.Clear();
            if (!File.Exists(SystemBundlePath))
            {
                return;
            }

            const string begin = "-----BEGIN CERTIFICATE-----", end = "-----END CERTIFICATE-----";
            string text = File.ReadAllText(SystemBundlePath, Encoding.ASCII);
            for (int start = text.IndexOf(begin); start >= 0; start = text.IndexOf(begin, start + 1))
            {
                int stop = text.IndexOf(end, start);
                if (stop < 0)
                {
                    break;
                }

                string base64 = text.Substring(start + begin.Length, stop - start - begin.Length);
                Certificates.Add(new X509Certificate2(System.Convert.FromBase64String(base64)));
            }
        }
    }
}
