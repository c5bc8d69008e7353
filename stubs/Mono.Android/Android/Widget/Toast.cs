// Stands in for the Android host's Android.Widget.Toast: a shown toast is written to the console.
using System;
using Android.Content;

namespace Android.Widget
{
    public class Toast
    {
        private readonly string text;

        private Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        public void Show()
        {
            Console.Error.WriteLine("Toast: " + text);
        }
    }
}
