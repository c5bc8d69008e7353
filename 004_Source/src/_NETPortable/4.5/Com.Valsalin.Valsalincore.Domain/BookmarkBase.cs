/*
 * Exposes the Java class BookmarkBase$AdvancedSettings to C# through JNI. Each property getter and
 * setter looks up a Java method ID once, keeps it in a static field, and then calls the Java
 * method on the wrapped object handle. Calls in the other direction arrive through static n_
 * callbacks. The Register attributes tie these callbacks to handler factories, so Java code
 * calling a method overridden in a managed subclass lands in the C# property of its managed peer.
 * All members share the lazily found class_ref and the cached IDs and delegates. Every property
 * accessor chooses a virtual or a nonvirtual JNI call by comparing the runtime type with
 * ThresholdType.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Valsalin.Valsalincore.Domain {
	public partial class BookmarkBase : global::Java.Lang.Object, global::Android.OS.IParcelable, global::Java.Lang.ICloneable {
		// Metadata.xml XPath class reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase$AdvancedSettings']"
		[Register ("com/valsalin/valsalincore/domain/BookmarkBase$AdvancedSettings", DoNotGenerateAcw=true)]
		public partial class AdvancedSettings : global::Java.Lang.Object, global::Android.OS.IParcelable {
			/// <summary>
			/// Cached JNI field ID of the static Java CREATOR field. Zero means it has not been
			/// looked up yet, and the Creator getter fills it on first access.
			/// </summary>
			static IntPtr CREATOR_jfieldId;

			[Register ("CREATOR")]
			public static global::Android.OS.IParcelableCreator Creator {
				get {
					// Only the field ID is cached. Every read of Creator fetches the field value
					// again and wraps it with TransferLocalRef, so the returned wrapper takes over
					// the local reference and is responsible for releasing it.
					if (CREATOR_jfieldId == IntPtr.Zero)
						CREATOR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CREATOR", "Landroid/os/Parcelable$Creator;");
					return global::Java.Lang.Object.GetObject<global::Android.OS.IParcelableCreator> (JNIEnv.GetStaticObjectField (class_ref, CREATOR_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Passed by ref to JNIEnv.FindClass so the class reference it finds can be kept
			/// between calls. Every class_ref read in this class goes through this field.
			/// </summary>
			internal static IntPtr java_class_handle;
			/// <summary>
			/// Every cached method ID below is resolved against this class reference, so the getter
			/// must keep returning the same Java class for those IDs to stay valid.
			/// </summary>
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/valsalin/valsalincore/domain/BookmarkBase$AdvancedSettings", ref java_class_handle);
				}
			}

			/// <summary>
			/// ThresholdClass and ThresholdType mark the Java class and managed type where this
			/// binding sits. The accessors below compare GetType() with ThresholdType to decide how
			/// to dispatch to Java.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (AdvancedSettings); }
			}

			/// <summary>
			/// Wraps an existing Java object handle instead of creating one. The transfer argument
			/// decides whether the wrapper takes ownership of the reference. GetObject in the
			/// callbacks below builds peers this way when a Java object enters managed code.
			/// </summary>
			protected AdvancedSettings (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{}

			/// <summary>
			/// Cached method ID of the Java constructor that takes a Parcel. Zero until the first
			/// exact-type construction.
			/// </summary>
			static IntPtr id_ctor_Landroid_os_Parcel_;
			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase$AdvancedSettings']/constructor[@name='BookmarkBase.AdvancedSettings' and count(parameter)=1 and parameter[1][@type='android.os.Parcel']]"
			[Register (".ctor", "(Landroid/os/Parcel;)V", "")]
			public unsafe AdvancedSettings (global::Android.OS.Parcel p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// A nonzero Handle means the object is already bound to a Java instance, for
				// example by a subclass path, so no second Java object is created.
				if (Handle != IntPtr.Zero)
					return;

				// The Parcel goes into a one-element stack-allocated JValue array, which is the
				// argument form the JNI creation calls take.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				// A managed subclass needs a Java peer of its own class. Creation therefore goes
				// by the runtime type and the signature string. Using this class's cached
				// constructor ID instead would produce a plain AdvancedSettings Java object whose
				// overrides never reach the subclass.
				if (GetType () != typeof (AdvancedSettings)) {
					SetHandle (JNIEnv.StartCreateInstance (GetType (), "(Landroid/os/Parcel;)V", __args), JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (Handle, "(Landroid/os/Parcel;)V", __args);
					return;
				}

				// Exact-type path. The constructor ID is resolved once. SetHandle runs between the
				// two creation calls because FinishCreateInstance receives Handle and needs it to
				// already point at the new object.
				if (id_ctor_Landroid_os_Parcel_ == IntPtr.Zero)
					id_ctor_Landroid_os_Parcel_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/os/Parcel;)V");
				SetHandle (JNIEnv.StartCreateInstance (class_ref, id_ctor_Landroid_os_Parcel_, __args), JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Landroid_os_Parcel_, __args);
			}

			/// <summary>
			/// Cached method ID of the no-argument Java constructor. It follows the same two
			/// creation paths as the Parcel constructor, only with no argument array.
			/// </summary>
			static IntPtr id_ctor;
			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase$AdvancedSettings']/constructor[@name='BookmarkBase.AdvancedSettings' and count(parameter)=0]"
			[Register (".ctor", "()V", "")]
			public AdvancedSettings () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// Returns early when a handle already exists, for the same reason as in the Parcel
				// constructor.
				if (Handle != IntPtr.Zero)
					return;

				// Subclass path: the Java object is created from the runtime type and matched on
				// the "()V" signature.
				if (GetType () != typeof (AdvancedSettings)) {
					SetHandle (JNIEnv.StartCreateInstance (GetType (), "()V"), JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (Handle, "()V");
					return;
				}

				// Exact-type path: the ID is looked up once, and later constructions reuse it.
				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				SetHandle (JNIEnv.StartCreateInstance (class_ref, id_ctor), JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
			}

			/// <summary>
			/// Cached delegate for the Java-to-managed getConsoleMode callback. The name
			/// GetGetConsoleModeHandler in the Register attribute on the getter is how the runtime
			/// finds the factory below.
			/// </summary>
			static Delegate cb_getConsoleMode;
#pragma warning disable 0169
			/// <summary>
			/// Builds the wrapped delegate only on the first call and returns the same instance
			/// afterwards. This keeps one delegate alive in the static field for as long as Java
			/// may call through it.
			/// </summary>
			static Delegate GetGetConsoleModeHandler ()
			{
				if (cb_getConsoleMode == null)
					cb_getConsoleMode = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_GetConsoleMode);
				return cb_getConsoleMode;
			}

			/// <summary>
			/// Runs when Java calls getConsoleMode on an object with a managed peer. It maps the
			/// native this pointer to that peer without taking ownership of the reference, then
			/// reads the C# property, so a subclass override supplies the value.
			/// </summary>
			static bool n_GetConsoleMode (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.ConsoleMode;
			}
#pragma warning restore 0169

			/// <summary>
			/// Cached delegate for the setConsoleMode callback that Java calls with a boolean.
			/// </summary>
			static Delegate cb_setConsoleMode_Z;
#pragma warning disable 0169
			/// <summary>
			/// Builds the delegate lazily, like the getter factory, and returns the cached instance
			/// afterwards.
			/// </summary>
			static Delegate GetSetConsoleMode_ZHandler ()
			{
				if (cb_setConsoleMode_Z == null)
					cb_setConsoleMode_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetConsoleMode_Z);
				return cb_setConsoleMode_Z;
			}

			/// <summary>
			/// Finds the managed peer and assigns the incoming boolean through the C# setter, so an
			/// override of the setter sees writes made from Java.
			/// </summary>
			static void n_SetConsoleMode_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.ConsoleMode = p0;
			}
#pragma warning restore 0169

			/// <summary>
			/// Getter and setter method IDs for ConsoleMode. Each is resolved on first use of its
			/// accessor.
			/// </summary>
			static IntPtr id_getConsoleMode;
			static IntPtr id_setConsoleMode_Z;
			public virtual unsafe bool ConsoleMode {
				// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase$AdvancedSettings']/method[@name='getConsoleMode' and count(parameter)=0]"
				[Register ("getConsoleMode", "()Z", "GetGetConsoleModeHandler")]
				get {
					// When the instance is exactly AdvancedSettings, a virtual call is enough. For
					// a managed subclass, the Java implementation of this class is called
					// nonvirtually, with the ID looked up on ThresholdClass each time. Without
					// this, an override that calls base would reach the Java method, which
					// dispatches back into the override and loops.
					if (id_getConsoleMode == IntPtr.Zero)
						id_getConsoleMode = JNIEnv.GetMethodID (class_ref, "getConsoleMode", "()Z");
					if (GetType () == ThresholdType)
						return JNIEnv.CallBooleanMethod (Handle, id_getConsoleMode);
					else
						return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getConsoleMode", "()Z"));
				}
				// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase$AdvancedSettings']/method[@name='setConsoleMode' and count(parameter)=1 and parameter[1][@type='boolean']]"
				[Register ("setConsoleMode", "(Z)V", "GetSetConsoleMode_ZHandler")]
				set {
					// The boolean value travels as a single JValue. Dispatch follows the same rule
					// as the getter.
					if (id_setConsoleMode_Z == IntPtr.Zero)
						id_setConsoleMode_Z = JNIEnv.GetMethodID (class_ref, "setConsoleMode", "(Z)V");
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (value);
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod  (Handle, id_setConsoleMode_Z, __args);
					else
						JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setConsoleMode", "(Z)V"), __args);
				}
			}

			/// <summary>
			/// Callback delegate for getEnable3GSettings. It follows the same factory and callback
			/// pattern as ConsoleMode.
			/// </summary>
			static Delegate cb_getEnable3GSettings;
#pragma warning disable 0169
			static Delegate GetGetEnable3GSettingsHandler ()
			{
				if (cb_getEnable3GSettings == null)
					cb_getEnable3GSettings = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_GetEnable3GSettings);
				return cb_getEnable3GSettings;
			}

			/// <summary>
			/// Resolves the managed peer and returns its Enable3GSettings property to the Java
			/// caller.
			/// </summary>
			static bool n_GetEnable3GSettings (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.Enable3GSettings;
			}
#pragma warning restore 0169

			/// <summary>
			/// Callback delegate for setEnable3GSettings, created lazily by the factory below.
			/// </summary>
			static Delegate cb_setEnable3GSettings_Z;
#pragma warning disable 0169
			static Delegate GetSetEnable3GSettings_ZHandler ()
			{
				if (cb_setEnable3GSettings_Z == null)
					cb_setEnable3GSettings_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetEnable3GSettings_Z);
				return cb_setEnable3GSettings_Z;
			}

			/// <summary>
			/// Forwards a Java write of the boolean into the managed setter.
			/// </summary>
			static void n_SetEnable3GSettings_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.Enable3GSettings = p0;
			}
#pragma warning restore 0169

			static IntPtr id_getEnable3GSettings;
			static IntPtr id_setEnable3GSettings_Z;
			public virtual unsafe bool Enable3GSettings {
				// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase$AdvancedSettings']/method[@name='getEnable3GSettings' and count(parameter)=0]"
				[Register ("getEnable3GSettings", "()Z", "GetGetEnable3GSettingsHandler")]
				get {
					// The ID is resolved once. The virtual or nonvirtual choice guards overrides
					// against recursion, as in ConsoleMode.
					if (id_getEnable3GSettings == IntPtr.Zero)
						id_getEnable3GSettings = JNIEnv.GetMethodID (class_ref, "getEnable3GSettings", "()Z");
					if (GetType () == ThresholdType)
						return JNIEnv.CallBooleanMethod (Handle, id_getEnable3GSettings);
					else
						return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getEnable3GSettings", "()Z"));
				}
				// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase$AdvancedSettings']/method[@name='setEnable3GSettings' and count(parameter)=1 and parameter[1][@type='boolean']]"
				[Register ("setEnable3GSettings", "(Z)V", "GetSetEnable3GSettings_ZHandler")]
				set {
					// Resolves the setter ID once and packs the value, then dispatches by the same
					// type comparison.
					if (id_setEnable3GSettings_Z == IntPtr.Zero)
						id_setEnable3GSettings_Z = JNIEnv.GetMethodID (class_ref, "setEnable3GSettings", "(Z)V");
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (value);
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod  (Handle, id_setEnable3GSettings_Z, __args);
					else
						JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setEnable3GSettings", "(Z)V"), __args);
				}
			}

			/// <summary>
			/// Callback delegate for getPerformance3G, whose result is an object rather than a
			/// primitive.
			/// </summary>
			static Delegate cb_getPerformance3G;
#pragma warning disable 0169
			static Delegate GetGetPerformance3GHandler ()
			{
				if (cb_getPerformance3G == null)
					cb_getPerformance3G = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetPerformance3G);
				return cb_getPerformance3G;
			}

			/// <summary>
			/// Java expects an object handle back, so the managed PerformanceFlags value is turned
			/// into a JNI local reference before returning.
			/// </summary>
			static IntPtr n_GetPerformance3G (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.Performance3G);
			}
#pragma warning restore 0169

			/// <summary>
			/// Callback delegate for setPerformance3G. The suffix of the name encodes the
			/// PerformanceFlags parameter type.
			/// </summary>
			static Delegate cb_setPerformance3G_Lcom_valsalin_valsalincore_domain_BookmarkBase_PerformanceFlags_;
#pragma warning disable 0169
			static Delegate GetSetPerformance3G_Lcom_valsalin_valsalincore_domain_BookmarkBase_PerformanceFlags_Handler ()
			{
				if (cb_setPerformance3G_Lcom_valsalin_valsalincore_domain_BookmarkBase_PerformanceFlags_ == null)
					cb_setPerformance3G_Lcom_valsalin_valsalincore_domain_BookmarkBase_PerformanceFlags_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetPerformance3G_Lcom_valsalin_valsalincore_domain_BookmarkBase_PerformanceFlags_);
				return cb_setPerformance3G_Lcom_valsalin_valsalincore_domain_BookmarkBase_PerformanceFlags_;
			}

			/// <summary>
			/// The incoming PerformanceFlags handle belongs to the Java caller. It is wrapped with
			/// DoNotTransfer so the managed wrapper does not release it.
			/// </summary>
			static void n_SetPerformance3G_Lcom_valsalin_valsalincore_domain_BookmarkBase_PerformanceFlags_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.PerformanceFlags p0 = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.PerformanceFlags> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.Performance3G = p0;
			}
#pragma warning restore 0169

			/// <summary>
			/// Method IDs for the Performance3G accessors. Each signature names the nested Java
			/// type BookmarkBase$PerformanceFlags.
			/// </summary>
			static IntPtr id_getPerformance3G;
			static IntPtr id_setPerformance3G_Lcom_valsalin_valsalincore_domain_BookmarkBase_PerformanceFlags_;
			public virtual unsafe global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.PerformanceFlags Performance3G {
				// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase$AdvancedSettings']/method[@name='getPerformance3G' and count(parameter)=0]"
				[Register ("getPerformance3G", "()Lcom/valsalin/valsalincore/domain/BookmarkBase$PerformanceFlags;", "GetGetPerformance3GHandler")]
				get {
					if (id_getPerformance3G == IntPtr.Zero)
						id_getPerformance3G = JNIEnv.GetMethodID (class_ref, "getPerformance3G", "()Lcom/valsalin/valsalincore/domain/BookmarkBase$PerformanceFlags;");
					// The local reference returned by the Java call is handed to GetObject with
					// TransferLocalRef, so the wrapper owns it and no separate delete is needed.
					if (GetType () == ThresholdType)
						return global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.PerformanceFlags> (JNIEnv.CallObjectMethod (Handle, id_getPerformance3G), JniHandleOwnership.TransferLocalRef);
					else
						return global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.PerformanceFlags> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getPerformance3G", "()Lcom/valsalin/valsalincore/domain/BookmarkBase$PerformanceFlags;")), JniHandleOwnership.TransferLocalRef);
				}
				// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase$AdvancedSettings']/method[@name='setPerformance3G' and count(parameter)=1 and parameter[1][@type='com.valsalin.valsalincore.domain.BookmarkBase.PerformanceFlags']]"
				[Register ("setPerformance3G", "(Lcom/valsalin/valsalincore/domain/BookmarkBase$PerformanceFlags;)V", "GetSetPerformance3G_Lcom_valsalin_valsalincore_domain_BookmarkBase_PerformanceFlags_Handler")]
				set {
					if (id_setPerformance3G_Lcom_valsalin_valsalincore_domain_BookmarkBase_PerformanceFlags_ == IntPtr.Zero)
						id_setPerformance3G_Lcom_valsalin_valsalincore_domain_BookmarkBase_PerformanceFlags_ = JNIEnv.GetMethodID (class_ref, "setPerformance3G", "(Lcom/valsalin/valsalincore/domain/BookmarkBase$PerformanceFlags;)V");
					JValue* __args = stackalloc JValue [1];
					// The JValue carries the Java handle of the PerformanceFlags wrapper. The
					// managed object keeps its own reference, so the setter does not delete
					// anything afterwards.
					__args [0] = new JValue (value);
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod  (Handle, id_setPerformance3G_Lcom_valsalin_valsalincore_domain_BookmarkBase_PerformanceFlags_, __args);
					else
						JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setPerformance3G", "(Lcom/valsalin/valsalincore/domain/BookmarkBase$PerformanceFlags;)V"), __args);
				}
			}

			/// <summary>
			/// Callback delegate for getRedirectMicrophone, using the same boolean pattern as
			/// ConsoleMode.
			/// </summary>
			static Delegate cb_getRedirectMicrophone;
#pragma warning disable 0169
			static Delegate GetGetRedirectMicrophoneHandler ()
			{
				if (cb_getRedirectMicrophone == null)
					cb_getRedirectMicrophone = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_GetRedirectMicrophone);
				return cb_getRedirectMicrophone;
			}

			/// <summary>
			/// Reads RedirectMicrophone from the managed peer for the Java caller.
			/// </summary>
			static bool n_GetRedirectMicrophone (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.RedirectMicrophone;
			}
#pragma warning restore 0169

			static Delegate cb_setRedirectMicrophone_Z;
#pragma warning disable 0169
			static Delegate GetSetRedirectMicrophone_ZHandler ()
			{
				if (cb_setRedirectMicrophone_Z == null)
					cb_setRedirectMicrophone_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetRedirectMicrophone_Z);
				return cb_setRedirectMicrophone_Z;
			}

			/// <summary>
			/// Stores a Java-supplied boolean through the managed RedirectMicrophone setter.
			/// </summary>
			static void n_SetRedirectMicrophone_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.RedirectMicrophone = p0;
			}
#pragma warning restore 0169

			static IntPtr id_getRedirectMicrophone;
			static IntPtr id_setRedirectMicrophone_Z;
			public virtual unsafe bool RedirectMicrophone {
				// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase$AdvancedSettings']/method[@name='getRedirectMicrophone' and count(parameter)=0]"
				[Register ("getRedirectMicrophone", "()Z", "GetGetRedirectMicrophoneHandler")]
				get {
					// Same lookup and dispatch rule as the other boolean getters.
					if (id_getRedirectMicrophone == IntPtr.Zero)
						id_getRedirectMicrophone = JNIEnv.GetMethodID (class_ref, "getRedirectMicrophone", "()Z");
					if (GetType () == ThresholdType)
						return JNIEnv.CallBooleanMethod (Handle, id_getRedirectMicrophone);
					else
						return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getRedirectMicrophone", "()Z"));
				}
				// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase$AdvancedSettings']/method[@name='setRedirectMicrophone' and count(parameter)=1 and parameter[1][@type='boolean']]"
				[Register ("setRedirectMicrophone", "(Z)V", "GetSetRedirectMicrophone_ZHandler")]
				set {
					// Same lookup and dispatch rule as the other boolean setters.
					if (id_setRedirectMicrophone_Z == IntPtr.Zero)
						id_setRedirectMicrophone_Z = JNIEnv.GetMethodID (class_ref, "setRedirectMicrophone", "(Z)V");
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (value);
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod  (Handle, id_setRedirectMicrophone_Z, __args);
					else
						JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setRedirectMicrophone", "(Z)V"), __args);
				}
			}

			/// <summary>
			/// Callback delegate for getRedirectSDCard, another boolean accessor pair.
			/// </summary>
			static Delegate cb_getRedirectSDCard;
#pragma warning disable 0169
			static Delegate GetGetRedirectSDCardHandler ()
			{
				if (cb_getRedirectSDCard == null)
					cb_getRedirectSDCard = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_GetRedirectSDCard);
				return cb_getRedirectSDCard;
			}

			/// <summary>
			/// Reads RedirectSDCard from the managed peer for the Java caller.
			/// </summary>
			static bool n_GetRedirectSDCard (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.RedirectSDCard;
			}
#pragma warning restore 0169

			static Delegate cb_setRedirectSDCard_Z;
#pragma warning disable 0169
			static Delegate GetSetRedirectSDCard_ZHandler ()
			{
				if (cb_setRedirectSDCard_Z == null)
					cb_setRedirectSDCard_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetRedirectSDCard_Z);
				return cb_setRedirectSDCard_Z;
			}

			/// <summary>
			/// Stores a Java-supplied boolean through the managed RedirectSDCard setter.
			/// </summary>
			static void n_SetRedirectSDCard_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.RedirectSDCard = p0;
			}
#pragma warning restore 0169

			static IntPtr id_getRedirectSDCard;
			static IntPtr id_setRedirectSDCard_Z;
			public virtual unsafe bool RedirectSDCard {
				// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase$AdvancedSettings']/method[@name='getRedirectSDCard' and count(parameter)=0]"
				[Register ("getRedirectSDCard", "()Z", "GetGetRedirectSDCardHandler")]
				get {
					// Cached ID plus type-based dispatch, as in the accessors above.
					if (id_getRedirectSDCard == IntPtr.Zero)
						id_getRedirectSDCard = JNIEnv.GetMethodID (class_ref, "getRedirectSDCard", "()Z");
					if (GetType () == ThresholdType)
						return JNIEnv.CallBooleanMethod (Handle, id_getRedirectSDCard);
					else
						return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getRedirectSDCard", "()Z"));
				}
				// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase$AdvancedSettings']/method[@name='setRedirectSDCard' and count(parameter)=1 and parameter[1][@type='boolean']]"
				[Register ("setRedirectSDCard", "(Z)V", "GetSetRedirectSDCard_ZHandler")]
				set {
					// Resolves the setter ID once, then passes the boolean as one JValue.
					if (id_setRedirectSDCard_Z == IntPtr.Zero)
						id_setRedirectSDCard_Z = JNIEnv.GetMethodID (class_ref, "setRedirectSDCard", "(Z)V");
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (value);
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod  (Handle, id_setRedirectSDCard_Z, __args);
					else
						JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setRedirectSDCard", "(Z)V"), __args);
				}
			}

			/// <summary>
			/// Callback delegate for getRedirectSound. This accessor pair uses the Java int type,
			/// matching the signatures "()I" and "(I)V".
			/// </summary>
			static Delegate cb_getRedirectSound;
#pragma warning disable 0169
			static Delegate GetGetRedirectSoundHandler ()
			{
				if (cb_getRedirectSound == null)
					cb_getRedirectSound = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetRedirectSound);
				return cb_getRedirectSound;
			}

			/// <summary>
			/// Returns the managed int unchanged. A C# int and a Java int are both 32-bit signed,
			/// so no conversion is needed.
			/// </summary>
			static int n_GetRedirectSound (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return __this.RedirectSound;
			}
#pragma warning restore 0169

			static Delegate cb_setRedirectSound_I;
#pragma warning disable 0169
			static Delegate GetSetRedirectSound_IHandler ()
			{
				if (cb_setRedirectSound_I == null)
					cb_setRedirectSound_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetRedirectSound_I);
				return cb_setRedirectSound_I;
			}

			/// <summary>
			/// Forwards the Java int to the managed RedirectSound setter.
			/// </summary>
			static void n_SetRedirectSound_I (IntPtr jnienv, IntPtr native__this, int p0)
			{
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.RedirectSound = p0;
			}
#pragma warning restore 0169

			static IntPtr id_getRedirectSound;
			static IntPtr id_setRedirectSound_I;
			public virtual unsafe int RedirectSound {
				// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase$AdvancedSettings']/method[@name='getRedirectSound' and count(parameter)=0]"
				[Register ("getRedirectSound", "()I", "GetGetRedirectSoundHandler")]
				get {
					// The ID is resolved once. The int result comes from CallIntMethod or its
					// nonvirtual form, chosen as for the other accessors.
					if (id_getRedirectSound == IntPtr.Zero)
						id_getRedirectSound = JNIEnv.GetMethodID (class_ref, "getRedirectSound", "()I");
					if (GetType () == ThresholdType)
						return JNIEnv.CallIntMethod (Handle, id_getRedirectSound);
					else
						return JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getRedirectSound", "()I"));
				}
				// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase$AdvancedSettings']/method[@name='setRedirectSound' and count(parameter)=1 and parameter[1][@type='int']]"
				[Register ("setRedirectSound", "(I)V", "GetSetRedirectSound_IHandler")]
				set {
					// The int value goes in one JValue, and dispatch follows the getter.
					if (id_setRedirectSound_I == IntPtr.Zero)
						id_setRedirectSound_I = JNIEnv.GetMethodID (class_ref, "setRedirectSound", "(I)V");
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (value);
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod  (Handle, id_setRedirectSound_I, __args);
					else
						JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setRedirectSound", "(I)V"), __args);
				}
			}

			/// <summary>
			/// Callback delegate for getRemoteProgram, which returns a Java String.
			/// </summary>
			static Delegate cb_getRemoteProgram;
#pragma warning disable 0169
			static Delegate GetGetRemoteProgramHandler ()
			{
				if (cb_getRemoteProgram == null)
					cb_getRemoteProgram = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetRemoteProgram);
				return cb_getRemoteProgram;
			}

			static IntPtr n_GetRemoteProgram (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Builds a new Java string from the managed value and returns its handle to the
				// Java caller.
				return JNIEnv.NewString (__this.RemoteProgram);
			}
#pragma warning restore 0169

			static Delegate cb_setRemoteProgram_Ljava_lang_String_;
#pragma warning disable 0169
			static Delegate GetSetRemoteProgram_Ljava_lang_String_Handler ()
			{
				if (cb_setRemoteProgram_Ljava_lang_String_ == null)
					cb_setRemoteProgram_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetRemoteProgram_Ljava_lang_String_);
				return cb_setRemoteProgram_Ljava_lang_String_;
			}

			/// <summary>
			/// Receives a Java String handle from Java.
			/// </summary>
			static void n_SetRemoteProgram_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Domain.BookmarkBase.AdvancedSettings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Converts the Java string to a managed string without taking ownership, since the
				// reference belongs to the caller.
				string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.RemoteProgram = p0;
			}
#pragma warning restore 0169

			static IntPtr id_getRemoteProgram;
			static IntPtr id_setRemoteProgram_Ljava_lang_String_;
			public virtual unsafe string RemoteProgram {
				// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase$AdvancedSettings']/method[@name='getRemoteProgram' and count(parameter)=0]"
				[Register ("getRemoteProgram", "()Ljava/lang/String;", "GetGetRemoteProgramHandler")]
				get {
					// GetString is given the returned local reference with TransferLocalRef, so
					// the Java string reference is released once it has been converted.
					if (id_getRemoteProgram == IntPtr.Zero)
						id_getRemoteProgram = JNIEnv.GetMethodID (class_ref, "getRemoteProgram", "()Ljava/lang/String;");
					if (GetType () == ThresholdType)
						return JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle, id_getRemoteProgram), JniHandleOwnership.TransferLocalRef);
					else
						return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getRemoteProgram", "()Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef);
				}
				// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.domain']/class[@name='BookmarkBase$AdvancedSettings']/method[@name='setRemoteProgram' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
				[Register ("setRemoteProgram", "(Ljava/lang/String;)V", "GetSetRemoteProgram_Ljava_lang_String_Handler")]
				set {
					if (id_setRemoteProgram_Ljava_lang_String_ == IntPtr.Zero)
						id_setRemoteProgram_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "setRemoteProgram", "(Ljava/lang/String;)V");
					// A Java string is created for the managed value before the call. The finally
					// block deletes that local reference even if the Java call throws, so repeated
					// calls from managed code do not build up local references.
					IntPtr native_value = JNIEnv.NewString (value);
					try {
						JValue* __args = stackalloc JValue [1];
						__args [0] = new JValue (native_value);
						if (GetType () == ThresholdType)
							JNIEnv.CallVoidMethod  (Handle, id_setRemoteProgram_Ljava_lang_String_, __args);
						else
							JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setRemoteProgram", "(Ljava/lang/String;)V"), __args);
					} finally {
						JNIEnv.DeleteLocalRef (native_value);
					}
				}
			}

			/// <summary>
			/// Callback delegate for getScreen3G, cached by the factory below like the other
			/// handler factories.
			/// </summary>
			static Delegate cb_getScreen3G;
#pragma warning disable 0169
			/// <summary>
			/// Creates the delegate on first request and returns the cached instance afterwards.
			/// </summary>
			static Delegate GetGetScreen3GHandler ()
			{
				if (cb_getScreen3G == null)
					cb_getScreen3G = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetScreen3G);
				return cb_getScreen3G;
			}
#pragma warning restore 0169

			/// <summary>
			/// Delegate and method-ID slots for setScreen3G and getScreen3G. They start as null and
			/// zero, like every cache field in this class.
			/// </summary>
			static Delegate cb_setScreen3G_Lcom_valsalin_valsalincore_domain_BookmarkBase_ScreenSettings_;
			static IntPtr id_getScreen3G;
			static IntPtr id_setScreen3G_Lcom_valsalin_valsalincore_domain_BookmarkBase_ScreenSettings_;

			/// <summary>
			/// Delegate and method-ID slots for the getSecurity and setSecurity accessors, named
			/// with the same cb_ and id_ convention.
			/// </summary>
			static Delegate cb_getSecurity;
			static Delegate cb_setSecurity_I;
			static IntPtr id_getSecurity;
			static IntPtr id_setSecurity_I;

			/// <summary>
			/// Delegate and method-ID slots for getWorkDir and setWorkDir. The setter name encodes
			/// a java.lang.String parameter.
			/// </summary>
			static Delegate cb_getWorkDir;
			static Delegate cb_setWorkDir_Ljava_lang_String_;
			static IntPtr id_getWorkDir;
			static IntPtr id_setWorkDir_Ljava_lang_String_;

			/// <summary>
			/// Slots for describeContents, one of the two methods of the Android Parcelable
			/// interface that the class declares it implements.
			/// </summary>
			static Delegate cb_describeContents;
			static IntPtr id_describeContents;

			/// <summary>
			/// Slots for writeToParcel, the other Parcelable method, which takes a Parcel and an
			/// int flags value.
			/// </summary>
			static Delegate cb_writeToParcel_Landroid_os_Parcel_I;
			static IntPtr id_writeToParcel_Landroid_os_Parcel_I;
		}
	}
}
