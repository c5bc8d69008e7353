/*
 * Wraps a Java view class of the same name, which extends FrameLayout, so .NET code can construct
 * it and call its scrolling members through JNI. Each wrapper method looks up its JNI method ID
 * once and keeps it in a static field. It then calls the Java method virtually, or nonvirtually on
 * this class when the instance is a managed subclass. The Overridables region supplies the reverse
 * path: delegates that the runtime binds to the Java methods, so that Java calls reach managed
 * overrides. The ScrollView event turns the Java listener setter into a .NET event, using one
 * implementor object held through a weak reference.
 */
using System;
using Android.Runtime;
using Android.Widget;
using Android.Graphics;
using Android.Views;
using Android.Util;
using Android.Content;
using Java.Interop;
using static Android.Views.View;

namespace Com.Valsalin.Valsalincore.Presentation
{
    [Register("com/valsalin/valsalincore/presentation/ScrollView2D", DoNotGenerateAcw = true)]
    public partial class ScrollView2D : FrameLayout
    {
        /// <summary>
        /// Names the Java class this wrapper binds. Every wrapper method compares the runtime type
        /// with ThresholdType to choose between a virtual Java call and a nonvirtual call on this
        /// class.
        /// </summary>
        protected override IntPtr ThresholdClass => class_ref;
        /// <summary>
        /// Exactly ScrollView2D. Any managed subclass has a different runtime type, so its calls
        /// take the nonvirtual branch in each wrapper method.
        /// </summary>
        protected override global::System.Type ThresholdType => typeof(ScrollView2D);

        /// <summary>
        /// Used when the runtime wraps an existing Java instance. The handle and its ownership mode
        /// pass straight to the base, and no new Java object is created.
        /// </summary>
        protected ScrollView2D(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Matches the Java constructor that takes a context, an attribute set and an int. The base
        /// call passes a zero handle, so the managed peer starts with no Java object behind it.
        /// </summary>
        [Register(".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;I)V", "")]
        public ScrollView2D(global::Android.Content.Context p0, global::Android.Util.IAttributeSet p1, int p2)
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // A nonzero handle here means a Java object already backs this peer, for example when
            // construction began on the Java side, so a second Java instance must not be made.
            if (Handle != IntPtr.Zero) return;

            unsafe
            {
                // The argument block lives on the stack and is valid only inside this constructor,
                // which covers both JNI creation steps that read it.
                JValue* __args = stackalloc JValue[3];
                __args[0] = new JValue(p0);
                __args[1] = new JValue(p1);
                __args[2] = new JValue(p2);

                // A managed subclass has its own Java class. Creating by runtime type and
                // signature instantiates that class instead of the bound one, so its Java side can
                // call back into the subclass.
                if (GetType() != typeof(ScrollView2D))
                {
                    SetHandle(
                        JNIEnv.StartCreateInstance(GetType(), "(Landroid/content/Context;Landroid/util/AttributeSet;I)V", __args),
                        JniHandleOwnership.TransferLocalRef);
                    // FinishCreateInstance runs the Java constructor on the object that
                    // StartCreateInstance allocated, using the same argument block; skipping it
                    // would leave an uninitialised Java object.
                    JNIEnv.FinishCreateInstance(Handle, "(Landroid/content/Context;Landroid/util/AttributeSet;I)V", __args);
                    return;
                }

                // The constructor method ID is looked up on first use and kept in a static field;
                // zero means not yet looked up.
                if (id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_I == IntPtr.Zero)
                    id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_I = JNIEnv.GetMethodID(
                        class_ref,
                        "<init>",
                        "(Landroid/content/Context;Landroid/util/AttributeSet;I)V");

                // TransferLocalRef hands the new local reference to this peer, which then owns
                // releasing it.
                SetHandle(
                    JNIEnv.StartCreateInstance(class_ref, id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_I, __args),
                    JniHandleOwnership.TransferLocalRef);

                JNIEnv.FinishCreateInstance(Handle, class_ref, id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_I, __args);
            }
        }

        /// <summary>
        /// Same steps as the three-argument constructor, with only the context and attribute set
        /// passed to the matching Java constructor.
        /// </summary>
        [Register(".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;)V", "")]
        public ScrollView2D(global::Android.Content.Context p0, global::Android.Util.IAttributeSet p1)
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            if (Handle != IntPtr.Zero) return;

            unsafe
            {
                JValue* __args = stackalloc JValue[2];
                __args[0] = new JValue(p0);
                __args[1] = new JValue(p1);

                if (GetType() != typeof(ScrollView2D))
                {
                    SetHandle(
                        JNIEnv.StartCreateInstance(GetType(), "(Landroid/content/Context;Landroid/util/AttributeSet;)V", __args),
                        JniHandleOwnership.TransferLocalRef);
                    JNIEnv.FinishCreateInstance(Handle, "(Landroid/content/Context;Landroid/util/AttributeSet;)V", __args);
                    return;
                }

                if (id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_ == IntPtr.Zero)
                    id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_ = JNIEnv.GetMethodID(
                        class_ref,
                        "<init>",
                        "(Landroid/content/Context;Landroid/util/AttributeSet;)V");

                SetHandle(
                    JNIEnv.StartCreateInstance(class_ref, id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_, __args),
                    JniHandleOwnership.TransferLocalRef);
                JNIEnv.FinishCreateInstance(Handle, class_ref, id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_, __args);
            }
        }

        /// <summary>
        /// Same steps again with only a context, using the one-argument Java constructor signature.
        /// </summary>
        [Register(".ctor", "(Landroid/content/Context;)V", "")]
        public ScrollView2D(global::Android.Content.Context p0)
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            if (Handle != IntPtr.Zero) return;

            unsafe
            {
                JValue* __args = stackalloc JValue[1];
                __args[0] = new JValue(p0);

                if (GetType() != typeof(ScrollView2D))
                {
                    SetHandle(
                        JNIEnv.StartCreateInstance(GetType(), "(Landroid/content/Context;)V", __args),
                        JniHandleOwnership.TransferLocalRef);
                    JNIEnv.FinishCreateInstance(Handle, "(Landroid/content/Context;)V", __args);
                    return;
                }

                if (id_ctor_Landroid_content_Context_ == IntPtr.Zero)
                    id_ctor_Landroid_content_Context_ = JNIEnv.GetMethodID(
                        class_ref,
                        "<init>",
                        "(Landroid/content/Context;)V");

                SetHandle(
                    JNIEnv.StartCreateInstance(class_ref, id_ctor_Landroid_content_Context_, __args),
                    JniHandleOwnership.TransferLocalRef);
                JNIEnv.FinishCreateInstance(Handle, class_ref, id_ctor_Landroid_content_Context_, __args);
            }
        }

        /// <summary>
        /// Reads the value from the Java object on every access; nothing is cached on the managed
        /// side.
        /// </summary>
        public virtual int MaxScrollAmountHorizontal
        {
            [Register("getMaxScrollAmountHorizontal", "()I", "GetGetMaxScrollAmountHorizontalHandler")]
            get
            {
                // Method IDs depend only on the class, so one static field serves every instance;
                // zero means the ID has not been looked up yet.
                if (id_getMaxScrollAmountHorizontal == IntPtr.Zero)
                    id_getMaxScrollAmountHorizontal = JNIEnv.GetMethodID(class_ref, "getMaxScrollAmountHorizontal", "()I");

                // For an exact ScrollView2D a plain virtual call runs, so Java-side overrides
                // apply. A managed subclass calls nonvirtually on ThresholdClass to reach this
                // class's own Java code. A virtual call would go back into the subclass override
                // and recurse whenever that override calls base. The nonvirtual method ID is
                // looked up on every call and not cached.
                if (this.GetType() == ThresholdType)
                    return JNIEnv.CallIntMethod(Handle, id_getMaxScrollAmountHorizontal);
                else
                    return JNIEnv.CallNonvirtualIntMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "getMaxScrollAmountHorizontal", "()I"));
            }
        }

        public virtual int MaxScrollAmountVertical
        {
            [Register("getMaxScrollAmountVertical", "()I", "GetGetMaxScrollAmountVerticalHandler")]
            get
            {
                if (id_getMaxScrollAmountVertical == IntPtr.Zero)
                    id_getMaxScrollAmountVertical = JNIEnv.GetMethodID(class_ref, "getMaxScrollAmountVertical", "()I");

                // Same caching and dispatch rule as MaxScrollAmountHorizontal.
                if (this.GetType() == ThresholdType)
                    return JNIEnv.CallIntMethod(Handle, id_getMaxScrollAmountVertical);
                else
                    return JNIEnv.CallNonvirtualIntMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "getMaxScrollAmountVertical", "()I"));
            }
        }

        /// <summary>
        /// Passes p0 and p1 to Java unchanged and returns the Java method's boolean result. The
        /// Register connector lets a managed override receive Java calls through n_ArrowScroll_IZ.
        /// </summary>
        [Register("arrowScroll", "(IZ)Z", "GetArrowScroll_IZHandler")]
        public virtual bool ArrowScroll(int p0, bool p1)
        {
            if (id_arrowScroll_IZ == IntPtr.Zero)
                id_arrowScroll_IZ = JNIEnv.GetMethodID(class_ref, "arrowScroll", "(IZ)Z");

            unsafe
            {
                JValue* __args = stackalloc JValue[2];
                __args[0] = new JValue(p0);
                __args[1] = new JValue(p1);

                // Same virtual-or-nonvirtual choice as the property getters; the nonvirtual path
                // needs the same argument block.
                if (this.GetType() == ThresholdType)
                    return JNIEnv.CallBooleanMethod(Handle, id_arrowScroll_IZ, __args);
                else
                    return JNIEnv.CallNonvirtualBooleanMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "arrowScroll", "(IZ)Z"), __args);
            }
        }

        /// <summary>
        /// Protected and virtual, so only subclasses call or override it. The connector routes Java
        /// calls to a managed override through
        /// n_ComputeScrollDeltaToGetChildRectOnScreen_Landroid_graphics_Rect_.
        /// </summary>
        [Register("computeScrollDeltaToGetChildRectOnScreen", "(Landroid/graphics/Rect;)I", "GetComputeScrollDeltaToGetChildRectOnScreen_Landroid_graphics_Rect_Handler")]
        protected virtual int ComputeScrollDeltaToGetChildRectOnScreen(global::Android.Graphics.Rect p0)
        {
            if (id_computeScrollDeltaToGetChildRectOnScreen_Landroid_graphics_Rect_ == IntPtr.Zero)
                id_computeScrollDeltaToGetChildRectOnScreen_Landroid_graphics_Rect_ = JNIEnv.GetMethodID(class_ref, "computeScrollDeltaToGetChildRectOnScreen", "(Landroid/graphics/Rect;)I");

            unsafe
            {
                JValue* __args = stackalloc JValue[1];
                __args[0] = new JValue(p0);

                // The result goes into __ret so that both dispatch branches share a single return.
                int __ret;
                if (this.GetType() == ThresholdType)
                    __ret = JNIEnv.CallIntMethod(Handle, id_computeScrollDeltaToGetChildRectOnScreen_Landroid_graphics_Rect_, __args);
                else
                    __ret = JNIEnv.CallNonvirtualIntMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "computeScrollDeltaToGetChildRectOnScreen", "(Landroid/graphics/Rect;)I"), __args);
                return __ret;
            }
        }

        /// <summary>
        /// Forwards the KeyEvent to Java and returns the boolean the Java method gives back.
        /// </summary>
        [Register("executeKeyEvent", "(Landroid/view/KeyEvent;)Z", "GetExecuteKeyEvent_Landroid_view_KeyEvent_Handler")]
        public virtual bool ExecuteKeyEvent(global::Android.Views.KeyEvent p0)
        {
            if (id_executeKeyEvent_Landroid_view_KeyEvent_ == IntPtr.Zero)
                id_executeKeyEvent_Landroid_view_KeyEvent_ = JNIEnv.GetMethodID(class_ref, "executeKeyEvent", "(Landroid/view/KeyEvent;)Z");

            unsafe
            {
                JValue* __args = stackalloc JValue[1];
                __args[0] = new JValue(p0);

                bool __ret;
                if (this.GetType() == ThresholdType)
                    __ret = JNIEnv.CallBooleanMethod(Handle, id_executeKeyEvent_Landroid_view_KeyEvent_, __args);
                else
                    __ret = JNIEnv.CallNonvirtualBooleanMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "executeKeyEvent", "(Landroid/view/KeyEvent;)Z"), __args);
                return __ret;
            }
        }

        /// <summary>
        /// Void call, so its effect shows only in the Java view's later scroll state, not in a
        /// return value.
        /// </summary>
        [Register("fling", "(II)V", "GetFling_IIHandler")]
        public virtual void Fling(int p0, int p1)
        {
            if (id_fling_II == IntPtr.Zero)
                id_fling_II = JNIEnv.GetMethodID(class_ref, "fling", "(II)V");

            unsafe
            {
                JValue* __args = stackalloc JValue[2];
                __args[0] = new JValue(p0);
                __args[1] = new JValue(p1);

                if (this.GetType() == ThresholdType)
                    JNIEnv.CallVoidMethod(Handle, id_fling_II, __args);
                else
                    JNIEnv.CallNonvirtualVoidMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "fling", "(II)V"), __args);
            }
        }

        /// <summary>
        /// Forwards p0 and p1 and returns Java's boolean result, with the same dispatch rule as
        /// ArrowScroll.
        /// </summary>
        [Register("fullScroll", "(IZ)Z", "GetFullScroll_IZHandler")]
        public virtual bool FullScroll(int p0, bool p1)
        {
            if (id_fullScroll_IZ == IntPtr.Zero)
                id_fullScroll_IZ = JNIEnv.GetMethodID(class_ref, "fullScroll", "(IZ)Z");

            unsafe
            {
                JValue* __args = stackalloc JValue[2];
                __args[0] = new JValue(p0);
                __args[1] = new JValue(p1);

                if (this.GetType() == ThresholdType)
                    return JNIEnv.CallBooleanMethod(Handle, id_fullScroll_IZ, __args);
                else
                    return JNIEnv.CallNonvirtualBooleanMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "fullScroll", "(IZ)Z"), __args);
            }
        }

        /// <summary>
        /// Passes the flag straight to Java; the managed side keeps no copy of it.
        /// </summary>
        [Register("setScrollEnabled", "(Z)V", "GetSetScrollEnabled_ZHandler")]
        public virtual void SetScrollEnabled(bool p0)
        {
            if (id_setScrollEnabled_Z == IntPtr.Zero)
                id_setScrollEnabled_Z = JNIEnv.GetMethodID(class_ref, "setScrollEnabled", "(Z)V");

            unsafe
            {
                JValue* __args = stackalloc JValue[1];
                __args[0] = new JValue(p0);

                if (this.GetType() == ThresholdType)
                    JNIEnv.CallVoidMethod(Handle, id_setScrollEnabled_Z, __args);
                else
                    JNIEnv.CallNonvirtualVoidMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "setScrollEnabled", "(Z)V"), __args);
            }
        }


        /// <summary>
        /// The ScrollView event routes through this method. It passes its implementor when handlers
        /// are added and null when the last handler is removed, so a direct call here affects the
        /// same Java setting.
        /// </summary>
        [Register("setScrollViewListener", "(Lcom/valsalin/valsalincore/presentation/ScrollView2D$ScrollView2DListener;)V", "GetSetScrollViewListener_Lcom_valsalin_valsalincore_presentation_ScrollView2D_ScrollView2DListener_Handler")]
        public virtual void SetScrollViewListener(IScrollView2DListener p0)
        {
            if (id_setScrollViewListener_Lcom_valsalin_valsalincore_presentation_ScrollView2D_ScrollView2DListener_ == IntPtr.Zero)
                id_setScrollViewListener_Lcom_valsalin_valsalincore_presentation_ScrollView2D_ScrollView2DListener_ = JNIEnv.GetMethodID(class_ref, "setScrollViewListener", "(Lcom/valsalin/valsalincore/presentation/ScrollView2D$ScrollView2DListener;)V");

            unsafe
            {
                JValue* __args = stackalloc JValue[1];
                __args[0] = new JValue(p0);

                if (this.GetType() == ThresholdType)
                    JNIEnv.CallVoidMethod(Handle, id_setScrollViewListener_Lcom_valsalin_valsalincore_presentation_ScrollView2D_ScrollView2DListener_, __args);
                else
                    JNIEnv.CallNonvirtualVoidMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "setScrollViewListener", "(Lcom/valsalin/valsalincore/presentation/ScrollView2D$ScrollView2DListener;)V"), __args);
            }
        }

        /// <summary>
        /// Not virtual, and registered with an empty connector, so managed code cannot override it.
        /// It always makes a plain virtual Java call with no ThresholdType check.
        /// </summary>
        [Register("smoothScrollBy", "(II)V", "")]
        public unsafe void SmoothScrollBy(int p0, int p1)
        {
            if (id_smoothScrollBy_II == IntPtr.Zero)
                id_smoothScrollBy_II = JNIEnv.GetMethodID(class_ref, "smoothScrollBy", "(II)V");
            JValue* __args = stackalloc JValue[2];
            __args[0] = new JValue(p0);
            __args[1] = new JValue(p1);
            JNIEnv.CallVoidMethod(Handle, id_smoothScrollBy_II, __args);
        }

        /// <summary>
        /// Same pattern as SmoothScrollBy: no override path and no nonvirtual branch.
        /// </summary>
        [Register("smoothScrollTo", "(II)V", "")]
        public unsafe void SmoothScrollTo(int p0, int p1)
        {
            if (id_smoothScrollTo_II == IntPtr.Zero)
                id_smoothScrollTo_II = JNIEnv.GetMethodID(class_ref, "smoothScrollTo", "(II)V");
            JValue* __args = stackalloc JValue[2];
            __args[0] = new JValue(p0);
            __args[1] = new JValue(p1);
            JNIEnv.CallVoidMethod(Handle, id_smoothScrollTo_II, __args);
        }

        #region SetScrollViewListeningInterface
        /// <summary>
        /// Global reference to the Java class. It is zero until the first class_ref access fills
        /// it.
        /// </summary>
        internal static IntPtr java_class_handle;
        /// <summary>
        /// Each access goes through FindClass with the cached handle, which looks the class up once
        /// and afterwards returns the stored reference.
        /// </summary>
        internal static IntPtr class_ref
        {
            get { return JNIEnv.FindClass("com/valsalin/valsalincore/presentation/ScrollView2D", ref java_class_handle); }
        }

        /// <summary>
        /// One constructor method ID per Java constructor signature, each zero until that
        /// constructor is first used.
        /// </summary>
        static IntPtr id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_I;
        static IntPtr id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_;
        static IntPtr id_ctor_Landroid_content_Context_;

        /// <summary>
        /// Method IDs for the virtual path of each wrapper. The nonvirtual path looks its IDs up on
        /// ThresholdClass instead of using these.
        /// </summary>
        static IntPtr id_getMaxScrollAmountHorizontal;
        static IntPtr id_getMaxScrollAmountVertical;
        static IntPtr id_arrowScroll_IZ;
        static IntPtr id_computeScrollDeltaToGetChildRectOnScreen_Landroid_graphics_Rect_;
        static IntPtr id_executeKeyEvent_Landroid_view_KeyEvent_;
        static IntPtr id_fling_II;
        static IntPtr id_fullScroll_IZ;
        static IntPtr id_setScrollEnabled_Z;
        static IntPtr id_smoothScrollBy_II;
        static IntPtr id_smoothScrollTo_II;

        /// <summary>
        /// Weak reference to the implementor shared by all ScrollView handlers. EventHelper reuses
        /// the implementor while it is alive and creates and installs a new one otherwise.
        /// </summary>
        WeakReference weak_implementor_SetScrollViewListener;

        static IntPtr id_setScrollViewListener_Lcom_valsalin_valsalincore_presentation_ScrollView2D_ScrollView2DListener_;

        /// <summary>
        /// Adding a handler makes sure an implementor exists, installs it through
        /// SetScrollViewListener, then appends value to its Handler. Each raised event carries this
        /// view as sender.
        /// </summary>
        public event EventHandler<ScrollView2DEventArgs> ScrollView
        {
            add
            {
                EventHelper.AddEventHandler<IScrollView2DListener, IScrollView2DListenerImplementor>(
                    ref weak_implementor_SetScrollViewListener,
                    __CreateIScrollView2DListenerImplementor,
                    SetScrollViewListener,
                    __h => __h.Handler += value
                );
            }
            // Removes value from the implementor. When __IsEmpty reports no handlers left, the
            // Java listener is cleared by calling SetScrollViewListener with null.
            remove
            {
                EventHelper.RemoveEventHandler<IScrollView2DListener, IScrollView2DListenerImplementor>(
                    ref weak_implementor_SetScrollViewListener,
                    IScrollView2DListenerImplementor.__IsEmpty,
                    __v => SetScrollViewListener(null),
                    __h => __h.Handler -= value
                );
            }
        }

        /// <summary>
        /// Factory passed to EventHelper. The view passed in becomes the sender of every event the
        /// implementor raises.
        /// </summary>
        IScrollView2DListenerImplementor __CreateIScrollView2DListenerImplementor()
        {
            return new IScrollView2DListenerImplementor(this);
        }
        #endregion

        #region Overridables
        /// <summary>
        /// Delegate for Java calls to getMaxScrollAmountHorizontal. It is kept in a static field so
        /// later requests get the same instance.
        /// </summary>
        static Delegate cb_getMaxScrollAmountHorizontal;
#pragma warning disable 0169
        /// <summary>
        /// Named by the connector in the getter's Register attribute. When a managed subclass
        /// overrides the property, the runtime calls this to bind the Java method to
        /// n_GetMaxScrollAmountHorizontal.
        /// </summary>
        static Delegate GetGetMaxScrollAmountHorizontalHandler()
        {
            if (cb_getMaxScrollAmountHorizontal == null)
                cb_getMaxScrollAmountHorizontal = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, int>)n_GetMaxScrollAmountHorizontal);
            return cb_getMaxScrollAmountHorizontal;
        }

        /// <summary>
        /// Entry point from Java. It finds the managed peer for native__this without taking
        /// ownership of the JNI reference, then reads the virtual property so that a subclass
        /// override supplies the answer.
        /// </summary>
        static int n_GetMaxScrollAmountHorizontal(IntPtr jnienv, IntPtr native__this)
        {
            Com.Valsalin.Valsalincore.Presentation.ScrollView2D __this = global::Java.Lang.Object.GetObject<Com.Valsalin.Valsalincore.Presentation.ScrollView2D>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.MaxScrollAmountHorizontal;
        }
#pragma warning restore 0169

        static Delegate cb_getMaxScrollAmountVertical;
#pragma warning disable 0169
        /// <summary>
        /// Same lazy creation as the horizontal handler, bound to n_GetMaxScrollAmountVertical.
        /// </summary>
        static Delegate GetGetMaxScrollAmountVerticalHandler()
        {
            if (cb_getMaxScrollAmountVertical == null)
                cb_getMaxScrollAmountVertical = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, int>)n_GetMaxScrollAmountVertical);
            return cb_getMaxScrollAmountVertical;
        }

        /// <summary>
        /// Resolves the peer as the horizontal entry point does and returns the virtual property's
        /// value to Java.
        /// </summary>
        static int n_GetMaxScrollAmountVertical(IntPtr jnienv, IntPtr native__this)
        {
            Com.Valsalin.Valsalincore.Presentation.ScrollView2D __this = global::Java.Lang.Object.GetObject<Com.Valsalin.Valsalincore.Presentation.ScrollView2D>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.MaxScrollAmountVertical;
        }
#pragma warning restore 0169

        static Delegate cb_arrowScroll_IZ;
#pragma warning disable 0169
        /// <summary>
        /// Creates the delegate once; its signature adds the int and bool arguments to the JNI
        /// environment and instance pointers.
        /// </summary>
        static Delegate GetArrowScroll_IZHandler()
        {
            if (cb_arrowScroll_IZ == null)
                cb_arrowScroll_IZ = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, int, bool, bool>)n_ArrowScroll_IZ);
            return cb_arrowScroll_IZ;
        }

        /// <summary>
        /// Receives Java's arguments already as int and bool and passes them on unchanged to the
        /// virtual ArrowScroll.
        /// </summary>
        static bool n_ArrowScroll_IZ(IntPtr jnienv, IntPtr native__this, int p0, bool p1)
        {
            Com.Valsalin.Valsalincore.Presentation.ScrollView2D __this = global::Java.Lang.Object.GetObject<Com.Valsalin.Valsalincore.Presentation.ScrollView2D>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.ArrowScroll(p0, p1);
        }
#pragma warning restore 0169

        static Delegate cb_computeScrollDeltaToGetChildRectOnScreen_Landroid_graphics_Rect_;
#pragma warning disable 0169
        /// <summary>
        /// Handler named in the Register attribute of ComputeScrollDeltaToGetChildRectOnScreen; the
        /// Rect arrives as a raw reference pointer.
        /// </summary>
        static Delegate GetComputeScrollDeltaToGetChildRectOnScreen_Landroid_graphics_Rect_Handler()
        {
            if (cb_computeScrollDeltaToGetChildRectOnScreen_Landroid_graphics_Rect_ == null)
                cb_computeScrollDeltaToGetChildRectOnScreen_Landroid_graphics_Rect_ = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr, int>)n_ComputeScrollDeltaToGetChildRectOnScreen_Landroid_graphics_Rect_);
            return cb_computeScrollDeltaToGetChildRectOnScreen_Landroid_graphics_Rect_;
        }

        static int n_ComputeScrollDeltaToGetChildRectOnScreen_Landroid_graphics_Rect_(IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            Com.Valsalin.Valsalincore.Presentation.ScrollView2D __this = global::Java.Lang.Object.GetObject<Com.Valsalin.Valsalincore.Presentation.ScrollView2D>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Wraps the caller's Rect reference as a managed object, again without taking
            // ownership, before calling the override.
            global::Android.Graphics.Rect p0 = global::Java.Lang.Object.GetObject<global::Android.Graphics.Rect>(native_p0, JniHandleOwnership.DoNotTransfer);
            return __this.ComputeScrollDeltaToGetChildRectOnScreen(p0);
        }
#pragma warning restore 0169

        static Delegate cb_executeKeyEvent_Landroid_view_KeyEvent_;
#pragma warning disable 0169
        /// <summary>
        /// Cached the same way; the KeyEvent arrives as an IntPtr and is wrapped in
        /// n_ExecuteKeyEvent_Landroid_view_KeyEvent_.
        /// </summary>
        static Delegate GetExecuteKeyEvent_Landroid_view_KeyEvent_Handler()
        {
            if (cb_executeKeyEvent_Landroid_view_KeyEvent_ == null)
                cb_executeKeyEvent_Landroid_view_KeyEvent_ = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr, bool>)n_ExecuteKeyEvent_Landroid_view_KeyEvent_);
            return cb_executeKeyEvent_Landroid_view_KeyEvent_;
        }

        static bool n_ExecuteKeyEvent_Landroid_view_KeyEvent_(IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            Com.Valsalin.Valsalincore.Presentation.ScrollView2D __this = global::Java.Lang.Object.GetObject<Com.Valsalin.Valsalincore.Presentation.ScrollView2D>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // The managed KeyEvent wraps the reference Java passed in and does not take ownership
            // of it.
            global::Android.Views.KeyEvent p0 = global::Java.Lang.Object.GetObject<global::Android.Views.KeyEvent>(native_p0, JniHandleOwnership.DoNotTransfer);
            return __this.ExecuteKeyEvent(p0);
        }
#pragma warning restore 0169

        static Delegate cb_fling_II;
#pragma warning disable 0169
        /// <summary>
        /// Action delegate, since fling returns nothing to Java.
        /// </summary>
        static Delegate GetFling_IIHandler()
        {
            if (cb_fling_II == null)
                cb_fling_II = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, int, int>)n_Fling_II);
            return cb_fling_II;
        }

        /// <summary>
        /// Passes both ints straight to the virtual Fling, so a managed override handles the Java
        /// call.
        /// </summary>
        static void n_Fling_II(IntPtr jnienv, IntPtr native__this, int p0, int p1)
        {
            Com.Valsalin.Valsalincore.Presentation.ScrollView2D __this = global::Java.Lang.Object.GetObject<Com.Valsalin.Valsalincore.Presentation.ScrollView2D>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.Fling(p0, p1);
        }
#pragma warning restore 0169

        static Delegate cb_fullScroll_IZ;
#pragma warning disable 0169
        /// <summary>
        /// Same delegate shape as the ArrowScroll handler, bound to n_FullScroll_IZ.
        /// </summary>
        static Delegate GetFullScroll_IZHandler()
        {
            if (cb_fullScroll_IZ == null)
                cb_fullScroll_IZ = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, int, bool, bool>)n_FullScroll_IZ);
            return cb_fullScroll_IZ;
        }

        /// <summary>
        /// Resolves the peer and returns the override's boolean to the Java caller.
        /// </summary>
        static bool n_FullScroll_IZ(IntPtr jnienv, IntPtr native__this, int p0, bool p1)
        {
            Com.Valsalin.Valsalincore.Presentation.ScrollView2D __this = global::Java.Lang.Object.GetObject<Com.Valsalin.Valsalincore.Presentation.ScrollView2D>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.FullScroll(p0, p1);
        }
#pragma warning restore 0169

        static Delegate cb_setScrollEnabled_Z;
#pragma warning disable 0169
        /// <summary>
        /// Cached delegate for Java calls to setScrollEnabled.
        /// </summary>
        static Delegate GetSetScrollEnabled_ZHandler()
        {
            if (cb_setScrollEnabled_Z == null)
                cb_setScrollEnabled_Z = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, bool>)n_SetScrollEnabled_Z);
            return cb_setScrollEnabled_Z;
        }

        /// <summary>
        /// Passes the flag to the virtual SetScrollEnabled on the resolved peer.
        /// </summary>
        static void n_SetScrollEnabled_Z(IntPtr jnienv, IntPtr native__this, bool p0)
        {
            Com.Valsalin.Valsalincore.Presentation.ScrollView2D __this = global::Java.Lang.Object.GetObject<Com.Valsalin.Valsalincore.Presentation.ScrollView2D>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.SetScrollEnabled(p0);
        }
#pragma warning restore 0169

        static Delegate cb_setScrollViewListener_Lcom_valsalin_valsalincore_presentation_ScrollView2D_ScrollView2DListener_;
#pragma warning disable 0169
        /// <summary>
        /// Handler for the listener setter; the listener arrives as a raw Java reference.
        /// </summary>
        static Delegate GetSetScrollViewListener_Lcom_valsalin_valsalincore_presentation_ScrollView2D_ScrollView2DListener_Handler()
        {
            if (cb_setScrollViewListener_Lcom_valsalin_valsalincore_presentation_ScrollView2D_ScrollView2DListener_ == null)
                cb_setScrollViewListener_Lcom_valsalin_valsalincore_presentation_ScrollView2D_ScrollView2DListener_ = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, IntPtr>)n_SetScrollViewListener_Lcom_valsalin_valsalincore_presentation_ScrollView2D_ScrollView2DListener_);
            return cb_setScrollViewListener_Lcom_valsalin_valsalincore_presentation_ScrollView2D_ScrollView2DListener_;
        }

        static void n_SetScrollViewListener_Lcom_valsalin_valsalincore_presentation_ScrollView2D_ScrollView2DListener_(IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            Com.Valsalin.Valsalincore.Presentation.ScrollView2D __this = global::Java.Lang.Object.GetObject<Com.Valsalin.Valsalincore.Presentation.ScrollView2D>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Maps the Java listener to a managed IScrollView2DListener. A Java-side
            // implementation is wrapped through the invoker type named on the interface; null
            // stays null.
            IScrollView2DListener p0 = global::Java.Lang.Object.GetObject<IScrollView2DListener>(native_p0, JniHandleOwnership.DoNotTransfer);
            __this.SetScrollViewListener(p0);
        }
#pragma warning restore 0169
        #endregion
    }
}
