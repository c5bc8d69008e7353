using System;
using Android.Runtime;
using Android.Views;

namespace Net.Daldevel.Ard.Utils
{
    public partial class DoubleGestureDetector
    {
        [Register("net/daldevel/ard/utils/DoubleGestureDetector$OnDoubleGestureListener", "", "")]
        public partial interface IOnDoubleGestureListener : IJavaObject, IDisposable
        {
            [Register("onDoubleTouchDown", "(Landroid/view/MotionEvent;)Z", "")]
            bool OnDoubleTouchDown(MotionEvent p0);

            [Register("onDoubleTouchScroll", "(Landroid/view/MotionEvent;Landroid/view/MotionEvent;)Z", "")]
            bool OnDoubleTouchScroll(MotionEvent p0, MotionEvent p1);

            [Register("onDoubleTouchSingleTap", "(Landroid/view/MotionEvent;)Z", "")]
            bool OnDoubleTouchSingleTap(MotionEvent p0);

            [Register("onDoubleTouchUp", "(Landroid/view/MotionEvent;)Z", "")]
            bool OnDoubleTouchUp(MotionEvent p0);
        }
    }
}
