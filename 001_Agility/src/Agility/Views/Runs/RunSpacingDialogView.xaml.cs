using System.Windows.Controls;

namespace Agility.Views.Runs
{
    /// <summary>
    /// Interaction logic for RunSpacingDialogView.xaml
    /// </summary>
    public partial class RunSpacingDialogView : UserControl
    {
        /// <summary>
        /// Spacing binds by name to a view model property, so renaming it cuts off the input.
        /// </summary>
        public RunSpacingDialogView()
        {
            InitializeComponent();
        } //constructor
    } //class
} //namespace
