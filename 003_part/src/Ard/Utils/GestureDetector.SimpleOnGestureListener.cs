using System;
using Android.Runtime;

namespace Net.Daldevel.Ard.Utils
{
    public partial class GestureDetector
    {
        [Register("net/daldevel/ard/utils/GestureDetector$SimpleOnGestureListener", DoNotGenerateAcw = true)]
        public partial class SimpleOnGestureListener : Java.Lang.Object
        {
            internal static IntPtr java_class_handle;
            internal static IntPtr class_ref => JNIEnv.FindClass("net/daldevel/ard/utils/GestureDetector$SimpleOnGestureListener", ref java_class_handle);

            protected override IntPtr ThresholdClass => class_ref;

            protected override Type ThresholdType => typeof(SimpleOnGestureListener);

            protected SimpleOnGestureListener(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }
        }
    }
}
