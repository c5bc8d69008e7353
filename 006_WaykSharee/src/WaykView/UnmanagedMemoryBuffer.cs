using System;
using System.Runtime.InteropServices;

namespace WaykView
{
    public class UnmanagedMemoryBuffer : IMemoryBuffer
    {
        private UnmanagedMemoryBuffer()
        {
            Lock = new object();
        }

        public IntPtr Handle { get; private set; }

        public object Lock { get; private set; }

        public int Size { get; private set; }

        public static IMemoryBuffer NewInstance(int size)
        {
            if (size <= 0)
                return null;

            var buffer = new UnmanagedMemoryBuffer();
            buffer.Size = size;
            buffer.Handle = Marshal.AllocHGlobal(size);

            if (buffer.Handle == IntPtr.Zero)
                return null;

            return buffer;
        }

        public void Dispose()
        {
            if (Handle == IntPtr.Zero)
                return;

            Marshal.FreeHGlobal(Handle);
            Handle = IntPtr.Zero;
            Size = 0;
        }
    }
}
