/*
 * Lets managed code read and write the Java objects behind the nested settings classes of
 * BookmarkBase, and lets Java call back into managed overrides. Each accessor or method looks up a
 * JNI method ID once, caches it in a static field, and invokes the Java method on the object's
 * Handle. It makes a virtual call when the object is exactly the bound type and a nonvirtual call
 * on the Java class when it is a managed subclass. In the other direction, each Get...Handler
 * builds and caches a delegate for an n_ callback. That callback finds the managed wrapper for the
 * incoming Java handle and forwards to the virtual member, so a managed override is what Java
 * sees. DebugSettings also creates its Java peer in its constructors and reads the static CREATOR
 * field.
 */
using Android.Runtime;
using Java.Interop;
using System;
namespace Com.Valsalin.Valsalincore.Domain {
	public partial class BookmarkBase : global::Java.Lang.Object, global::Android.OS.IParcelable, global::Java.Lang.ICloneable {
		public partial class AdvancedSettings : global::Java.Lang.Object, global::Android.OS.IParcelable {

#pragma warning disable 0169
			/// <summary>
			/// Entry point Java uses to read Screen3G on the managed side; it returns the managed
			/// property value as a JNI object handle.
			/// </summary>
			static IntPtr n_GetScreen3G (IntPtr jnienv, IntPtr native__this)
			{
				// DoNotTransfer because the handle belongs to the Java caller's frame, so the
				// wrapper lookup must neither take it over nor delete it.
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// ToLocalJniHandle returns a new local reference, which the Java caller receives
				// as the result of getScreen3G.
				return JNIEnv.ToLocalJniHandle (__this.Screen3G);
			}
#pragma warning restore 0169

#pragma warning disable 0169
			/// <summary>
			/// The Register attribute on the setter names this method; the runtime calls it when
			/// binding native methods and needs a delegate whose shape matches the JNI signature
			/// (env, this, object argument).
			/// </summary>
			static Delegate GetSetScreen3G_Lcom_valsalin_valsalincore_domain_BookmarkBase_ScreenSettings_Handler ()
			{
				// The delegate is created once and kept in a static field, so it is not collected
				// while Java still holds the native function pointer built from it.
				if (cb_setScreen3G_Lcom_valsalin_valsalincore_domain_BookmarkBase_ScreenSettings_ == null)
					cb_setScreen3G_Lcom_valsalin_valsalincore_domain_BookmarkBase_ScreenSettings_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetScreen3G_Lcom_valsalin_valsalincore_domain_BookmarkBase_ScreenSettings_);
				return cb_setScreen3G_Lcom_valsalin_valsalincore_domain_BookmarkBase_ScreenSettings_;
			}

			/// <summary>
			/// Java-to-managed setter path: both incoming handles are borrowed from the caller. The
			/// argument is mapped to a managed ScreenSettings, then the virtual setter runs so that
			/// any managed override applies.
			/// </summary>
			static void n_SetScreen3G_Lcom_valsalin_valsalincore_domain_BookmarkBase_ScreenSettings_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// This overload needs no jnienv; a zero native_p0 gives null, and the ! only
				// quiets the nullable checker.
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.ScreenSettings p0 = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.ScreenSettings> (native_p0, JniHandleOwnership.DoNotTransfer)!;
				__this.Screen3G = p0;
			}
#pragma warning restore 0169

			/// <summary>
			/// The Java object is the only store for this value; nothing is cached on the managed
			/// side, so every get and set is a JNI call.
			/// </summary>
			public unsafe virtual global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.ScreenSettings? Screen3G {
				// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase.AdvancedSettings']/method[@name='getScreen3G' and count(parameter)=0]"
				[Register ("getScreen3G", "()Lcom/valsalin/valsalincore/domain/BookmarkBase$ScreenSettings;", "GetGetScreen3GHandler")]
				get {
					// Method IDs are looked up on first use and cached; IntPtr.Zero means not yet
					// looked up. Two threads racing here both look up the same ID, so the race is
					// harmless.
					if (id_getScreen3G == IntPtr.Zero)
						id_getScreen3G = JNIEnv.GetMethodID (class_ref, "getScreen3G", "()Lcom/valsalin/valsalincore/domain/BookmarkBase$ScreenSettings;");
					// When the object is exactly AdvancedSettings, a virtual call lets Java
					// dispatch normally. For a managed subclass, the Java peer's override would
					// route straight back into the managed override, so the else branch calls
					// AdvancedSettings' own Java method nonvirtually instead of recursing. Its
					// method ID is looked up on every call, not cached.
					if (GetType () == ThresholdType)
						return global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.ScreenSettings> (JNIEnv.CallObjectMethod (Handle, id_getScreen3G), JniHandleOwnership.TransferLocalRef)!;
					else
						return global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.ScreenSettings> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getScreen3G", "()Lcom/valsalin/valsalincore/domain/BookmarkBase$ScreenSettings;")), JniHandleOwnership.TransferLocalRef)!;
				}
				// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase.AdvancedSettings']/method[@name='setScreen3G' and count(parameter)=1 and parameter[1][@type='com.valsalin.valsalincore.domain.BookmarkBase.ScreenSettings']]"
				[Register ("setScreen3G", "(Lcom/valsalin/valsalincore/domain/BookmarkBase$ScreenSettings;)V", "GetSetScreen3G_Lcom_valsalin_valsalincore_domain_BookmarkBase_ScreenSettings_Handler")]
				set {
					if (id_setScreen3G_Lcom_valsalin_valsalincore_domain_BookmarkBase_ScreenSettings_ == IntPtr.Zero)
						id_setScreen3G_Lcom_valsalin_valsalincore_domain_BookmarkBase_ScreenSettings_ = JNIEnv.GetMethodID (class_ref, "setScreen3G", "(Lcom/valsalin/valsalincore/domain/BookmarkBase$ScreenSettings;)V");
					// One JValue on the stack carries the argument; it only has to live for the
					// duration of the call below, so no heap allocation is needed.
					JValue* __args = stackalloc JValue [1];
					// JValue built from a Java object passes that object's Handle; a null value
					// passes a null reference to setScreen3G.
					__args [0] = new JValue (value);
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod (Handle, id_setScreen3G_Lcom_valsalin_valsalincore_domain_BookmarkBase_ScreenSettings_, __args);
					else
						JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setScreen3G", "(Lcom/valsalin/valsalincore/domain/BookmarkBase$ScreenSettings;)V"), __args);
				}
			}

#pragma warning disable 0169
			/// <summary>
			/// Handler for getSecurity; the delegate shape (env, this) returning int matches the
			/// JNI signature ()I.
			/// </summary>
			static Delegate GetGetSecurityHandler ()
			{
				if (cb_getSecurity == null)
					cb_getSecurity = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetSecurity);
				return cb_getSecurity;
			}

			static int n_GetSecurity (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// Reads the virtual Security property, so a managed override supplies the value
				// that Java sees.
				return __this.Security;
			}
#pragma warning restore 0169

#pragma warning disable 0169
			static Delegate GetSetSecurity_IHandler ()
			{
				if (cb_setSecurity_I == null)
					cb_setSecurity_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetSecurity_I);
				return cb_setSecurity_I;
			}

			/// <summary>
			/// The raw int from Java goes into the virtual setter unchanged; no range check happens
			/// on this path.
			/// </summary>
			static void n_SetSecurity_I (IntPtr jnienv, IntPtr native__this, int p0)
			{
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				__this.Security = p0;
			}
#pragma warning restore 0169

			/// <summary>
			/// Security is a plain Java int; each read and write crosses into Java, so a caller
			/// reading it in a loop pays one JNI call per iteration.
			/// </summary>
			public unsafe virtual int Security {
				// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase.AdvancedSettings']/method[@name='getSecurity' and count(parameter)=0]"
				[Register ("getSecurity", "()I", "GetGetSecurityHandler")]
				get {
					if (id_getSecurity == IntPtr.Zero)
						id_getSecurity = JNIEnv.GetMethodID (class_ref, "getSecurity", "()I");
					if (GetType () == ThresholdType)
						return JNIEnv.CallIntMethod (Handle, id_getSecurity);
					else
						return JNIEnv.CallNonvirtualIntMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getSecurity", "()I"));
				}
				// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase.AdvancedSettings']/method[@name='setSecurity' and count(parameter)=1 and parameter[1][@type='int']]"
				[Register ("setSecurity", "(I)V", "GetSetSecurity_IHandler")]
				set {
					if (id_setSecurity_I == IntPtr.Zero)
						id_setSecurity_I = JNIEnv.GetMethodID (class_ref, "setSecurity", "(I)V");
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (value);
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod (Handle, id_setSecurity_I, __args);
					else
						JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setSecurity", "(I)V"), __args);
				}
			}

#pragma warning disable 0169
			static Delegate GetGetWorkDirHandler ()
			{
				if (cb_getWorkDir == null)
					cb_getWorkDir = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetWorkDir);
				return cb_getWorkDir;
			}

			static IntPtr n_GetWorkDir (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// NewString builds a new Java string from the managed value and returns a local
				// reference as the callback's result.
				return JNIEnv.NewString (__this.WorkDir);
			}
#pragma warning restore 0169

#pragma warning disable 0169
			static Delegate GetSetWorkDir_Ljava_lang_String_Handler ()
			{
				if (cb_setWorkDir_Ljava_lang_String_ == null)
					cb_setWorkDir_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetWorkDir_Ljava_lang_String_);
				return cb_setWorkDir_Ljava_lang_String_;
			}

			static void n_SetWorkDir_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// GetString copies the Java characters into a managed string; DoNotTransfer leaves
				// the incoming reference for Java to free.
				string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.WorkDir = p0;
			}
#pragma warning restore 0169

			/// <summary>
			/// WorkDir is copied in both directions: the getter returns a new managed string and
			/// the setter builds a new Java string, so the two sides never share one string object.
			/// </summary>
			public unsafe virtual string? WorkDir {
				// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase.AdvancedSettings']/method[@name='getWorkDir' and count(parameter)=0]"
				[Register ("getWorkDir", "()Ljava/lang/String;", "GetGetWorkDirHandler")]
				get {
					if (id_getWorkDir == IntPtr.Zero)
						id_getWorkDir = JNIEnv.GetMethodID (class_ref, "getWorkDir", "()Ljava/lang/String;");
					// GetString with TransferLocalRef converts the returned Java string and then
					// deletes its local reference.
					if (GetType () == ThresholdType)
						return JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle, id_getWorkDir), JniHandleOwnership.TransferLocalRef);
					else
						return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getWorkDir", "()Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef);
				}
				// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase.AdvancedSettings']/method[@name='setWorkDir' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
				[Register ("setWorkDir", "(Ljava/lang/String;)V", "GetSetWorkDir_Ljava_lang_String_Handler")]
				set {
					if (id_setWorkDir_Ljava_lang_String_ == IntPtr.Zero)
						id_setWorkDir_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "setWorkDir", "(Ljava/lang/String;)V");
					// The Java string is created before the try, so the finally below only runs
					// once there is a reference to delete.
					IntPtr native_value = JNIEnv.NewString (value);
					try {
						JValue* __args = stackalloc JValue [1];
						__args [0] = new JValue (native_value);
						if (GetType () == ThresholdType)
							JNIEnv.CallVoidMethod (Handle, id_setWorkDir_Ljava_lang_String_, __args);
						else
							JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setWorkDir", "(Ljava/lang/String;)V"), __args);
					} finally {
						// Releases the local reference even if the Java call throws. Without this,
						// every set would leave one more reference in the current JNI frame, and
						// that frame holds only a limited number of local references.
						JNIEnv.DeleteLocalRef (native_value);
					}
				}
			}

#pragma warning disable 0169
			static Delegate GetDescribeContentsHandler ()
			{
				if (cb_describeContents == null)
					cb_describeContents = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_DescribeContents);
				return cb_describeContents;
			}

			/// <summary>
			/// Java calls this when describeContents is dispatched to a managed subclass; it
			/// forwards to the virtual managed method.
			/// </summary>
			static int n_DescribeContents (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				return __this.DescribeContents ();
			}
#pragma warning restore 0169

#pragma warning disable 0169
			static Delegate GetWriteToParcel_Landroid_os_Parcel_IHandler ()
			{
				if (cb_writeToParcel_Landroid_os_Parcel_I == null)
					cb_writeToParcel_Landroid_os_Parcel_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, int>) n_WriteToParcel_Landroid_os_Parcel_I);
				return cb_writeToParcel_Landroid_os_Parcel_I;
			}

			/// <summary>
			/// Java's int flags are cast straight to ParcelableWriteFlags, so any bits the enum
			/// does not name pass through unchanged.
			/// </summary>
			static void n_WriteToParcel_Landroid_os_Parcel_I (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int native_p1)
			{
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// A zero Parcel handle yields null here; the ! on the call below only quiets the
				// nullable checker.
				global::Android.OS.Parcel? p0 = global::Java.Lang.Object.GetObject<global::Android.OS.Parcel> (native_p0, JniHandleOwnership.DoNotTransfer);
				global::Android.OS.ParcelableWriteFlags p1 = (global::Android.OS.ParcelableWriteFlags) native_p1;
				__this.WriteToParcel (p0!, p1);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase.AdvancedSettings']/method[@name='describeContents' and count(parameter)=0]"
			[Register ("describeContents", "()I", "GetDescribeContentsHandler")]
			public unsafe virtual int DescribeContents ()
			{
				// Same lazy ID lookup and exact-type versus subclass dispatch as the properties;
				// the result is whatever the Java implementation returns.
				if (id_describeContents == IntPtr.Zero)
					id_describeContents = JNIEnv.GetMethodID (class_ref, "describeContents", "()I");
				if (GetType () == ThresholdType)
					return JNIEnv.CallIntMethod (Handle, id_describeContents);
				else
					return JNIEnv.CallNonvirtualIntMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "describeContents", "()I"));
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase.AdvancedSettings']/method[@name='writeToParcel' and count(parameter)=2 and parameter[1][@type='android.os.Parcel'] and parameter[2][@type='int']]"
			[Register ("writeToParcel", "(Landroid/os/Parcel;I)V", "GetWriteToParcel_Landroid_os_Parcel_IHandler")]
			public unsafe virtual void WriteToParcel (global::Android.OS.Parcel p0, [global::Android.Runtime.GeneratedEnum] global::Android.OS.ParcelableWriteFlags p1)
			{
				if (id_writeToParcel_Landroid_os_Parcel_I == IntPtr.Zero)
					id_writeToParcel_Landroid_os_Parcel_I = JNIEnv.GetMethodID (class_ref, "writeToParcel", "(Landroid/os/Parcel;I)V");
				// Two stack slots hold the parcel reference and the flags, in the order of the
				// Java signature (Parcel, int).
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (p0);
				// The enum is cast to int because the Java method takes a plain int flag word.
				__args [1] = new JValue ((int) p1);
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_writeToParcel_Landroid_os_Parcel_I, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "writeToParcel", "(Landroid/os/Parcel;I)V"), __args);
			}

		}

		[global::Android.Runtime.Register ("com/valsalin/valsalincore/domain/BookmarkBase$DebugSettings", DoNotGenerateAcw=true)]
		public partial class DebugSettings : global::Java.Lang.Object, global::Android.OS.IParcelable {

			/// <summary>
			/// Cached JNI field ID for the static CREATOR field; it stays zero until Creator is
			/// first read.
			/// </summary>
			static IntPtr CREATOR_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase.DebugSettings']/field[@name='CREATOR']"
			[Register ("CREATOR")]
			public static global::Android.OS.IParcelableCreator? Creator {
				get {
					if (CREATOR_jfieldId == IntPtr.Zero)
						CREATOR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CREATOR", "Landroid/os/Parcelable$Creator;");
					// Each read fetches the field again; TransferLocalRef hands the returned local
					// reference over to the wrapper lookup, and a null field yields null.
					return global::Java.Lang.Object.GetObject<global::Android.OS.IParcelableCreator> (JNIEnv.GetStaticObjectField (class_ref, CREATOR_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Holds the Java class reference once FindClass has resolved it.
			/// </summary>
			internal static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					// With a ref field, FindClass looks the class up only while java_class_handle
					// is still zero, and stores the result there for later calls.
					return JNIEnv.FindClass ("com/valsalin/valsalincore/domain/BookmarkBase$DebugSettings", ref java_class_handle);
				}
			}

			/// <summary>
			/// The dispatch checks use these two values: the Java class for nonvirtual calls, and
			/// the managed type that counts as not subclassed.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (DebugSettings); }
			}

			/// <summary>
			/// Used by the runtime to wrap an existing Java object; transfer states whether this
			/// wrapper takes ownership of the given reference.
			/// </summary>
			protected DebugSettings (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			static IntPtr id_ctor_Landroid_os_Parcel_;
			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase.DebugSettings']/constructor[@name='BookmarkBase.DebugSettings' and count(parameter)=1 and parameter[1][@type='android.os.Parcel']]"
			[Register (".ctor", "(Landroid/os/Parcel;)V", "")]
			public unsafe DebugSettings (global::Android.OS.Parcel p0)
				: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// A nonzero Handle means the Java object already exists and this constructor only
				// attaches the managed peer, so no second Java object is created.
				if (Handle != IntPtr.Zero)
					return;

				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				// For a managed subclass, the Java type to create is the one registered for
				// GetType(), so the instance gets the subclass's Java peer rather than a plain
				// DebugSettings.
				if (GetType () != typeof (DebugSettings)) {
					// Creation happens in two steps. StartCreateInstance allocates the Java object
					// and SetHandle binds it here; only then does FinishCreateInstance run the
					// Java constructor. Any call that constructor makes back into managed code can
					// therefore already find this instance.
					SetHandle (
							global::Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "(Landroid/os/Parcel;)V", __args),
							JniHandleOwnership.TransferLocalRef);
					global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "(Landroid/os/Parcel;)V", __args);
					return;
				}

				// The constructor ID for (Parcel) is cached like the method IDs; this path runs
				// only for the exact DebugSettings type.
				if (id_ctor_Landroid_os_Parcel_ == IntPtr.Zero)
					id_ctor_Landroid_os_Parcel_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/os/Parcel;)V");
				SetHandle (
						global::Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor_Landroid_os_Parcel_, __args),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Landroid_os_Parcel_, __args);
			}

			static IntPtr id_ctor;
			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase.DebugSettings']/constructor[@name='BookmarkBase.DebugSettings' and count(parameter)=0]"
			[Register (".ctor", "()V", "")]
			public DebugSettings ()
				: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// Same steps as the parcel constructor, with the no-argument signature ()V and no
				// argument buffer.
				if (Handle != IntPtr.Zero)
					return;

				// A managed subclass again gets its own registered Java type, created through the
				// same two-step start and finish.
				if (GetType () != typeof (DebugSettings)) {
					SetHandle (
							global::Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "()V"),
							JniHandleOwnership.TransferLocalRef);
					global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "()V");
					return;
				}

				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				SetHandle (
						global::Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
			}

			/// <summary>
			/// Delegate slot for the getAsyncChannel callback; it is static so the delegate
			/// outlives every native call made through it.
			/// </summary>
			static Delegate? cb_getAsyncChannel;
#pragma warning disable 0169
			static Delegate GetGetAsyncChannelHandler ()
			{
				if (cb_getAsyncChannel == null)
					cb_getAsyncChannel = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_GetAsyncChannel);
				return cb_getAsyncChannel;
			}

			static bool n_GetAsyncChannel (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.DebugSettings __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.DebugSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// Forwards to the virtual AsyncChannel property, so a managed override decides
				// what Java reads.
				return __this.AsyncChannel;
			}
#pragma warning restore 0169

			static Delegate? cb_setAsyncChannel_Z;
#pragma warning disable 0169
			static Delegate GetSetAsyncChannel_ZHandler ()
			{
				if (cb_setAsyncChannel_Z == null)
					cb_setAsyncChannel_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetAsyncChannel_Z);
				return cb_setAsyncChannel_Z;
			}

			/// <summary>
			/// The JNI boolean arrives as a managed bool and is stored through the virtual setter.
			/// </summary>
			static void n_SetAsyncChannel_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.DebugSettings __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.DebugSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				__this.AsyncChannel = p0;
			}
#pragma warning restore 0169

			/// <summary>
			/// Method IDs for the AsyncChannel getter and setter, zero until each is first used.
			/// </summary>
			static IntPtr id_getAsyncChannel;
			static IntPtr id_setAsyncChannel_Z;
			/// <summary>
			/// AsyncChannel and the AsyncInput and AsyncTransport properties below share one shape:
			/// a Java boolean getter and setter with cached IDs, plus n_ callbacks for managed
			/// overrides.
			/// </summary>
			public unsafe virtual bool AsyncChannel {
				// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase.DebugSettings']/method[@name='getAsyncChannel' and count(parameter)=0]"
				[Register ("getAsyncChannel", "()Z", "GetGetAsyncChannelHandler")]
				get {
					if (id_getAsyncChannel == IntPtr.Zero)
						id_getAsyncChannel = JNIEnv.GetMethodID (class_ref, "getAsyncChannel", "()Z");
					// CallBooleanMethod returns the Java boolean as a managed bool.
					if (GetType () == ThresholdType)
						return JNIEnv.CallBooleanMethod (Handle, id_getAsyncChannel);
					else
						return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getAsyncChannel", "()Z"));
				}
				// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase.DebugSettings']/method[@name='setAsyncChannel' and count(parameter)=1 and parameter[1][@type='boolean']]"
				[Register ("setAsyncChannel", "(Z)V", "GetSetAsyncChannel_ZHandler")]
				set {
					if (id_setAsyncChannel_Z == IntPtr.Zero)
						id_setAsyncChannel_Z = JNIEnv.GetMethodID (class_ref, "setAsyncChannel", "(Z)V");
					JValue* __args = stackalloc JValue [1];
					// JValue built from a bool stores the flag as a JNI boolean for the (Z)V
					// setter.
					__args [0] = new JValue (value);
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod (Handle, id_setAsyncChannel_Z, __args);
					else
						JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setAsyncChannel", "(Z)V"), __args);
				}
			}

			/// <summary>
			/// Delegate slot for the getAsyncInput callback, filled on first request by the handler
			/// below.
			/// </summary>
			static Delegate? cb_getAsyncInput;
#pragma warning disable 0169
			static Delegate GetGetAsyncInputHandler ()
			{
				if (cb_getAsyncInput == null)
					cb_getAsyncInput = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_GetAsyncInput);
				return cb_getAsyncInput;
			}

			static bool n_GetAsyncInput (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.DebugSettings __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.DebugSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// Reads the virtual AsyncInput property on behalf of a Java caller.
				return __this.AsyncInput;
			}
#pragma warning restore 0169

			static Delegate? cb_setAsyncInput_Z;
#pragma warning disable 0169
			static Delegate GetSetAsyncInput_ZHandler ()
			{
				if (cb_setAsyncInput_Z == null)
					cb_setAsyncInput_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetAsyncInput_Z);
				return cb_setAsyncInput_Z;
			}

			static void n_SetAsyncInput_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.DebugSettings __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.DebugSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// Stores the incoming Java boolean through the virtual AsyncInput setter.
				__this.AsyncInput = p0;
			}
#pragma warning restore 0169

			static IntPtr id_getAsyncInput;
			static IntPtr id_setAsyncInput_Z;
			/// <summary>
			/// No value is cached on the managed side, so a change made in Java is visible on the
			/// next read.
			/// </summary>
			public unsafe virtual bool AsyncInput {
				// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase.DebugSettings']/method[@name='getAsyncInput' and count(parameter)=0]"
				[Register ("getAsyncInput", "()Z", "GetGetAsyncInputHandler")]
				get {
					if (id_getAsyncInput == IntPtr.Zero)
						id_getAsyncInput = JNIEnv.GetMethodID (class_ref, "getAsyncInput", "()Z");
					if (GetType () == ThresholdType)
						return JNIEnv.CallBooleanMethod (Handle, id_getAsyncInput);
					else
						return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getAsyncInput", "()Z"));
				}
				// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase.DebugSettings']/method[@name='setAsyncInput' and count(parameter)=1 and parameter[1][@type='boolean']]"
				[Register ("setAsyncInput", "(Z)V", "GetSetAsyncInput_ZHandler")]
				set {
					if (id_setAsyncInput_Z == IntPtr.Zero)
						id_setAsyncInput_Z = JNIEnv.GetMethodID (class_ref, "setAsyncInput", "(Z)V");
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (value);
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod (Handle, id_setAsyncInput_Z, __args);
					else
						JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setAsyncInput", "(Z)V"), __args);
				}
			}

			/// <summary>
			/// Delegate slot for the getAsyncTransport callback; null until the handler first
			/// builds it.
			/// </summary>
			static Delegate? cb_getAsyncTransport;
#pragma warning disable 0169
			static Delegate GetGetAsyncTransportHandler ()
			{
				if (cb_getAsyncTransport == null)
					cb_getAsyncTransport = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_GetAsyncTransport);
				return cb_getAsyncTransport;
			}

			static bool n_GetAsyncTransport (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.DebugSettings __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.DebugSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// Reads the virtual AsyncTransport property on behalf of a Java caller.
				return __this.AsyncTransport;
			}
#pragma warning restore 0169

			static Delegate? cb_setAsyncTransport_Z;
#pragma warning disable 0169
			static Delegate GetSetAsyncTransport_ZHandler ()
			{
				if (cb_setAsyncTransport_Z == null)
					cb_setAsyncTransport_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetAsyncTransport_Z);
				return cb_setAsyncTransport_Z;
			}

			static void n_SetAsyncTransport_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.DebugSettings __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.DebugSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// Stores the incoming Java boolean through the virtual AsyncTransport setter.
				__this.AsyncTransport = p0;
			}
#pragma warning restore 0169

			static IntPtr id_getAsyncTransport;
			static IntPtr id_setAsyncTransport_Z;
			/// <summary>
			/// Each access resolves or reuses its own cached ID; the getter and the setter never
			/// share one.
			/// </summary>
			public unsafe virtual bool AsyncTransport {
				// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase.DebugSettings']/method[@name='getAsyncTransport' and count(parameter)=0]"
				[Register ("getAsyncTransport", "()Z", "GetGetAsyncTransportHandler")]
				get {
					if (id_getAsyncTransport == IntPtr.Zero)
						id_getAsyncTransport = JNIEnv.GetMethodID (class_ref, "getAsyncTransport", "()Z");
					if (GetType () == ThresholdType)
						return JNIEnv.CallBooleanMethod (Handle, id_getAsyncTransport);
					else
						return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getAsyncTransport", "()Z"));
				}
				// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase.DebugSettings']/method[@name='setAsyncTransport' and count(parameter)=1 and parameter[1][@type='boolean']]"
				[Register ("setAsyncTransport", "(Z)V", "GetSetAsyncTransport_ZHandler")]
				set {
					if (id_setAsyncTransport_Z == IntPtr.Zero)
						id_setAsyncTransport_Z = JNIEnv.GetMethodID (class_ref, "setAsyncTransport", "(Z)V");
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (value);
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod (Handle, id_setAsyncTransport_Z, __args);
					else
						JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setAsyncTransport", "(Z)V"), __args);
				}
			}

			/// <summary>
			/// Delegate slot for the getAsyncUpdate callback, created on first request by the
			/// handler below.
			/// </summary>
			static Delegate? cb_getAsyncUpdate;
#pragma warning disable 0169
			static Delegate GetGetAsyncUpdateHandler ()
			{
				if (cb_getAsyncUpdate == null)
					cb_getAsyncUpdate = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_GetAsyncUpdate);
				return cb_getAsyncUpdate;
			}

			static bool n_GetAsyncUpdate (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.DebugSettings __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.DebugSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// Returns the managed AsyncUpdate value to the Java caller as a JNI boolean.
				return __this.AsyncUpdate;
			}
#pragma warning restore 0169

			static Delegate? cb_setAsyncUpdate_Z;
#pragma warning disable 0169
			static Delegate GetSetAsyncUpdate_ZHandler ()
			{
				if (cb_setAsyncUpdate_Z == null)
					cb_setAsyncUpdate_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetAsyncUpdate_Z);
				return cb_setAsyncUpdate_Z;
			}

			static void n_SetAsyncUpdate_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.DebugSettings __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.DebugSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// Stores the incoming Java boolean through the managed AsyncUpdate setter.
				__this.AsyncUpdate = p0;
			}
#pragma warning restore 0169

			/// <summary>
			/// Method-ID slots for the AsyncUpdate getter and setter, zero until looked up.
			/// </summary>
			static IntPtr id_getAsyncUpdate;
			static IntPtr id_setAsyncUpdate_Z;

			/// <summary>
			/// Delegate and method-ID slots for the DebugLevel accessors; null and zero mean not
			/// yet created or looked up.
			/// </summary>
			static Delegate? cb_getDebugLevel;
			static Delegate? cb_setDebugLevel_I;
			static IntPtr id_getDebugLevel;
			static IntPtr id_setDebugLevel_I;

			/// <summary>
			/// Static slots belong to each nested class, so DebugSettings keeps its own
			/// describeContents delegate and ID, looked up against its own class_ref.
			/// </summary>
			static Delegate? cb_describeContents;
			static IntPtr id_describeContents;

			/// <summary>
			/// Slots for writeToParcel, whose JNI signature (Landroid/os/Parcel;I)V takes the
			/// parcel and an int flag word.
			/// </summary>
			static Delegate? cb_writeToParcel_Landroid_os_Parcel_I;
			static IntPtr id_writeToParcel_Landroid_os_Parcel_I;

		}
	}
}
