using System.Windows.Controls;

namespace Agility.Views.StartList
{
    /// <summary>
    /// Interaction logic for SquadStartListView.xaml
    /// </summary>
    public partial class SquadStartListView : UserControl
    {
        /// <summary>
        /// The list and the buttons bind by name to the view model.
        /// </summary>
        public SquadStartListView()
        {
            InitializeComponent();
        } //constructor
    } //class
} //namespace
