using System;
using Android.Runtime;

namespace Com.Valsalin.Valsalincore.Domain
{
    // Head of the BookmarkBase binding: class reference, constructors, CREATOR, connection fields and the method ids.
    public partial class BookmarkBase
    {
        internal static IntPtr java_class_handle;
        internal static IntPtr class_ref => JNIEnv.FindClass("com/valsalin/valsalincore/domain/BookmarkBase", ref java_class_handle);

        protected override IntPtr ThresholdClass => class_ref;

        protected override Type ThresholdType => typeof(BookmarkBase);

        static IntPtr id_ctor;
        static IntPtr CREATOR_jfieldId;
        static IntPtr id_clone;
        static IntPtr id_describeContents;
        static IntPtr id_get;
        static IntPtr id_getAdvancedSettings;
        static IntPtr id_getDebugSettings;
        static IntPtr id_getPerformanceFlags;
        static IntPtr id_getScreenSettings;
        static IntPtr id_readFromSharedPreferences_Landroid_content_SharedPreferences_;
        static IntPtr id_setAdvancedSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_AdvancedSettings_;
        static IntPtr id_setDebugSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_DebugSettings_;
        static IntPtr id_setPerformanceFlags_Lcom_valsalin_valsalincore_domain_BookmarkBase_PerformanceFlags_;
        static IntPtr id_setScreenSettings_Lcom_valsalin_valsalincore_domain_BookmarkBase_ScreenSettings_;
        static IntPtr id_writeToParcel_Landroid_os_Parcel_I;
        static IntPtr id_writeToSharedPreferences_Landroid_content_SharedPreferences_;

        protected BookmarkBase(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        [Register(".ctor", "()V", "")]
        public BookmarkBase()
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            if (GetType() != typeof(BookmarkBase))
            {
                SetHandle(JNIEnv.StartCreateInstance(GetType(), "()V"), JniHandleOwnership.TransferLocalRef);
                JNIEnv.FinishCreateInstance(Handle, "()V");
                return;
            }
            if (id_ctor == IntPtr.Zero)
                id_ctor = JNIEnv.GetMethodID(class_ref, "<init>", "()V");
            SetHandle(JNIEnv.StartCreateInstance(class_ref, id_ctor), JniHandleOwnership.TransferLocalRef);
            JNIEnv.FinishCreateInstance(Handle, class_ref, id_ctor);
        }

        [Register("CREATOR")]
        public static global::Android.OS.IParcelableCreator Creator
        {
            get
            {
                if (CREATOR_jfieldId == IntPtr.Zero)
                    CREATOR_jfieldId = JNIEnv.GetStaticFieldID(class_ref, "CREATOR", "Landroid/os/Parcelable$Creator;");
                return global::Java.Lang.Object.GetObject<global::Android.OS.IParcelableCreator>(JNIEnv.GetStaticObjectField(class_ref, CREATOR_jfieldId), JniHandleOwnership.TransferLocalRef);
            }
        }

        public virtual string Hostname
        {
            [Register("getHostname", "()Ljava/lang/String;", "")]
            get => JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, JNIEnv.GetMethodID(class_ref, "getHostname", "()Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef);
            [Register("setHostname", "(Ljava/lang/String;)V", "")]
            set => SetString("setHostname", value);
        }

        public virtual unsafe int Port
        {
            [Register("getPort", "()I", "")]
            get => JNIEnv.CallIntMethod(Handle, JNIEnv.GetMethodID(class_ref, "getPort", "()I"));
            [Register("setPort", "(I)V", "")]
            set
            {
                JValue* __args = stackalloc JValue[1];
                __args[0] = new JValue(value);
                JNIEnv.CallVoidMethod(Handle, JNIEnv.GetMethodID(class_ref, "setPort", "(I)V"), __args);
            }
        }

        public virtual string Username
        {
            [Register("getUsername", "()Ljava/lang/String;", "")]
            get => JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, JNIEnv.GetMethodID(class_ref, "getUsername", "()Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef);
            [Register("setUsername", "(Ljava/lang/String;)V", "")]
            set => SetString("setUsername", value);
        }

        public virtual string Password
        {
            [Register("getPassword", "()Ljava/lang/String;", "")]
            get => JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, JNIEnv.GetMethodID(class_ref, "getPassword", "()Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef);
            [Register("setPassword", "(Ljava/lang/String;)V", "")]
            set => SetString("setPassword", value);
        }

        unsafe void SetString(string setter, string value)
        {
            IntPtr native_value = JNIEnv.NewString(value);
            try
            {
                JValue* __args = stackalloc JValue[1];
                __args[0] = new JValue(native_value);
                JNIEnv.CallVoidMethod(Handle, JNIEnv.GetMethodID(class_ref, setter, "(Ljava/lang/String;)V"), __args);
            }
            finally
            {
                JNIEnv.DeleteLocalRef(native_value);
            }
        }
    }
}
