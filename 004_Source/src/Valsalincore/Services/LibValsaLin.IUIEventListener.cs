using System;
using Android.Runtime;

namespace Com.Valsalin.Valsalincore.Services
{
    public partial class LibValsaLin
    {
        // Listener of the RDP core: what a connection reports to the app's UI.
        [Register("com/valsalin/valsalincore/services/LibValsaLin$UIEventListener", "", "")]
        public partial interface IUIEventListener : IJavaObject, IDisposable
        {
            [Register("OnAuthenticate", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)Z", "")]
            bool OnAuthenticate(string p0, string p1, string p2);

            [Register("OnConnectionFailure", "(Ljava/lang/String;)V", "")]
            void OnConnectionFailure(string p0);

            [Register("OnGatewayAuthenticate", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)Z", "")]
            bool OnGatewayAuthenticate(string p0, string p1, string p2);

            [Register("OnGraphicsResize", "(III)V", "")]
            void OnGraphicsResize(int p0, int p1, int p2);

            [Register("OnGraphicsUpdate", "(IIII)V", "")]
            void OnGraphicsUpdate(int p0, int p1, int p2, int p3);

            [Register("OnRemoteClipboardChanged", "(Ljava/lang/String;)V", "")]
            void OnRemoteClipboardChanged(string p0);

            [Register("OnSettingsChanged", "(III)V", "")]
            void OnSettingsChanged(int p0, int p1, int p2);

            [Register("OnVerifiyCertificate", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Z)Z", "")]
            bool OnVerifiyCertificate(string p0, string p1, string p2, string p3, bool p4);

            [Register("OnVerifyX509Certificate", "(Ljava/lang/String;ILjava/lang/String;)Z", "")]
            bool OnVerifyX509Certificate(string p0, int p1, string p2);
        }
    }
}
