// Stand-in for NBug's Handler: a plain crash reporter that shows the unhandled error in a
// message box (titled and introduced by Settings.Resources) and sends nothing. The error is
// left unhandled, so the program ends as it would without a reporter.
using System;
using System.Windows;
using System.Windows.Threading;

namespace NBug
{
    public static class Handler
    {
        private static Exception _shown;

        public static void UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Show(e.ExceptionObject as Exception);
        }

        public static void DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Show(e.Exception);
        }

        /// <summary>
        /// An error left unhandled on the UI thread reaches both handlers; it is shown once.
        /// </summary>
        private static void Show(Exception exception)
        {
            if (exception != null && ReferenceEquals(exception, _shown))
                return;
            _shown = exception;
            var text = string.IsNullOrEmpty(Settings.Resources.UI_Dialog_Full_Message)
                ? exception?.ToString()
                : Settings.Resources.UI_Dialog_Full_Message + Environment.NewLine + Environment.NewLine + exception;
            MessageBox.Show(text, Settings.Resources.UI_Dialog_Full_Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
