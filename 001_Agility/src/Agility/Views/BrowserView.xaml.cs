using System.Windows;
using System.Windows.Controls;

namespace Agility.Views
{
    /// <summary>
    /// Interaction logic for BrowserView.xaml
    /// </summary>
    public partial class BrowserView : UserControl
    {
        /// <summary>
        /// The browser shows the view model's BrowserContent; printing is the browser's own.
        /// </summary>
        public BrowserView()
        {
            InitializeComponent();
        } //constructor

        private void PrintClick(object sender, RoutedEventArgs e)
        {
            Browser.Print();
        } //method
    } //class
} //namespace
