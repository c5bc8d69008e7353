using System;
using Android.Runtime;

namespace Com.Valsalin.Valsalincore.Services
{
    public partial class LibValsaLin
    {
        public partial class SettingsChangedEventArgs : EventArgs
        {
            public SettingsChangedEventArgs(int p0, int p1, int p2)
            {
                P0 = p0;
                P1 = p1;
                P2 = p2;
            }

            public int P0 { get; }

            public int P1 { get; }

            public int P2 { get; }
        }
    }
}
