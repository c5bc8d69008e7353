using System;
using Android.Runtime;

namespace Com.Valsalin.Valsalincore.Services
{
    // Binding of the Java front of the RDP core; its nested types carry the core's UI events.
    [Register("com/valsalin/valsalincore/services/LibValsaLin", DoNotGenerateAcw = true)]
    public partial class LibValsaLin : Java.Lang.Object
    {
        protected LibValsaLin(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }
}
