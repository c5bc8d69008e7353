// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using System;
using Android.Runtime;

namespace Android.Preferences
{
    [Register("android/preference/ListPreference", DoNotGenerateAcw = true)]
    public class ListPreference : Preference
    {
        static IntPtr java_class_handle;

        static IntPtr class_ref => JNIEnv.FindClass("android/preference/ListPreference", ref java_class_handle);

        protected ListPreference(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public unsafe string Value
        {
            get => JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, JNIEnv.GetMethodID(class_ref, "getValue", "()Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef);
            set
            {
                JValue* args = stackalloc JValue[1];
                args[0] = new JValue(JNIEnv.NewString(value));
                JNIEnv.CallVoidMethod(Handle, JNIEnv.GetMethodID(class_ref, "setValue", "(Ljava/lang/String;)V"), args);
            }
        }
    }
}
