using System;
using Android.Runtime;

namespace Com.Valsalin.Valsalincore.Services
{
    public partial class LibValsaLin
    {
        public partial class VerifiyCertificateEventArgs : EventArgs
        {
            public VerifiyCertificateEventArgs(bool handled, string p0, string p1, string p2, string p3, bool p4)
            {
                Handled = handled;
                P0 = p0;
                P1 = p1;
                P2 = p2;
                P3 = p3;
                P4 = p4;
            }

            public bool Handled { get; set; }

            public string P0 { get; }

            public string P1 { get; }

            public string P2 { get; }

            public string P3 { get; }

            public bool P4 { get; }
        }
    }
}
