using System.Windows;
using System.Windows.Controls;

namespace Agility.Views
{
    /// <summary>
    /// Interaction logic for ConnectStopwatchView.xaml
    /// </summary>
    public partial class ConnectStopwatchView : Window
    {
        /// <summary>
        /// Ports and Start bind by name; Types picks the view model's Type through its explicit binding.
        /// </summary>
        public ConnectStopwatchView()
        {
            InitializeComponent();
        } //constructor
    } //class
} //namespace
