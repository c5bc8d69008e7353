/*
 * Carries Java scroll-change callbacks into .NET. The implementor receives OnScrollChanged from
 * its Java object and raises the view's handlers, with the five values packed into
 * ScrollView2DEventArgs.
 */
using Android.Runtime;
using System;

namespace Com.Valsalin.Valsalincore.Presentation
{
    public partial class ScrollView2D
    {
        /// <summary>
        /// Holds the view and four ints exactly as OnScrollChanged received them, exposed read-only
        /// in the same order.
        /// </summary>
        public class ScrollView2DEventArgs : EventArgs
        {
            private ScrollView2D p0;
            private int p1;
            private int p2;
            private int p3;
            private int p4;

            public ScrollView2DEventArgs(ScrollView2D p0, int p1, int p2, int p3, int p4)
            {
                this.p0 = p0;
                this.p1 = p1;
                this.p2 = p2;
                this.p3 = p3;
                this.p4 = p4;
            }

            public ScrollView2D P0 { get { return p0; } }
            public int P1 { get { return p1; } }
            public int P2 { get { return p2; } }
            public int P3 { get { return p3; } }
            public int P4 { get { return p4; } }
        }

        /// <summary>
        /// Managed class with its own Java counterpart under the registered name. That Java object
        /// is what SetScrollViewListener hands to the view.
        /// </summary>
        [Register("mono/com/valsalin/valsalincore/presentation/ScrollView2D_ScrollView2DListenerImplementor")]
        internal sealed class IScrollView2DListenerImplementor : Java.Lang.Object, IScrollView2DListener
        {
            private object sender;
            public EventHandler<ScrollView2DEventArgs> Handler;

            public IScrollView2DListenerImplementor(object sender)
                : base(JNIEnv.StartCreateInstance("mono/com/valsalin/valsalincore/presentation/ScrollView2D_ScrollView2DListenerImplementor", "()V"), JniHandleOwnership.TransferLocalRef)
            {
                // Runs the Java no-argument constructor after the base has taken ownership of the
                // allocated local reference.
                JNIEnv.FinishCreateInstance(Handle, "()V");
                this.sender = sender;
            }

            public void OnScrollChanged(ScrollView2D p0, int p1, int p2, int p3, int p4)
            {
                // Copying Handler into a local first means a handler removed after the null check
                // cannot cause a null invocation.
                EventHandler<ScrollView2DEventArgs> handler = Handler;
                handler?.Invoke(sender, new ScrollView2DEventArgs(p0, p1, p2, p3, p4));
            }

            /// <summary>
            /// Called by the ScrollView remove accessor to decide when the Java listener should be
            /// cleared.
            /// </summary>
            internal static bool __IsEmpty(IScrollView2DListenerImplementor value)
            {
                return value.Handler == null;
            }
        }
    }
}
