// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;

namespace Android.Views
{
    [Register("android/view/View", DoNotGenerateAcw = true)]
    public class View : Java.Lang.Object
    {
        static IntPtr java_class_handle;

        static IntPtr class_ref => JNIEnv.FindClass("android/view/View", ref java_class_handle);

        protected View(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public int ScrollX => JNIEnv.CallIntMethod(Handle, JNIEnv.GetMethodID(class_ref, "getScrollX", "()I"));

        public int ScrollY => JNIEnv.CallIntMethod(Handle, JNIEnv.GetMethodID(class_ref, "getScrollY", "()I"));

        public unsafe virtual bool DispatchTouchEvent(MotionEvent e)
        {
            JValue* args = stackalloc JValue[1];
            args[0] = new JValue(e);
            return JNIEnv.CallBooleanMethod(Handle, JNIEnv.GetMethodID(class_ref, "dispatchTouchEvent", "(Landroid/view/MotionEvent;)Z"), args);
        }

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
        }
    }
}
