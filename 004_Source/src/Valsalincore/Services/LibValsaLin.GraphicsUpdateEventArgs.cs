using System;
using Android.Runtime;

namespace Com.Valsalin.Valsalincore.Services
{
    public partial class LibValsaLin
    {
        public partial class GraphicsUpdateEventArgs : EventArgs
        {
            public GraphicsUpdateEventArgs(int p0, int p1, int p2, int p3)
            {
                P0 = p0;
                P1 = p1;
                P2 = p2;
                P3 = p3;
            }

            public int P0 { get; }

            public int P1 { get; }

            public int P2 { get; }

            public int P3 { get; }
        }
    }
}
