/*
 * Provides an attached Margin property for WPF panels. When the panel loads, the value is copied
 * onto each child element, and the panel keeps its own margin.
 */
using System.Windows;
using System.Windows.Controls;
using Panel = System.Windows.Controls.Panel;
namespace Agility.Utility
{
    public class MarginSetter
    {
        public static readonly DependencyProperty MarginProperty =
                DependencyProperty.RegisterAttached("Margin", typeof (Thickness), typeof (MarginSetter), new UIPropertyMetadata(new Thickness(), MarginChangedCallback));

        public static Thickness GetMargin(DependencyObject obj)
        {
            return (Thickness) obj.GetValue(MarginProperty);
        }

        public static void SetMargin(DependencyObject obj, Thickness value)
        {
            obj.SetValue(MarginProperty, value);
        }

        public static void MarginChangedCallback(object sender, DependencyPropertyChangedEventArgs e)
        {
            var panel = sender as Panel;
            if (panel == null)
            {
                return;
            }

            // Every change adds another Loaded handler, and each handler reads the value current
            // at load time, not the value at change time.
            panel.Loaded += panel_Loaded;
        }

        private static void panel_Loaded(object sender, RoutedEventArgs e)
        {
            var panel = sender as Panel;

            // Only children present when Loaded fires get the margin; children added later keep
            // their own, as do children that are not FrameworkElements.
            foreach (var child in panel.Children)
            {
                var fe = child as FrameworkElement;
                if (fe != null)
                {
                    fe.Margin = GetMargin(panel);
                }
            }
        }
    }
}
