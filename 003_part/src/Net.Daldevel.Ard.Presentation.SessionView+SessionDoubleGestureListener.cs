/*
 * Wraps the Java SessionView$SessionDoubleGestureListener, which implements
 * DoubleGestureDetector's listener, so .NET code can call its four callbacks and subclass it. Each
 * callback pairs a public virtual method that calls into Java with a static n_ method that Java
 * invokes through a cached delegate. The n_ method finds the .NET peer and calls the virtual
 * method, so a .NET override runs when Java fires the callback. When the instance is a .NET
 * subclass, the outgoing call is made nonvirtually on ThresholdClass, so it reaches the Java body
 * and does not bounce back into the override.
 */
using System;
using Android.Runtime;
using Android.Views;
using Net.Daldevel.Ard.Utils;

namespace Net.Daldevel.Ard.Presentation;

public partial class SessionView {
	[Register ("net/daldevel/ard/presentation/SessionView$SessionDoubleGestureListener", DoNotGenerateAcw=true)]
	public partial class SessionDoubleGestureListener : Java.Lang.Object, DoubleGestureDetector.IOnDoubleGestureListener {
		/// <summary>
		/// Cache that JNIEnv.FindClass fills on the first read of class_ref. Later reads return the
		/// cached class without another lookup.
		/// </summary>
		internal static nint java_class_handle;
		internal static nint class_ref {
			get {
				return JNIEnv.FindClass ("net/daldevel/ard/presentation/SessionView$SessionDoubleGestureListener", ref java_class_handle);
			}
		}

		/// <summary>
		/// The Java class whose method bodies the nonvirtual branches target when this object is a
		/// .NET subclass.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (SessionDoubleGestureListener); }
		}

		/// <summary>
		/// Used by the runtime to wrap a Java object that already exists. transfer says whether
		/// this wrapper takes over the reference.
		/// </summary>
		protected SessionDoubleGestureListener (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// A static method ID shared by every instance, because it depends only on the class. Zero
		/// means it has not been resolved yet.
		/// </summary>
		static IntPtr id_onDoubleTouchDown_Landroid_view_MotionEvent_;
		[Register ("onDoubleTouchDown", "(Landroid/view/MotionEvent;)Z", "GetOnDoubleTouchDown_Landroid_view_MotionEvent_Handler")]
		public virtual unsafe bool OnDoubleTouchDown (Android.Views.MotionEvent? p0)
		{
			if (id_onDoubleTouchDown_Landroid_view_MotionEvent_ == IntPtr.Zero)
				id_onDoubleTouchDown_Landroid_view_MotionEvent_ = JNIEnv.GetMethodID (class_ref, "onDoubleTouchDown", "(Landroid/view/MotionEvent;)Z");
			JValue* __args = stackalloc JValue [1];
			// The MotionEvent is passed as an object reference in the single slot that
			// (Landroid/view/MotionEvent;)Z expects.
			__args [0] = new JValue (p0);
			bool __rm;
			// If GetType is exactly this type, a normal virtual call is made. Otherwise a .NET
			// subclass may have overridden the method and called base. For example, in class
			// MyListener : SessionDoubleGestureListener, GetType() is MyListener, so the
			// nonvirtual call on ThresholdClass reaches the Java body instead of recursing into
			// the override. That branch looks up the method ID on every call.
			if (GetType () == ThresholdType)
				__rm = JNIEnv.CallBooleanMethod  (Handle, id_onDoubleTouchDown_Landroid_view_MotionEvent_, __args);
			else
				__rm = JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onDoubleTouchDown", "(Landroid/view/MotionEvent;)Z"), __args);
			// Java's boolean result is returned unchanged.
			return __rm;
		}

		static IntPtr id_onDoubleTouchScroll_Landroid_view_MotionEvent_Landroid_view_MotionEvent_;
		[Register ("onDoubleTouchScroll", "(Landroid/view/MotionEvent;Landroid/view/MotionEvent;)Z", "GetOnDoubleTouchScroll_Landroid_view_MotionEvent_Landroid_view_MotionEvent_Handler")]
		public virtual unsafe bool OnDoubleTouchScroll (Android.Views.MotionEvent? p0, Android.Views.MotionEvent? p1)
		{
			// The ID is cached separately from the single-argument callbacks because its signature
			// takes two MotionEvent objects.
			if (id_onDoubleTouchScroll_Landroid_view_MotionEvent_Landroid_view_MotionEvent_ == IntPtr.Zero)
				id_onDoubleTouchScroll_Landroid_view_MotionEvent_Landroid_view_MotionEvent_ = JNIEnv.GetMethodID (class_ref, "onDoubleTouchScroll", "(Landroid/view/MotionEvent;Landroid/view/MotionEvent;)Z");
			// Two object slots, filled in the order p0 then p1 as the signature lists them.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			bool __rm;
			// Uses the same exact-type test as OnDoubleTouchDown to choose between a virtual and a
			// nonvirtual call.
			if (GetType () == ThresholdType)
				__rm = JNIEnv.CallBooleanMethod  (Handle, id_onDoubleTouchScroll_Landroid_view_MotionEvent_Landroid_view_MotionEvent_, __args);
			else
				__rm = JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onDoubleTouchScroll", "(Landroid/view/MotionEvent;Landroid/view/MotionEvent;)Z"), __args);
			return __rm;
		}

		static IntPtr id_onDoubleTouchSingleTap_Landroid_view_MotionEvent_;
		[Register ("onDoubleTouchSingleTap", "(Landroid/view/MotionEvent;)Z", "GetOnDoubleTouchSingleTap_Landroid_view_MotionEvent_Handler")]
		public virtual unsafe bool OnDoubleTouchSingleTap (Android.Views.MotionEvent? p0)
		{
			if (id_onDoubleTouchSingleTap_Landroid_view_MotionEvent_ == IntPtr.Zero)
				id_onDoubleTouchSingleTap_Landroid_view_MotionEvent_ = JNIEnv.GetMethodID (class_ref, "onDoubleTouchSingleTap", "(Landroid/view/MotionEvent;)Z");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			bool __rm;
			// Same dispatch rule as the other callbacks. A subclass that calls
			// base.OnDoubleTouchSingleTap lands in the Java implementation.
			if (GetType () == ThresholdType)
				__rm = JNIEnv.CallBooleanMethod  (Handle, id_onDoubleTouchSingleTap_Landroid_view_MotionEvent_, __args);
			else
				__rm = JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onDoubleTouchSingleTap", "(Landroid/view/MotionEvent;)Z"), __args);
			return __rm;
		}

		static IntPtr id_onDoubleTouchUp_Landroid_view_MotionEvent_;
		[Register ("onDoubleTouchUp", "(Landroid/view/MotionEvent;)Z", "GetOnDoubleTouchUp_Landroid_view_MotionEvent_Handler")]
		public virtual unsafe bool OnDoubleTouchUp (Android.Views.MotionEvent? p0)
		{
			if (id_onDoubleTouchUp_Landroid_view_MotionEvent_ == IntPtr.Zero)
				id_onDoubleTouchUp_Landroid_view_MotionEvent_ = JNIEnv.GetMethodID (class_ref, "onDoubleTouchUp", "(Landroid/view/MotionEvent;)Z");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			bool __rm;
			// Exact type uses the cached ID; a subclass gets a fresh GetMethodID on ThresholdClass
			// for each call.
			if (GetType () == ThresholdType)
				__rm = JNIEnv.CallBooleanMethod  (Handle, id_onDoubleTouchUp_Landroid_view_MotionEvent_, __args);
			else
				__rm = JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onDoubleTouchUp", "(Landroid/view/MotionEvent;)Z"), __args);
			return __rm;
		}

		/// <summary>
		/// Created on first request and reused. The static field keeps the delegate reachable for
		/// as long as the type is loaded.
		/// </summary>
		static Delegate? cb_onDoubleTouchDown_Landroid_view_MotionEvent_;
		static Delegate GetOnDoubleTouchDown_Landroid_view_MotionEvent_Handler ()
		{
			if (cb_onDoubleTouchDown_Landroid_view_MotionEvent_ == null)
				cb_onDoubleTouchDown_Landroid_view_MotionEvent_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, bool>) n_OnDoubleTouchDown_Landroid_view_MotionEvent_);
			return cb_onDoubleTouchDown_Landroid_view_MotionEvent_;
		}

		/// <summary>
		/// The references arrive owned by the JNI caller, so both lookups use DoNotTransfer. p0 may
		/// be null, which the virtual method's nullable parameter allows. The call goes through the
		/// virtual method, so a .NET override answers Java.
		/// </summary>
		static bool n_OnDoubleTouchDown_Landroid_view_MotionEvent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			SessionDoubleGestureListener __this = Java.Lang.Object.GetObject<SessionDoubleGestureListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			Android.Views.MotionEvent? p0 = Java.Lang.Object.GetObject<Android.Views.MotionEvent> (native_p0, JniHandleOwnership.DoNotTransfer);
			return __this.OnDoubleTouchDown (p0);
		}

		static Delegate? cb_onDoubleTouchScroll_Landroid_view_MotionEvent_Landroid_view_MotionEvent_;
		static Delegate GetOnDoubleTouchScroll_Landroid_view_MotionEvent_Landroid_view_MotionEvent_Handler ()
		{
			if (cb_onDoubleTouchScroll_Landroid_view_MotionEvent_Landroid_view_MotionEvent_ == null)
				cb_onDoubleTouchScroll_Landroid_view_MotionEvent_Landroid_view_MotionEvent_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, bool>) n_OnDoubleTouchScroll_Landroid_view_MotionEvent_Landroid_view_MotionEvent_);
			return cb_onDoubleTouchScroll_Landroid_view_MotionEvent_Landroid_view_MotionEvent_;
		}

		/// <summary>
		/// Wraps each MotionEvent on its own and passes them in Java's argument order, so p0 and p1
		/// never swap.
		/// </summary>
		static bool n_OnDoubleTouchScroll_Landroid_view_MotionEvent_Landroid_view_MotionEvent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			SessionDoubleGestureListener __this = Java.Lang.Object.GetObject<SessionDoubleGestureListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			Android.Views.MotionEvent? p0 = Java.Lang.Object.GetObject<Android.Views.MotionEvent> (native_p0, JniHandleOwnership.DoNotTransfer);
			Android.Views.MotionEvent? p1 = Java.Lang.Object.GetObject<Android.Views.MotionEvent> (native_p1, JniHandleOwnership.DoNotTransfer);
			return __this.OnDoubleTouchScroll (p0, p1);
		}

		static Delegate? cb_onDoubleTouchSingleTap_Landroid_view_MotionEvent_;
		static Delegate GetOnDoubleTouchSingleTap_Landroid_view_MotionEvent_Handler ()
		{
			if (cb_onDoubleTouchSingleTap_Landroid_view_MotionEvent_ == null)
				cb_onDoubleTouchSingleTap_Landroid_view_MotionEvent_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, bool>) n_OnDoubleTouchSingleTap_Landroid_view_MotionEvent_);
			return cb_onDoubleTouchSingleTap_Landroid_view_MotionEvent_;
		}

		/// <summary>
		/// Same forwarding as the other n_ methods: peer lookup, wrap the event, call the virtual
		/// method, return its boolean to Java.
		/// </summary>
		static bool n_OnDoubleTouchSingleTap_Landroid_view_MotionEvent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			SessionDoubleGestureListener __this = Java.Lang.Object.GetObject<SessionDoubleGestureListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			Android.Views.MotionEvent? p0 = Java.Lang.Object.GetObject<Android.Views.MotionEvent> (native_p0, JniHandleOwnership.DoNotTransfer);
			return __this.OnDoubleTouchSingleTap (p0);
		}

		static Delegate? cb_onDoubleTouchUp_Landroid_view_MotionEvent_;
		static Delegate GetOnDoubleTouchUp_Landroid_view_MotionEvent_Handler ()
		{
			if (cb_onDoubleTouchUp_Landroid_view_MotionEvent_ == null)
				cb_onDoubleTouchUp_Landroid_view_MotionEvent_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, bool>) n_OnDoubleTouchUp_Landroid_view_MotionEvent_);
			return cb_onDoubleTouchUp_Landroid_view_MotionEvent_;
		}

		/// <summary>
		/// Forwards onDoubleTouchUp to the virtual method. Java receives whatever the override or
		/// the Java body returns.
		/// </summary>
		static bool n_OnDoubleTouchUp_Landroid_view_MotionEvent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			SessionDoubleGestureListener __this = Java.Lang.Object.GetObject<SessionDoubleGestureListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			Android.Views.MotionEvent? p0 = Java.Lang.Object.GetObject<Android.Views.MotionEvent> (native_p0, JniHandleOwnership.DoNotTransfer);
			return __this.OnDoubleTouchUp (p0);
		}

	}
}
