using System.Windows;
using System.Windows.Controls;

namespace Agility.Views
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : Window
    {
        /// <summary>
        /// DockSupport keeps the documents of the docking manager and the screens of the view
        /// model in step, and each document shows its screen's view; the menu shows MenuItems.
        /// </summary>
        public MainView()
        {
            InitializeComponent();
        } //constructor
    } //class
} //namespace
