using System;
using Android.Runtime;

namespace Com.Valsalin.Valsalincore.Services
{
    public partial class LibValsaLin
    {
        public partial class GatewayAuthenticateEventArgs : EventArgs
        {
            public GatewayAuthenticateEventArgs(bool handled, string p0, string p1, string p2)
            {
                Handled = handled;
                P0 = p0;
                P1 = p1;
                P2 = p2;
            }

            public bool Handled { get; set; }

            public string P0 { get; }

            public string P1 { get; }

            public string P2 { get; }
        }
    }
}
