using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowCert
    {
        [DllImport("DaldevelWayk", EntryPoint = "NowCert_Get", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Get();

        [DllImport("DaldevelWayk", EntryPoint = "NowCert_VerifyCert", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VerifyCert(IntPtr store, IntPtr cert, string hostname, int port);

        [DllImport("DaldevelWayk", EntryPoint = "NowCert_AddException", CallingConvention = CallingConvention.Cdecl)]
        public static extern int AddException(IntPtr store, IntPtr cert, string hostname, int port);

        [DllImport("DaldevelWayk", EntryPoint = "NowCert_Release", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Release();

        [DllImport("DaldevelWayk", EntryPoint = "NowCert_GetRawData", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetRawData(IntPtr cert, ref IntPtr data);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CRYPTUI_VIEWCERTIFICATE_STRUCT
        {
            public int dwSize;
            public IntPtr hwndParent;
            public int dwFlags;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string szTitle;
            public IntPtr pCertContext;
            public IntPtr rgszPurposes;
            public int cPurposes;
            public IntPtr pCryptProviderData;
            public bool fpCryptProviderDataTrustedUsage;
            public int idxSigner;
            public int idxCert;
            public bool fCounterSigner;
            public int idxCounterSigner;
            public int cStores;
            public IntPtr rghStores;
            public int cPropSheetPages;
            public IntPtr rgPropSheetPages;
            public int nStartPage;
        }

        [DllImport("cryptui.dll", EntryPoint = "CryptUIDlgViewCertificateW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool CryptUIDlgViewCertificate(ref CRYPTUI_VIEWCERTIFICATE_STRUCT pCertViewInfo, ref bool pfPropertiesChanged);
    }
}
