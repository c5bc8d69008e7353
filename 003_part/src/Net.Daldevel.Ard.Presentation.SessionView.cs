/*
 * Binds the Java SessionView, an Android View subclass, so .NET can create it, read its surface
 * size, touch pointer padding and zoom, change zoom, trackpad mode, invalid region, scale gesture
 * detector and listener, and subclass it. Each Java method gets a cached JNI ID and a public
 * virtual member. That member calls virtually when the object is exactly SessionView and
 * nonvirtually on ThresholdClass for a .NET subclass. A static n_ callback lets Java reach .NET
 * overrides. The six listener events share one ISessionViewListenerImplementor, held through a
 * weak reference, created on the first add and detached by SetSessionViewListener(null) once no
 * handler remains.
 */
using System;
using Android.Runtime;
using Java.Interop;
using Android.Content;
using Android.Util;
using Android.Graphics;
using Android.Views;
using Net.Daldevel.Ard.Utils;
using Android.Graphics.Drawables;

namespace Net.Daldevel.Ard.Presentation {
	[Register ("net/daldevel/ard/presentation/SessionView", DoNotGenerateAcw=true)]
	public partial class SessionView : Android.Views.View
	{
		/// <summary>
		/// Field ID for the Java lockObj field. It is looked up on the first get or set and then
		/// shared by both accessors.
		/// </summary>
		static IntPtr lockObj_jfieldId;

		[Register ("lockObj")]
		public Java.Lang.Object? LockObj {
			get {
				if (lockObj_jfieldId == IntPtr.Zero)
					lockObj_jfieldId = JNIEnv.GetFieldID (class_ref, "lockObj", "Ljava/lang/Object;");
				// GetObjectField returns a new local reference, and TransferLocalRef hands it to
				// the wrapper so the caller does not delete it separately.
				IntPtr __ret = JNIEnv.GetObjectField (Handle, lockObj_jfieldId);
				return Java.Lang.Object.GetObject<Java.Lang.Object> (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (lockObj_jfieldId == IntPtr.Zero)
					lockObj_jfieldId = JNIEnv.GetFieldID (class_ref, "lockObj", "Ljava/lang/Object;");
				// The value becomes a local reference only for SetField. It is deleted in finally,
				// so it is released even if SetField throws.
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				try {
					JNIEnv.SetField (Handle, lockObj_jfieldId, native_value);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// FindClass fills this on the first read of class_ref. Later reads reuse the cached class.
		/// </summary>
		internal static nint java_class_handle;
		internal static nint class_ref {
			get {
				return JNIEnv.FindClass ("net/daldevel/ard/presentation/SessionView", ref java_class_handle);
			}
		}

		/// <summary>
		/// Target class for every nonvirtual call below, used when a .NET subclass is the receiver.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (SessionView); }
		}

		/// <summary>
		/// Wraps a Java object that already exists, for instance one inflated from layout, without
		/// running a Java constructor.
		/// </summary>
		protected SessionView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Constructor ID for (Context, AttributeSet), cached after the first plain SessionView is
		/// built this way.
		/// </summary>
		static IntPtr id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_;
		[Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;)V", "")]
		public unsafe SessionView (Context? p0, IAttributeSet? p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The base constructor runs with IntPtr.Zero. A non-zero Handle at this point means a
			// peer is already attached, and creating another would leave two Java objects.
			if (Handle != IntPtr.Zero)
				return;

			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			// A .NET subclass is created through its own Java class, found from GetType(), with
			// the same signature. Its Java side can then call back into .NET overrides. Only a
			// plain SessionView uses the cached constructor ID.
			if (GetType () != typeof (SessionView)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "(Landroid/content/Context;Landroid/util/AttributeSet;)V", __args),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "(Landroid/content/Context;Landroid/util/AttributeSet;)V", __args);
				return;
			}

			if (id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_ == IntPtr.Zero)
				id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/content/Context;Landroid/util/AttributeSet;)V");
			// StartCreateInstance allocates the object and SetHandle takes the local reference.
			// FinishCreateInstance then runs the Java constructor, so the peer exists before any
			// constructor code calls back.
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_, __args),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_, __args);
		}

		static IntPtr id_ctor_Landroid_content_Context_;
		[Register (".ctor", "(Landroid/content/Context;)V", "")]
		public unsafe SessionView (Context? p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			// A single slot for the Context. p0 may be null, matching the nullable parameter.
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (GetType () != typeof (SessionView)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "(Landroid/content/Context;)V", __args),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "(Landroid/content/Context;)V", __args);
				return;
			}

			// This ID is cached separately from the two- and three-argument constructors because
			// each signature resolves a different Java constructor.
			if (id_ctor_Landroid_content_Context_ == IntPtr.Zero)
				id_ctor_Landroid_content_Context_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/content/Context;)V");
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Landroid_content_Context_, __args),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Landroid_content_Context_, __args);
		}

		static IntPtr id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_I;
		[Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;I)V", "")]
		public unsafe SessionView (Context? p0, IAttributeSet? p1, int p2) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			// The int p2 is packed after the two object slots, as
			// (Landroid/content/Context;Landroid/util/AttributeSet;I)V requires.
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			__args [2] = new JValue (p2);
			if (GetType () != typeof (SessionView)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "(Landroid/content/Context;Landroid/util/AttributeSet;I)V", __args),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "(Landroid/content/Context;Landroid/util/AttributeSet;I)V", __args);
				return;
			}

			// Same three-step construction as the other constructors: resolve the ID once,
			// allocate and bind, then run the constructor.
			if (id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_I == IntPtr.Zero)
				id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_I = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/content/Context;Landroid/util/AttributeSet;I)V");
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_I, __args),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_I, __args);
		}

		/// <summary>
		/// The handler getter named in the Register attribute on SurfaceHeight's getter. The cached
		/// delegate lets Java's getSurfaceHeight reach a .NET override.
		/// </summary>
		static Delegate? cb_getSurfaceHeight;
		static Delegate GetGetSurfaceHeightHandler ()
		{
			if (cb_getSurfaceHeight == null)
				cb_getSurfaceHeight = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetSurfaceHeight);
			return cb_getSurfaceHeight;
		}

		/// <summary>
		/// Returns the managed property, so a subclass override answers the Java call.
		/// </summary>
		static int n_GetSurfaceHeight (IntPtr jnienv, IntPtr native__this)
		{
			SessionView __this = Java.Lang.Object.GetObject<SessionView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.SurfaceHeight;
		}

		static IntPtr id_getSurfaceHeight;
		/// <summary>
		/// A .NET subclass that overrides this and calls base.SurfaceHeight takes the nonvirtual
		/// branch. That returns the Java getter's int instead of recursing. In that branch the
		/// method ID is fetched on every read.
		/// </summary>
		public virtual int SurfaceHeight {
			[Register ("getSurfaceHeight", "()I", "GetGetSurfaceHeightHandler")]
			get {
				if (id_getSurfaceHeight == IntPtr.Zero)
					id_getSurfaceHeight = JNIEnv.GetMethodID (class_ref, "getSurfaceHeight", "()I");
				if (GetType () == ThresholdType)
					return JNIEnv.CallIntMethod (Handle, id_getSurfaceHeight);
				else
					return JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getSurfaceHeight", "()I"));
			}
		}

		static Delegate? cb_getSurfaceWidth;
		static Delegate GetGetSurfaceWidthHandler ()
		{
			if (cb_getSurfaceWidth == null)
				cb_getSurfaceWidth = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetSurfaceWidth);
			return cb_getSurfaceWidth;
		}

		/// <summary>
		/// Forwards Java's getSurfaceWidth to the managed property, so a .NET override supplies the
		/// int Java receives.
		/// </summary>
		static int n_GetSurfaceWidth (IntPtr jnienv, IntPtr native__this)
		{
			SessionView __this = Java.Lang.Object.GetObject<SessionView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.SurfaceWidth;
		}

		static IntPtr id_getSurfaceWidth;
		public virtual int SurfaceWidth {
			[Register ("getSurfaceWidth", "()I", "GetGetSurfaceWidthHandler")]
			get {
				if (id_getSurfaceWidth == IntPtr.Zero)
					id_getSurfaceWidth = JNIEnv.GetMethodID (class_ref, "getSurfaceWidth", "()I");
				if (GetType () == ThresholdType)
					return JNIEnv.CallIntMethod (Handle, id_getSurfaceWidth);
				else
					return JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getSurfaceWidth", "()I"));
			}
		}

		static Delegate? cb_getTouchPointerPaddingHeight;
		static Delegate GetGetTouchPointerPaddingHeightHandler ()
		{
			if (cb_getTouchPointerPaddingHeight == null)
				cb_getTouchPointerPaddingHeight = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetTouchPointerPaddingHeight);
			return cb_getTouchPointerPaddingHeight;
		}

		/// <summary>
		/// Java-to-.NET entry for getTouchPointerPaddingHeight, resolved through the peer as the
		/// other getters are.
		/// </summary>
		static int n_GetTouchPointerPaddingHeight (IntPtr jnienv, IntPtr native__this)
		{
			SessionView __this = Java.Lang.Object.GetObject<SessionView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.TouchPointerPaddingHeight;
		}

		static IntPtr id_getTouchPointerPaddingHeight;
		/// <summary>
		/// Only a getter is bound here. SetTouchPointerPadding is a separate Java method that takes
		/// two ints.
		/// </summary>
		public virtual int TouchPointerPaddingHeight {
			[Register ("getTouchPointerPaddingHeight", "()I", "GetGetTouchPointerPaddingHeightHandler")]
			get {
				if (id_getTouchPointerPaddingHeight == IntPtr.Zero)
					id_getTouchPointerPaddingHeight = JNIEnv.GetMethodID (class_ref, "getTouchPointerPaddingHeight", "()I");
				if (GetType () == ThresholdType)
					return JNIEnv.CallIntMethod (Handle, id_getTouchPointerPaddingHeight);
				else
					return JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getTouchPointerPaddingHeight", "()I"));
			}
		}

		static Delegate? cb_getTouchPointerPaddingWidth;
		static Delegate GetGetTouchPointerPaddingWidthHandler ()
		{
			if (cb_getTouchPointerPaddingWidth == null)
				cb_getTouchPointerPaddingWidth = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetTouchPointerPaddingWidth);
			return cb_getTouchPointerPaddingWidth;
		}

		static int n_GetTouchPointerPaddingWidth (IntPtr jnienv, IntPtr native__this)
		{
			SessionView __this = Java.Lang.Object.GetObject<SessionView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.TouchPointerPaddingWidth;
		}

		static IntPtr id_getTouchPointerPaddingWidth;
		public virtual int TouchPointerPaddingWidth {
			[Register ("getTouchPointerPaddingWidth", "()I", "GetGetTouchPointerPaddingWidthHandler")]
			get {
				if (id_getTouchPointerPaddingWidth == IntPtr.Zero)
					id_getTouchPointerPaddingWidth = JNIEnv.GetMethodID (class_ref, "getTouchPointerPaddingWidth", "()I");
				if (GetType () == ThresholdType)
					return JNIEnv.CallIntMethod (Handle, id_getTouchPointerPaddingWidth);
				else
					return JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getTouchPointerPaddingWidth", "()I"));
			}
		}

		static Delegate? cb_getZoom;
		static Delegate GetGetZoomHandler ()
		{
			if (cb_getZoom == null)
				cb_getZoom = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, float>) n_GetZoom);
			return cb_getZoom;
		}

		/// <summary>
		/// Lets Java's getZoom reach a .NET override of Zoom. The float passes through unchanged.
		/// </summary>
		static float n_GetZoom (IntPtr jnienv, IntPtr native__this)
		{
			SessionView __this = Java.Lang.Object.GetObject<SessionView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.Zoom;
		}

		static Delegate? cb_setZoom_F;
		static Delegate GetSetZoom_FHandler ()
		{
			if (cb_setZoom_F == null)
				cb_setZoom_F = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, float>) n_SetZoom_F);
			return cb_setZoom_F;
		}

		/// <summary>
		/// The Java setZoom argument is assigned to the managed property, so an overriding setter
		/// runs for calls that start in Java.
		/// </summary>
		static void n_SetZoom_F (IntPtr jnienv, IntPtr native__this, float p0)
		{
			SessionView __this = Java.Lang.Object.GetObject<SessionView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.Zoom = p0;
		}

		/// <summary>
		/// The getter and setter keep separate cached IDs because they resolve different Java
		/// methods, getZoom ()F and setZoom (F)V.
		/// </summary>
		static IntPtr id_getZoom;
		static IntPtr id_setZoom_F;
		/// <summary>
		/// The value crosses JNI as a Java float. The setter packs it into a single JValue, and the
		/// getter returns the float that CallFloatMethod produces.
		/// </summary>
		public virtual unsafe float Zoom {
			[Register ("getZoom", "()F", "GetGetZoomHandler")]
			get {
				if (id_getZoom == IntPtr.Zero)
					id_getZoom = JNIEnv.GetMethodID (class_ref, "getZoom", "()F");
				if (GetType () == ThresholdType)
					return JNIEnv.CallFloatMethod (Handle, id_getZoom);
				else
					return JNIEnv.CallNonvirtualFloatMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getZoom", "()F"));
			}
			[Register ("setZoom", "(F)V", "GetSetZoom_FHandler")]
			set {
				if (id_setZoom_F == IntPtr.Zero)
					id_setZoom_F = JNIEnv.GetMethodID (class_ref, "setZoom", "(F)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (value);
				// Setter dispatch follows the getter: virtual for an exact SessionView, nonvirtual
				// on ThresholdClass for a subclass.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_setZoom_F, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setZoom", "(F)V"), __args);
			}
		}

		static Delegate? cb_addInvalidRegion_Landroid_graphics_Rect_;
		static Delegate GetAddInvalidRegion_Landroid_graphics_Rect_Handler ()
		{
			if (cb_addInvalidRegion_Landroid_graphics_Rect_ == null)
				cb_addInvalidRegion_Landroid_graphics_Rect_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_AddInvalidRegion_Landroid_graphics_Rect_);
			return cb_addInvalidRegion_Landroid_graphics_Rect_;
		}

		/// <summary>
		/// The Rect is wrapped with DoNotTransfer, so the JNI reference stays owned by the Java
		/// caller. p0 may be null.
		/// </summary>
		static void n_AddInvalidRegion_Landroid_graphics_Rect_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			SessionView __this = Java.Lang.Object.GetObject<SessionView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			Android.Graphics.Rect? p0 = Java.Lang.Object.GetObject<Android.Graphics.Rect> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.AddInvalidRegion (p0);
		}

		static IntPtr id_addInvalidRegion_Landroid_graphics_Rect_;
		/// <summary>
		/// The Rect travels as an object reference in one slot. Whatever the Java method does with
		/// it happens on the Java side.
		/// </summary>
		[Register ("addInvalidRegion", "(Landroid/graphics/Rect;)V", "GetAddInvalidRegion_Landroid_graphics_Rect_Handler")]
		public virtual unsafe void AddInvalidRegion (Android.Graphics.Rect? p0)
		{
			if (id_addInvalidRegion_Landroid_graphics_Rect_ == IntPtr.Zero)
				id_addInvalidRegion_Landroid_graphics_Rect_ = JNIEnv.GetMethodID (class_ref, "addInvalidRegion", "(Landroid/graphics/Rect;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_addInvalidRegion_Landroid_graphics_Rect_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "addInvalidRegion", "(Landroid/graphics/Rect;)V"), __args);
		}

		static Delegate? cb_invalidateRegion;
		static Delegate GetInvalidateRegionHandler ()
		{
			if (cb_invalidateRegion == null)
				cb_invalidateRegion = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_InvalidateRegion);
			return cb_invalidateRegion;
		}

		static void n_InvalidateRegion (IntPtr jnienv, IntPtr native__this)
		{
			SessionView __this = Java.Lang.Object.GetObject<SessionView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.InvalidateRegion ();
		}

		static IntPtr id_invalidateRegion;
		/// <summary>
		/// Takes no arguments, so neither JNI call passes an argument buffer.
		/// </summary>
		[Register ("invalidateRegion", "()V", "GetInvalidateRegionHandler")]
		public virtual void InvalidateRegion ()
		{
			if (id_invalidateRegion == IntPtr.Zero)
				id_invalidateRegion = JNIEnv.GetMethodID (class_ref, "invalidateRegion", "()V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_invalidateRegion);
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "invalidateRegion", "()V"));
		}

		static Delegate? cb_isAtMaxZoom_F;
		static Delegate GetIsAtMaxZoom_FHandler ()
		{
			if (cb_isAtMaxZoom_F == null)
				cb_isAtMaxZoom_F = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, float, bool>) n_IsAtMaxZoom_F);
			return cb_isAtMaxZoom_F;
		}

		/// <summary>
		/// p0 is forwarded as Java passed it, and the managed method's boolean goes back to Java.
		/// </summary>
		static bool n_IsAtMaxZoom_F (IntPtr jnienv, IntPtr native__this, float p0)
		{
			SessionView __this = Java.Lang.Object.GetObject<SessionView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.IsAtMaxZoom (p0);
		}

		static IntPtr id_isAtMaxZoom_F;
		/// <summary>
		/// p0 is handed straight to Java's isAtMaxZoom. This wrapper applies no limit of its own,
		/// and the result is returned unchanged.
		/// </summary>
		[Register ("isAtMaxZoom", "(F)Z", "GetIsAtMaxZoom_FHandler")]
		public virtual unsafe bool IsAtMaxZoom (float p0)
		{
			if (id_isAtMaxZoom_F == IntPtr.Zero)
				id_isAtMaxZoom_F = JNIEnv.GetMethodID (class_ref, "isAtMaxZoom", "(F)Z");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			bool __rm;
			if (GetType () == ThresholdType)
				__rm = JNIEnv.CallBooleanMethod (Handle, id_isAtMaxZoom_F, __args);
			else
				__rm = JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "isAtMaxZoom", "(F)Z"), __args);
			return __rm;
		}

		static Delegate? cb_isAtMinZoom_F;
		static Delegate GetIsAtMinZoom_FHandler ()
		{
			if (cb_isAtMinZoom_F == null)
				cb_isAtMinZoom_F = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, float, bool>) n_IsAtMinZoom_F);
			return cb_isAtMinZoom_F;
		}

		static bool n_IsAtMinZoom_F (IntPtr jnienv, IntPtr native__this, float p0)
		{
			SessionView __this = Java.Lang.Object.GetObject<SessionView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.IsAtMinZoom (p0);
		}

		static IntPtr id_isAtMinZoom_F;
		/// <summary>
		/// Mirrors IsAtMaxZoom with the isAtMinZoom method. Both take a float and return a Java
		/// boolean.
		/// </summary>
		[Register ("isAtMinZoom", "(F)Z", "GetIsAtMinZoom_FHandler")]
		public virtual unsafe bool IsAtMinZoom (float p0)
		{
			if (id_isAtMinZoom_F == IntPtr.Zero)
				id_isAtMinZoom_F = JNIEnv.GetMethodID (class_ref, "isAtMinZoom", "(F)Z");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			bool __rm;
			if (GetType () == ThresholdType)
				__rm = JNIEnv.CallBooleanMethod (Handle, id_isAtMinZoom_F, __args);
			else
				__rm = JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "isAtMinZoom", "(F)Z"), __args);
			return __rm;
		}

		static Delegate? cb_onDraw_Landroid_graphics_Canvas_;
		static Delegate GetOnDraw_Landroid_graphics_Canvas_Handler ()
		{
			if (cb_onDraw_Landroid_graphics_Canvas_ == null)
				cb_onDraw_Landroid_graphics_Canvas_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnDraw_Landroid_graphics_Canvas_);
			return cb_onDraw_Landroid_graphics_Canvas_;
		}

		/// <summary>
		/// Java's onDraw reaches .NET here, and the Canvas is wrapped without taking its reference.
		/// </summary>
		static void n_OnDraw_Landroid_graphics_Canvas_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			SessionView __this = Java.Lang.Object.GetObject<SessionView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			Android.Graphics.Canvas? p0 = Java.Lang.Object.GetObject<Android.Graphics.Canvas> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnDraw (p0);
		}

		static IntPtr id_onDraw_Landroid_graphics_Canvas_;
		/// <summary>
		/// Declared new, so it hides Android.Views.View.OnDraw instead of overriding it. A call
		/// through a View reference runs View's member, not this one, and subclasses must override
		/// this method to see Java's onDraw callback.
		/// </summary>
		[Register ("onDraw", "(Landroid/graphics/Canvas;)V", "GetOnDraw_Landroid_graphics_Canvas_Handler")]
		public new virtual unsafe void OnDraw (Android.Graphics.Canvas? p0)
		{
			if (id_onDraw_Landroid_graphics_Canvas_ == IntPtr.Zero)
				id_onDraw_Landroid_graphics_Canvas_ = JNIEnv.GetMethodID (class_ref, "onDraw", "(Landroid/graphics/Canvas;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_onDraw_Landroid_graphics_Canvas_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onDraw", "(Landroid/graphics/Canvas;)V"), __args);
		}

		static Delegate? cb_onMeasure_II;
		static Delegate GetOnMeasure_IIHandler ()
		{
			if (cb_onMeasure_II == null)
				cb_onMeasure_II = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, int>) n_OnMeasure_II);
			return cb_onMeasure_II;
		}

		/// <summary>
		/// p0 and p1 arrive as two Java ints and are forwarded in that order.
		/// </summary>
		static void n_OnMeasure_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
		{
			SessionView __this = Java.Lang.Object.GetObject<SessionView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.OnMeasure (p0, p1);
		}

		static IntPtr id_onMeasure_II;
		/// <summary>
		/// Also declared new and hiding View.OnMeasure. p0 and p1 are passed in the (II)V order and
		/// are not interpreted by this wrapper.
		/// </summary>
		[Register ("onMeasure", "(II)V", "GetOnMeasure_IIHandler")]
		public new virtual unsafe void OnMeasure (int p0, int p1)
		{
			if (id_onMeasure_II == IntPtr.Zero)
				id_onMeasure_II = JNIEnv.GetMethodID (class_ref, "onMeasure", "(II)V");
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_onMeasure_II, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onMeasure", "(II)V"), __args);
		}

		static Delegate? cb_onSurfaceChange_Landroid_graphics_drawable_BitmapDrawable_;
		static Delegate GetOnSurfaceChange_Landroid_graphics_drawable_BitmapDrawable_Handler ()
		{
			if (cb_onSurfaceChange_Landroid_graphics_drawable_BitmapDrawable_ == null)
				cb_onSurfaceChange_Landroid_graphics_drawable_BitmapDrawable_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnSurfaceChange_Landroid_graphics_drawable_BitmapDrawable_);
			return cb_onSurfaceChange_Landroid_graphics_drawable_BitmapDrawable_;
		}

		static void n_OnSurfaceChange_Landroid_graphics_drawable_BitmapDrawable_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			SessionView __this = Java.Lang.Object.GetObject<SessionView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The BitmapDrawable reference belongs to the Java caller. DoNotTransfer wraps it
			// without taking ownership.
			Android.Graphics.Drawables.BitmapDrawable? p0 = Java.Lang.Object.GetObject<Android.Graphics.Drawables.BitmapDrawable> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnSurfaceChange (p0);
		}

		static IntPtr id_onSurfaceChange_Landroid_graphics_drawable_BitmapDrawable_;
		/// <summary>
		/// Passes one BitmapDrawable reference to Java's onSurfaceChange, with the same virtual or
		/// nonvirtual dispatch as the other methods.
		/// </summary>
		[Register ("onSurfaceChange", "(Landroid/graphics/drawable/BitmapDrawable;)V", "GetOnSurfaceChange_Landroid_graphics_drawable_BitmapDrawable_Handler")]
		public virtual unsafe void OnSurfaceChange (Android.Graphics.Drawables.BitmapDrawable? p0)
		{
			if (id_onSurfaceChange_Landroid_graphics_drawable_BitmapDrawable_ == IntPtr.Zero)
				id_onSurfaceChange_Landroid_graphics_drawable_BitmapDrawable_ = JNIEnv.GetMethodID (class_ref, "onSurfaceChange", "(Landroid/graphics/drawable/BitmapDrawable;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_onSurfaceChange_Landroid_graphics_drawable_BitmapDrawable_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onSurfaceChange", "(Landroid/graphics/drawable/BitmapDrawable;)V"), __args);
		}

		static Delegate? cb_setScaleGestureDetector_Landroid_view_ScaleGestureDetector_;
		static Delegate GetSetScaleGestureDetector_Landroid_view_ScaleGestureDetector_Handler ()
		{
			if (cb_setScaleGestureDetector_Landroid_view_ScaleGestureDetector_ == null)
				cb_setScaleGestureDetector_Landroid_view_ScaleGestureDetector_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetScaleGestureDetector_Landroid_view_ScaleGestureDetector_);
			return cb_setScaleGestureDetector_Landroid_view_ScaleGestureDetector_;
		}

		static void n_SetScaleGestureDetector_Landroid_view_ScaleGestureDetector_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			SessionView __this = Java.Lang.Object.GetObject<SessionView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			Android.Views.ScaleGestureDetector? p0 = Java.Lang.Object.GetObject<Android.Views.ScaleGestureDetector> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetScaleGestureDetector (p0);
		}

		static IntPtr id_setScaleGestureDetector_Landroid_view_ScaleGestureDetector_;
		/// <summary>
		/// Hands an Android ScaleGestureDetector to the Java view. A null p0 is allowed by the
		/// parameter type and is passed as a null reference.
		/// </summary>
		[Register ("setScaleGestureDetector", "(Landroid/view/ScaleGestureDetector;)V", "GetSetScaleGestureDetector_Landroid_view_ScaleGestureDetector_Handler")]
		public virtual unsafe void SetScaleGestureDetector (Android.Views.ScaleGestureDetector? p0)
		{
			if (id_setScaleGestureDetector_Landroid_view_ScaleGestureDetector_ == IntPtr.Zero)
				id_setScaleGestureDetector_Landroid_view_ScaleGestureDetector_ = JNIEnv.GetMethodID (class_ref, "setScaleGestureDetector", "(Landroid/view/ScaleGestureDetector;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_setScaleGestureDetector_Landroid_view_ScaleGestureDetector_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setScaleGestureDetector", "(Landroid/view/ScaleGestureDetector;)V"), __args);
		}

		static Delegate? cb_setSessionViewListener_Lnet_daldevel_ard_presentation_SessionView_SessionViewListener_;
		static Delegate GetSetSessionViewListener_Lnet_daldevel_ard_presentation_SessionView_SessionViewListener_Handler ()
		{
			if (cb_setSessionViewListener_Lnet_daldevel_ard_presentation_SessionView_SessionViewListener_ == null)
				cb_setSessionViewListener_Lnet_daldevel_ard_presentation_SessionView_SessionViewListener_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetSessionViewListener_Lnet_daldevel_ard_presentation_SessionView_SessionViewListener_);
			return cb_setSessionViewListener_Lnet_daldevel_ard_presentation_SessionView_SessionViewListener_;
		}

		static void n_SetSessionViewListener_Lnet_daldevel_ard_presentation_SessionView_SessionViewListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			SessionView __this = Java.Lang.Object.GetObject<SessionView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The listener reference is resolved to its .NET peer. A Java-only listener is wrapped
			// by ISessionViewListenerInvoker, which the interface's Register attribute names.
			ISessionViewListener? p0 = Java.Lang.Object.GetObject<ISessionViewListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetSessionViewListener (p0);
		}

		static IntPtr id_setSessionViewListener_Lnet_daldevel_ard_presentation_SessionView_SessionViewListener_;
		/// <summary>
		/// The event accessors below go through this same method. They pass their shared
		/// implementor when it is created and null once no handler remains.
		/// </summary>
		[Register ("setSessionViewListener", "(Lnet/daldevel/ard/presentation/SessionView$SessionViewListener;)V", "GetSetSessionViewListener_Lnet_daldevel_ard_presentation_SessionView_SessionViewListener_Handler")]
		public virtual unsafe void SetSessionViewListener (ISessionViewListener? p0)
		{
			if (id_setSessionViewListener_Lnet_daldevel_ard_presentation_SessionView_SessionViewListener_ == IntPtr.Zero)
				id_setSessionViewListener_Lnet_daldevel_ard_presentation_SessionView_SessionViewListener_ = JNIEnv.GetMethodID (class_ref, "setSessionViewListener", "(Lnet/daldevel/ard/presentation/SessionView$SessionViewListener;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_setSessionViewListener_Lnet_daldevel_ard_presentation_SessionView_SessionViewListener_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setSessionViewListener", "(Lnet/daldevel/ard/presentation/SessionView$SessionViewListener;)V"), __args);
		}

		static Delegate? cb_setTouchPointerPadding_II;
		static Delegate GetSetTouchPointerPadding_IIHandler ()
		{
			if (cb_setTouchPointerPadding_II == null)
				cb_setTouchPointerPadding_II = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, int>) n_SetTouchPointerPadding_II);
			return cb_setTouchPointerPadding_II;
		}

		static void n_SetTouchPointerPadding_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
		{
			SessionView __this = Java.Lang.Object.GetObject<SessionView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SetTouchPointerPadding (p0, p1);
		}

		static IntPtr id_setTouchPointerPadding_II;
		/// <summary>
		/// p0 and p1 are packed as two ints in the order (II)V lists them.
		/// </summary>
		[Register ("setTouchPointerPadding", "(II)V", "GetSetTouchPointerPadding_IIHandler")]
		public virtual unsafe void SetTouchPointerPadding (int p0, int p1)
		{
			if (id_setTouchPointerPadding_II == IntPtr.Zero)
				id_setTouchPointerPadding_II = JNIEnv.GetMethodID (class_ref, "setTouchPointerPadding", "(II)V");
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_setTouchPointerPadding_II, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setTouchPointerPadding", "(II)V"), __args);
		}

		static Delegate? cb_setTrackpad_Z;
		static Delegate GetSetTrackpad_ZHandler ()
		{
			if (cb_setTrackpad_Z == null)
				cb_setTrackpad_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetTrackpad_Z);
			return cb_setTrackpad_Z;
		}

		static void n_SetTrackpad_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			SessionView __this = Java.Lang.Object.GetObject<SessionView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SetTrackpad (p0);
		}

		static IntPtr id_setTrackpad_Z;
		/// <summary>
		/// One boolean slot for (Z)V. The value is passed unchanged to Java's setTrackpad.
		/// </summary>
		[Register ("setTrackpad", "(Z)V", "GetSetTrackpad_ZHandler")]
		public virtual unsafe void SetTrackpad (bool p0)
		{
			if (id_setTrackpad_Z == IntPtr.Zero)
				id_setTrackpad_Z = JNIEnv.GetMethodID (class_ref, "setTrackpad", "(Z)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_setTrackpad_Z, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setTrackpad", "(Z)V"), __args);
		}

		// event: SessionViewBeginTouch
		public event System.EventHandler SessionViewBeginTouch {
			// EventHelper reuses the implementor in weak_implementor_SetSessionViewListener if it
			// is still alive. Otherwise it builds one with
			// __CreateISessionViewListenerImplementor, passes it to SetSessionViewListener and
			// stores a weak reference to it. value is then added to
			// OnSessionViewBeginTouchHandler.
			add {
				EventHelper.AddEventHandler<ISessionViewListener, ISessionViewListenerImplementor>(ref weak_implementor_SetSessionViewListener, __CreateISessionViewListenerImplementor, SetSessionViewListener, (__h) => __h.OnSessionViewBeginTouchHandler += value);
			}
			// value is removed from the field. If __IsEmpty then reports all six fields null, the
			// listener is cleared with SetSessionViewListener(null).
			remove {
				EventHelper.RemoveEventHandler<ISessionViewListener, ISessionViewListenerImplementor>(ref weak_implementor_SetSessionViewListener, ISessionViewListenerImplementor.__IsEmpty, (__v) => SetSessionViewListener (null), (__h) => __h.OnSessionViewBeginTouchHandler -= value);
			}
		}

		// event: SessionViewEndTouch
		public event System.EventHandler SessionViewEndTouch {
			// Shares the same implementor as the other five events. Adding here does not replace
			// handlers attached to them.
			add {
				EventHelper.AddEventHandler<ISessionViewListener, ISessionViewListenerImplementor>(ref weak_implementor_SetSessionViewListener, __CreateISessionViewListenerImplementor, SetSessionViewListener, (__h) => __h.OnSessionViewEndTouchHandler += value);
			}
			// Clearing the last EndTouch handler detaches the listener only when the other five
			// fields are also empty.
			remove {
				EventHelper.RemoveEventHandler<ISessionViewListener, ISessionViewListenerImplementor>(ref weak_implementor_SetSessionViewListener, ISessionViewListenerImplementor.__IsEmpty, (__v) => SetSessionViewListener (null), (__h) => __h.OnSessionViewEndTouchHandler -= value);
			}
		}

		// event: SessionViewLeftTouch
		public event System.EventHandler<SessionView.SessionViewLeftTouchEventArgs> SessionViewLeftTouch {
			add {
				// The same add path as SessionViewBeginTouch, targeting the field that
				// OnSessionViewLeftTouch invokes.
				EventHelper.AddEventHandler<ISessionViewListener, ISessionViewListenerImplementor>(ref weak_implementor_SetSessionViewListener, __CreateISessionViewListenerImplementor, SetSessionViewListener, (__h) => __h.OnSessionViewLeftTouchHandler += value);
			}
			remove {
				EventHelper.RemoveEventHandler<ISessionViewListener, ISessionViewListenerImplementor>(ref weak_implementor_SetSessionViewListener, ISessionViewListenerImplementor.__IsEmpty, (__v) => SetSessionViewListener (null), (__h) => __h.OnSessionViewLeftTouchHandler -= value);
			}
		}

		// event: SessionViewMove
		public event System.EventHandler<SessionView.SessionViewMoveEventArgs> SessionViewMove {
			add {
				// Attaches to the move field of the shared implementor, creating and registering
				// the implementor first if none is alive.
				EventHelper.AddEventHandler<ISessionViewListener, ISessionViewListenerImplementor>(ref weak_implementor_SetSessionViewListener, __CreateISessionViewListenerImplementor, SetSessionViewListener, (__h) => __h.OnSessionViewMoveHandler += value);
			}
			remove {
				EventHelper.RemoveEventHandler<ISessionViewListener, ISessionViewListenerImplementor>(ref weak_implementor_SetSessionViewListener, ISessionViewListenerImplementor.__IsEmpty, (__v) => SetSessionViewListener (null), (__h) => __h.OnSessionViewMoveHandler -= value);
			}
		}

		// event: SessionViewRightTouch
		public event System.EventHandler<SessionView.SessionViewRightTouchEventArgs> SessionViewRightTouch {
			add {
				// Handlers added here receive SessionViewRightTouchEventArgs built from the three
				// Java arguments.
				EventHelper.AddEventHandler<ISessionViewListener, ISessionViewListenerImplementor>(ref weak_implementor_SetSessionViewListener, __CreateISessionViewListenerImplementor, SetSessionViewListener, (__h) => __h.OnSessionViewRightTouchHandler += value);
			}
			remove {
				EventHelper.RemoveEventHandler<ISessionViewListener, ISessionViewListenerImplementor>(ref weak_implementor_SetSessionViewListener, ISessionViewListenerImplementor.__IsEmpty, (__v) => SetSessionViewListener (null), (__h) => __h.OnSessionViewRightTouchHandler -= value);
			}
		}

		// event: SessionViewScroll
		public event System.EventHandler<SessionView.SessionViewScrollEventArgs> SessionViewScroll {
			add {
				EventHelper.AddEventHandler<ISessionViewListener, ISessionViewListenerImplementor>(ref weak_implementor_SetSessionViewListener, __CreateISessionViewListenerImplementor, SetSessionViewListener, (__h) => __h.OnSessionViewScrollHandler += value);
			}
			remove {
				// The final removal across all six events is what triggers
				// SetSessionViewListener(null).
				EventHelper.RemoveEventHandler<ISessionViewListener, ISessionViewListenerImplementor>(ref weak_implementor_SetSessionViewListener, ISessionViewListenerImplementor.__IsEmpty, (__v) => SetSessionViewListener (null), (__h) => __h.OnSessionViewScrollHandler -= value);
			}
		}
		/// <summary>
		/// Passes this as sender, so every event handler receives the view itself.
		/// </summary>
		ISessionViewListenerImplementor __CreateISessionViewListenerImplementor ()
		{
			return new ISessionViewListenerImplementor (this);
		}

		/// <summary>
		/// A weak reference, so the view's .NET side does not keep the implementor alive on its
		/// own. While it lives, this one instance serves all six events.
		/// </summary>
		WeakReference? weak_implementor_SetSessionViewListener;
	}
}
