using System.Windows.Controls;

namespace Agility.Views
{
    /// <summary>
    /// Interaction logic for SquadsView.xaml
    /// </summary>
    public partial class SquadsView : UserControl
    {
        /// <summary>
        /// The squad list is named after EditSquad's parameter, which takes its selected squad.
        /// </summary>
        public SquadsView()
        {
            InitializeComponent();
        } //constructor
    } //class
} //namespace
