/*
 * Lets .NET code call a Java object that implements SessionView$SessionViewListener, and lets Java
 * reach a .NET implementation of ISessionViewListener. Each listener method has two halves. An
 * instance method looks up and caches the Java method ID on first use, then invokes it on Handle
 * through JNI. A static n_ method, reached through a delegate built on first request, finds the
 * .NET object behind a Java reference and forwards the call. The constructor checks the handle
 * against the interface class and keeps a global reference to the object's concrete class. Every
 * method ID lookup uses that reference, and Dispose releases it.
 */
using System;
using Android.Runtime;

namespace Net.Daldevel.Ard.Presentation;

public partial class SessionView {

	[Register ("net/daldevel/ard/presentation/SessionView$SessionViewListener", DoNotGenerateAcw=true)]
	internal partial class ISessionViewListenerInvoker : Java.Lang.Object, ISessionViewListener {
		/// <summary>
		/// Resolved once, when the type is first initialised. Validate tests every incoming handle
		/// against this interface class.
		/// </summary>
		static readonly IntPtr java_class_ref = JNIEnv.FindClass ("net/daldevel/ard/presentation/SessionView$SessionViewListener");
		/// <summary>
		/// Global reference to the wrapped object's own runtime class, taken in the constructor.
		/// Method IDs are looked up against it, and it stays non-zero until Dispose.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Returns the managed peer for handle and passes transfer on, so the runtime decides
		/// whether it takes over the JNI reference.
		/// </summary>
		public static ISessionViewListener? GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return Java.Lang.Object.GetObject<ISessionViewListener> (handle, transfer);
		}

		/// <summary>
		/// Runs as the base constructor's argument, so it happens before any wrapping. A handle
		/// whose object does not implement the Java interface fails with InvalidCastException
		/// naming its real class, instead of producing a wrapper whose calls would hit the wrong
		/// methods.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "net.daldevel.ard.presentation.SessionView.SessionViewListener"));
			return handle;
		}

		/// <summary>
		/// Deletes the global class reference before base disposal. Zeroing the field afterwards
		/// means a second Dispose finds IntPtr.Zero and does not delete the reference twice.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// Takes a local reference to the object's class and promotes it to a global one that
		/// outlives the current JNI frame. The local reference is then freed so it does not
		/// accumulate.
		/// </summary>
		public ISessionViewListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// Reports the concrete class captured in the constructor, not the interface class found in
		/// java_class_ref.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return this.class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (ISessionViewListenerInvoker); }
		}

		/// <summary>
		/// The delegate is created on the first request and kept in the static field, which keeps
		/// it reachable. The interface's Register attribute names
		/// GetOnSessionViewBeginTouchHandler, so the runtime can bind the Java native method to
		/// this delegate.
		/// </summary>
		static Delegate? cb_onSessionViewBeginTouch;
		static Delegate GetOnSessionViewBeginTouchHandler ()
		{
			if (cb_onSessionViewBeginTouch == null)
				cb_onSessionViewBeginTouch = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnSessionViewBeginTouch);
			return cb_onSessionViewBeginTouch;
		}

		/// <summary>
		/// Java-to-.NET entry point. native__this is owned by the JNI caller, so DoNotTransfer
		/// leaves that reference alone. The null-forgiving operator assumes a peer is found.
		/// </summary>
		static void n_OnSessionViewBeginTouch (IntPtr jnienv, IntPtr native__this)
		{
			ISessionViewListener __this = Java.Lang.Object.GetObject<ISessionViewListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.OnSessionViewBeginTouch ();
		}

		/// <summary>
		/// Zero means not looked up yet. The first call resolves the ID against class_ref with
		/// signature ()V, and later calls on this instance reuse it. The ID is per instance here,
		/// because class_ref is per instance.
		/// </summary>
		private IntPtr id_onSessionViewBeginTouch;
		public void OnSessionViewBeginTouch ()
		{
			if (id_onSessionViewBeginTouch == IntPtr.Zero)
				id_onSessionViewBeginTouch = JNIEnv.GetMethodID (class_ref, "onSessionViewBeginTouch", "()V");
			JNIEnv.CallVoidMethod  (Handle, id_onSessionViewBeginTouch);
		}

		static Delegate? cb_onSessionViewEndTouch;
		static Delegate GetOnSessionViewEndTouchHandler ()
		{
			if (cb_onSessionViewEndTouch == null)
				cb_onSessionViewEndTouch = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnSessionViewEndTouch);
			return cb_onSessionViewEndTouch;
		}

		static void n_OnSessionViewEndTouch (IntPtr jnienv, IntPtr native__this)
		{
			ISessionViewListener __this = Java.Lang.Object.GetObject<ISessionViewListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.OnSessionViewEndTouch ();
		}

		/// <summary>
		/// Cached the same way as id_onSessionViewBeginTouch and looked up on first use against
		/// this instance's class_ref.
		/// </summary>
		private IntPtr id_onSessionViewEndTouch;
		public void OnSessionViewEndTouch ()
		{
			if (id_onSessionViewEndTouch == IntPtr.Zero)
				id_onSessionViewEndTouch = JNIEnv.GetMethodID (class_ref, "onSessionViewEndTouch", "()V");
			JNIEnv.CallVoidMethod  (Handle, id_onSessionViewEndTouch);
		}

		static Delegate? cb_onSessionViewLeftTouch_IIZZ;
		static Delegate GetOnSessionViewLeftTouch_IIZZHandler ()
		{
			if (cb_onSessionViewLeftTouch_IIZZ == null)
				cb_onSessionViewLeftTouch_IIZZ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, int, bool, bool>) n_OnSessionViewLeftTouch_IIZZ);
			return cb_onSessionViewLeftTouch_IIZZ;
		}

		/// <summary>
		/// Forwards p0 to p3 in their Java order: two ints, then two booleans, as the IIZZ suffix
		/// encodes.
		/// </summary>
		static void n_OnSessionViewLeftTouch_IIZZ (IntPtr jnienv, IntPtr native__this, int p0, int p1, bool p2, bool p3)
		{
			ISessionViewListener __this = Java.Lang.Object.GetObject<ISessionViewListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.OnSessionViewLeftTouch (p0, p1, p2, p3);
		}

		private IntPtr id_onSessionViewLeftTouch_IIZZ;
		public unsafe void OnSessionViewLeftTouch (int p0, int p1, bool p2, bool p3)
		{
			if (id_onSessionViewLeftTouch_IIZZ == IntPtr.Zero)
				id_onSessionViewLeftTouch_IIZZ = JNIEnv.GetMethodID (class_ref, "onSessionViewLeftTouch", "(IIZZ)V");
			// Arguments go into a stack buffer of JValue in declaration order. For
			// OnSessionViewLeftTouch(3, 4, true, false) the buffer holds 3, 4, true, false. Count
			// and types must match (IIZZ)V, or Java reads the slots as the wrong types.
			JValue* __args = stackalloc JValue [4];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			__args [2] = new JValue (p2);
			__args [3] = new JValue (p3);
			JNIEnv.CallVoidMethod (Handle, id_onSessionViewLeftTouch_IIZZ, __args);
		}

		static Delegate? cb_onSessionViewMove_II;
		static Delegate GetOnSessionViewMove_IIHandler ()
		{
			if (cb_onSessionViewMove_II == null)
				cb_onSessionViewMove_II = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, int>) n_OnSessionViewMove_II);
			return cb_onSessionViewMove_II;
		}

		static void n_OnSessionViewMove_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
		{
			ISessionViewListener __this = Java.Lang.Object.GetObject<ISessionViewListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.OnSessionViewMove (p0, p1);
		}

		private IntPtr id_onSessionViewMove_II;
		public unsafe void OnSessionViewMove (int p0, int p1)
		{
			if (id_onSessionViewMove_II == IntPtr.Zero)
				id_onSessionViewMove_II = JNIEnv.GetMethodID (class_ref, "onSessionViewMove", "(II)V");
			// Two int slots, in the order that (II)V expects.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			JNIEnv.CallVoidMethod (Handle, id_onSessionViewMove_II, __args);
		}

		static Delegate? cb_onSessionViewRightTouch_IIZ;
		static Delegate GetOnSessionViewRightTouch_IIZHandler ()
		{
			if (cb_onSessionViewRightTouch_IIZ == null)
				cb_onSessionViewRightTouch_IIZ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, int, bool>) n_OnSessionViewRightTouch_IIZ);
			return cb_onSessionViewRightTouch_IIZ;
		}

		static void n_OnSessionViewRightTouch_IIZ (IntPtr jnienv, IntPtr native__this, int p0, int p1, bool p2)
		{
			ISessionViewListener __this = Java.Lang.Object.GetObject<ISessionViewListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.OnSessionViewRightTouch (p0, p1, p2);
		}

		private IntPtr id_onSessionViewRightTouch_IIZ;
		public unsafe void OnSessionViewRightTouch (int p0, int p1, bool p2)
		{
			if (id_onSessionViewRightTouch_IIZ == IntPtr.Zero)
				id_onSessionViewRightTouch_IIZ = JNIEnv.GetMethodID (class_ref, "onSessionViewRightTouch", "(IIZ)V");
			// Three slots, int, int, boolean, matching (IIZ)V; p2 is stored as a Java boolean.
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			__args [2] = new JValue (p2);
			JNIEnv.CallVoidMethod (Handle, id_onSessionViewRightTouch_IIZ, __args);
		}

		static Delegate? cb_onSessionViewScroll_Z;
		static Delegate GetOnSessionViewScroll_ZHandler ()
		{
			if (cb_onSessionViewScroll_Z == null)
				cb_onSessionViewScroll_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_OnSessionViewScroll_Z);
			return cb_onSessionViewScroll_Z;
		}

		static void n_OnSessionViewScroll_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			ISessionViewListener __this = Java.Lang.Object.GetObject<ISessionViewListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.OnSessionViewScroll (p0);
		}

		private IntPtr id_onSessionViewScroll_Z;
		public unsafe void OnSessionViewScroll (bool p0)
		{
			if (id_onSessionViewScroll_Z == IntPtr.Zero)
				id_onSessionViewScroll_Z = JNIEnv.GetMethodID (class_ref, "onSessionViewScroll", "(Z)V");
			// A single boolean slot for (Z)V. The buffer lives only for this call, which is enough
			// because JNI reads it during CallVoidMethod.
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod (Handle, id_onSessionViewScroll_Z, __args);
		}

	}
}
