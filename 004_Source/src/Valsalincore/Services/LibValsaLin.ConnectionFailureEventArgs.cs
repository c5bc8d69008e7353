using System;
using Android.Runtime;

namespace Com.Valsalin.Valsalincore.Services
{
    public partial class LibValsaLin
    {
        public partial class ConnectionFailureEventArgs : EventArgs
        {
            public ConnectionFailureEventArgs(string p0)
            {
                P0 = p0;
            }

            public string P0 { get; }
        }
    }
}
