using System;
using Android.Runtime;

namespace Com.Valsalin.Valsalincore.Domain
{
    public partial class BookmarkBase
    {
        // The remote screen of a bookmark: size and colour depth.
        [Register("com/valsalin/valsalincore/domain/BookmarkBase$ScreenSettings", DoNotGenerateAcw = true)]
        public partial class ScreenSettings : global::Java.Lang.Object, global::Android.OS.IParcelable
        {
            internal static IntPtr java_class_handle;
            internal static IntPtr class_ref => JNIEnv.FindClass("com/valsalin/valsalincore/domain/BookmarkBase$ScreenSettings", ref java_class_handle);

            protected override IntPtr ThresholdClass => class_ref;

            protected override Type ThresholdType => typeof(ScreenSettings);

            protected ScreenSettings(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            [Register(".ctor", "()V", "")]
            public ScreenSettings()
                : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
            {
                SetHandle(JNIEnv.StartCreateInstance(GetType(), "()V"), JniHandleOwnership.TransferLocalRef);
                JNIEnv.FinishCreateInstance(Handle, "()V");
            }

            public virtual int Width
            {
                [Register("getWidth", "()I", "")]
                get => GetInt("getWidth");
                [Register("setWidth", "(I)V", "")]
                set => SetInt("setWidth", value);
            }

            public virtual int Height
            {
                [Register("getHeight", "()I", "")]
                get => GetInt("getHeight");
                [Register("setHeight", "(I)V", "")]
                set => SetInt("setHeight", value);
            }

            public virtual int Colors
            {
                [Register("getColors", "()I", "")]
                get => GetInt("getColors");
                [Register("setColors", "(I)V", "")]
                set => SetInt("setColors", value);
            }

            [Register("describeContents", "()I", "")]
            public virtual int DescribeContents() => GetInt("describeContents");

            [Register("writeToParcel", "(Landroid/os/Parcel;I)V", "")]
            public virtual unsafe void WriteToParcel(global::Android.OS.Parcel p0, [GeneratedEnum] global::Android.OS.ParcelableWriteFlags p1)
            {
                JValue* __args = stackalloc JValue[2];
                __args[0] = new JValue(p0);
                __args[1] = new JValue((int)p1);
                JNIEnv.CallVoidMethod(Handle, JNIEnv.GetMethodID(class_ref, "writeToParcel", "(Landroid/os/Parcel;I)V"), __args);
            }

            int GetInt(string getter) => JNIEnv.CallIntMethod(Handle, JNIEnv.GetMethodID(class_ref, getter, "()I"));

            unsafe void SetInt(string setter, int value)
            {
                JValue* __args = stackalloc JValue[1];
                __args[0] = new JValue(value);
                JNIEnv.CallVoidMethod(Handle, JNIEnv.GetMethodID(class_ref, setter, "(I)V"), __args);
            }
        }
    }
}
