// Stand-in for Xceed.Wpf.Toolkit.MessageBox: hands each call on to WPF's own
// System.Windows.MessageBox.
using System.Windows;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Shows WPF's system dialog, not Xceed's own styled message window.
    /// </summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageText)
        {
            return System.Windows.MessageBox.Show(messageText);
        }

        public static MessageBoxResult Show(string messageText, string caption)
        {
            return System.Windows.MessageBox.Show(messageText, caption);
        }

        public static MessageBoxResult Show(string messageText, string caption, MessageBoxButton button)
        {
            return System.Windows.MessageBox.Show(messageText, caption, button);
        }
    }
}
