using System.Windows.Controls;

namespace Agility.Views
{
    /// <summary>
    /// Interaction logic for RunsView.xaml
    /// </summary>
    public partial class RunsView : UserControl
    {
        /// <summary>
        /// The run list is named after RunSelectionChanged, which its selection changes call with their event arguments; randomize is named after RegenerateStartList's parameter.
        /// </summary>
        public RunsView()
        {
            InitializeComponent();
        } //constructor
    } //class
} //namespace
