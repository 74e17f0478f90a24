using System.Windows;
using System.Windows.Controls;

namespace Agility.Views
{
    /// <summary>
    /// Interaction logic for SquadView.xaml
    /// </summary>
    public partial class SquadView : Window
    {
        /// <summary>
        /// Items and SelectedItems select into CurrentItem and CurrentSelectedItem by name.
        /// </summary>
        public SquadView()
        {
            InitializeComponent();
        } //constructor
    } //class
} //namespace
