/*
 * Wraps a view model as an AvalonDock document tab, keeps the model's Caliburn.Micro screen
 * activation in step with the tab's dock state, and closes and then disposes the model when the
 * tab closes.
 */
using Agility.ViewModels;
using Caliburn.Micro;
using Xceed.Wpf.AvalonDock;
using Xceed.Wpf.AvalonDock.Layout;
using System;
using System.Linq;
using System.Windows;

namespace Agility
{
    public class MyDocument : LayoutDocument
    {
        protected override void OnClosed() {
            if (Content is IScreen screen) screen.TryClose();
            if (Content is IDisposable disposable) disposable.Dispose();
        }

        /// <summary>
        /// A tab counts as active if it floats, has focus, or is the selected tab of a pane where
        /// no tab has focus; for example, in a pane with tabs A (selected) and B and focus
        /// elsewhere, A is active until B gains focus.
        /// </summary>
        public bool ShouldContentBeActive
        {
            get
            {
                LayoutDocumentPane parent = Parent as LayoutDocumentPane;
                bool paneHasActiveDocument = (parent == null ? false : parent.Children.Any(c => c.IsActive));
                return (IsFloating || IsActive || (IsSelected && !paneHasActiveDocument));
            }
        }

        public void UpdateContentActiveState()
        {
            IScreen screen = Content as IScreen;
            bool shouldContentBeActive = ShouldContentBeActive;
            // Activate, or Deactivate(false), which deactivates without closing, is called only
            // when the state really changes; content that isn't an IScreen is ignored.
            if (screen != null && screen.IsActive != shouldContentBeActive)
            {
                if (shouldContentBeActive) screen.Activate();
                else screen.Deactivate(false);
            }
        }
    }
}
