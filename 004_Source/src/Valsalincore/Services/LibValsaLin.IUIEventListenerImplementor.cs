using System;
using Android.Runtime;

namespace Com.Valsalin.Valsalincore.Services
{
    public partial class LibValsaLin
    {
        // Java-callable UIEventListener that raises the C# events of a SessionState.
        [Register("mono/com/valsalin/valsalincore/services/LibValsaLin_UIEventListenerImplementor")]
        internal sealed class IUIEventListenerImplementor : Java.Lang.Object, IUIEventListener
        {
            readonly object sender;

            public EventHandler<AuthenticateEventArgs> OnAuthenticateHandler;
            public EventHandler<ConnectionFailureEventArgs> OnConnectionFailureHandler;
            public EventHandler<GatewayAuthenticateEventArgs> OnGatewayAuthenticateHandler;
            public EventHandler<GraphicsResizeEventArgs> OnGraphicsResizeHandler;
            public EventHandler<GraphicsUpdateEventArgs> OnGraphicsUpdateHandler;
            public EventHandler<RemoteClipboardChangedEventArgs> OnRemoteClipboardChangedHandler;
            public EventHandler<SettingsChangedEventArgs> OnSettingsChangedHandler;
            public EventHandler<VerifiyCertificateEventArgs> OnVerifiyCertificateHandler;
            public EventHandler<VerifyX509CertificateEventArgs> OnVerifyX509CertificateHandler;

            public IUIEventListenerImplementor(object sender)
                : base(JNIEnv.StartCreateInstance("mono/com/valsalin/valsalincore/services/LibValsaLin_UIEventListenerImplementor", "()V"), JniHandleOwnership.TransferLocalRef)
            {
                JNIEnv.FinishCreateInstance(Handle, "()V");
                this.sender = sender;
            }

            public bool OnAuthenticate(string p0, string p1, string p2)
            {
                var __h = OnAuthenticateHandler;
                if (__h == null)
                    return false;
                var __e = new AuthenticateEventArgs(true, p0, p1, p2);
                __h(sender, __e);
                return __e.Handled;
            }

            public void OnConnectionFailure(string p0)
            {
                var __h = OnConnectionFailureHandler;
                if (__h == null)
                    return;
                var __e = new ConnectionFailureEventArgs(p0);
                __h(sender, __e);
            }

            public bool OnGatewayAuthenticate(string p0, string p1, string p2)
            {
                var __h = OnGatewayAuthenticateHandler;
                if (__h == null)
                    return false;
                var __e = new GatewayAuthenticateEventArgs(true, p0, p1, p2);
                __h(sender, __e);
                return __e.Handled;
            }

            public void OnGraphicsResize(int p0, int p1, int p2)
            {
                var __h = OnGraphicsResizeHandler;
                if (__h == null)
                    return;
                var __e = new GraphicsResizeEventArgs(p0, p1, p2);
                __h(sender, __e);
            }

            public void OnGraphicsUpdate(int p0, int p1, int p2, int p3)
            {
                var __h = OnGraphicsUpdateHandler;
                if (__h == null)
                    return;
                var __e = new GraphicsUpdateEventArgs(p0, p1, p2, p3);
                __h(sender, __e);
            }

            public void OnRemoteClipboardChanged(string p0)
            {
                var __h = OnRemoteClipboardChangedHandler;
                if (__h == null)
                    return;
                var __e = new RemoteClipboardChangedEventArgs(p0);
                __h(sender, __e);
            }

            public void OnSettingsChanged(int p0, int p1, int p2)
            {
                var __h = OnSettingsChangedHandler;
                if (__h == null)
                    return;
                var __e = new SettingsChangedEventArgs(p0, p1, p2);
                __h(sender, __e);
            }

            public bool OnVerifiyCertificate(string p0, string p1, string p2, string p3, bool p4)
            {
                var __h = OnVerifiyCertificateHandler;
                if (__h == null)
                    return false;
                var __e = new VerifiyCertificateEventArgs(true, p0, p1, p2, p3, p4);
                __h(sender, __e);
                return __e.Handled;
            }

            public bool OnVerifyX509Certificate(string p0, int p1, string p2)
            {
                var __h = OnVerifyX509CertificateHandler;
                if (__h == null)
                    return false;
                var __e = new VerifyX509CertificateEventArgs(true, p0, p1, p2);
                __h(sender, __e);
                return __e.Handled;
            }

            internal static bool __IsEmpty(IUIEventListenerImplementor value)
            {
                return value.OnAuthenticateHandler == null && value.OnConnectionFailureHandler == null && value.OnGatewayAuthenticateHandler == null && value.OnGraphicsResizeHandler == null && value.OnGraphicsUpdateHandler == null && value.OnRemoteClipboardChangedHandler == null && value.OnSettingsChangedHandler == null && value.OnVerifiyCertificateHandler == null && value.OnVerifyX509CertificateHandler == null;
            }
        }
    }
}
