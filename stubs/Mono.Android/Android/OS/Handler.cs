// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Android.OS
{
    // A handler of the host's UI thread: posted actions run there one after another, in order.
    public class Handler : Java.Lang.Object
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static Thread thread;

        public bool Post(Action action)
        {
            lock (queue)
            {
                if (thread == null)
                {
                    thread = new Thread(Run) { IsBackground = true, Name = "main" };
                    thread.Start();
                }
            }

            queue.Add(action);
            return true;
        }

        static void Run()
        {
            foreach (Action action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Android.Util.Log.Error("Handler", e.ToString());
                }
            }
        }
    }
}
