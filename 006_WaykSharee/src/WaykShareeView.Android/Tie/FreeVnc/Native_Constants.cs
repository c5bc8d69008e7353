/*
 * Declares the managed side of a native VNC client library: a packed display-description struct
 * that native code fills in, mouse button-mask constants, P/Invoke entry points and callback
 * delegate types. Everything revolves around the opaque context pointer returned by CreateContext,
 * which every other entry point and every callback takes as its first argument. Setters configure
 * that context and register managed callbacks that native code calls back into. The static
 * constructor asks the helper to load the library before the first call into the class.
 */
using System;
using System.Runtime.InteropServices;
using Tie.Helpers;

namespace Tie.FreeVnc
{
    /// <summary>
    /// Sequential layout with Pack = 1 means the field order and sizes here must match the native
    /// struct byte for byte, with no padding inserted; reordering or retyping any field shifts
    /// every field after it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FreeVncDisplay2
    {
        public double BackingScaleFactor;
        public double DisplayScaleFactor;
        public UInt32 DisplayID;
        public Int16 DisplayTop;
        public Int16 DisplayLeft;
        public Int16 DisplayBottom;
        public Int16 DisplayRight;
        public Int16 BackingTop;
        public Int16 BackingLeft;
        public Int16 BackingBottom;
        public Int16 BackingRight;
        public UInt32 DisplayFlags;
        public PixelFormat PixelFormat;

        /// <summary>
        /// Width and Height come from the backing rectangle, not the display one; the Int16
        /// operands are widened to int before subtracting, so BackingLeft 0 and BackingRight 1920
        /// give 1920.
        /// </summary>
        public int Width => BackingRight - BackingLeft;

        public int Height => BackingBottom - BackingTop;

        /// <summary>
        /// Only bit 0 of DisplayFlags is tested; other flag bits are ignored here.
        /// </summary>
        public bool IsPrimary => (DisplayFlags & 0x00000001) != 0;
    }

    public static class NativeFreeVnc
    {
        /// <summary>
        /// Standard VNC button bits: left, middle and right occupy bits 0, 1 and 2 in that order.
        /// </summary>
        public const int VncMouseLeft = 0x01;
        public const int VncMouseMiddle = 0x02;
        public const int VncMouseRight = 0x04;

        /// <summary>
        /// The Ard set swaps middle and right compared with the Vnc set (middle 0x04, right 0x02),
        /// so the mask used must match the kind of server, as reported by IsAppleRemoteDesktop.
        /// </summary>
        public const int ArdMouseLeft = 0x01;
        public const int ArdMouseMiddle = 0x04;
        public const int ArdMouseRight = 0x02;

        public const int MouseWheelDown = 0x04;
        public const int MouseWheelUp = 0x08;

        /// <summary>
        /// Every DllImport in this class resolves against this one library name.
        /// </summary>
        public const string LibName = "DaldevelARD";

        /// <summary>
        /// An explicit static constructor runs once, before the first static method call into this
        /// class, including extern ones, so the embedded library is loaded before any entry point
        /// is bound; reading a const does not trigger it.
        /// </summary>
        static NativeFreeVnc()
        {
            NativeLibraryHelper.LoadEmbeddedLibrary(typeof(NativeFreeVnc).Assembly, "android", LibName);
        }

        [DllImport(LibName, EntryPoint = "freevnc_check_event_handles", CallingConvention = CallingConvention.Cdecl)]
        public static extern int CheckEventHandles(IntPtr context);

        [DllImport(LibName, EntryPoint = "freevnc_connect", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Connect(IntPtr context);

        /// <summary>
        /// The returned pointer is the context handle every other call here expects.
        /// </summary>
        [DllImport(LibName, EntryPoint = "freevnc_context_new", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CreateContext(string host, int port, string username, string password);

        [DllImport(LibName, EntryPoint = "freevnc_disconnect", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Disconnect(IntPtr context);

        [DllImport(LibName, EntryPoint = "freevnc_get_apple_remote_desktop", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool IsAppleRemoteDesktop(IntPtr context);

        [DllImport(LibName, EntryPoint = "freevnc_get_server_height", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetServerHeight(IntPtr context);

        [DllImport(LibName, EntryPoint = "freevnc_get_server_width", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetServerWidth(IntPtr context);

        [DllImport(LibName, EntryPoint = "freevnc_send_keyboard_event", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendKeyboardInput(IntPtr context, UInt32 keycode, UInt32 keysym, bool down);

        /// <summary>
        /// Coordinates are ushort, so positions must be clamped to 0..65535 before the call.
        /// </summary>
        [DllImport(LibName, EntryPoint = "freevnc_send_mouse_input", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendMouseInput(IntPtr context, byte buttonMask, ushort x, ushort y);

        [DllImport(LibName, EntryPoint = "freevnc_set_connection_mode", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetConnectionMode(IntPtr context, byte mode);

        [DllImport(LibName, EntryPoint = "freevnc_set_session_select_request_type", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetSessionSelectRequestType(IntPtr context, UInt32 type);

        [DllImport(LibName, EntryPoint = "freevnc_set_session_visibility", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetSessionVisibility(IntPtr context, bool visibility, string message);

        [DllImport(LibName, EntryPoint = "freevnc_set_security_type", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetSecurityType(IntPtr context, UInt32 securityType);

        [DllImport(LibName, EntryPoint = "freevnc_set_quality_mode", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetQualityMode(IntPtr context, UInt32 qualityMode);

        [DllImport(LibName, EntryPoint = "freevnc_set_preferred_encoding", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetPreferredEncoding(IntPtr context, uint encoding);

        [DllImport(LibName, EntryPoint = "freevnc_set_proxy_hostname", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetProxyHostname(IntPtr context, string host);

        [DllImport(LibName, EntryPoint = "freevnc_waitforsingleobject", CallingConvention = CallingConvention.Cdecl)]
        public static extern void WaitForSingleObject(IntPtr context);

        [DllImport(LibName, EntryPoint = "freevnc_send_clipboard", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendClipboard(IntPtr context, string text, int length);

        [DllImport(LibName, EntryPoint = "freevnc_set_display_buffer", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetDisplayBuffer(IntPtr context, IntPtr buffer);

        /// <summary>
        /// These setters hand native code a function pointer to a managed delegate; the caller must
        /// keep that delegate referenced for as long as it stays registered, or the garbage
        /// collector can collect it while native code still calls it.
        /// </summary>
        [DllImport(LibName, EntryPoint = "freenvc_set_on_display_info", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnDisplayInfo(IntPtr context, DisplayInfo2Callback fn);

        [DllImport(LibName, EntryPoint = "freenvc_set_on_server_clipboard", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnServerClipboard(IntPtr context, ServerClipboardCallback fn);

        [DllImport(LibName, EntryPoint = "freenvc_set_on_display_change", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnVncDisplayChange(IntPtr context, VncDisplayChangeCallback fn);

        [DllImport(LibName, EntryPoint = "freevnc_set_on_server_cut_text", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnVncServerCutText(IntPtr context, ServerClipboardCallback fn);

        [DllImport(LibName, EntryPoint = "freevnc_set_on_region_updated", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnRegionUpdated(IntPtr context, RegionUpdatedCallback fn);

        [DllImport(LibName, EntryPoint = "freevnc_request_server_clipboard", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RequestServerClipboard(IntPtr context);

        /// <summary>
        /// The display description arrives by reference, so its fields are read straight from
        /// native memory laid out as FreeVncDisplay2; the uint result is returned to the native
        /// caller.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint DisplayInfo2Callback(IntPtr context, IntPtr updateRect, ref FreeVncDisplay2 displayInfo2);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void VncDisplayChangeCallback(IntPtr context, IntPtr updateRect);

        public delegate void RegionUpdatedCallback(IntPtr context, int x, int y, int width, int height);

        public delegate void ServerClipboardCallback(IntPtr context, string text, int length);

        [DllImport(LibName, EntryPoint = "freevnc_send_switch_desktop", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendUltraSwitchDesktop(IntPtr context, UInt16 x, UInt16 y);
    }
}
