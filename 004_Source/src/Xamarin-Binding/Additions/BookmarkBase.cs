/*
 * Managed wrappers let C# code on Android read and write two parcelable Java objects nested in a
 * Java bookmark class: a debug-settings object and a performance-flags object. Each property
 * accessor forwards through JNI. It resolves the Java method ID once and caches it, then calls it
 * virtually when the instance is exactly the bound type, or non-virtually on the bound Java class
 * when the instance is a managed subclass. Calls in the other direction, from Java, enter through
 * static n_ methods: each Get…Handler builds and caches a connector delegate, and the n_ method
 * finds the managed peer and forwards to its virtual member, so C# overrides take effect.
 * Constructors create the Java object and attach its handle, and Creator reads the Java CREATOR
 * field that Android uses to rebuild instances from a Parcel.
 */
using Android.OS;
using Android.Runtime;
using System;

namespace Com.Valsalin.Valsalincore.Domain
{
    // Metadata.xml XPath class reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase']"
    public partial class BookmarkBase : global::Java.Lang.Object, global::Android.OS.IParcelable
    {
        // Metadata.xml XPath class reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase']/class[@name='DebugSettings']"
        public partial class DebugSettings : global::Java.Lang.Object, global::Android.OS.IParcelable
        {
            // Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase']/class[@name='DebugSettings']/method[@name='getAsyncUpdate' and count(parameter)=0]"
            public virtual unsafe bool AsyncUpdate {
                // The Register attribute binds this getter to the Java method getAsyncUpdate with
                // JNI signature ()Z, meaning no arguments and a boolean result. It also names the
                // connector Java asks for when a managed subclass overrides the property.
                [Register ("getAsyncUpdate", "()Z", "GetGetAsyncUpdateHandler")]
                get {
                    // The method ID is resolved once and kept in a static field, with IntPtr.Zero
                    // meaning not yet looked up. The first call on any instance pays for
                    // GetMethodID, and every later call reuses the ID.
                    if (id_getAsyncUpdate == IntPtr.Zero)
                        id_getAsyncUpdate = JNIEnv.GetMethodID (class_ref, "getAsyncUpdate", "()Z");
                    // When the runtime type is exactly the bound type, a normal virtual JNI call
                    // is made, so any Java-side override of getAsyncUpdate runs.
                    if (GetType () == ThresholdType)
                        return JNIEnv.CallBooleanMethod (Handle, id_getAsyncUpdate);
                    // For a managed subclass the call is non-virtual against ThresholdClass. A
                    // virtual call would reach the subclass's Java override, which calls back into
                    // the managed override, so a base call from there would loop. On this path the
                    // ID is looked up on every call rather than cached.
                    return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getAsyncUpdate", "()Z"));
                }
                [Register ("setAsyncUpdate", "(Z)V", "GetSetAsyncUpdate_ZHandler")]
                set {
                    if (id_setAsyncUpdate_Z == IntPtr.Zero)
                        id_setAsyncUpdate_Z = JNIEnv.GetMethodID (class_ref, "setAsyncUpdate", "(Z)V");
                    // The single boolean argument goes into a stack-allocated JValue array that
                    // lives only for this call and needs no freeing.
                    JValue* __args = stackalloc JValue [1];
                    __args [0] = new JValue (value);
                    // The setter uses the same split as the getter: a virtual call for the exact
                    // bound type, and a non-virtual call on ThresholdClass otherwise.
                    if (GetType () == ThresholdType) {
                        JNIEnv.CallVoidMethod (Handle, id_setAsyncUpdate_Z, __args);
                        return;
                    }
                    JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setAsyncUpdate", "(Z)V"), __args);
                }
            }

            /// <summary>
            /// Returns the connector for getDebugLevel, creating the wrapped delegate on first
            /// request and caching it in cb_getDebugLevel. Every later request gets that same
            /// delegate.
            /// </summary>
            static Delegate GetGetDebugLevelHandler ()
            {
                if (cb_getDebugLevel == null)
                    cb_getDebugLevel = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetDebugLevel);
                return cb_getDebugLevel;
            }

            /// <summary>
            /// Java calls this when its getDebugLevel is routed to managed code. jnienv is the JNI
            /// environment pointer and native__this is the Java instance handle.
            /// </summary>
            static int n_GetDebugLevel (IntPtr jnienv, IntPtr native__this)
            {
                // GetObject finds or creates the managed peer for the Java reference.
                // DoNotTransfer leaves ownership of the incoming reference with the caller, so
                // nothing is released here.
                var __this = global::Java.Lang.Object.GetObject<BookmarkBase.DebugSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                // Reading through the virtual DebugLevel property means a C# override supplies the
                // value returned to Java.
                return __this.DebugLevel;
            }

            /// <summary>
            /// Returns the cached connector for setDebugLevel, built on first use from
            /// n_SetDebugLevel_I with the Action&lt;IntPtr, IntPtr, int&gt; shape.
            /// </summary>
            static Delegate GetSetDebugLevel_IHandler ()
            {
                if (cb_setDebugLevel_I == null)
                    cb_setDebugLevel_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetDebugLevel_I);
                return cb_setDebugLevel_I;
            }

            /// <summary>
            /// This is the setter's counterpart: the int p0 from Java is assigned through the
            /// managed peer's virtual DebugLevel property.
            /// </summary>
            static void n_SetDebugLevel_I (IntPtr jnienv, IntPtr native__this, int p0)
            {
                var __this = global::Java.Lang.Object.GetObject<BookmarkBase.DebugSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                __this.DebugLevel = p0;
            }

            // Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase']/class[@name='DebugSettings']/method[@name='getDebugLevel' and count(parameter)=0]"
            public virtual unsafe int DebugLevel {
                [Register ("getDebugLevel", "()I", "GetGetDebugLevelHandler")]
                get {
                    // The ID is cached on first use, just as for AsyncUpdate.
                    if (id_getDebugLevel == IntPtr.Zero)
                        id_getDebugLevel = JNIEnv.GetMethodID (class_ref, "getDebugLevel", "()I");
                    if (GetType () == ThresholdType)
                        return JNIEnv.CallIntMethod (Handle, id_getDebugLevel);
                    // A managed subclass reaches the Java base implementation non-virtually to
                    // avoid calling back into its own override.
                    return JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getDebugLevel", "()I"));
                }
                [Register ("setDebugLevel", "(I)V", "GetSetDebugLevel_IHandler")]
                set {
                    if (id_setDebugLevel_I == IntPtr.Zero)
                        id_setDebugLevel_I = JNIEnv.GetMethodID (class_ref, "setDebugLevel", "(I)V");
                    JValue* __args = stackalloc JValue [1];
                    __args [0] = new JValue (value);
                    if (GetType () == ThresholdType) {
                        JNIEnv.CallVoidMethod (Handle, id_setDebugLevel_I, __args);
                        return;
                    }
                    // The subclass path resolves setDebugLevel on ThresholdClass on every call and
                    // invokes it non-virtually.
                    JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setDebugLevel", "(I)V"), __args);
                }
            }

            /// <summary>
            /// Returns the connector for describeContents, cached in cb_describeContents after the
            /// first call.
            /// </summary>
            static Delegate GetDescribeContentsHandler ()
            {
                if (cb_describeContents == null)
                    cb_describeContents = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_DescribeContents);
                return cb_describeContents;
            }

            /// <summary>
            /// When Java calls describeContents, this returns whatever the peer's virtual
            /// DescribeContents produces, including a C# override's value.
            /// </summary>
            static int n_DescribeContents (IntPtr jnienv, IntPtr native__this)
            {
                var __this = global::Java.Lang.Object.GetObject<BookmarkBase.DebugSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                return __this.DescribeContents ();
            }

            // Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase']/class[@name='DebugSettings']/method[@name='describeContents' and count(parameter)=0]"
            [Register("describeContents", "()I", "GetDescribeContentsHandler")]
            public virtual int DescribeContents ()
            {
                // The describeContents ID is resolved once against class_ref and reused
                // afterwards.
                if (id_describeContents == IntPtr.Zero)
                    id_describeContents = JNIEnv.GetMethodID (class_ref, "describeContents", "()I");
                // A virtual call is used only when the runtime type equals ThresholdType;
                // otherwise the next line calls ThresholdClass's implementation directly.
                if (GetType () == ThresholdType)
                    return JNIEnv.CallIntMethod (Handle, id_describeContents);
                return JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "describeContents", "()I"));
            }

            /// <summary>
            /// Returns the writeToParcel connector. Its delegate shape carries three handles
            /// (environment, this, Parcel) and the int flags.
            /// </summary>
            static Delegate GetWriteToParcel_Landroid_os_Parcel_IHandler ()
            {
                if (cb_writeToParcel_Landroid_os_Parcel_I == null)
                    cb_writeToParcel_Landroid_os_Parcel_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, int>) n_WriteToParcel_Landroid_os_Parcel_I);
                return cb_writeToParcel_Landroid_os_Parcel_I;
            }

            /// <summary>
            /// Java enters here when writeToParcel is routed to managed code. native_p0 is the
            /// Parcel's Java handle and native_p1 holds the raw flag bits.
            /// </summary>
            static void n_WriteToParcel_Landroid_os_Parcel_I (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int native_p1)
            {
                var __this = global::Java.Lang.Object.GetObject<BookmarkBase.DebugSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                // The Parcel handle is wrapped without taking ownership, just like the 'this'
                // handle above it.
                var p0 = global::Java.Lang.Object.GetObject<global::Android.OS.Parcel> (native_p0, JniHandleOwnership.DoNotTransfer);
                // The raw int from Java is cast to ParcelableWriteFlags. A value with no named
                // member keeps its bits, because an enum cast does not check range.
                var p1 = (global::Android.OS.ParcelableWriteFlags) native_p1;
                __this.WriteToParcel (p0, p1);
            }

            // Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase']/class[@name='DebugSettings']/method[@name='writeToParcel' and count(parameter)=2 and parameter[1][@type='android.os.Parcel'] and parameter[2][@type='int']]"
            [Register("writeToParcel", "(Landroid/os/Parcel;I)V", "GetWriteToParcel_Landroid_os_Parcel_IHandler")]
            public virtual unsafe void WriteToParcel (global::Android.OS.Parcel p0, [global::Android.Runtime.GeneratedEnum] global::Android.OS.ParcelableWriteFlags p1)
            {
                // The writeToParcel ID is looked up once with the two-argument signature
                // (Landroid/os/Parcel;I)V.
                if (id_writeToParcel_Landroid_os_Parcel_I == IntPtr.Zero)
                    id_writeToParcel_Landroid_os_Parcel_I = JNIEnv.GetMethodID (class_ref, "writeToParcel", "(Landroid/os/Parcel;I)V");
                // Two JValues are filled in order: the Parcel object reference first, then the
                // flags.
                JValue* __args = stackalloc JValue [2];
                __args [0] = new JValue (p0);
                __args [1] = new JValue ((int) p1);
                if (GetType () == ThresholdType) {
                    JNIEnv.CallVoidMethod (Handle, id_writeToParcel_Landroid_os_Parcel_I, __args);
                    return;
                }
                // For subclasses, the Java base writeToParcel runs non-virtually with the same two
                // arguments.
                JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "writeToParcel", "(Landroid/os/Parcel;I)V"), __args);
            }
        }

        // Metadata.xml XPath class reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase']/class[@name='PerformanceFlags']"
        [global::Android.Runtime.Register("com/valsalin/valsalincore/domain/BookmarkBase$PerformanceFlags", DoNotGenerateAcw = true)]
        public partial class PerformanceFlags : global::Java.Lang.Object, global::Android.OS.IParcelable
        {
            /// <summary>
            /// Holds the cached JNI field ID for the static Java CREATOR field; it stays zero until
            /// Creator is first read.
            /// </summary>
            static IntPtr CREATOR_jfieldId;
            // Metadata.xml XPath field reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase']/class[@name='PerformanceFlags']/field[@name='CREATOR']"
            [Register("CREATOR")]
            public static Android.OS.IParcelableCreator Creator {
                get {
                    // The field ID is resolved once, using the Parcelable.Creator type descriptor.
                    if (CREATOR_jfieldId == IntPtr.Zero)
                        CREATOR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CREATOR", "Landroid/os/Parcelable$Creator;");
                    // Reading the static object field returns a fresh local reference to the Java
                    // creator object.
                    IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, CREATOR_jfieldId);
                    // TransferLocalRef hands that local reference to GetObject, so the caller does
                    // not release it. Each read of Creator goes back to Java rather than caching
                    // the wrapper.
                    return global::Java.Lang.Object.GetObject<Android.OS.IParcelableCreator> (__ret, JniHandleOwnership.TransferLocalRef);
                }
            }


            /// <summary>
            /// Stores the Java class handle that FindClass fills in on the first use of class_ref;
            /// all instances share it.
            /// </summary>
            internal static IntPtr java_class_handle;
            /// <summary>
            /// The 'new' modifier hides the inherited class_ref, so the lookups in this class
            /// resolve against the nested Java class named below.
            /// </summary>
            internal static new IntPtr class_ref {
                get {
                    // FindClass looks the class up by its JNI name the first time and stores the
                    // handle in java_class_handle. Later calls return that stored handle.
                    return JNIEnv.FindClass ("com/valsalin/valsalincore/domain/BookmarkBase$PerformanceFlags", ref java_class_handle);
                }
            }

            /// <summary>
            /// Names the Java class whose implementations the non-virtual calls target when the
            /// instance is a managed subclass.
            /// </summary>
            protected override IntPtr ThresholdClass {
                get { return class_ref; }
            }

            /// <summary>
            /// Every accessor compares GetType() with this value. Equality means the instance is
            /// exactly PerformanceFlags, so a virtual JNI call is safe.
            /// </summary>
            protected override global::System.Type ThresholdType {
                get { return typeof (BookmarkBase.PerformanceFlags); }
            }

            /// <summary>
            /// Wraps an existing Java object handle; transfer tells the base class whether this
            /// wrapper takes over the reference passed in.
            /// </summary>
            protected PerformanceFlags (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {
            }

            /// <summary>
            /// Caches the constructor ID for &lt;init&gt;(Landroid/os/Parcel;)V, resolved only on
            /// the exact-type path.
            /// </summary>
            static IntPtr id_ctor_Landroid_os_Parcel_;
            // Metadata.xml XPath constructor reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase']/class[@name='PerformanceFlags']/constructor[@name='BookmarkBase.PerformanceFlags' and count(parameter)=1 and parameter[1][@type='android.os.Parcel']]"
            [Register (".ctor", "(Landroid/os/Parcel;)V", "")]
            public unsafe PerformanceFlags (global::Android.OS.Parcel p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
            {
                // A non-zero Handle means a Java object is already attached, so the constructor
                // stops rather than building a second one.
                if (Handle != IntPtr.Zero)
                    return;

                // The Parcel argument is packed into a single JValue that both construction paths
                // share.
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (p0);
                // For a managed subclass, the Java object is created from the Java class
                // registered for GetType() instead of class_ref. That lets its Java overrides call
                // back into the subclass.
                if (GetType () != typeof (PerformanceFlags)) {
                    // StartCreateInstance allocates the Java object, and SetHandle adopts the
                    // returned local reference under TransferLocalRef.
                    SetHandle (
                            global::Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "(Landroid/os/Parcel;)V", __args),
                            JniHandleOwnership.TransferLocalRef);
                    // FinishCreateInstance then invokes the Parcel constructor on that handle with
                    // the same arguments.
                    global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "(Landroid/os/Parcel;)V", __args);
                    return;
                }

                // On the exact-type path, the constructor ID is resolved once against class_ref
                // and cached for later instances.
                if (id_ctor_Landroid_os_Parcel_ == IntPtr.Zero)
                    id_ctor_Landroid_os_Parcel_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/os/Parcel;)V");
                // Allocation uses class_ref and the cached ID, and the handle is attached before
                // the constructor runs.
                SetHandle (
                        global::Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor_Landroid_os_Parcel_, __args),
                        JniHandleOwnership.TransferLocalRef);
                // The Java constructor runs against class_ref with the Parcel argument, completing
                // the object whose handle is now in Handle.
                JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Landroid_os_Parcel_, __args);
            }

            /// <summary>
            /// Caches the ID for the no-argument Java constructor &lt;init&gt;()V.
            /// </summary>
            static IntPtr id_ctor;
            // Metadata.xml XPath constructor reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase']/class[@name='PerformanceFlags']/constructor[@name='BookmarkBase.PerformanceFlags' and count(parameter)=0]"
            [Register (".ctor", "()V", "")]
            public PerformanceFlags () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
            {
                // As in the Parcel constructor, an already attached handle means the Java object
                // exists and nothing more is done.
                if (Handle != IntPtr.Zero)
                    return;

                // A subclass gets a Java object of its own registered Java class, built with the
                // ()V constructor.
                if (GetType () != typeof (PerformanceFlags)) {
                    SetHandle (
                            global::Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "()V"),
                            JniHandleOwnership.TransferLocalRef);
                    global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "()V");
                    return;
                }

                // The exact type resolves and caches the no-argument constructor ID on first use.
                if (id_ctor == IntPtr.Zero)
                    id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
                SetHandle (
                        global::Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor),
                        JniHandleOwnership.TransferLocalRef);
                // FinishCreateInstance runs the no-argument constructor on the handle attached by
                // SetHandle just above.
                JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
            }

            /// <summary>
            /// Caches the getDesktopComposition connector delegate, which stays null until Java
            /// first asks for it.
            /// </summary>
            static Delegate cb_getDesktopComposition;
            static Delegate GetGetDesktopCompositionHandler ()
            {
                if (cb_getDesktopComposition == null)
                    cb_getDesktopComposition = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_GetDesktopComposition);
                return cb_getDesktopComposition;
            }

            /// <summary>
            /// Java's getDesktopComposition on a managed subclass lands here and reads the peer's
            /// virtual DesktopComposition property.
            /// </summary>
            static bool n_GetDesktopComposition (IntPtr jnienv, IntPtr native__this)
            {
                var __this = global::Java.Lang.Object.GetObject<BookmarkBase.PerformanceFlags> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                return __this.DesktopComposition;
            }

            /// <summary>
            /// Caches the setDesktopComposition connector, following the same create-once rule.
            /// </summary>
            static Delegate cb_setDesktopComposition_Z;
            static Delegate GetSetDesktopComposition_ZHandler ()
            {
                if (cb_setDesktopComposition_Z == null)
                    cb_setDesktopComposition_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetDesktopComposition_Z);
                return cb_setDesktopComposition_Z;
            }

            /// <summary>
            /// The boolean p0 from Java is written through the virtual DesktopComposition property
            /// of the managed peer.
            /// </summary>
            static void n_SetDesktopComposition_Z (IntPtr jnienv, IntPtr native__this, bool p0)
            {
                var __this = global::Java.Lang.Object.GetObject<BookmarkBase.PerformanceFlags> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                __this.DesktopComposition = p0;
            }

            /// <summary>
            /// The getter and setter need separate IDs because they are different Java methods with
            /// signatures ()Z and (Z)V.
            /// </summary>
            static IntPtr id_getDesktopComposition;
            static IntPtr id_setDesktopComposition_Z;
            // Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase']/class[@name='PerformanceFlags']/method[@name='getDesktopComposition' and count(parameter)=0]"
            public virtual unsafe bool DesktopComposition {
                [Register ("getDesktopComposition", "()Z", "GetGetDesktopCompositionHandler")]
                get {
                    // The getter's ID is looked up once; zero means it has not been resolved yet.
                    if (id_getDesktopComposition == IntPtr.Zero)
                        id_getDesktopComposition = JNIEnv.GetMethodID (class_ref, "getDesktopComposition", "()Z");
                    if (GetType () == ThresholdType)
                        return JNIEnv.CallBooleanMethod (Handle, id_getDesktopComposition);
                    // For subclasses, the Java base getter runs non-virtually so an override that
                    // reads the base value does not recurse.
                    return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getDesktopComposition", "()Z"));
                }
                [Register ("setDesktopComposition", "(Z)V", "GetSetDesktopComposition_ZHandler")]
                set {
                    if (id_setDesktopComposition_Z == IntPtr.Zero)
                        id_setDesktopComposition_Z = JNIEnv.GetMethodID (class_ref, "setDesktopComposition", "(Z)V");
                    // The boolean value travels in one stack-allocated JValue.
                    JValue* __args = stackalloc JValue [1];
                    __args [0] = new JValue (value);
                    if (GetType () == ThresholdType) {
                        JNIEnv.CallVoidMethod (Handle, id_setDesktopComposition_Z, __args);
                        return;
                    }
                    // The subclass path calls ThresholdClass's setDesktopComposition directly.
                    JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setDesktopComposition", "(Z)V"), __args);
                }
            }

            /// <summary>
            /// The FontSmoothing connector delegates are built lazily and then reused, just as for
            /// DesktopComposition.
            /// </summary>
            static Delegate cb_getFontSmoothing;
            static Delegate GetGetFontSmoothingHandler ()
            {
                if (cb_getFontSmoothing == null)
                    cb_getFontSmoothing = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_GetFontSmoothing);
                return cb_getFontSmoothing;
            }

            static bool n_GetFontSmoothing (IntPtr jnienv, IntPtr native__this)
            {
                var __this = global::Java.Lang.Object.GetObject<BookmarkBase.PerformanceFlags> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                // The value returned to Java comes from the possibly overridden FontSmoothing
                // property.
                return __this.FontSmoothing;
            }

            static Delegate cb_setFontSmoothing_Z;
            static Delegate GetSetFontSmoothing_ZHandler ()
            {
                if (cb_setFontSmoothing_Z == null)
                    cb_setFontSmoothing_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetFontSmoothing_Z);
                return cb_setFontSmoothing_Z;
            }

            static void n_SetFontSmoothing_Z (IntPtr jnienv, IntPtr native__this, bool p0)
            {
                var __this = global::Java.Lang.Object.GetObject<BookmarkBase.PerformanceFlags> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                __this.FontSmoothing = p0;
            }

            /// <summary>
            /// Holds the FontSmoothing method IDs, both zero until each accessor is first used.
            /// </summary>
            static IntPtr id_getFontSmoothing;
            static IntPtr id_setFontSmoothing_Z;
            // Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase']/class[@name='PerformanceFlags']/method[@name='getFontSmoothing' and count(parameter)=0]"
            public virtual unsafe bool FontSmoothing {
                [Register ("getFontSmoothing", "()Z", "GetGetFontSmoothingHandler")]
                get {
                    if (id_getFontSmoothing == IntPtr.Zero)
                        id_getFontSmoothing = JNIEnv.GetMethodID (class_ref, "getFontSmoothing", "()Z");
                    // The exact type dispatches virtually; otherwise the next line calls the base
                    // Java getter directly.
                    if (GetType () == ThresholdType)
                        return JNIEnv.CallBooleanMethod (Handle, id_getFontSmoothing);
                    return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getFontSmoothing", "()Z"));
                }
                [Register ("setFontSmoothing", "(Z)V", "GetSetFontSmoothing_ZHandler")]
                set {
                    // The setter's ID is resolved on first assignment and reused afterwards.
                    if (id_setFontSmoothing_Z == IntPtr.Zero)
                        id_setFontSmoothing_Z = JNIEnv.GetMethodID (class_ref, "setFontSmoothing", "(Z)V");
                    JValue* __args = stackalloc JValue [1];
                    __args [0] = new JValue (value);
                    if (GetType () == ThresholdType) {
                        JNIEnv.CallVoidMethod (Handle, id_setFontSmoothing_Z, __args);
                        return;
                    }
                    JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setFontSmoothing", "(Z)V"), __args);
                }
            }

            /// <summary>
            /// Caches the FullWindowDrag getter connector; it is created on the first request from
            /// Java.
            /// </summary>
            static Delegate cb_getFullWindowDrag;
            static Delegate GetGetFullWindowDragHandler ()
            {
                if (cb_getFullWindowDrag == null)
                    cb_getFullWindowDrag = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_GetFullWindowDrag);
                return cb_getFullWindowDrag;
            }

            static bool n_GetFullWindowDrag (IntPtr jnienv, IntPtr native__this)
            {
                var __this = global::Java.Lang.Object.GetObject<BookmarkBase.PerformanceFlags> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                return __this.FullWindowDrag;
            }

            static Delegate cb_setFullWindowDrag_Z;
            static Delegate GetSetFullWindowDrag_ZHandler ()
            {
                if (cb_setFullWindowDrag_Z == null)
                    cb_setFullWindowDrag_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetFullWindowDrag_Z);
                return cb_setFullWindowDrag_Z;
            }

            /// <summary>
            /// The value Java passes in is assigned through the managed peer's virtual
            /// FullWindowDrag setter.
            /// </summary>
            static void n_SetFullWindowDrag_Z (IntPtr jnienv, IntPtr native__this, bool p0)
            {
                var __this = global::Java.Lang.Object.GetObject<BookmarkBase.PerformanceFlags> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                __this.FullWindowDrag = p0;
            }

            static IntPtr id_getFullWindowDrag;
            static IntPtr id_setFullWindowDrag_Z;
            // Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase']/class[@name='PerformanceFlags']/method[@name='getFullWindowDrag' and count(parameter)=0]"
            public virtual unsafe bool FullWindowDrag {
                [Register ("getFullWindowDrag", "()Z", "GetGetFullWindowDragHandler")]
                get {
                    // The getFullWindowDrag ID is cached in id_getFullWindowDrag after the first
                    // lookup.
                    if (id_getFullWindowDrag == IntPtr.Zero)
                        id_getFullWindowDrag = JNIEnv.GetMethodID (class_ref, "getFullWindowDrag", "()Z");
                    if (GetType () == ThresholdType)
                        return JNIEnv.CallBooleanMethod (Handle, id_getFullWindowDrag);
                    return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getFullWindowDrag", "()Z"));
                }
                [Register ("setFullWindowDrag", "(Z)V", "GetSetFullWindowDrag_ZHandler")]
                set {
                    if (id_setFullWindowDrag_Z == IntPtr.Zero)
                        id_setFullWindowDrag_Z = JNIEnv.GetMethodID (class_ref, "setFullWindowDrag", "(Z)V");
                    JValue* __args = stackalloc JValue [1];
                    __args [0] = new JValue (value);
                    if (GetType () == ThresholdType) {
                        JNIEnv.CallVoidMethod (Handle, id_setFullWindowDrag_Z, __args);
                        return;
                    }
                    // The subclass path invokes the Java base setFullWindowDrag non-virtually with
                    // the single JValue.
                    JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setFullWindowDrag", "(Z)V"), __args);
                }
            }

            /// <summary>
            /// The MenuAnimations connectors follow the same lazy, cached pattern as the properties
            /// above.
            /// </summary>
            static Delegate cb_getMenuAnimations;
            static Delegate GetGetMenuAnimationsHandler ()
            {
                if (cb_getMenuAnimations == null)
                    cb_getMenuAnimations = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_GetMenuAnimations);
                return cb_getMenuAnimations;
            }

            static bool n_GetMenuAnimations (IntPtr jnienv, IntPtr native__this)
            {
                var __this = global::Java.Lang.Object.GetObject<BookmarkBase.PerformanceFlags> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                return __this.MenuAnimations;
            }

            static Delegate cb_setMenuAnimations_Z;
            static Delegate GetSetMenuAnimations_ZHandler ()
            {
                if (cb_setMenuAnimations_Z == null)
                    cb_setMenuAnimations_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetMenuAnimations_Z);
                return cb_setMenuAnimations_Z;
            }

            static void n_SetMenuAnimations_Z (IntPtr jnienv, IntPtr native__this, bool p0)
            {
                var __this = global::Java.Lang.Object.GetObject<BookmarkBase.PerformanceFlags> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                // The boolean from Java is assigned through MenuAnimations, so a C# override can
                // react to it.
                __this.MenuAnimations = p0;
            }

            static IntPtr id_getMenuAnimations;
            static IntPtr id_setMenuAnimations_Z;
            // Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase']/class[@name='PerformanceFlags']/method[@name='getMenuAnimations' and count(parameter)=0]"
            public virtual unsafe bool MenuAnimations {
                [Register ("getMenuAnimations", "()Z", "GetGetMenuAnimationsHandler")]
                get {
                    if (id_getMenuAnimations == IntPtr.Zero)
                        id_getMenuAnimations = JNIEnv.GetMethodID (class_ref, "getMenuAnimations", "()Z");
                    // A virtual call is made only for the exact bound type, to avoid recursion
                    // through subclass overrides.
                    if (GetType () == ThresholdType)
                        return JNIEnv.CallBooleanMethod (Handle, id_getMenuAnimations);
                    return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getMenuAnimations", "()Z"));
                }
                [Register ("setMenuAnimations", "(Z)V", "GetSetMenuAnimations_ZHandler")]
                set {
                    if (id_setMenuAnimations_Z == IntPtr.Zero)
                        id_setMenuAnimations_Z = JNIEnv.GetMethodID (class_ref, "setMenuAnimations", "(Z)V");
                    JValue* __args = stackalloc JValue [1];
                    __args [0] = new JValue (value);
                    if (GetType () == ThresholdType) {
                        JNIEnv.CallVoidMethod (Handle, id_setMenuAnimations_Z, __args);
                        return;
                    }
                    JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setMenuAnimations", "(Z)V"), __args);
                }
            }

            /// <summary>
            /// Caches the RemoteFX getter connector, which is null until first requested.
            /// </summary>
            static Delegate cb_getRemoteFX;
            static Delegate GetGetRemoteFXHandler ()
            {
                if (cb_getRemoteFX == null)
                    cb_getRemoteFX = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_GetRemoteFX);
                return cb_getRemoteFX;
            }

            static bool n_GetRemoteFX (IntPtr jnienv, IntPtr native__this)
            {
                var __this = global::Java.Lang.Object.GetObject<BookmarkBase.PerformanceFlags> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                return __this.RemoteFX;
            }

            static Delegate cb_setRemoteFX_Z;
            static Delegate GetSetRemoteFX_ZHandler ()
            {
                if (cb_setRemoteFX_Z == null)
                    cb_setRemoteFX_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetRemoteFX_Z);
                return cb_setRemoteFX_Z;
            }

            static void n_SetRemoteFX_Z (IntPtr jnienv, IntPtr native__this, bool p0)
            {
                var __this = global::Java.Lang.Object.GetObject<BookmarkBase.PerformanceFlags> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                // The Java-side set is forwarded to the virtual RemoteFX property of the managed
                // peer.
                __this.RemoteFX = p0;
            }

            static IntPtr id_getRemoteFX;
            static IntPtr id_setRemoteFX_Z;
            // Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase']/class[@name='PerformanceFlags']/method[@name='getRemoteFX' and count(parameter)=0]"
            public virtual unsafe bool RemoteFX {
                [Register ("getRemoteFX", "()Z", "GetGetRemoteFXHandler")]
                get {
                    if (id_getRemoteFX == IntPtr.Zero)
                        id_getRemoteFX = JNIEnv.GetMethodID (class_ref, "getRemoteFX", "()Z");
                    if (GetType () == ThresholdType)
                        return JNIEnv.CallBooleanMethod (Handle, id_getRemoteFX);
                    return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getRemoteFX", "()Z"));
                }
                [Register ("setRemoteFX", "(Z)V", "GetSetRemoteFX_ZHandler")]
                set {
                    if (id_setRemoteFX_Z == IntPtr.Zero)
                        id_setRemoteFX_Z = JNIEnv.GetMethodID (class_ref, "setRemoteFX", "(Z)V");
                    // The value is packed into one JValue for the (Z)V signature.
                    JValue* __args = stackalloc JValue [1];
                    __args [0] = new JValue (value);
                    if (GetType () == ThresholdType) {
                        JNIEnv.CallVoidMethod (Handle, id_setRemoteFX_Z, __args);
                        return;
                    }
                    // For subclasses, the base Java setRemoteFX is called non-virtually on
                    // ThresholdClass.
                    JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setRemoteFX", "(Z)V"), __args);
                }
            }

            /// <summary>
            /// Caches the Theming getter connector, built once from n_GetTheming.
            /// </summary>
            static Delegate cb_getTheming;
            static Delegate GetGetThemingHandler ()
            {
                if (cb_getTheming == null)
                    cb_getTheming = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_GetTheming);
                return cb_getTheming;
            }

            static bool n_GetTheming (IntPtr jnienv, IntPtr native__this)
            {
                var __this = global::Java.Lang.Object.GetObject<BookmarkBase.PerformanceFlags> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                // Returns the managed peer's Theming value to the calling Java code.
                return __this.Theming;
            }

            static Delegate cb_setTheming_Z;
            static Delegate GetSetTheming_ZHandler ()
            {
                if (cb_setTheming_Z == null)
                    cb_setTheming_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetTheming_Z);
                return cb_setTheming_Z;
            }

            static void n_SetTheming_Z (IntPtr jnienv, IntPtr native__this, bool p0)
            {
                var __this = global::Java.Lang.Object.GetObject<BookmarkBase.PerformanceFlags> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                // The Java-side value is assigned through the managed Theming property.
                __this.Theming = p0;
            }

            /// <summary>
            /// Holds the cached method IDs for Java getTheming and setTheming, zero until resolved.
            /// </summary>
            static IntPtr id_getTheming;
            static IntPtr id_setTheming_Z;

            /// <summary>
            /// Holds the static slots for the Java getWallpaper and setWallpaper IDs and connector
            /// delegates, which start as IntPtr.Zero and null.
            /// </summary>
            static IntPtr id_getWallpaper;
            static IntPtr id_setWallpaper_Z;
            static Delegate cb_getWallpaper;
            static Delegate cb_setWallpaper_Z;

            /// <summary>
            /// Holds the static cache slots for the describeContents connector delegate and method
            /// ID, which start as null and IntPtr.Zero.
            /// </summary>
            static Delegate cb_describeContents;
            static IntPtr id_describeContents;
            /// <summary>
            /// Holds the static cache slots for the writeToParcel connector and method ID, keyed to
            /// the (Landroid/os/Parcel;I)V signature.
            /// </summary>
            static Delegate cb_writeToParcel_Landroid_os_Parcel_I;
            static IntPtr id_writeToParcel_Landroid_os_Parcel_I;
        }
    }
}
