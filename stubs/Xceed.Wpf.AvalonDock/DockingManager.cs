// Stand-in for AvalonDock's DockingManager: a plain docking host that shows the documents of its
// layout as closable tabs, tracks the active content and reports closed documents. A document
// whose content is not an element is shown through the data template found for its type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock
{
    public class DocumentClosedEventArgs : EventArgs
    {
        public DocumentClosedEventArgs(LayoutDocument document)
        {
            Document = document;
        }

        public LayoutDocument Document { get; }
    }

    [ContentProperty("Layout")]
    public class DockingManager : ContentControl
    {
        private readonly TabControl _tabs = new TabControl();
        private readonly Dictionary<LayoutDocument, TabItem> _tabOf = new Dictionary<LayoutDocument, TabItem>();
        private LayoutRoot _layout;
        private object _activeContent;
        private bool _selecting;

        /// <summary>
        /// Starts with one empty document pane, until a layout is given.
        /// </summary>
        public DockingManager()
        {
            Content = _tabs;
            _tabs.SelectionChanged += (s, e) =>
            {
                if (e.OriginalSource == _tabs && !_selecting && _tabs.SelectedItem is TabItem tab)
                    ActiveContent = tab.Tag;
            };
            var panel = new LayoutPanel();
            panel.Children.Add(new LayoutDocumentPane());
            Layout = new LayoutRoot { RootPanel = panel };
        }

        public LayoutRoot Layout
        {
            get => _layout;
            set
            {
                if (_layout != null)
                    _layout.Manager = null;
                _layout = value;
                if (_layout != null)
                    _layout.Manager = this;
                LayoutChanged();
            }
        }

        /// <summary>
        /// The content of the active document. Set with a document or with its content; a value
        /// no document holds is kept as it is.
        /// </summary>
        public object ActiveContent
        {
            get => _activeContent;
            set
            {
                var documents = Documents().ToList();
                var active = value as LayoutDocument ?? documents.FirstOrDefault(d => Equals(d.Content, value));
                foreach (var document in documents)
                {
                    document.IsActive = document == active;
                    if (active != null && document.Parent == active.Parent)
                        document.IsSelected = document == active;
                }
                if (active != null && _tabOf.TryGetValue(active, out var tab) && _tabs.SelectedItem != tab)
                {
                    _selecting = true;
                    _tabs.SelectedItem = tab;
                    _selecting = false;
                }

                var content = active != null ? active.Content : value;
                if (!Equals(_activeContent, content))
                {
                    _activeContent = content;
                    ActiveContentChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler ActiveContentChanged;

        public event EventHandler<DocumentClosedEventArgs> DocumentClosed;

        private IEnumerable<LayoutDocument> Documents()
        {
            return _layout == null ? Enumerable.Empty<LayoutDocument>() : _layout.Descendents().OfType<LayoutDocument>();
        }

        /// <summary>
        /// Brings the tabs in line with the layout's documents. When the active document has
        /// gone, the chosen tab's document (or none) becomes active.
        /// </summary>
        internal void LayoutChanged()
        {
            var documents = Documents().ToList();
            foreach (var gone in _tabOf.Keys.Except(documents).ToList())
            {
                _tabs.Items.Remove(_tabOf[gone]);
                _tabOf.Remove(gone);
            }
            foreach (var document in documents.Where(d => !_tabOf.ContainsKey(d)))
            {
                var tab = CreateTab(document);
                _tabOf[document] = tab;
                _tabs.Items.Add(tab);
            }

            if (_activeContent != null && documents.All(d => !Equals(d.Content, _activeContent)))
                ActiveContent = (_tabs.SelectedItem as TabItem)?.Tag ?? documents.FirstOrDefault();
        }

        private TabItem CreateTab(LayoutDocument document)
        {
            var title = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            title.SetBinding(TextBlock.TextProperty, new Binding("DisplayName") { Source = document.Content, Mode = BindingMode.OneWay });
            var header = new StackPanel { Orientation = Orientation.Horizontal };
            header.Children.Add(title);
            if (document.CanClose)
            {
                var close = new Button { Content = "\u00D7", Margin = new Thickness(6, 0, 0, 0), Padding = new Thickness(3, 0, 3, 0) };
                close.Click += (s, e) => CloseDocument(document);
                header.Children.Add(close);
            }

            return new TabItem
            {
                Header = header,
                Tag = document,
                Content = document.Content as UIElement ?? new ContentPresenter { Content = document.Content }
            };
        }

        private void CloseDocument(LayoutDocument document)
        {
            document.Close();
            DocumentClosed?.Invoke(this, new DocumentClosedEventArgs(document));
        }
    }
}
