// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using System;
using Android.Runtime;

namespace Android.Preferences
{
    [Register("android/preference/Preference", DoNotGenerateAcw = true)]
    public class Preference : Java.Lang.Object
    {
        static IntPtr java_class_handle;

        static IntPtr class_ref => JNIEnv.FindClass("android/preference/Preference", ref java_class_handle);

        protected Preference(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public unsafe string Key
        {
            get => JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, JNIEnv.GetMethodID(class_ref, "getKey", "()Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef);
            set
            {
                JValue* args = stackalloc JValue[1];
                args[0] = new JValue(JNIEnv.NewString(value));
                JNIEnv.CallVoidMethod(Handle, JNIEnv.GetMethodID(class_ref, "setKey", "(Ljava/lang/String;)V"), args);
            }
        }
    }
}
