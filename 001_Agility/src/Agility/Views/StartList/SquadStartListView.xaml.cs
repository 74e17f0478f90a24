using System.Windows.Controls;

namespace Agility.Views.StartList
{
    /// <summary>
    /// Interaction logic for SquadStartListView.xaml
    /// </summary>
    public partial class SquadStartListView : UserControl
    {
        /// <summary>
        /// No controls are named here, so convention binding attaches nothing to this view.
        /// </summary>
        public SquadStartListView()
        {
            InitializeComponent();
        } //constructor
    } //class
} //namespace
