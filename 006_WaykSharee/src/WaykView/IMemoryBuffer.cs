using System;

namespace WaykView
{
    public interface IMemoryBuffer : IDisposable
    {
        IntPtr Handle { get; }

        object Lock { get; }

        int Size { get; }
    }
}
