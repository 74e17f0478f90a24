// Stand-in for Caliburn.Micro's IWindowManager and WindowManager: shows a view model's view in a
// window (the view itself when it is a window), activates the screen while it is shown, closes
// the window when the screen asks to, and closes the screen when the window closes.
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Caliburn.Micro
{
    public interface IWindowManager
    {
        bool? ShowDialog(object rootModel);
        void ShowWindow(object rootModel);
    }

    public class WindowManager : IWindowManager
    {
        public virtual bool? ShowDialog(object rootModel)
        {
            return CreateWindow(rootModel, true).ShowDialog();
        }

        public virtual void ShowWindow(object rootModel)
        {
            CreateWindow(rootModel, false).Show();
        }

        private Window CreateWindow(object rootModel, bool isDialog)
        {
            var view = ViewLocator.LocateForModel(rootModel, null, null);
            ViewModelBinder.Bind(rootModel, view, null);

            var window = view as Window;
            if (window == null)
            {
                window = new Window
                {
                    Content = view,
                    DataContext = rootModel,
                    SizeToContent = SizeToContent.WidthAndHeight
                };
            }
            if (rootModel is IScreen && string.IsNullOrEmpty(window.Title)
                && BindingOperations.GetBindingBase(window, Window.TitleProperty) == null)
            {
                window.SetBinding(Window.TitleProperty, new Binding(nameof(IScreen.DisplayName)) { Source = rootModel, Mode = BindingMode.OneWay });
            }

            var owner = isDialog ? Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive && w != window) : null;
            if (owner != null)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            if (rootModel is Screen screen)
            {
                // A dialog closed with a result hands it to ShowDialog; otherwise the window just
                // closes.
                screen.CloseView = result =>
                {
                    if (isDialog && result.HasValue)
                        window.DialogResult = result;
                    else
                        window.Close();
                };
                window.Closed += (s, e) =>
                {
                    screen.CloseView = null;
                    screen.Deactivate(true);
                };
                screen.Activate();
            }
            else if (rootModel is IScreen other)
            {
                window.Closed += (s, e) => other.Deactivate(true);
                other.Activate();
            }
            return window;
        }
    }
}
