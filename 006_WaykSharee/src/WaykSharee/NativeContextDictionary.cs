using System.Collections.Generic;

namespace WaykSharee
{
    public class NativeContextDictionary<T>
    {
        private readonly Dictionary<nint, T> items = new Dictionary<nint, T>();

        public void Add(nint context, T value)
        {
            lock (items)
            {
                items.Add(context, value);
            }
        }

        public bool TryGetValue(nint context, out T value)
        {
            lock (items)
            {
                return items.TryGetValue(context, out value);
            }
        }

        public void Clear()
        {
            lock (items)
            {
                items.Clear();
            }
        }
    }
}
