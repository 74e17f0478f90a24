/*
 * Binds a Caliburn.Micro all-active screen conductor to an AvalonDock DockingManager through an
 * attached property, so the two stay in step in both directions. Setting the property wires four
 * handlers. Models added to the conductor become MyDocument tabs in the first document pane, and
 * removals and resets take tabs out. Closing a tab closes its model in the conductor, and
 * conductor activations move the dock's active content. Whenever the dock's active content
 * changes, every MyDocument works out again whether its screen should be active.
 */
using Agility.ViewModels;
using Caliburn.Micro;
using Xceed.Wpf.AvalonDock;
using Xceed.Wpf.AvalonDock.Layout;
using Xceed.Wpf.AvalonDock.Layout.Serialization;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace Agility
{
    public class DockSupport : DependencyObject
    {
        /// <summary>
        /// The change callback does all the wiring, so the handlers are attached when a conductor
        /// is assigned to a DockingManager, usually from XAML.
        /// </summary>
        public static readonly DependencyProperty DocumentConductorProperty =
            DependencyProperty.RegisterAttached(
                "DocumentConductor",
                typeof(object),
                typeof(DockSupport),
                new UIPropertyMetadata(null, (depo, depa) => {
                    // Only an AllActive conductor of screens is recognised here; a value of any
                    // other type casts to null.
                    var conductor = depa.NewValue as Conductor<IScreen>.Collection.AllActive;
                    var dm = depo as DockingManager;

                    // Every document is refreshed, not just the newly active one, so the screen
                    // that lost focus is deactivated as well as the new one activated.
                    dm.ActiveContentChanged += delegate {
                        foreach (var d in dm.Layout.Descendents().OfType<MyDocument>())
                            d.UpdateContentActiveState();
                    };

                    conductor.ActivationProcessed += delegate (object s, ActivationProcessedEventArgs e) {
                        if (e.Item != dm.ActiveContent) {
                            dm.ActiveContent = e.Item;
                        }
                    };

                    dm.DocumentClosed += delegate (object s, DocumentClosedEventArgs e) {
                        // Closing a tab in the dock removes its model from the conductor, which in
                        // turn raises the Remove case below.
                        conductor.CloseItem(e.Document.Content);
                    };

                    conductor.Items.CollectionChanged += delegate (object s, NotifyCollectionChangedEventArgs e) {
                        switch (e.Action) {
                            case NotifyCollectionChangedAction.Add:
                                foreach (var model in e.NewItems) {
                                    var view = ViewLocator.LocateForModel(model, null, null);
                                    var doc = new MyDocument() { Content = model };
                                    // A model that doesn't implement ICloseable stays closable;
                                    // one that does is asked through IsCloseable once, at the
                                    // moment it is added.
                                    doc.CanClose = (model is ICloseable closeable ? closeable.IsCloseable() : true);
                                    ViewModelBinder.Bind(model, view, null);
                                    // The document goes into the first LayoutDocumentPane in
                                    // layout order; if there is no pane it is never attached,
                                    // though it is still made the active content.
                                    var pane = dm.Layout.Descendents().OfType<LayoutDocumentPane>().FirstOrDefault();
                                    if (pane != null)
                                        pane.Children.Add(doc);
                                    dm.ActiveContent = doc;
                                }
                                break;
                            case NotifyCollectionChangedAction.Remove:
                                // ToList takes a snapshot of the matches because closing or
                                // removing documents changes the layout tree that Descendents
                                // walks.
                                foreach (var doc in dm.Layout.Descendents().OfType<LayoutDocument>().Where(d => e.OldItems.Contains(d.Content)).ToList()) {
                                    // A floating, closable document is closed through Close, which
                                    // also runs MyDocument.OnClosed; a docked one is only taken
                                    // out of its pane.
                                    if (doc.IsFloating && doc.CanClose)
                                        doc.Close();
                                    else
                                    {
                                        foreach (var content in (doc.Parent as LayoutDocumentPane).Children)
                                        {
                                            if (content.Content == doc.Content)
                                            {
                                                (doc.Parent as LayoutDocumentPane).Children.Remove(content);
                                                // Leaving the loop right after Remove stops the
                                                // enumeration of the Children collection that was
                                                // just modified.
                                                break;
                                            }
                                        }
                                    }
                                }
                                break;
                            // Reset clears every document pane, floating ones included.
                            case NotifyCollectionChangedAction.Reset:
                                foreach (var pane in dm.Layout.Descendents().OfType<LayoutDocumentPane>().ToList())
                                {
                                    pane.Children.Clear();
                                }
                                break;
                        }
                    };
                })
            );
        /// <summary>
        /// Standard attached-property accessors that let XAML set DocumentConductor on a
        /// DockingManager.
        /// </summary>
        public static object GetDocumentConductor(DependencyObject obj) {
            return obj.GetValue(DocumentConductorProperty);
        }

        public static void SetDocumentConductor(DependencyObject obj, object value) {
            obj.SetValue(DocumentConductorProperty, value);
        }
    }
}
