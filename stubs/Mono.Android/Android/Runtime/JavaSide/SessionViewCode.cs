// Stands in for the Java side (the JVM and the Java libraries) behind the Xamarin.Android bindings.
using System;
using System.Collections.Generic;
using Android.Views;

namespace Android.Runtime.JavaSide
{
    // net.daldevel.ard.presentation.SessionView: zoom between 1x and 3x, touch-pointer padding, dirty regions,
    // and touches turned into the listener's calls (a tap is a left click, a drag moves the pointer), in session
    // coordinates (view coordinates over the zoom).
    internal static class SessionViewCode
    {
        const float MinZoom = 1.0f, MaxZoom = 3.0f;
        const int TouchSlop = 8;

        public static bool TryInvoke(JavaInstance self, string name, object[] args, out object result)
        {
            result = null;
            float zoom = self.Get("zoom", MinZoom);
            switch (name)
            {
                case "<init>":
                    self.Fields["zoom"] = MinZoom;
                    self.Fields["lockObj"] = JavaVM.New("java/lang/Object");
                    self.Fields["invalidRegions"] = new List<Graphics.Rect>();
                    return true;
                case "setZoom":
                    self.Fields["zoom"] = Math.Min(MaxZoom, Math.Max(MinZoom, (float)args[0]));
                    return true;
                case "isAtMaxZoom":
                    result = zoom >= MaxZoom - (float)args[0];
                    return true;
                case "isAtMinZoom":
                    result = zoom <= MinZoom + (float)args[0];
                    return true;
                case "setTouchPointerPadding":
                    self.Fields["touchPointerPaddingWidth"] = args[0];
                    self.Fields["touchPointerPaddingHeight"] = args[1];
                    return true;
                case "addInvalidRegion":
                    self.Get<List<Graphics.Rect>>("invalidRegions", null).Add((Graphics.Rect)((JavaInstance)args[0]).Peer);
                    return true;
                case "invalidateRegion":
                    self.Get<List<Graphics.Rect>>("invalidRegions", null).Clear();
                    return true;
                case "onDraw":
                case "onMeasure":
                    return true;
                case "dispatchTouchEvent":
                    Touch(self, (MotionEvent)((JavaInstance)args[0]).Peer, zoom);
                    result = true;
                    return true;
            }
            return false;
        }

        static void Touch(JavaInstance self, MotionEvent e, float zoom)
        {
            int x = (int)(e.GetX() / zoom), y = (int)(e.GetY() / zoom);
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    self.Fields["downX"] = e.GetX();
                    self.Fields["downY"] = e.GetY();
                    self.Fields["dragging"] = false;
                    Notify(self, "onSessionViewBeginTouch", "()V");
                    break;
                case MotionEventActions.Move:
                    if (self.Get("dragging", false) || Math.Abs(e.GetX() - self.Get("downX", 0f)) > TouchSlop || Math.Abs(e.GetY() - self.Get("downY", 0f)) > TouchSlop)
                    {
                        self.Fields["dragging"] = true;
                        Notify(self, "onSessionViewMove", "(II)V", x, y);
                    }
                    break;
                case MotionEventActions.Up:
                    if (!self.Get("dragging", false))
                    {
                        Notify(self, "onSessionViewLeftTouch", "(IIZZ)V", x, y, true, false);
                        Notify(self, "onSessionViewLeftTouch", "(IIZZ)V", x, y, false, false);
                    }
                    Notify(self, "onSessionViewEndTouch", "()V");
                    break;
            }
        }

        static void Notify(JavaInstance self, string name, string signature, params object[] args)
        {
            var listener = self.Get<JavaInstance>("sessionViewListener", null);
            if (listener != null)
            {
                JavaVM.Invoke(listener, name, signature, args);
            }
        }
    }
}
