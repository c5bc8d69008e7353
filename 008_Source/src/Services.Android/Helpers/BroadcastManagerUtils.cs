using Android.Content;

namespace Services.Android.Helpers
{
    /// <summary>
    /// Tells the rest of the app (its screens and widgets) that something happened, by an Android broadcast.
    /// </summary>
    public static class BroadcastManagerUtils
    {
        public static void SendBroadcast(string category, string action)
        {
            var intent = new Intent(action);
            intent.AddCategory(category);
            global::Android.App.Application.Context.SendBroadcast(intent);
        }
    }
}
