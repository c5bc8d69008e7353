// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using System;
using Android.Runtime;
using Android.Runtime.JavaSide;

namespace Java.Lang
{
    [Register("java/lang/Object", DoNotGenerateAcw = true)]
    public class Object : IJavaObject
    {
        public Object()
        {
            SetHandle(JavaVM.Allocate(JNIEnv.GetJniName(GetType())), JniHandleOwnership.TransferLocalRef);
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            Handle = handle;
            JavaInstance instance = JavaVM.Get(handle);
            if (instance != null && instance.Peer == null)
            {
                instance.Peer = this;
            }
        }

        public IntPtr Handle { get; private set; }

        protected virtual IntPtr ThresholdClass => JNIEnv.FindClass("java/lang/Object");

        protected virtual Type ThresholdType => typeof(Object);

        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            Handle = value;
            JavaInstance instance = JavaVM.Get(value);
            if (instance != null)
            {
                instance.Peer = this;
            }
        }

        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
        {
            return (T)JavaVM.PeerOf(JavaVM.Get(handle), typeof(T));
        }

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
        {
            return GetObject<T>(handle, transfer);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
