using System.Windows;
using System.Windows.Controls;

namespace Agility.Views.Components
{
    /// <summary>
    /// Interaction logic for WrappedBrowser.xaml
    /// </summary>
    public partial class WrappedBrowser : UserControl
    {
        #region Dependency properties

        /// <summary>
        /// The default is empty, so the callback, and with it the browser sync, runs only once a
        /// different text is set.
        /// </summary>
        public static readonly DependencyProperty DocumentTextProperty = DependencyProperty.Register(
            "DocumentText", typeof(string),
            typeof(WrappedBrowser),
            new FrameworkPropertyMetadata("", OnDocumentTextPropertyChanged));

        public string DocumentText
        {
            get { return (string)GetValue(DocumentTextProperty); }
            set { SetValue(DocumentTextProperty, value); }
        } //property

        private static void OnDocumentTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The owner type is WrappedBrowser, so this check only guards the cast.
            if (d is WrappedBrowser wrappedBrowserControl)
                wrappedBrowserControl.UpdateDocumentText();
        } //method       

        //we need to create this method because we're still getting a wrapped windows forms control, no with a DocumentText property
        //That's why we need to sync our dp with this DP by calling the method
        private void UpdateDocumentText() => Browser.DocumentText = DocumentText;


        #endregion Dependency properties

        #region Methods

        public WrappedBrowser()
        {
            InitializeComponent();
        } //constructor

        /// <summary>
        /// Passing true shows the print dialog. Document is null until a page has loaded, so
        /// calling this earlier fails.
        /// </summary>
        public void Print()
        {
            Browser.Document.ExecCommand("Print", true, null);
        } //method

        #endregion Methods
    } //class
} //namespace
