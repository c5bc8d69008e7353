/*
 * Exposes a Java class's static settings to C# by forwarding each property get and set, and Init,
 * over JNI to the matching static Java method. The class reference and each method ID are looked
 * up lazily on first use and cached in static fields shared by all callers, with zero meaning not
 * yet resolved. No setting value is kept on the managed side, so every read or write crosses into
 * Java. The constructors only create or wrap a Java object, and no setting needs an instance.
 */
using System;
using Android.Runtime;

namespace Com.Valsalin.Valsalincore.Application
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.valsalin.valsalincore.application']/class[@name='GlobalSettings']"
	[global::Android.Runtime.Register ("com/valsalin/valsalincore/application/GlobalSettings", DoNotGenerateAcw=true)]
	public partial class GlobalSettings : global::Java.Lang.Object {

		/// <summary>
		/// Cached JNI class reference, filled in by FindClass through the ref argument; it stays
		/// zero until class_ref is first read.
		/// </summary>
		internal static IntPtr java_class_handle;
		/// <summary>
		/// Every JNI call in this class gets its target class through this property, so the class
		/// lookup happens once and later reads return the cached handle.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/valsalin/valsalincore/application/GlobalSettings", ref java_class_handle);
			}
		}

		/// <summary>
		/// Tells the Java.Lang.Object base which Java class this binding maps to, paired with
		/// ThresholdType below.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// The managed type the base compares against the object's runtime type; for a managed
		/// subclass the two differ.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (GlobalSettings); }
		}

		/// <summary>
		/// Used when an existing Java object is wrapped rather than created; transfer decides
		/// whether this wrapper takes over the given reference.
		/// </summary>
		protected GlobalSettings (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Constructor method ID, resolved on the first direct construction of GlobalSettings
		/// itself and reused afterward.
		/// </summary>
		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.valsalin.valsalincore.application']/class[@name='GlobalSettings']/constructor[@name='GlobalSettings' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public GlobalSettings () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero handle here means a Java object is already attached, for example when the
			// managed peer is made for an object Java built, so a second Java instance must not be
			// created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// For a managed subclass the Java object must be an instance of the subclass's own
				// Java type, so creation goes by the runtime type and its "()V" constructor
				// instead of the cached id_ctor.
				if (GetType () != typeof (GlobalSettings)) {
					// TransferLocalRef hands the new local reference to SetHandle, which becomes
					// its owner.
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "()V"),
							JniHandleOwnership.TransferLocalRef);
					// FinishCreateInstance runs the Java constructor on the object that
					// StartCreateInstance allocated; the two calls must stay in this order.
					JNIEnv.FinishCreateInstance (Handle, "()V");
					return;
				}

				// Only the exact GlobalSettings type reaches this path, which resolves the
				// no-argument constructor once and keeps it in id_ctor.
				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
			} finally {
			}
		}

		/// <summary>
		/// Getter and setter method IDs for AcceptAllCertificates; each is zero until its accessor
		/// is first used.
		/// </summary>
		static IntPtr id_getAcceptAllCertificates;
		static IntPtr id_setAcceptAllCertificates_Z;
		/// <summary>
		/// Static property whose value lives only in Java; each get and each set is a separate JNI
		/// call, with nothing cached in C#.
		/// </summary>
		public static bool AcceptAllCertificates {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.application']/class[@name='GlobalSettings']/method[@name='getAcceptAllCertificates' and count(parameter)=0]"
			[Register ("getAcceptAllCertificates", "()Z", "GetGetAcceptAllCertificatesHandler")]
			get {
				// The first get resolves the ID and later gets go straight to the call; two
				// threads racing here both resolve the same method and store the same ID.
				if (id_getAcceptAllCertificates == IntPtr.Zero)
					id_getAcceptAllCertificates = JNIEnv.GetStaticMethodID (class_ref, "getAcceptAllCertificates", "()Z");
				// "()Z" means no arguments and a Java boolean result, which comes back as a C#
				// bool.
				return JNIEnv.CallStaticBooleanMethod (class_ref, id_getAcceptAllCertificates);
			} 
			// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.application']/class[@name='GlobalSettings']/method[@name='setAcceptAllCertificates' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setAcceptAllCertificates", "(Z)V", "GetSetAcceptAllCertificates_ZHandler")]
			set {
				// The setter has its own ID and lookup, so reading a setting never resolves its
				// setter and the reverse.
				if (id_setAcceptAllCertificates_Z == IntPtr.Zero)
					id_setAcceptAllCertificates_Z = JNIEnv.GetStaticMethodID (class_ref, "setAcceptAllCertificates", "(Z)V");
				// The bool is wrapped in a JValue to match "(Z)V": one boolean argument and no
				// result.
				JNIEnv.CallStaticVoidMethod (class_ref, id_setAcceptAllCertificates_Z, new JValue (value));
			} 
		}

		static IntPtr id_getAskOnExit;
		static IntPtr id_setAskOnExit_Z;
		/// <summary>
		/// Same forwarding as AcceptAllCertificates, with its own pair of cached IDs and the same
		/// boolean signatures.
		/// </summary>
		public static bool AskOnExit {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.application']/class[@name='GlobalSettings']/method[@name='getAskOnExit' and count(parameter)=0]"
			[Register ("getAskOnExit", "()Z", "GetGetAskOnExitHandler")]
			get {
				if (id_getAskOnExit == IntPtr.Zero)
					id_getAskOnExit = JNIEnv.GetStaticMethodID (class_ref, "getAskOnExit", "()Z");
				return JNIEnv.CallStaticBooleanMethod (class_ref, id_getAskOnExit);
			} 
			// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.application']/class[@name='GlobalSettings']/method[@name='setAskOnExit' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setAskOnExit", "(Z)V", "GetSetAskOnExit_ZHandler")]
			set {
				if (id_setAskOnExit_Z == IntPtr.Zero)
					id_setAskOnExit_Z = JNIEnv.GetStaticMethodID (class_ref, "setAskOnExit", "(Z)V");
				JNIEnv.CallStaticVoidMethod (class_ref, id_setAskOnExit_Z, new JValue (value));
			} 
		}

		static IntPtr id_getAutoScrollTouchPointer;
		static IntPtr id_setAutoScrollTouchPointer_Z;
		/// <summary>
		/// Same boolean get and set forwarding, resolving getAutoScrollTouchPointer and
		/// setAutoScrollTouchPointer on first use.
		/// </summary>
		public static bool AutoScrollTouchPointer {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.application']/class[@name='GlobalSettings']/method[@name='getAutoScrollTouchPointer' and count(parameter)=0]"
			[Register ("getAutoScrollTouchPointer", "()Z", "GetGetAutoScrollTouchPointerHandler")]
			get {
				if (id_getAutoScrollTouchPointer == IntPtr.Zero)
					id_getAutoScrollTouchPointer = JNIEnv.GetStaticMethodID (class_ref, "getAutoScrollTouchPointer", "()Z");
				return JNIEnv.CallStaticBooleanMethod (class_ref, id_getAutoScrollTouchPointer);
			} 
			// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.application']/class[@name='GlobalSettings']/method[@name='setAutoScrollTouchPointer' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setAutoScrollTouchPointer", "(Z)V", "GetSetAutoScrollTouchPointer_ZHandler")]
			set {
				if (id_setAutoScrollTouchPointer_Z == IntPtr.Zero)
					id_setAutoScrollTouchPointer_Z = JNIEnv.GetStaticMethodID (class_ref, "setAutoScrollTouchPointer", "(Z)V");
				JNIEnv.CallStaticVoidMethod (class_ref, id_setAutoScrollTouchPointer_Z, new JValue (value));
			} 
		}

		static IntPtr id_getDisconnectTimeout;
		static IntPtr id_setDisconnectTimeout_I;
		/// <summary>
		/// The one int setting: "()I" and "(I)V" carry a Java int, which maps directly to a 32-bit
		/// C# int.
		/// </summary>
		public static int DisconnectTimeout {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.application']/class[@name='GlobalSettings']/method[@name='getDisconnectTimeout' and count(parameter)=0]"
			[Register ("getDisconnectTimeout", "()I", "GetGetDisconnectTimeoutHandler")]
			get {
				if (id_getDisconnectTimeout == IntPtr.Zero)
					id_getDisconnectTimeout = JNIEnv.GetStaticMethodID (class_ref, "getDisconnectTimeout", "()I");
				// Returns whatever int the Java getter yields; no conversion or range check is
				// applied here.
				return JNIEnv.CallStaticIntMethod (class_ref, id_getDisconnectTimeout);
			} 
			// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.application']/class[@name='GlobalSettings']/method[@name='setDisconnectTimeout' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("setDisconnectTimeout", "(I)V", "GetSetDisconnectTimeout_IHandler")]
			set {
				if (id_setDisconnectTimeout_I == IntPtr.Zero)
					id_setDisconnectTimeout_I = JNIEnv.GetStaticMethodID (class_ref, "setDisconnectTimeout", "(I)V");
				// Any int, including zero or a negative number, is passed to Java as given,
				// because nothing on this side validates it.
				JNIEnv.CallStaticVoidMethod (class_ref, id_setDisconnectTimeout_I, new JValue (value));
			} 
		}

		static IntPtr id_getHideStatusBar;
		static IntPtr id_setHideStatusBar_Z;
		/// <summary>
		/// Same boolean forwarding; the IDs for getHideStatusBar and setHideStatusBar are cached
		/// separately from every other property.
		/// </summary>
		public static bool HideStatusBar {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.application']/class[@name='GlobalSettings']/method[@name='getHideStatusBar' and count(parameter)=0]"
			[Register ("getHideStatusBar", "()Z", "GetGetHideStatusBarHandler")]
			get {
				if (id_getHideStatusBar == IntPtr.Zero)
					id_getHideStatusBar = JNIEnv.GetStaticMethodID (class_ref, "getHideStatusBar", "()Z");
				return JNIEnv.CallStaticBooleanMethod (class_ref, id_getHideStatusBar);
			} 
			// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.application']/class[@name='GlobalSettings']/method[@name='setHideStatusBar' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setHideStatusBar", "(Z)V", "GetSetHideStatusBar_ZHandler")]
			set {
				if (id_setHideStatusBar_Z == IntPtr.Zero)
					id_setHideStatusBar_Z = JNIEnv.GetStaticMethodID (class_ref, "setHideStatusBar", "(Z)V");
				JNIEnv.CallStaticVoidMethod (class_ref, id_setHideStatusBar_Z, new JValue (value));
			} 
		}

		static IntPtr id_getHideZoomControls;
		static IntPtr id_setHideZoomControls_Z;
		/// <summary>
		/// Same boolean forwarding pattern as the properties above.
		/// </summary>
		public static bool HideZoomControls {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.application']/class[@name='GlobalSettings']/method[@name='getHideZoomControls' and count(parameter)=0]"
			[Register ("getHideZoomControls", "()Z", "GetGetHideZoomControlsHandler")]
			get {
				if (id_getHideZoomControls == IntPtr.Zero)
					id_getHideZoomControls = JNIEnv.GetStaticMethodID (class_ref, "getHideZoomControls", "()Z");
				return JNIEnv.CallStaticBooleanMethod (class_ref, id_getHideZoomControls);
			} 
			// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.application']/class[@name='GlobalSettings']/method[@name='setHideZoomControls' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setHideZoomControls", "(Z)V", "GetSetHideZoomControls_ZHandler")]
			set {
				if (id_setHideZoomControls_Z == IntPtr.Zero)
					id_setHideZoomControls_Z = JNIEnv.GetStaticMethodID (class_ref, "setHideZoomControls", "(Z)V");
				JNIEnv.CallStaticVoidMethod (class_ref, id_setHideZoomControls_Z, new JValue (value));
			} 
		}

		static IntPtr id_getInvertScrolling;
		static IntPtr id_setInvertScrolling_Z;
		/// <summary>
		/// Same boolean forwarding pattern; a set is seen by any later get only through the Java
		/// side, as C# holds no copy.
		/// </summary>
		public static bool InvertScrolling {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.application']/class[@name='GlobalSettings']/method[@name='getInvertScrolling' and count(parameter)=0]"
			[Register ("getInvertScrolling", "()Z", "GetGetInvertScrollingHandler")]
			get {
				if (id_getInvertScrolling == IntPtr.Zero)
					id_getInvertScrolling = JNIEnv.GetStaticMethodID (class_ref, "getInvertScrolling", "()Z");
				return JNIEnv.CallStaticBooleanMethod (class_ref, id_getInvertScrolling);
			} 
			// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.application']/class[@name='GlobalSettings']/method[@name='setInvertScrolling' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setInvertScrolling", "(Z)V", "GetSetInvertScrolling_ZHandler")]
			set {
				if (id_setInvertScrolling_Z == IntPtr.Zero)
					id_setInvertScrolling_Z = JNIEnv.GetStaticMethodID (class_ref, "setInvertScrolling", "(Z)V");
				JNIEnv.CallStaticVoidMethod (class_ref, id_setInvertScrolling_Z, new JValue (value));
			} 
		}

		static IntPtr id_getSwapMouseButtons;
		static IntPtr id_setSwapMouseButtons_Z;
		/// <summary>
		/// Last of the boolean settings, forwarded the same way as the others.
		/// </summary>
		public static bool SwapMouseButtons {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.application']/class[@name='GlobalSettings']/method[@name='getSwapMouseButtons' and count(parameter)=0]"
			[Register ("getSwapMouseButtons", "()Z", "GetGetSwapMouseButtonsHandler")]
			get {
				if (id_getSwapMouseButtons == IntPtr.Zero)
					id_getSwapMouseButtons = JNIEnv.GetStaticMethodID (class_ref, "getSwapMouseButtons", "()Z");
				return JNIEnv.CallStaticBooleanMethod (class_ref, id_getSwapMouseButtons);
			} 
			// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.application']/class[@name='GlobalSettings']/method[@name='setSwapMouseButtons' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setSwapMouseButtons", "(Z)V", "GetSetSwapMouseButtons_ZHandler")]
			set {
				if (id_setSwapMouseButtons_Z == IntPtr.Zero)
					id_setSwapMouseButtons_Z = JNIEnv.GetStaticMethodID (class_ref, "setSwapMouseButtons", "(Z)V");
				JNIEnv.CallStaticVoidMethod (class_ref, id_setSwapMouseButtons_Z, new JValue (value));
			} 
		}

		/// <summary>
		/// Method ID for the static init method that takes an android.content.Context.
		/// </summary>
		static IntPtr id_init_Landroid_content_Context_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.valsalin.valsalincore.application']/class[@name='GlobalSettings']/method[@name='init' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("init", "(Landroid/content/Context;)V", "")]
		public static unsafe void Init (global::Android.Content.Context p0)
		{
			// Resolved lazily like the property IDs; nothing in this class checks that Init ran
			// before the properties are used.
			if (id_init_Landroid_content_Context_ == IntPtr.Zero)
				id_init_Landroid_content_Context_ = JNIEnv.GetStaticMethodID (class_ref, "init", "(Landroid/content/Context;)V");
			// One stack-allocated argument slot covers the single parameter; stackalloc is why the
			// method is marked unsafe, and the buffer lives only for this call.
			JValue* __args = stackalloc JValue [1];
			// The JValue carries the JNI reference of the given context, so Java receives that
			// same object.
			__args [0] = new JValue (p0);
			// Invokes init statically on class_ref, passing the argument array built above.
			JNIEnv.CallStaticVoidMethod (class_ref, id_init_Landroid_content_Context_, __args);
		}

	}
}
