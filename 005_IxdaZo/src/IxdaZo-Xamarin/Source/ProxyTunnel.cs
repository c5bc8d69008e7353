/*
 * Wraps a native tunnel library: a ProxyTunnel collects host, proxy and SSH settings, and Connect
 * creates a native context tagged with a small integer handle. The native side then calls one
 * shared static callback with that handle to pull strings and numbers, report the connect result,
 * log lines, SSH server checks and the final disconnect. The callback finds the owning object
 * through a static slot table guarded by a lock and dispatches to instance handlers that raise the
 * public events. Disconnect only asks the native side to stop; cleanup runs later, when the
 * disconnect callback arrives.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;

namespace IxdaZo
{
    public class ProxyTunnel
    {
        /// <summary>
        /// Held in a static field so the delegate stays reachable and the garbage collector cannot
        /// free it while native code still holds its function pointer.
        /// </summary>
        private static CallbackFromNative callback;
        /// <summary>
        /// Index of the slot that the next Connect passes to native code as its handle.
        /// </summary>
        private static int freeHandle;
        /// <summary>
        /// Slot table mapping native handles to tunnels; null marks a free slot, and every access
        /// is made under a lock on this list.
        /// </summary>
        private static ArrayList instances;

        static ProxyTunnel()
        {
            // Starts as [null] with freeHandle 0, so the first connection gets handle 0.
            instances = new ArrayList();
            freeHandle = 0;
            instances.Add(null);
            callback = OnCallbackFromNative;
        }

        public ProxyTunnel()
        {
            // Read only inside Connect, so changing it later does not affect a tunnel that is
            // already running.
            TransferBufferSize = 50000;
            state = State.Idle;
        }

        public event CompletedHandler Completed;

        public event EventHandler Disconnected;

        public event LogEventHandler Log;

        public event NeedSecretStringHandler NeedProxyPassword;

        public event SshServerAuthenticationHandler SshServerAuthentication;

        public State ConnectionState
        {
            get { return state; }
        }

        public string Host { get; set; }
        public string LocalHost { get; set; }

        public int LocalPort
        {
            get { return localPort; }
            set
            {
                // Writes are ignored unless the tunnel is Idle; after a successful connect the
                // field is overwritten with the port reported by the native side.
                if (state == State.Idle)
                    localPort = value;
            }
        }

        public SecretString Password { get; set; }
        public int Port { get; set; }
        public string ProxyHost { get; set; }
        public SecretString ProxyPassword { get; set; }
        public int ProxyPort { get; set; }
        public ProxyResolveHint ProxyResolveHint { get; set; }
        public ProxyType ProxyType { get; set; }
        public string ProxyUser { get; set; }
        public SecretString SshKeyPassword { get; set; }
        public string SshKeyPath { get; set; }
        public CompletionCode TerminationCode { get; private set; }
        public int TransferBufferSize { get; set; }
        public string User { get; set; }
        public bool Verbose { get; set; }

        public CompletionCode Connect()
        {
            // A non-zero context means a connection is active or still waiting for its disconnect
            // callback.
            if (context != IntPtr.Zero)
                return CompletionCode.FAIL_ALREADY_CONNECTED;

            // Holding the lock across creation and registration keeps freeHandle from being handed
            // to two tunnels at once.
            lock (instances)
            {
                context = ProxyTunnelNativeAPI.CreateContext((ushort)freeHandle, callback);

                if (context == IntPtr.Zero)
                    return CompletionCode.FAIL_OUT_OF_MEMORY;

                ProxyTunnelNativeAPI.SetTransferBufferSize(context, TransferBufferSize);

                var code = ProxyTunnelNativeAPI.Connect(context);

                // A negative native result is returned as the completion code; the slot is not
                // claimed, so the same handle is reused on the next attempt.
                if (code < 0)
                {
                    ProxyTunnelNativeAPI.Release(context);
                    context = IntPtr.Zero;
                    return (CompletionCode)code;
                }

                state = State.Connecting;
                // Example: with [A, null] and freeHandle 1, B is stored at index 1, IndexOf(null)
                // gives -1, so freeHandle becomes 2 and the list grows to [A, B, null].
                instances[freeHandle] = this;
                freeHandle = instances.IndexOf(null);

                if (freeHandle < 0)
                {
                    freeHandle = instances.Count;
                    instances.Add(null);
                }
            }

            return CompletionCode.SUCCESS;
        }

        /// <summary>
        /// Returns at once; state and context are reset only when the native side later reports
        /// CALLBACK_DISCONNECTED.
        /// </summary>
        public void Disconnect()
        {
            if (state == State.Idle)
                return;

            // Note that OnDisconnected() will get called eventually.

            if (context != IntPtr.Zero)
                ProxyTunnelNativeAPI.Disconnect(context);
        }

        /// <summary>
        /// Single entry point for every native callback; the handle selects the tunnel and param
        /// carries an id, a code or a pointer depending on the method.
        /// </summary>
        private static long OnCallbackFromNative(ushort handle, ushort method, long param)
        {
            ProxyTunnel tunnel;

            lock (instances)
            {
                tunnel = (ProxyTunnel)instances[handle];
            }

            // Exceptions are caught here so they do not propagate into native code; the first one
            // is recorded and the callback returns 0.
            try
            {
                switch ((MethodId)method)
                {
                    case MethodId.CALLBACK_NEED_STRING:
                        return (long)tunnel.OnNeedString((ushort)param);

                    case MethodId.CALLBACK_RELEASE_STRING:
                        tunnel.OnReleaseString((IntPtr)param);
                        break;

                    case MethodId.CALLBACK_NEED_VALUE:
                        return tunnel.OnNeedValue((ushort)param);

                    case MethodId.CALLBACK_RESULT:
                        tunnel.OnResult((short)param);
                        break;

                    case MethodId.CALLBACK_DISCONNECTED:
                        tunnel.OnDisconnected();
                        break;

                    case MethodId.CALLBACK_LOG:
                        // For log and SSH server callbacks, param is the address of a native
                        // structure that is copied into a managed struct before use.
                        var textLog = (CallbackArgsLog)Marshal.PtrToStructure((IntPtr)param, typeof(CallbackArgsLog));
                        tunnel.OnLog(textLog.Type, textLog.Text);
                        break;

                    case MethodId.CALLBACK_SSH_SERVER_AUTHENTICATION:
                        var sshServerAuth = (CallbackArgsSshServerAuthentication)Marshal.PtrToStructure((IntPtr)param, typeof(CallbackArgsSshServerAuthentication));
                        return tunnel.OnSshServerAuthentication(sshServerAuth.Code, sshServerAuth.FingerPrint);
                }
            }
            catch (Exception ex)
            {
                tunnel.RecordCallbackException(ex);
            }

            // Methods that produce no value, and unknown method ids, answer 0.
            return 0;
        }

        private static void ReleaseContext(object info)
        {
            ProxyTunnelNativeAPI.Release((IntPtr)info);
        }

        private void OnDisconnected()
        {
            // The context is released on a worker thread rather than inside this callback, which
            // native code is still executing.
            ThreadPool.QueueUserWorkItem(ReleaseContext, context);

            context = IntPtr.Zero;
            state = State.Idle;

            // Make sure we don't cache password between connection attempts.
            cachedProxyPassword = null;

            if (Disconnected != null)
                Disconnected(this, null);

            // Frees this tunnel's slot. Example: [A, B, null] becomes [null, B, null] when A
            // disconnects, and freeHandle becomes 0.
            lock (instances)
            {
                var index = instances.IndexOf(this);
                instances[index] = null;
                freeHandle = instances.IndexOf(null);
            }
        }

        private void OnLog(ushort logType, IntPtr utf8Text)
        {
            if (Log != null)
            {
                var text = IxdaZoHelper.StringFromNativeUtf8(utf8Text);
                Log(this, (LogType)logType, text);
            }
        }

        /// <summary>
        /// Strings returned here become owned by native code, which hands each one back through
        /// CALLBACK_RELEASE_STRING; unknown ids give a null pointer.
        /// </summary>
        private IntPtr OnNeedString(ushort stringId)
        {
            switch ((StringId)stringId)
            {
                case StringId.ID_STRING_USER:
                    return IxdaZoHelper.NativeUtf8FromString(User);

                case StringId.ID_STRING_HOST:
                    return IxdaZoHelper.NativeUtf8FromString(Host);

                case StringId.ID_STRING_LOCAL_HOST:
                    return IxdaZoHelper.NativeUtf8FromString(LocalHost);

                case StringId.ID_STRING_PROXY_HOST:
                    return IxdaZoHelper.NativeUtf8FromString(ProxyHost);

                case StringId.ID_STRING_PROXY_USER:
                    return IxdaZoHelper.NativeUtf8FromString(ProxyUser);

                case StringId.ID_STRING_PROXY_PASSWORD:
                    // Order of preference: a non-empty ProxyPassword, then the password cached for
                    // this connection, then the NeedProxyPassword handler.
                    var password = ProxyPassword;

                    if (password == null || password.Length == 0)
                        password = cachedProxyPassword;

                    if (password == null && NeedProxyPassword != null)
                    {
                        password = NeedProxyPassword(this);
                        // The handler's answer is cached so repeated requests in one connection do
                        // not prompt again; a null answer is cached as null, so the next request
                        // asks again.
                        cachedProxyPassword = password;
                    }

                    return password != null ? password.Get() : IntPtr.Zero;

                case StringId.ID_STRING_SSH_KEY_PATH:
                    return IxdaZoHelper.NativeUtf8FromString(SshKeyPath);

                case StringId.ID_STRING_SSH_KNOWNHOSTS_PATH:
                    return IxdaZoHelper.NativeUtf8FromString(IxdaZo.SshKnownHostsPath);

                default:
                    return IntPtr.Zero;
            }
        }

        /// <summary>
        /// Supplies numeric settings; enums are passed as their integer values, Verbose as 1 or 0,
        /// and unknown ids as 0.
        /// </summary>
        private long OnNeedValue(ushort valueId)
        {
            switch ((ValueId)valueId)
            {
                case ValueId.ID_VALUE_PORT:
                    return Port;
                case ValueId.ID_VALUE_PROXY_PORT:
                    return ProxyPort;
                case ValueId.ID_VALUE_PROXY_TYPE:
                    return (int)ProxyType;
                case ValueId.ID_VALUE_PROXY_RESOLVE_HINT:
                    return (int)ProxyResolveHint;
                case ValueId.ID_VALUE_VERBOSE_LEVEL:
                    return Verbose ? 1 : 0;
                case ValueId.ID_VALUE_LOCAL_PORT:
                    return localPort;
            }

            return 0;
        }

        private void OnReleaseString(IntPtr str)
        {
            // Prevent memory leaks or further corruption by releasing the string when the native code is done with
            // it.

            Marshal.FreeHGlobal(str);
        }

        /// <summary>
        /// While Connecting, code 0 means success and any other code returns the tunnel to Idle;
        /// Completed is raised in both cases.
        /// </summary>
        private void OnResult(short code)
        {
            if (state == State.Connecting)
            {
                if (code == 0)
                {
                    state = State.Connected;
                    // Reads the port the native side actually bound, which may differ from the
                    // value the caller set.
                    localPort = ProxyTunnelNativeAPI.GetLocalPort(context);
                }
                else
                {
                    state = State.Idle;
                }

                if (Completed != null)
                    Completed(this, (CompletionCode)code);
            }
            else
            {
                // Store given code to eventually return it via TerminationCode when the tunnel is disconnected.
                TerminationCode = (CompletionCode)code;
            }
        }

        /// <summary>
        /// Lets the SshServerAuthentication handler decide how the native side proceeds; without a
        /// handler the fixed value 4 is returned.
        /// </summary>
        private UInt16 OnSshServerAuthentication(ushort code, IntPtr utf8FingerPrint)
        {
            if (SshServerAuthentication != null)
            {
                var fingerPrint = IxdaZoHelper.StringFromNativeUtf8(utf8FingerPrint);
                return (ushort)SshServerAuthentication(this, (SshServerAuthenticationCode)code, fingerPrint);
            }

            return 4;
        }

        /// <summary>
        /// Keeps only the first exception seen, so later failures do not replace it.
        /// </summary>
        private void RecordCallbackException(Exception e)
        {
            if (callbackException == null)
                callbackException = e;
        }

        public enum State
        {
            Idle,
            Connecting,
            Connected
        }

        private SecretString cachedProxyPassword;
        private Exception callbackException;
        private IntPtr context;
        private int localPort;
        private State state;
    }

    /// <summary>
    /// P/Invoke bindings to the native IxdaZo library, all using the cdecl calling convention and
    /// taking the context pointer returned by CreateContext.
    /// </summary>
    public class ProxyTunnelNativeAPI
    {
        [DllImport("IxdaZo",
            CallingConvention = CallingConvention.Cdecl,
            EntryPoint="ProxyTunnelRelease")]
        public static extern void Release(IntPtr context);

        /// <summary>
        /// The instance argument is the slot handle that native code passes back with each
        /// callback.
        /// </summary>
        [DllImport("IxdaZo",
            CallingConvention = CallingConvention.Cdecl,
            EntryPoint="ProxyTunnelNew")]
        internal static extern IntPtr CreateContext(ushort instance, CallbackFromNative callback);

        [DllImport("IxdaZo",
            CallingConvention = CallingConvention.Cdecl,
            EntryPoint = "ProxyTunnelSetTransferBufferSize")]
        public static extern void SetTransferBufferSize(IntPtr context, int size);

        /// <summary>
        /// A negative return signals failure; otherwise the outcome arrives later through a
        /// CALLBACK_RESULT callback.
        /// </summary>
        [DllImport("IxdaZo",
            CallingConvention = CallingConvention.Cdecl,
            EntryPoint="ProxyTunnelConnect")]
        public static extern Int16 Connect(IntPtr context);

        [DllImport("IxdaZo",
            CallingConvention = CallingConvention.Cdecl,
            EntryPoint="ProxyTunnelDisconnect")]
        public static extern void Disconnect(IntPtr context);

        [DllImport("IxdaZo",
            CallingConvention = CallingConvention.Cdecl,
            EntryPoint="ProxyTunnelGetLocalPort")]
        public static extern UInt16 GetLocalPort(IntPtr context);
    }
}
