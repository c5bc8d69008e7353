/*
 * Binds the Java nested listener interface to IScrollView2DListener and supplies an invoker that
 * wraps Java objects implementing it. When .NET code calls an invoker, the call goes to Java
 * through a method ID looked up on that object's own class. When Java calls a managed
 * implementation, it enters through
 * n_OnScrollChanged_Lcom_valsalin_valsalincore_presentation_ScrollView2D_IIII, which resolves both
 * references and calls the interface method.
 */
using Android.Runtime;
using System;

namespace Com.Valsalin.Valsalincore.Presentation
{
    public partial class ScrollView2D
    {
        /// <summary>
        /// The third Register argument names the invoker type, used whenever a Java object of this
        /// interface has to appear in .NET.
        /// </summary>
        [Register("com/valsalin/valsalincore/presentation/ScrollView2D$ScrollView2DListener", "", "Com.Valsalin.Valsalincore.Presentation.ScrollView2D/IScrollView2DListenerInvoker")]
        public interface IScrollView2DListener : IJavaObject, IDisposable
        {
            /// <summary>
            /// The connector names the invoker's handler method and the assembly that contains it,
            /// so managed implementations can receive Java calls.
            /// </summary>
            [Register("onScrollChanged", "(Lcom/valsalin/valsalincore/presentation/ScrollView2D;IIII)V", "GetOnScrollChanged_Lcom_valsalin_valsalincore_presentation_ScrollView2D_IIIIHandler:Com.Valsalin.Valsalincore.Presentation.ScrollView2D/IScrollView2DListenerInvoker, ValsaLin")]
            void OnScrollChanged(ScrollView2D p0, int p1, int p2, int p3, int p4);
        }

        #region IScrollView2DListener invoker
        [Register("com/valsalin/valsalincore/presentation/ScrollView2D$ScrollView2DListener", DoNotGenerateAcw = true)]
        internal class IScrollView2DListenerInvoker : Java.Lang.Object, IScrollView2DListener
        {
            /// <summary>
            /// Global reference to the concrete Java class of the wrapped object. This invoker owns
            /// it and releases it in Dispose.
            /// </summary>
            nint class_ref;

            /// <summary>
            /// Class reference for the interface itself; only Validate uses it, for the instance
            /// check.
            /// </summary>
            static IntPtr java_class_ref = JNIEnv.FindClass("com/valsalin/valsalincore/presentation/ScrollView2D$ScrollView2DListener");
            protected override IntPtr ThresholdClass => class_ref;
            protected override global::System.Type ThresholdType => typeof(IScrollView2DListenerInvoker);


            public static IScrollView2DListener GetObject(IntPtr handle, JniHandleOwnership transfer)
            {
                return Java.Lang.Object.GetObject<IScrollView2DListener>(handle, transfer);
            }

            /// <summary>
            /// Runs before the base constructor keeps the handle. A Java object that does not
            /// implement the interface is rejected with an InvalidCastException naming its actual
            /// class.
            /// </summary>
            private static IntPtr Validate(IntPtr handle)
            {
                if (!JNIEnv.IsInstanceOf(handle, java_class_ref))
                    throw new InvalidCastException(string.Format("Unable to convert instance of type '{0}' to type '{1}'.",
                            JNIEnv.GetClassNameFromInstance (handle), "com.valsalin.valsalincore.presentation.ScrollView2D.ScrollView2DListener"));
                return handle;
            }

            protected override void Dispose(bool disposing)
            {
                // Deletes the global class reference once; zeroing it stops a repeated Dispose
                // from deleting it a second time.
                if (this.class_ref != IntPtr.Zero)
                    JNIEnv.DeleteGlobalRef(this.class_ref);
                this.class_ref = IntPtr.Zero;
                base.Dispose (disposing);
            }

            public IScrollView2DListenerInvoker(IntPtr handle, JniHandleOwnership transfer) : base (Validate(handle), transfer)
            {
                // Uses the object's own class rather than the interface, so GetMethodID finds the
                // concrete implementation. The local reference is promoted to a global one and
                // then freed.
                IntPtr local_ref = JNIEnv.GetObjectClass(((global::Java.Lang.Object) this).Handle);
                this.class_ref = JNIEnv.NewGlobalRef(local_ref);
                JNIEnv.DeleteLocalRef(local_ref);
            }

            static Delegate cb_onScrollChanged_Lcom_valsalin_valsalincore_presentation_ScrollView2D_IIII;
#pragma warning disable 0169
            /// <summary>
            /// Creates the callback delegate once; its seven parameters are the JNI environment,
            /// the instance, the view reference and the four ints.
            /// </summary>
            static Delegate GetOnScrollChanged_Lcom_valsalin_valsalincore_presentation_ScrollView2D_IIIIHandler ()
            {
                if (cb_onScrollChanged_Lcom_valsalin_valsalincore_presentation_ScrollView2D_IIII == null)
                    cb_onScrollChanged_Lcom_valsalin_valsalincore_presentation_ScrollView2D_IIII = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, int, int, int, int>) n_OnScrollChanged_Lcom_valsalin_valsalincore_presentation_ScrollView2D_IIII);
                return cb_onScrollChanged_Lcom_valsalin_valsalincore_presentation_ScrollView2D_IIII;
            }

            /// <summary>
            /// Java-to-managed path for managed implementations; both references remain owned by
            /// the JNI caller.
            /// </summary>
            static void n_OnScrollChanged_Lcom_valsalin_valsalincore_presentation_ScrollView2D_IIII (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1, int p2, int p3, int p4)
            {
                IScrollView2DListener __this = global::Java.Lang.Object.GetObject<IScrollView2DListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                Com.Valsalin.Valsalincore.Presentation.ScrollView2D p0 = global::Java.Lang.Object.GetObject<Com.Valsalin.Valsalincore.Presentation.ScrollView2D> (native_p0, JniHandleOwnership.DoNotTransfer);
                __this.OnScrollChanged (p0, p1, p2, p3, p4);
            }
#pragma warning restore 0169

            /// <summary>
            /// Cached per instance rather than statically, because each invoker's class_ref can
            /// point at a different class.
            /// </summary>
            IntPtr id_onScrollChanged_Lcom_valsalin_valsalincore_presentation_ScrollView2D_IIII;
            public unsafe void OnScrollChanged (Com.Valsalin.Valsalincore.Presentation.ScrollView2D p0, int p1, int p2, int p3, int p4)
            {
                if (id_onScrollChanged_Lcom_valsalin_valsalincore_presentation_ScrollView2D_IIII == IntPtr.Zero)
                    id_onScrollChanged_Lcom_valsalin_valsalincore_presentation_ScrollView2D_IIII = JNIEnv.GetMethodID (class_ref, "onScrollChanged", "(Lcom/valsalin/valsalincore/presentation/ScrollView2D;IIII)V");
                JValue* __args = stackalloc JValue [5];
                __args [0] = new JValue (p0);
                __args [1] = new JValue (p1);
                __args [2] = new JValue (p2);
                __args [3] = new JValue (p3);
                __args [4] = new JValue (p4);
                // Plain virtual call on the wrapped Java object, passing the view reference and
                // the four ints in order.
                JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onScrollChanged_Lcom_valsalin_valsalincore_presentation_ScrollView2D_IIII, __args);
            }
        }
        #endregion
    }
}
