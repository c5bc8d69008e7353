/*
 * Wraps the Java SessionView$SessionGestureListener, a subclass of the utility
 * GestureDetector.SimpleOnGestureListener, so .NET code can construct it or subclass it. The
 * members here only resolve this class, report the threshold class and type for nonvirtual
 * dispatch, and create the Java object. Gesture callbacks come from the base wrapper.
 */
using System;
using Android.Runtime;
using Android.Views;
using Net.Daldevel.Ard.Utils;

namespace Net.Daldevel.Ard.Presentation;

public partial class SessionView {

	[Register ("net/daldevel/ard/presentation/SessionView$SessionGestureListener", DoNotGenerateAcw=true)]
	public partial class SessionGestureListener : global::Net.Daldevel.Ard.Utils.GestureDetector.SimpleOnGestureListener {
		/// <summary>
		/// new hides the base type's static of the same name, so this class resolves and caches its
		/// own Java class rather than the parent's.
		/// </summary>
		internal new static nint java_class_handle;
		internal static  new nint class_ref {
			get {
				return JNIEnv.FindClass ("net/daldevel/ard/presentation/SessionView$SessionGestureListener", ref java_class_handle);
			}
		}

		/// <summary>
		/// Constructor ID, cached after the first plain SessionGestureListener is created.
		/// Subclasses do not use it.
		/// </summary>
		static IntPtr id_ctor_Lnet_daldevel_ard_presentation_SessionView_Lnet_daldevel_ard_presentation_SessionView_;

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (SessionGestureListener); }
		}

		/// <summary>
		/// Wraps an existing Java object without running any Java constructor.
		/// </summary>
		protected SessionGestureListener (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// The Java constructor takes two SessionView arguments, matching
		/// (SessionView;SessionView)V. __self fills the first JNI slot and p1 the second.
		/// </summary>
		[Register (".ctor", "(Lnet/daldevel/ard/presentation/SessionView;Lnet/daldevel/ard/presentation/SessionView;)V", "")]
		public unsafe SessionGestureListener (global::Net.Daldevel.Ard.Presentation.SessionView __self, global::Net.Daldevel.Ard.Presentation.SessionView p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero Handle means a Java object is already attached to this peer, so no second
			// one is created.
			if (Handle != IntPtr.Zero)
				return;

			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (__self);
			__args [1] = new JValue (p1);
			// For a .NET subclass, the first parameter type is written from the JNI name of
			// GetType().DeclaringType, and the subclass's own Java class is instantiated. The base
			// path below uses the cached constructor ID instead.
			if (GetType () != typeof (SessionGestureListener)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "(L" + JNIEnv.GetJniName (GetType ().DeclaringType) + ";Lnet/daldevel/ard/presentation/SessionView;)V", __args),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (this.Handle, "(L" + JNIEnv.GetJniName (GetType ().DeclaringType) + ";Lnet/daldevel/ard/presentation/SessionView;)V", __args);
				return;
			}

			if (id_ctor_Lnet_daldevel_ard_presentation_SessionView_Lnet_daldevel_ard_presentation_SessionView_ == IntPtr.Zero)
				id_ctor_Lnet_daldevel_ard_presentation_SessionView_Lnet_daldevel_ard_presentation_SessionView_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lnet/daldevel/ard/presentation/SessionView;Lnet/daldevel/ard/presentation/SessionView;)V");
			// StartCreateInstance allocates the Java object and SetHandle takes over its local
			// reference. FinishCreateInstance then runs the constructor, so the peer is bound
			// before any Java constructor code executes. The order of these calls must stay as
			// written.
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Lnet_daldevel_ard_presentation_SessionView_Lnet_daldevel_ard_presentation_SessionView_, __args),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lnet_daldevel_ard_presentation_SessionView_Lnet_daldevel_ard_presentation_SessionView_, __args);
		}
	}
}
