using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SortableBindingList<T> : BindingList<T>
    {
        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        public void Sort(Comparison<T> comparison)
        {
            var sorted = new List<T>(Items);
            sorted.Sort(comparison);
            var raise = RaiseListChangedEvents;
            RaiseListChangedEvents = false;
            ClearItems();
            foreach (var item in sorted)
            {
                Add(item);
            }
            RaiseListChangedEvents = raise;
            ResetBindings();
        }

        public SortableBindingList()
        {
        }

        public SortableBindingList(IList<T> list) : base(list)
        {
        }
    }
}
