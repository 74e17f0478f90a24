using System.Windows;
using System.Windows.Controls;
using Agility.ViewModels;

namespace Agility.Views
{
    /// <summary>
    /// Interaction logic for TeamsView.xaml
    /// </summary>
    public partial class TeamsView : UserControl
    {
        /// <summary>
        /// Buttons call view model methods that match their x:Name, so the names must stay in step.
        /// </summary>
        public TeamsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A row's button toggles that team's presence on the chosen day.
        /// </summary>
        private void TogglePresence(object sender, RoutedEventArgs e)
        {
            ((TeamViewModel)((FrameworkElement)sender).DataContext).TogglePresence();
        }
    } //class
} //namespace
