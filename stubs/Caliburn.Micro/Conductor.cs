// Stand-in for Caliburn.Micro's Conductor<T>.Collection.AllActive: a screen that holds many
// child screens, all of which are active while it is. No WPF type is touched.
using System;
using System.Collections.Specialized;
using System.Linq;

namespace Caliburn.Micro
{
    /// <summary>
    /// What a screen asks of the conductor that holds it.
    /// </summary>
    internal interface IConductor
    {
        void CloseItem(object item);
    }

    public class ActivationProcessedEventArgs : EventArgs
    {
        public object Item { get; set; }
    }

    /// <summary>
    /// Only the name holder of the conductor kinds here.
    /// </summary>
    public static class Conductor<T> where T : class
    {
        public static class Collection
        {
            public class AllActive : Screen, IConductor
            {
                public AllActive()
                {
                    Items.CollectionChanged += OnItemsChanged;
                }

                public BindableCollection<T> Items { get; } = new BindableCollection<T>();

                public event EventHandler<ActivationProcessedEventArgs> ActivationProcessed;

                /// <summary>
                /// Adds the item if it is not held yet, activates it when this conductor is
                /// active, then reports the activation.
                /// </summary>
                public void ActivateItem(T item)
                {
                    if (item == null)
                        return;
                    if (!Items.Contains(item))
                        Items.Add(item);
                    if (IsActive)
                        (item as IScreen)?.Activate();
                    ActivationProcessed?.Invoke(this, new ActivationProcessedEventArgs { Item = item });
                }

                /// <summary>
                /// Closes (deactivates) the item and removes it from Items.
                /// </summary>
                public void CloseItem(object item)
                {
                    if (!(item is T child))
                        return;
                    (child as IScreen)?.Deactivate(true);
                    Items.Remove(child);
                }

                protected override void OnActivate()
                {
                    foreach (var item in Items.OfType<IScreen>().ToList())
                        item.Activate();
                    base.OnActivate();
                }

                protected override void OnDeactivate(bool close)
                {
                    foreach (var item in Items.OfType<IScreen>().ToList())
                        item.Deactivate(close);
                    if (close)
                    {
                        foreach (var item in Items.OfType<Screen>())
                            item.Parent = null;
                        Items.Clear();
                    }
                    base.OnDeactivate(close);
                }

                private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
                {
                    if (e.OldItems != null)
                        foreach (var old in e.OldItems.OfType<Screen>().Where(s => s.Parent == this))
                            old.Parent = null;
                    if (e.NewItems != null)
                        foreach (var added in e.NewItems.OfType<Screen>())
                            added.Parent = this;
                }
            }
        }
    }
}
