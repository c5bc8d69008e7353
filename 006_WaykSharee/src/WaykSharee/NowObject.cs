using System;

namespace WaykSharee
{
    internal abstract class NowObject
    {
        protected NowObject(IntPtr nowPointer)
        {
            NowPointer = nowPointer;
        }

        public IntPtr NowPointer { get; protected set; }
    }
}
