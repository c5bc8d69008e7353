// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;

namespace Android.Views
{
    [Register("android/view/View", DoNotGenerateAcw = true)]
    public class View : Java.Lang.Object
    {
        static IntPtr java_class_handle;

        static IntPtr class_ref => JNIEnv.FindClass("android/view/View", ref java_class_handle);

        protected View(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, Android.Util.IAttributeSet attrs)
        {
            Context = context;
        }

        public int ScrollX => JNIEnv.CallIntMethod(Handle, JNIEnv.GetMethodID(class_ref, "getScrollX", "()I"));

        public int ScrollY => JNIEnv.CallIntMethod(Handle, JNIEnv.GetMethodID(class_ref, "getScrollY", "()I"));

        public unsafe virtual bool DispatchTouchEvent(MotionEvent e)
        {
            JValue* args = stackalloc JValue[1];
            args[0] = new JValue(e);
            return JNIEnv.CallBooleanMethod(Handle, JNIEnv.GetMethodID(class_ref, "dispatchTouchEvent", "(Landroid/view/MotionEvent;)Z"), args);
        }

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
        }

        static readonly Android.OS.Handler uiHandler = new Android.OS.Handler();

        public Context Context { get; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public int PaddingLeft { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        public bool Focusable { get; set; }

        public bool FocusableInTouchMode { get; set; }

        public Color BackgroundColor { get; private set; }

        /// <summary>Runs the action on the UI thread, after what is already queued there.</summary>
        public bool Post(Action action)
        {
            return uiHandler.Post(action);
        }

        /// <summary>Places the view; a new size reaches OnSizeChanged.</summary>
        public void Layout(int l, int t, int r, int b)
        {
            int oldWidth = Width, oldHeight = Height;
            Width = r - l;
            Height = b - t;
            if (Width != oldWidth || Height != oldHeight)
            {
                OnSizeChanged(Width, Height, oldWidth, oldHeight);
            }
        }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public virtual void SetBackgroundColor(Color color)
        {
            BackgroundColor = color;
        }

        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            return false;
        }

        public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e)
        {
            return false;
        }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
        }

        public virtual Android.OS.IParcelable OnSaveInstanceState()
        {
            return AbsSavedState.EmptyState;
        }

        public virtual void OnRestoreInstanceState(Android.OS.IParcelable state)
        {
            if (state != null && !(state is AbsSavedState))
            {
                throw new ArgumentException("Wrong state class, expecting View State");
            }
        }

        public class BaseSavedState : AbsSavedState
        {
            public BaseSavedState(Android.OS.IParcelable superState)
                : base(superState)
            {
            }

            public BaseSavedState(Android.OS.Parcel source)
                : base(source)
            {
            }
        }
    }
}
