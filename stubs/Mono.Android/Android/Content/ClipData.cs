// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using System.Collections.Generic;

namespace Android.Content
{
    public class ClipData : Java.Lang.Object
    {
        readonly List<Item> items = new List<Item>();

        public ClipData(string label, Item item)
        {
            Label = label;
            items.Add(item);
        }

        public string Label { get; }

        public int ItemCount => items.Count;

        public static ClipData NewPlainText(string label, string text)
        {
            return new ClipData(label, new Item(text));
        }

        public Item GetItemAt(int index)
        {
            return items[index];
        }

        public class Item : Java.Lang.Object
        {
            public Item(string text)
            {
                Text = text;
            }

            public string Text { get; }
        }
    }
}
