using System.Windows.Controls;

namespace Agility.Views.Runs
{
    /// <summary>
    /// Interaction logic for RunSortDialogView.xaml
    /// </summary>
    public partial class RunSortDialogView : UserControl
    {
        /// <summary>
        /// Runs, Confirm and Cancel bind by name to the view model, so keep the names matched.
        /// </summary>
        public RunSortDialogView()
        {
            InitializeComponent();
        } //constructor
    } //class
} //namespace
