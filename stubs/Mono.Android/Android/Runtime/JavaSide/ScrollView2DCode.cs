// Stands in for the Java side (the JVM and the Java libraries) behind the Xamarin.Android bindings.
using System;

namespace Android.Runtime.JavaSide
{
    // com.valsalin.valsalincore.presentation.ScrollView2D: a scroll position in two directions, reported to its listener.
    internal static class ScrollView2DCode
    {
        public static bool TryInvoke(JavaInstance self, string name, object[] args, out object result)
        {
            result = null;
            int x = self.Get("scrollX", 0), y = self.Get("scrollY", 0);
            switch (name)
            {
                case "<init>":
                    self.Fields["scrollEnabled"] = true;
                    return true;
                case "smoothScrollBy":
                    ScrollTo(self, x + (int)args[0], y + (int)args[1]);
                    return true;
                case "smoothScrollTo":
                    ScrollTo(self, (int)args[0], (int)args[1]);
                    return true;
            }
            return false;
        }

        static void ScrollTo(JavaInstance self, int x, int y)
        {
            int oldX = self.Get("scrollX", 0), oldY = self.Get("scrollY", 0);
            x = Math.Max(0, x);
            y = Math.Max(0, y);
            if (!self.Get("scrollEnabled", true) || (x == oldX && y == oldY))
            {
                return;
            }
            self.Fields["scrollX"] = x;
            self.Fields["scrollY"] = y;
            var listener = self.Get<JavaInstance>("scrollViewListener", null);
            if (listener != null)
            {
                JavaVM.Invoke(listener, "onScrollChanged", "(Lcom/valsalin/valsalincore/presentation/ScrollView2D;IIII)V",
                    new object[] { self, x, y, oldX, oldY });
            }
        }
    }
}
