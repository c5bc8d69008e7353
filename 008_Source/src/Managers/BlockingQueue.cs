using System.Collections.Generic;
using System.Threading;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// A first-in first-out queue whose readers wait for an item until one comes or the queue is stopped.
    /// </summary>
    public class BlockingQueue<T>
    {
        private readonly Queue<T> items = new Queue<T>();

        public bool IsStopped { get; private set; }

        public bool HasItems
        {
            get
            {
                lock (items)
                {
                    return items.Count > 0;
                }
            }
        }

        public void Enqueue(T item)
        {
            lock (items)
            {
                items.Enqueue(item);
                Monitor.PulseAll(items);
            }
        }

        public T Dequeue()
        {
            lock (items)
            {
                while (items.Count == 0 && !IsStopped)
                {
                    Monitor.Wait(items);
                }

                return items.Count > 0 ? items.Dequeue() : default(T);
            }
        }

        public void Stop()
        {
            lock (items)
            {
                IsStopped = true;
                Monitor.PulseAll(items);
            }
        }
    }
}
