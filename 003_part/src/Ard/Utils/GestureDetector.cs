using System;
using Android.Runtime;

namespace Net.Daldevel.Ard.Utils
{
    // Binding of the Ard gesture detector; SessionView's gesture listener derives from its nested listener.
    [Register("net/daldevel/ard/utils/GestureDetector", DoNotGenerateAcw = true)]
    public partial class GestureDetector : Java.Lang.Object
    {
        protected GestureDetector(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }
}
