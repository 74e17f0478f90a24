// Stand-in for Caliburn.Micro's BindableCollection<T>: an ObservableCollection with AddRange and
// RemoveRange, raising its events on the calling thread (no WPF type is touched).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Caliburn.Micro
{
    public class BindableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Adds one item at a time, so listeners see an Add for each.
        /// </summary>
        public virtual void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items.ToList())
                Add(item);
        }

        public virtual void RemoveRange(IEnumerable<T> items)
        {
            foreach (var item in items.ToList())
                Remove(item);
        }
    }
}
