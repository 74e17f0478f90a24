using System.Windows;
using System.Windows.Controls;

namespace Agility.Views
{
    /// <summary>
    /// Interaction logic for TeamEditView.xaml
    /// </summary>
    public partial class TeamEditView : Window
    {
        /// <summary>
        /// Save and Cancel must match view model method names, or the buttons do nothing.
        /// </summary>
        public TeamEditView()
        {
            InitializeComponent();
        } //constructor
    } //class
} //namespace
