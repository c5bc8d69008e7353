/*
 * Gives managed code access to a Java keyboard mapper: keyboard-type and modifier-state constants,
 * instance calls that forward to Java methods, and a listener interface for key callbacks. On its
 * first call, each instance method caches its Java method ID in a static field and packs its
 * arguments into a stack-allocated JValue array. It then calls Java virtually, or nonvirtually
 * when the object is a managed subclass. Each method also has a static n_ callback and a handler
 * getter, which let Java reach an override in a managed subclass through the Register attributes.
 * Java listener objects are wrapped by the invoker class, while the implementor class turns Java
 * listener calls into managed EventHandler calls.
 */
using System;
using Android.Runtime;

namespace Com.Valsalin.Valsalincore.Utils {
	[global::Android.Runtime.Register ("com/valsalin/valsalincore/utils/KeyboardMapper", DoNotGenerateAcw=true)]
	public partial class KeyboardMapper : global::Java.Lang.Object {

		/// <summary>
		/// The keyboard type codes take the values 1 to 3 and mirror the Java constants named in
		/// each Register attribute, so they must match the Java class.
		/// </summary>
		[global::Android.Runtime.Register ("KEYBOARD_TYPE_CURSOR")]
		public const int KeyboardTypeCursor = (int) (3);

		[global::Android.Runtime.Register ("KEYBOARD_TYPE_FUNCTIONKEYS")]
		public const int KeyboardTypeFunctionkeys = (int) (1);

		[global::Android.Runtime.Register ("KEYBOARD_TYPE_NUMPAD")]
		public const int KeyboardTypeNumpad = (int) (2);

		/// <summary>
		///  Constant for use with getModifierState(int).<br />
		/// </summary>
		[global::Android.Runtime.Register ("KEYSTATE_LOCKED")]
		public const int KeystateLocked = (int) (2);

		/// <summary>
		///  Constant for use with getModifierState(int).<br />
		/// </summary>
		[global::Android.Runtime.Register ("KEYSTATE_OFF")]
		public const int KeystateOff = (int) (3);

		/// <summary>
		///  Constant for use with getModifierState(int).<br />
		/// </summary>
		[global::Android.Runtime.Register ("KEYSTATE_ON")]
		public const int KeystateOn = (int) (1);
		
		/// <summary>
		/// Cached JNI class reference, filled lazily by FindClass through class_ref and shared by
		/// every instance and every method-ID lookup below.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/valsalin/valsalincore/utils/KeyboardMapper", ref java_class_handle);
			}
		}

		/// <summary>
		/// Each instance method compares the runtime type against ThresholdType to pick virtual or
		/// nonvirtual dispatch. ThresholdClass is the Java class used for the nonvirtual path.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (KeyboardMapper); }
		}

		/// <summary>
		/// Wraps an existing Java object. The runtime uses this constructor, and transfer decides
		/// whether the wrapper owns the reference.
		/// </summary>
		protected KeyboardMapper (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_ctor;
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public KeyboardMapper () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already set means the Java side created the object, so no second
			// Java instance is made.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// A managed subclass is created from its own runtime type so that its Java peer
				// class is used instead of this class.
				if (GetType () != typeof (KeyboardMapper)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "()V"),
							JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (Handle, "()V");
					return;
				}

				// The no-argument constructor ID is fetched once and reused. SetHandle with
				// TransferLocalRef gives ownership of the new local reference to this wrapper
				// before FinishCreateInstance runs the Java constructor.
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
		/// The callback delegate is kept in a static field so it is created only once and stays
		/// reachable for as long as Java may call it.
		/// </summary>
		static Delegate cb_clearlAllModifiers;
#pragma warning disable 0169
		static Delegate GetClearlAllModifiersHandler ()
		{
			// Created lazily, the first time the runtime asks for the handler named in the
			// Register attribute of ClearlAllModifiers.
			if (cb_clearlAllModifiers == null)
				cb_clearlAllModifiers = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_ClearlAllModifiers);
			return cb_clearlAllModifiers;
		}

		/// <summary>
		/// Java calls this when the Java method is overridden by a managed subclass. It looks up
		/// the existing managed wrapper for the handle without taking ownership, then makes the
		/// virtual managed call.
		/// </summary>
		static void n_ClearlAllModifiers (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Valsalin.Valsalincore.Utils.KeyboardMapper __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Utils.KeyboardMapper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.ClearlAllModifiers ();
		}
#pragma warning restore 0169

		static IntPtr id_clearlAllModifiers;
		/// <summary>
		///  Clears the states of all modifier keys.<br />
		/// </summary>
		/// <java-name>
		/// clearlAllModifiers
		/// </java-name>
		[global::Android.Runtime.Register ("clearlAllModifiers", "()V", "GetClearlAllModifiersHandler")]
		public virtual void ClearlAllModifiers ()
		{
			// The method ID is cached in a static field after the first call, so later calls skip
			// the JNI lookup.
			if (id_clearlAllModifiers == IntPtr.Zero)
				id_clearlAllModifiers = JNIEnv.GetMethodID (class_ref, "clearlAllModifiers", "()V");
			// For the exact type, a normal virtual Java call is made. For a managed subclass, a
			// virtual call could dispatch back into the managed override and recurse, so the Java
			// method is called nonvirtually on ThresholdClass instead. The ID on that path is
			// looked up again on each call.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_clearlAllModifiers);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "clearlAllModifiers", "()V"));
		}

		/// <summary>
		/// This static delegate cache and the handler getter below follow the same pattern as the
		/// one for ClearlAllModifiers.
		/// </summary>
		static Delegate cb_getModifierState_I;
#pragma warning disable 0169
		static Delegate GetGetModifierState_IHandler ()
		{
			if (cb_getModifierState_I == null)
				cb_getModifierState_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, int>) n_GetModifierState_I);
			return cb_getModifierState_I;
		}

		/// <summary>
		/// Passes the int argument straight through and returns the managed override's int result
		/// to Java unchanged.
		/// </summary>
		static int n_GetModifierState_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Valsalin.Valsalincore.Utils.KeyboardMapper __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Utils.KeyboardMapper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.GetModifierState (p0);
		}
#pragma warning restore 0169

		static IntPtr id_getModifierState_I;
		/// <summary>
		///  Returns the state of a modifier key.<br />
		/// </summary>
		/// <java-name>
		/// getModifierState
		/// </java-name>
		[global::Android.Runtime.Register ("getModifierState", "(I)I", "GetGetModifierState_IHandler")]
		public virtual unsafe int GetModifierState (int p0)
		{
			// Once the method ID is cached, one JValue slot holds the argument as a Java int for
			// the length of the call. The stack allocation avoids a heap object on every call.
			if (id_getModifierState_I == IntPtr.Zero)
				id_getModifierState_I = JNIEnv.GetMethodID (class_ref, "getModifierState", "(I)I");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			// Returns the Java int result. A subclass goes through CallNonvirtualIntMethod, for
			// the same recursion reason as in ClearlAllModifiers.
			if (GetType () == ThresholdType)
				return JNIEnv.CallIntMethod  (Handle, id_getModifierState_I, __args);
			else
				return JNIEnv.CallNonvirtualIntMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getModifierState", "(I)I"), __args);
		}

		static Delegate cb_init_Landroid_content_Context_;
#pragma warning disable 0169
		static Delegate GetInit_Landroid_content_Context_Handler ()
		{
			if (cb_init_Landroid_content_Context_ == null)
				cb_init_Landroid_content_Context_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_Init_Landroid_content_Context_);
			return cb_init_Landroid_content_Context_;
		}

		/// <summary>
		/// Java calls this for a managed override of init. The Context argument arrives as a raw
		/// handle and is turned into a managed wrapper before the call.
		/// </summary>
		static void n_Init_Landroid_content_Context_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Valsalin.Valsalincore.Utils.KeyboardMapper __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Utils.KeyboardMapper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// DoNotTransfer leaves the Context reference owned by the JNI caller, so disposing
			// this wrapper does not free it.
			global::Android.Content.Context p0 = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.Init (p0);
		}
#pragma warning restore 0169

		static IntPtr id_init_Landroid_content_Context_;
		/// <summary>
		///  Initializes the class with application context info.<br />
		/// </summary>
		/// <java-name>
		/// init
		/// </java-name>
		[global::Android.Runtime.Register ("init", "(Landroid/content/Context;)V", "GetInit_Landroid_content_Context_Handler")]
		public virtual unsafe void Init (global::Android.Content.Context p0)
		{
			// The Context is packed as an object reference in one JValue slot. The same
			// virtual-or-nonvirtual choice as in the other methods then applies.
			if (id_init_Landroid_content_Context_ == IntPtr.Zero)
				id_init_Landroid_content_Context_ = JNIEnv.GetMethodID (class_ref, "init", "(Landroid/content/Context;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_init_Landroid_content_Context_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "init", "(Landroid/content/Context;)V"), __args);
		}

		static Delegate cb_processAndroidKeyEvent_Landroid_view_KeyEvent_;
#pragma warning disable 0169
		static Delegate GetProcessAndroidKeyEvent_Landroid_view_KeyEvent_Handler ()
		{
			if (cb_processAndroidKeyEvent_Landroid_view_KeyEvent_ == null)
				cb_processAndroidKeyEvent_Landroid_view_KeyEvent_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, bool>) n_ProcessAndroidKeyEvent_Landroid_view_KeyEvent_);
			return cb_processAndroidKeyEvent_Landroid_view_KeyEvent_;
		}

		/// <summary>
		/// Java calls this for a managed override of processAndroidKeyEvent, and the bool result
		/// goes back to Java as its boolean return value.
		/// </summary>
		static bool n_ProcessAndroidKeyEvent_Landroid_view_KeyEvent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Valsalin.Valsalincore.Utils.KeyboardMapper __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Utils.KeyboardMapper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The KeyEvent handle is wrapped without ownership, so the event object stays owned by
			// the Java caller.
			global::Android.Views.KeyEvent p0 = global::Java.Lang.Object.GetObject<global::Android.Views.KeyEvent> (native_p0, JniHandleOwnership.DoNotTransfer);
			return __this.ProcessAndroidKeyEvent (p0);
		}
#pragma warning restore 0169

		static IntPtr id_processAndroidKeyEvent_Landroid_view_KeyEvent_;
		/// <summary>
		///  Processes a KeyEvent from the default android keyboard.<br />
		/// </summary>
		/// <java-name>
		/// processAndroidKeyEvent
		/// </java-name>
		[global::Android.Runtime.Register ("processAndroidKeyEvent", "(Landroid/view/KeyEvent;)Z", "GetProcessAndroidKeyEvent_Landroid_view_KeyEvent_Handler")]
		public virtual unsafe bool ProcessAndroidKeyEvent (global::Android.Views.KeyEvent p0)
		{
			// The signature ends in Z, so the Java method returns a boolean. CallBooleanMethod or
			// CallNonvirtualBooleanMethod passes it back as a managed bool.
			if (id_processAndroidKeyEvent_Landroid_view_KeyEvent_ == IntPtr.Zero)
				id_processAndroidKeyEvent_Landroid_view_KeyEvent_ = JNIEnv.GetMethodID (class_ref, "processAndroidKeyEvent", "(Landroid/view/KeyEvent;)Z");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (GetType () == ThresholdType)
				return JNIEnv.CallBooleanMethod  (Handle, id_processAndroidKeyEvent_Landroid_view_KeyEvent_, __args);
			else
				return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "processAndroidKeyEvent", "(Landroid/view/KeyEvent;)Z"), __args);
		}

		static Delegate cb_processCustomKeyEvent_I;
#pragma warning disable 0169
		static Delegate GetProcessCustomKeyEvent_IHandler ()
		{
			if (cb_processCustomKeyEvent_I == null)
				cb_processCustomKeyEvent_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_ProcessCustomKeyEvent_I);
			return cb_processCustomKeyEvent_I;
		}

		/// <summary>
		/// Java calls this for a managed override of processCustomKeyEvent and forwards the int key
		/// argument unchanged.
		/// </summary>
		static void n_ProcessCustomKeyEvent_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Valsalin.Valsalincore.Utils.KeyboardMapper __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Utils.KeyboardMapper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.ProcessCustomKeyEvent (p0);
		}
#pragma warning restore 0169

		static IntPtr id_processCustomKeyEvent_I;
		/// <summary>
		///  Processes non standard keys.<br />
		/// </summary>
		/// <java-name>
		/// processCustomKeyEvent
		/// </java-name>
		[global::Android.Runtime.Register ("processCustomKeyEvent", "(I)V", "GetProcessCustomKeyEvent_IHandler")]
		public virtual unsafe void ProcessCustomKeyEvent (int p0)
		{
			// One JValue slot carries the int key code. Dispatch is virtual for the exact type and
			// nonvirtual on ThresholdClass for subclasses.
			if (id_processCustomKeyEvent_I == IntPtr.Zero)
				id_processCustomKeyEvent_I = JNIEnv.GetMethodID (class_ref, "processCustomKeyEvent", "(I)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_processCustomKeyEvent_I, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "processCustomKeyEvent", "(I)V"), __args);
		}

		static Delegate cb_sendAltF4;
#pragma warning disable 0169
		static Delegate GetSendAltF4Handler ()
		{
			if (cb_sendAltF4 == null)
				cb_sendAltF4 = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_SendAltF4);
			return cb_sendAltF4;
		}

		/// <summary>
		/// Java calls this for a managed override of sendAltF4. The method takes no arguments, so
		/// only the instance is looked up.
		/// </summary>
		static void n_SendAltF4 (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Valsalin.Valsalincore.Utils.KeyboardMapper __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Utils.KeyboardMapper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SendAltF4 ();
		}
#pragma warning restore 0169

		static IntPtr id_sendAltF4;
		/// <summary>
		///  Sends an Alt-F4 key-sequenz.<br />
		/// </summary>
		/// <java-name>
		/// sendAltF4
		/// </java-name>
		[global::Android.Runtime.Register ("sendAltF4", "()V", "GetSendAltF4Handler")]
		public virtual void SendAltF4 ()
		{
			// No argument array is needed because the Java signature is ()V. The ID is cached and
			// dispatch is chosen as in the other methods.
			if (id_sendAltF4 == IntPtr.Zero)
				id_sendAltF4 = JNIEnv.GetMethodID (class_ref, "sendAltF4", "()V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_sendAltF4);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "sendAltF4", "()V"));
		}

		/// <summary>
		/// Wraps a Java object that implements the listener interface so managed code can call its
		/// four methods through JNI. The Register attribute on IKeyProcessingListener names this
		/// type as the invoker.
		/// </summary>
		[global::Android.Runtime.Register ("com/valsalin/valsalincore/utils/KeyboardMapper$KeyProcessingListener", DoNotGenerateAcw=true)]
		internal class IKeyProcessingListenerInvoker : Java.Lang.Object, IKeyProcessingListener {

			/// <summary>
			/// Per-instance global reference to the concrete Java class of the wrapped object.
			/// Method IDs are resolved on that class, not on the interface.
			/// </summary>
			IntPtr class_ref;

			/// <summary>
			/// Static reference to the interface class. Validate uses it only to check instances
			/// before they are wrapped.
			/// </summary>
			static IntPtr java_class_ref = JNIEnv.FindClass ("com/valsalin/valsalincore/utils/KeyboardMapper$KeyProcessingListener");

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (IKeyProcessingListenerInvoker); }
			}

			/// <summary>
			/// Returns the managed listener for a handle through the runtime object lookup. The
			/// transfer value controls ownership of the handle.
			/// </summary>
			public static IKeyProcessingListener GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<Com.Valsalin.Valsalincore.Utils.KeyboardMapper.IKeyProcessingListener> (handle, transfer);
			}

			/// <summary>
			/// Runs before the base constructor receives the handle. A Java object that does not
			/// implement the interface fails here with InvalidCastException naming both types,
			/// instead of failing later at a method call.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
								JNIEnv.GetClassNameFromInstance (handle), "com.valsalin.valsalincore.utils.KeyboardMapper.KeyProcessingListener"));
				return handle;
			}

			/// <summary>
			/// Releases the global class reference before base disposal. Zeroing the field means a
			/// second Dispose does not delete the same reference twice.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			/// <summary>
			/// The class reference from GetObjectClass is only a local reference, valid during the
			/// current JNI frame. It is promoted to a global reference for the wrapper's lifetime,
			/// and the local one is then deleted.
			/// </summary>
			public IKeyProcessingListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			static Delegate cb_modifiersChanged;
#pragma warning disable 0169
			static Delegate GetModifiersChangedHandler ()
			{
				if (cb_modifiersChanged == null)
					cb_modifiersChanged = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_ModifiersChanged);
				return cb_modifiersChanged;
			}

			/// <summary>
			/// Java calls this when it invokes modifiersChanged on a managed implementation. The
			/// managed object behind the handle is looked up and called.
			/// </summary>
			static void n_ModifiersChanged  (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Valsalin.Valsalincore.Utils.KeyboardMapper.IKeyProcessingListener __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Utils.KeyboardMapper.IKeyProcessingListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.ModifiersChanged ();
			}
#pragma warning restore 0169

			/// <summary>
			/// Method IDs are per instance here, unlike the static IDs in KeyboardMapper, because
			/// each invoker may wrap a different concrete Java class.
			/// </summary>
			IntPtr id_modifiersChanged;
			public void ModifiersChanged ()
			{
				if (id_modifiersChanged == IntPtr.Zero)
					id_modifiersChanged = JNIEnv.GetMethodID (class_ref, "modifiersChanged", "()V");
				// Always makes a virtual call, since the wrapped object is a plain Java
				// implementation with no managed override to avoid.
				JNIEnv.CallVoidMethod (Handle, id_modifiersChanged);
			}

			static Delegate cb_processUnicodeKey_I;
#pragma warning disable 0169
			static Delegate GetProcessUnicodeKey_IHandler ()
			{
				if (cb_processUnicodeKey_I == null)
					cb_processUnicodeKey_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_ProcessUnicodeKey_I);
				return cb_processUnicodeKey_I;
			}

			/// <summary>
			/// Java calls this for a managed ProcessUnicodeKey implementation and forwards the int
			/// argument.
			/// </summary>
			static void n_ProcessUnicodeKey_I (IntPtr jnienv, IntPtr native__this, int p0)
			{
				global::Com.Valsalin.Valsalincore.Utils.KeyboardMapper.IKeyProcessingListener __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Utils.KeyboardMapper.IKeyProcessingListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.ProcessUnicodeKey (p0);
			}
#pragma warning restore 0169

			IntPtr id_processUnicodeKey_I;
			public unsafe void ProcessUnicodeKey (int p0)
			{
				if (id_processUnicodeKey_I == IntPtr.Zero)
					id_processUnicodeKey_I = JNIEnv.GetMethodID (class_ref, "processUnicodeKey", "(I)V");
				// One JValue slot carries the int argument to the Java processUnicodeKey(I)V
				// method.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod (Handle, id_processUnicodeKey_I, __args);
			}

			static Delegate cb_processVirtualKey_IZ;
#pragma warning disable 0169
			static Delegate GetProcessVirtualKey_IZHandler ()
			{
				if (cb_processVirtualKey_IZ == null)
					cb_processVirtualKey_IZ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, bool>) n_ProcessVirtualKey_IZ);
				return cb_processVirtualKey_IZ;
			}

			/// <summary>
			/// Java calls this for a managed ProcessVirtualKey implementation. The int and bool
			/// arrive already converted from Java int and boolean.
			/// </summary>
			static void n_ProcessVirtualKey_IZ (IntPtr jnienv, IntPtr native__this, int p0, bool p1)
			{
				global::Com.Valsalin.Valsalincore.Utils.KeyboardMapper.IKeyProcessingListener __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Utils.KeyboardMapper.IKeyProcessingListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.ProcessVirtualKey (p0, p1);
			}
#pragma warning restore 0169

			IntPtr id_processVirtualKey_IZ;
			public unsafe void ProcessVirtualKey (int p0, bool p1)
			{
				if (id_processVirtualKey_IZ == IntPtr.Zero)
					id_processVirtualKey_IZ = JNIEnv.GetMethodID (class_ref, "processVirtualKey", "(IZ)V");
				// Two slots are needed for the (IZ)V signature: slot 0 holds the int and slot 1
				// the Java boolean, in the order Java expects.
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (p1);
				JNIEnv.CallVoidMethod (Handle, id_processVirtualKey_IZ, __args);
			}

			static Delegate cb_switchKeyboard_I;
#pragma warning disable 0169
			static Delegate GetSwitchKeyboard_IHandler ()
			{
				if (cb_switchKeyboard_I == null)
					cb_switchKeyboard_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SwitchKeyboard_I);
				return cb_switchKeyboard_I;
			}

			/// <summary>
			/// Java calls this for a managed SwitchKeyboard implementation and forwards the int
			/// argument.
			/// </summary>
			static void n_SwitchKeyboard_I  (IntPtr jnienv, IntPtr native__this, int p0)
			{
				global::Com.Valsalin.Valsalincore.Utils.KeyboardMapper.IKeyProcessingListener __this = global::Java.Lang.Object.GetObject<global::Com.Valsalin.Valsalincore.Utils.KeyboardMapper.IKeyProcessingListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.SwitchKeyboard (p0);
			}
#pragma warning restore 0169

			IntPtr id_switchKeyboard_I;
			public unsafe void SwitchKeyboard (int p0)
			{
				if (id_switchKeyboard_I == IntPtr.Zero)
					id_switchKeyboard_I = JNIEnv.GetMethodID (class_ref, "switchKeyboard", "(I)V");
				// One JValue slot carries the int to switchKeyboard(I)V, which is always called
				// virtually.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod (Handle, id_switchKeyboard_I, __args);
			}
		}

		/// <summary>
		/// Carries the single int from a ProcessUnicodeKey callback to event handlers as P0.
		/// </summary>
		public class ProcessUnicodeKeyEventArgs : global::System.EventArgs {

			public ProcessUnicodeKeyEventArgs (int p0)
			{
				this.p0 = p0;
			}

			int p0;
			public int P0 {
				get { return p0; }
			}
		}

		/// <summary>
		/// P0 and P1 hold the int and bool of a ProcessVirtualKey callback, in the same order as
		/// the call.
		/// </summary>
		public class ProcessVirtualKeyEventArgs : global::System.EventArgs {

			public ProcessVirtualKeyEventArgs (int p0, bool p1)
			{
				this.p0 = p0;
				this.p1 = p1;
			}

			int p0;
			public int P0 {
				get { return p0; }
			}

			bool p1;
			public bool P1 {
				get { return p1; }
			}
		}

		/// <summary>
		/// Carries the int from a SwitchKeyboard callback to event handlers as P0.
		/// </summary>
		public class SwitchKeyboardEventArgs : global::System.EventArgs {

			public SwitchKeyboardEventArgs (int p0)
			{
				this.p0 = p0;
			}

			int p0;
			public int P0 {
				get { return p0; }
			}
		}

		/// <summary>
		/// A Java object of a peer class that implements the listener interface. Its Java callbacks
		/// reach the four methods below, and each method forwards to the matching handler field.
		/// </summary>
		[global::Android.Runtime.Register ("mono/com/valsalin/valsalincore/utils/KeyboardMapper_KeyProcessingListenerImplementor")]
		internal sealed class IKeyProcessingListenerImplementor : global::Java.Lang.Object, IKeyProcessingListener {

			/// <summary>
			/// Stored once at construction and passed as the sender of every event raised by this
			/// object.
			/// </summary>
			object sender;

			/// <summary>
			/// Public handler fields. Any of them may be null, and a null handler makes its
			/// callback do nothing.
			/// </summary>
			public EventHandler ModifiersChangedHandler;
			public EventHandler<ProcessUnicodeKeyEventArgs> ProcessUnicodeKeyHandler;
			public EventHandler<ProcessVirtualKeyEventArgs> ProcessVirtualKeyHandler;
			public EventHandler<SwitchKeyboardEventArgs> SwitchKeyboardHandler;

			/// <summary>
			/// The base constructor receives a new instance of the peer class as a local reference
			/// and takes ownership of it. FinishCreateInstance then runs the Java no-argument
			/// constructor.
			/// </summary>
			public IKeyProcessingListenerImplementor (object sender) : base (
				global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/valsalin/valsalincore/utils/KeyboardMapper_KeyProcessingListenerImplementor", "()V"),
				JniHandleOwnership.TransferLocalRef)
			{
				global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "()V");
				this.sender = sender;
			}

			public void ModifiersChanged ()
			{
				// The handler is copied to a local before the null check, so a change to the field
				// between the check and the call cannot cause a null call.
				var __h = ModifiersChangedHandler;
				if (__h != null)
					__h (sender, new EventArgs ());
			}

			public void ProcessUnicodeKey (int p0)
			{
				// Wraps the int in ProcessUnicodeKeyEventArgs only when a handler is set, so no
				// args object is created otherwise.
				var __h = ProcessUnicodeKeyHandler;
				if (__h != null)
					__h (sender, new ProcessUnicodeKeyEventArgs (p0));
			}

			public void ProcessVirtualKey (int p0, bool p1)
			{
				// Passes both values into ProcessVirtualKeyEventArgs unchanged, with the same
				// local-copy null check.
				var __h = ProcessVirtualKeyHandler;
				if (__h != null)
					__h (sender, new ProcessVirtualKeyEventArgs (p0, p1));
			}

			public void SwitchKeyboard (int p0)
			{
				// Raises SwitchKeyboardHandler with the int wrapped in SwitchKeyboardEventArgs,
				// only when a handler is set.
				var __h = SwitchKeyboardHandler;
				if (__h != null)
					__h (sender, new SwitchKeyboardEventArgs (p0));
			}

			/// <summary>
			/// Returns true only when all four handler fields are null. For example, one that has
			/// only SwitchKeyboardHandler set returns false.
			/// </summary>
			internal static bool __IsEmpty (IKeyProcessingListenerImplementor value)
			{
				return value.ModifiersChangedHandler == null && value.ProcessUnicodeKeyHandler == null && value.ProcessVirtualKeyHandler == null && value.SwitchKeyboardHandler == null;
			}
		}

		/// <summary>
		///  This interface provides callback methods to inform about key events.<br />
		/// </summary>
		[global::Android.Runtime.Register ("com/valsalin/valsalincore/utils/KeyboardMapper$KeyProcessingListener", "", "Com.Valsalin.Valsalincore.Utils.KeyboardMapper/IKeyProcessingListenerInvoker")]
		public interface IKeyProcessingListener : IJavaObject, IDisposable {

			/// <summary>
			/// Each Register entry names the Java method, its JNI signature, and the handler getter
			/// on the invoker type in the ValsaLin assembly. The runtime uses these to route Java
			/// calls to managed implementations.
			/// </summary>
			[global::Android.Runtime.Register ("modifiersChanged", "()V", "GetModifiersChangedHandler:Com.Valsalin.Valsalincore.Utils.KeyboardMapper/IKeyProcessingListenerInvoker, ValsaLin")]
			void ModifiersChanged ();

			/// <summary>
			/// The (I)V signature means one Java int argument and no result.
			/// </summary>
			[global::Android.Runtime.Register ("processUnicodeKey", "(I)V", "GetProcessUnicodeKey_IHandler:Com.Valsalin.Valsalincore.Utils.KeyboardMapper/IKeyProcessingListenerInvoker, ValsaLin")]
			void ProcessUnicodeKey (int p0);

			/// <summary>
			/// The (IZ)V signature maps to one int and one bool, in that order.
			/// </summary>
			[global::Android.Runtime.Register ("processVirtualKey", "(IZ)V", "GetProcessVirtualKey_IZHandler:Com.Valsalin.Valsalincore.Utils.KeyboardMapper/IKeyProcessingListenerInvoker, ValsaLin")]
			void ProcessVirtualKey (int p0, bool p1);

			/// <summary>
			/// The (I)V signature means one int argument, which arrives as P0 through the
			/// implementor's SwitchKeyboardEventArgs.
			/// </summary>
			[global::Android.Runtime.Register ("switchKeyboard", "(I)V", "GetSwitchKeyboard_IHandler:Com.Valsalin.Valsalincore.Utils.KeyboardMapper/IKeyProcessingListenerInvoker, ValsaLin")]
			void SwitchKeyboard (int p0);

		}
	}
}
