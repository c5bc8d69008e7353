using System;
using System.Runtime.InteropServices;

namespace Tie.ValsaLin
{
    public static class NativeValsaLin
    {
        public const int KeyDown = 16384;
        public const int KeyExtended = 256;
        public const int KeyUp = 32768;
        public const int MouseDown = 32768;
        public const int MouseMove = 2048;
        public const int MouseWheelDown = 512;
        public const int MouseWheelUp = 768;
        public const int MouseLeft = 4096;
        public const int MouseRight = 8192;
        public const int MouseMiddle = 16384;

        public const string LibName = "DaldevelRDP";

        static NativeValsaLin()
        {
            Tie.Helpers.NativeLibraryHelper.LoadEmbeddedLibrary(typeof(NativeValsaLin).Assembly,
                EncodedStrings.Get(1), EncodedStrings.Get(45));
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool AuthenticateCallback(IntPtr context, ref string username, ref string password, ref string domain);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ClipboardUpdateCallback(IntPtr context, IntPtr buffer, int length);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DefaultCursorCallback(IntPtr context);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate IntPtr DesktopSizeChangedCallback(IntPtr context, int width, int height);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ErrorCallback(IntPtr context, int code);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate IntPtr FreeCursorCallback(IntPtr context, uint id);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void NewCursorCallback(IntPtr context, uint id, IntPtr data, int x, int y, int w, int h, int hotX, int hotY);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void RegionUpdatedCallback(IntPtr context, int x, int y, int width, int height);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetCursorCallback(IntPtr context, uint id);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool VerifyCertificateCallback(IntPtr context, string subject, string issuer, string fingerprint);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int VerifyX509CertificateCallback(IntPtr context, IntPtr buffer, int length, string hostname, int port, uint flags);

        [DllImport(LibName, EntryPoint = "csharp_check_event_handles", CallingConvention = CallingConvention.Cdecl)]
        public static extern int CheckEventHandles(IntPtr instance, IntPtr buffer);

        [DllImport(LibName, EntryPoint = "csharp_valsalin_connect", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Connect(IntPtr instance);

        [DllImport(LibName, EntryPoint = "csharp_valsalin_new", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CreateInstance();

        [DllImport(LibName, EntryPoint = "csharp_create_shared_buffer", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CreateSharedBuffer(string name, int size);

        [DllImport(LibName, EntryPoint = "csharp_destroy_shared_buffer", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DestroySharedBuffer(string name);

        [DllImport(LibName, EntryPoint = "csharp_valsalin_disconnect", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Disconnect(IntPtr instance);

        [DllImport(LibName, EntryPoint = "csharp_valsalin_free", CallingConvention = CallingConvention.Cdecl)]
        public static extern void FreeInstance(IntPtr instance);

        [DllImport(LibName, EntryPoint = "csharp_get_error_info_string", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetErrorInfoString(int code);

        [DllImport(LibName, EntryPoint = "csharp_get_last_error", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetLastError(IntPtr instance);

        [DllImport(LibName, EntryPoint = "csharp_get_scancode_from_vk", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetScanCodeFromVK(uint keycode, uint keyboardType);

        [DllImport(LibName, EntryPoint = "csharp_get_vk_from_keycode", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetVKFromKeyCode(uint keycode, uint flags);

        [DllImport(LibName, EntryPoint = "csharp_valsalin_redirect_drive", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RedirectDrive(IntPtr instance, string name, string path);

        [DllImport(LibName, EntryPoint = "csharp_valsalin_send_clipboard_data", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendClipboard(IntPtr instance, string text, int length);

        [DllImport(LibName, EntryPoint = "csharp_valsalin_send_cursor_event", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendCursorEvent(IntPtr instance, int x, int y, int flags);

        [DllImport(LibName, EntryPoint = "csharp_valsalin_send_input", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendKeyEvent(IntPtr instance, int keycode, bool down);

        [DllImport(LibName, EntryPoint = "csharp_valsalin_send_scancode", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendScanCode(IntPtr instance, int flags, uint scancode);

        [DllImport(LibName, EntryPoint = "csharp_valsalin_send_unicode", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendUnicode(IntPtr instance, int unicode);

        [DllImport(LibName, EntryPoint = "csharp_valsalin_send_vkcode", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendVirtualKeyCode(IntPtr instance, int keycode, bool down);

        [DllImport(LibName, EntryPoint = "csharp_valsalin_set_connection_info", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetConnectionInfo(IntPtr instance, string hostname, string username, string password, string domain, uint width, uint height, uint color_depth, uint port, int codecLevel, int security);

        [DllImport(LibName, EntryPoint = "csharp_valsalin_set_console_mode", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetConsoleMode(IntPtr instance, bool useConsoleMode, bool useRestrictedAdminMode);

        [DllImport(LibName, EntryPoint = "csharp_valsalin_set_gateway_settings", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetGatewaySettings(IntPtr instance, string hostname, uint port, string username, string password, string domain, bool bypassLocal);

        [DllImport(LibName, EntryPoint = "csharp_valsalin_set_hyperv_info", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetHyperVInfo(IntPtr instance, string pcb);

        [DllImport(LibName, EntryPoint = "csharp_valsalin_set_keyboard_layout", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetKeyboardLayout(IntPtr instance, int layoutID);

        [DllImport(LibName, EntryPoint = "csharp_valsalin_set_load_balance_info", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetLoadBalanceInfo(IntPtr instance, string info);

        [DllImport(LibName, EntryPoint = "csharp_set_log_output", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetLogOutputFile(string path, string name);

        [DllImport(LibName, EntryPoint = "csharp_set_on_authenticate", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnAuthenticate(IntPtr instance, AuthenticateCallback fn);

        [DllImport(LibName, EntryPoint = "csharp_set_on_clipboard_update", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnClipboardUpdate(IntPtr instance, ClipboardUpdateCallback fn);

        [DllImport(LibName, EntryPoint = "csharp_set_on_cursor_notifications", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnCursorNotifications(IntPtr instance, NewCursorCallback newCursor, FreeCursorCallback freeCursor, SetCursorCallback setCursor, DefaultCursorCallback defaultCursor);

        [DllImport(LibName, EntryPoint = "csharp_set_on_error", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnError(IntPtr instance, ErrorCallback fn);

        [DllImport(LibName, EntryPoint = "csharp_set_on_gateway_authenticate", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnGatewayAuthenticate(IntPtr instance, AuthenticateCallback fn);

        [DllImport(LibName, EntryPoint = "csharp_valsalin_set_on_region_updated", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnRegionUpdated(IntPtr instance, RegionUpdatedCallback callback);

        [DllImport(LibName, EntryPoint = "csharp_valsalin_set_on_desktop_size_changed", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnDesktopSizeChanged(IntPtr instance, DesktopSizeChangedCallback callback);

        [DllImport(LibName, EntryPoint = "csharp_set_on_verify_certificate", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnVerifyCertificate(IntPtr instance, VerifyCertificateCallback fn);

        [DllImport(LibName, EntryPoint = "csharp_set_on_verify_x509_certificate", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnVerifyX509Certificate(IntPtr instance, VerifyX509CertificateCallback fn);

        [DllImport(LibName, EntryPoint = "csharp_valsalin_set_data_directory", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetPaths(IntPtr instance, string home);

        [DllImport(LibName, EntryPoint = "csharp_valsalin_set_performance_flags", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetPerformanceFlags(IntPtr instance, bool disableWallpaper, bool allowFontSmoothing, bool allowDesktopComposition, bool bitmapCacheEnabled, bool disableFullWindowDrag, bool disableMenuAnims, bool disableThemes);

        [DllImport(LibName, EntryPoint = "csharp_valsalin_set_redirect_all_drives", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetRedirectAllDrives(IntPtr instance, bool redirect);

        [DllImport(LibName, EntryPoint = "csharp_valsalin_set_redirect_audio", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetRedirectAudio(IntPtr instance, int redirectAudio, bool redirectCapture);

        [DllImport(LibName, EntryPoint = "csharp_valsalin_set_redirect_clipboard", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetRedirectClipboard(IntPtr instance, bool redirectClipboard);

        [DllImport(LibName, EntryPoint = "csharp_valsalin_set_redirect_home_drive", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetRedirectHomeDrive(IntPtr instance, bool redirect);

        [DllImport(LibName, EntryPoint = "csharp_valsalin_set_scale_factor", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetScaleFactor(IntPtr instance, uint desktopScaleFactor, uint deviceScaleFactor);

        [DllImport(LibName, EntryPoint = "csharp_valsalin_set_smart_sizing", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetSmartSizing(IntPtr instance, bool smartSizing);

        [DllImport(LibName, EntryPoint = "csharp_shall_disconnect", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ShallDisconnect(IntPtr instance);

        [DllImport(LibName, EntryPoint = "csharp_valsalin_sync_toggle_keys", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SyncToggleKeys(IntPtr instance);

        [DllImport(LibName, EntryPoint = "csharp_waitforsingleobject", CallingConvention = CallingConvention.Cdecl)]
        public static extern int WaitForSingleObject(IntPtr instance);
    }
}
