// Stand-in for AvalonDock's layout model: a root with a panel holding document panes, each
// holding documents, written as in XAML (LayoutRoot > LayoutPanel > LayoutDocumentPane).
// Documents do not float here; the DockingManager shows them as tabs.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Markup;

namespace Xceed.Wpf.AvalonDock.Layout
{
    public abstract class LayoutElement
    {
        public LayoutElement Parent { get; internal set; }

        internal virtual IEnumerable<LayoutElement> ChildElements => Enumerable.Empty<LayoutElement>();

        internal LayoutRoot Root
        {
            get
            {
                var element = this;
                while (element != null && !(element is LayoutRoot))
                    element = element.Parent;
                return (LayoutRoot)element;
            }
        }

        /// <summary>Tells the manager showing this layout that its parts changed.</summary>
        internal void Changed()
        {
            Root?.Manager?.LayoutChanged();
        }
    }

    [ContentProperty("RootPanel")]
    public class LayoutRoot : LayoutElement
    {
        private LayoutPanel _rootPanel;

        public LayoutPanel RootPanel
        {
            get => _rootPanel;
            set
            {
                if (_rootPanel != null)
                    _rootPanel.Parent = null;
                _rootPanel = value;
                if (_rootPanel != null)
                    _rootPanel.Parent = this;
                Changed();
            }
        }

        internal DockingManager Manager { get; set; }

        internal override IEnumerable<LayoutElement> ChildElements =>
            _rootPanel == null ? Enumerable.Empty<LayoutElement>() : new LayoutElement[] { _rootPanel };

        /// <summary>
        /// Every part below the root, each followed by its own parts.
        /// </summary>
        public IEnumerable<LayoutElement> Descendents()
        {
            var pending = new Stack<LayoutElement>(ChildElements.Reverse());
            while (pending.Count > 0)
            {
                var element = pending.Pop();
                yield return element;
                foreach (var child in element.ChildElements.Reverse())
                    pending.Push(child);
            }
        }
    }

    [ContentProperty("Children")]
    public class LayoutPanel : LayoutElement
    {
        public LayoutPanel()
        {
            Children = new LayoutCollection<LayoutElement>(this);
        }

        public ObservableCollection<LayoutElement> Children { get; }

        internal override IEnumerable<LayoutElement> ChildElements => Children;
    }

    [ContentProperty("Children")]
    public class LayoutDocumentPane : LayoutElement
    {
        public LayoutDocumentPane()
        {
            Children = new LayoutCollection<LayoutDocument>(this);
        }

        public ObservableCollection<LayoutDocument> Children { get; }

        internal override IEnumerable<LayoutElement> ChildElements => Children;
    }

    public class LayoutDocument : LayoutElement
    {
        public object Content { get; set; }

        public bool CanClose { get; set; } = true;

        /// <summary>Always false: the tabbed host keeps every document in its pane.</summary>
        public bool IsFloating => false;

        /// <summary>True for the one document that is the manager's active content.</summary>
        public bool IsActive { get; internal set; }

        /// <summary>True for the document whose tab is chosen in its pane.</summary>
        public bool IsSelected { get; internal set; }

        /// <summary>
        /// Takes the document out of its pane, then lets it clean up in OnClosed.
        /// </summary>
        public void Close()
        {
            (Parent as LayoutDocumentPane)?.Children.Remove(this);
            OnClosed();
        }

        protected virtual void OnClosed()
        {
        }
    }

    /// <summary>
    /// Children that know their parent, telling the manager of every change.
    /// </summary>
    internal class LayoutCollection<T> : ObservableCollection<T> where T : LayoutElement
    {
        private readonly LayoutElement _owner;

        public LayoutCollection(LayoutElement owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, T item)
        {
            item.Parent = _owner;
            base.InsertItem(index, item);
            _owner.Changed();
        }

        protected override void SetItem(int index, T item)
        {
            this[index].Parent = null;
            item.Parent = _owner;
            base.SetItem(index, item);
            _owner.Changed();
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
            _owner.Changed();
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
                item.Parent = null;
            base.ClearItems();
            _owner.Changed();
        }
    }
}
