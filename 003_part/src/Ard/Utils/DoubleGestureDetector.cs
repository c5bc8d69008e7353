using System;
using Android.Runtime;

namespace Net.Daldevel.Ard.Utils
{
    // Binding of the Ard two-finger gesture detector; SessionView implements its listener.
    [Register("net/daldevel/ard/utils/DoubleGestureDetector", DoNotGenerateAcw = true)]
    public partial class DoubleGestureDetector : Java.Lang.Object
    {
        protected DoubleGestureDetector(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }
}
