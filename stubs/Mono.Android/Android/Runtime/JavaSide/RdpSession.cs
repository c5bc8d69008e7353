// Stands in for the Java side (the JVM and the Java libraries) behind the Xamarin.Android bindings.
namespace Android.Runtime.JavaSide
{
    // The RDP core behind LibValsaLin (no protocol engine here): a session that opens a TCP connection to the
    // bookmark's host and port and reports to the session's UI listener what a connection reports: settings, the
    // failure when no connection is accepted, credentials when the bookmark has no password, the server certificate
    // unless all certificates are accepted, then the desktop size and a full update.
    internal sealed class RdpSession
    {
        const string Str = "Ljava/lang/String;";
        readonly JavaInstance state;

        public RdpSession(JavaInstance state)
        {
            this.state = state;
        }

        public bool Connect()
        {
            var bookmark = state.Get<JavaInstance>("bookmark", null);
            var screen = bookmark?.Get<JavaInstance>("screenSettings", null);
            int width = screen?.Get("width", 1024) ?? 1024;
            int height = screen?.Get("height", 768) ?? 768;
            int bpp = screen?.Get("colors", 16) ?? 16;
            string host = bookmark?.Get<string>("hostname", null);
            Report("OnSettingsChanged", "(III)V", width, height, bpp);
            using (var client = new System.Net.Sockets.TcpClient())
            {
                try
                {
                    client.Connect(host, bookmark?.Get("port", 3389) ?? 3389);
                }
                catch (System.Exception e) when (e is System.Net.Sockets.SocketException || e is System.ArgumentException)
                {
                    Report("OnConnectionFailure", "(" + Str + ")V", e.Message);
                    return false;
                }
                if (string.IsNullOrEmpty(bookmark?.Get<string>("password", null))
                    && !Ask("OnAuthenticate", "(" + Str + Str + Str + ")Z", bookmark?.Get<string>("username", null), bookmark?.Get<string>("domain", null), ""))
                {
                    return false;
                }
                if (!(bool)GlobalSettingsCode.Get("acceptAllCertificates", false)
                    && !Ask("OnVerifiyCertificate", "(" + Str + Str + Str + Str + "Z)Z", host, "CN=" + host, "CN=" + host, Fingerprint(host), false))
                {
                    return false;
                }
                Report("OnGraphicsResize", "(III)V", width, height, bpp);
                Report("OnGraphicsUpdate", "(IIII)V", 0, 0, width, height);
                return true;
            }
        }

        static string Fingerprint(string host)
        {
            using (var sha = System.Security.Cryptography.SHA1.Create())
            {
                byte[] hash = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(host ?? ""));
                return System.BitConverter.ToString(hash).Replace('-', ':').ToLowerInvariant();
            }
        }

        void Report(string name, string signature, params object[] args)
        {
            var listener = state.Get<JavaInstance>("uIEventListener", null);
            if (listener != null)
            {
                JavaVM.Invoke(listener, name, signature, args);
            }
        }

        bool Ask(string name, string signature, params object[] args)
        {
            var listener = state.Get<JavaInstance>("uIEventListener", null);
            return listener != null && (bool)JavaVM.Invoke(listener, name, signature, args);
        }
    }
}
