using System;
using Android.Runtime;

namespace Com.Valsalin.Valsalincore.Domain
{
    public partial class BookmarkBase
    {
        // Tail of the PerformanceFlags binding: Theming, Wallpaper and the Parcelable members.
        public partial class PerformanceFlags
        {
            public virtual unsafe bool Theming
            {
                [Register("getTheming", "()Z", "GetGetThemingHandler")]
                get
                {
                    if (id_getTheming == IntPtr.Zero)
                        id_getTheming = JNIEnv.GetMethodID(class_ref, "getTheming", "()Z");
                    return JNIEnv.CallBooleanMethod(Handle, id_getTheming);
                }
                [Register("setTheming", "(Z)V", "GetSetTheming_ZHandler")]
                set
                {
                    if (id_setTheming_Z == IntPtr.Zero)
                        id_setTheming_Z = JNIEnv.GetMethodID(class_ref, "setTheming", "(Z)V");
                    JValue* __args = stackalloc JValue[1];
                    __args[0] = new JValue(value);
                    JNIEnv.CallVoidMethod(Handle, id_setTheming_Z, __args);
                }
            }

            public virtual unsafe bool Wallpaper
            {
                [Register("getWallpaper", "()Z", "")]
                get
                {
                    if (id_getWallpaper == IntPtr.Zero)
                        id_getWallpaper = JNIEnv.GetMethodID(class_ref, "getWallpaper", "()Z");
                    return JNIEnv.CallBooleanMethod(Handle, id_getWallpaper);
                }
                [Register("setWallpaper", "(Z)V", "")]
                set
                {
                    if (id_setWallpaper_Z == IntPtr.Zero)
                        id_setWallpaper_Z = JNIEnv.GetMethodID(class_ref, "setWallpaper", "(Z)V");
                    JValue* __args = stackalloc JValue[1];
                    __args[0] = new JValue(value);
                    JNIEnv.CallVoidMethod(Handle, id_setWallpaper_Z, __args);
                }
            }

            [Register("describeContents", "()I", "")]
            public virtual int DescribeContents()
            {
                if (id_describeContents == IntPtr.Zero)
                    id_describeContents = JNIEnv.GetMethodID(class_ref, "describeContents", "()I");
                return JNIEnv.CallIntMethod(Handle, id_describeContents);
            }

            [Register("writeToParcel", "(Landroid/os/Parcel;I)V", "")]
            public virtual unsafe void WriteToParcel(global::Android.OS.Parcel p0, [GeneratedEnum] global::Android.OS.ParcelableWriteFlags p1)
            {
                if (id_writeToParcel_Landroid_os_Parcel_I == IntPtr.Zero)
                    id_writeToParcel_Landroid_os_Parcel_I = JNIEnv.GetMethodID(class_ref, "writeToParcel", "(Landroid/os/Parcel;I)V");
                JValue* __args = stackalloc JValue[2];
                __args[0] = new JValue(p0);
                __args[1] = new JValue((int)p1);
                JNIEnv.CallVoidMethod(Handle, id_writeToParcel_Landroid_os_Parcel_I, __args);
            }
        }
    }
}
