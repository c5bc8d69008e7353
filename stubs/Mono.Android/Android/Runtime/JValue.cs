// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using System;
using System.Runtime.InteropServices;

namespace Android.Runtime
{
    [StructLayout(LayoutKind.Explicit)]
    public struct JValue
    {
        [FieldOffset(0)] internal byte z;
        [FieldOffset(0)] internal int i;
        [FieldOffset(0)] internal long j;
        [FieldOffset(0)] internal float f;
        [FieldOffset(0)] internal double d;
        [FieldOffset(0)] internal IntPtr l;

        public JValue(bool value) : this() { z = value ? (byte)1 : (byte)0; }

        public JValue(int value) : this() { i = value; }

        public JValue(long value) : this() { j = value; }

        public JValue(float value) : this() { f = value; }

        public JValue(double value) : this() { d = value; }

        public JValue(IntPtr value) : this() { l = value; }

        public JValue(IJavaObject value) : this() { l = value == null ? IntPtr.Zero : value.Handle; }
    }
}
