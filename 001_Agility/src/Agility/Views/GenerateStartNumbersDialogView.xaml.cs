using System.Windows;
using System.Windows.Controls;

namespace Agility.Views
{
    /// <summary>
    /// Interaction logic for GenerateStartNumbersDialogView.xaml
    /// </summary>
    public partial class GenerateStartNumbersDialogView : Window
    {
        /// <summary>
        /// Yes, No and Cancel call the view model's methods of the same names, so the names must stay in step.
        /// </summary>
        public GenerateStartNumbersDialogView()
        {
            InitializeComponent();
        } //constructor
    } //class
} //namespace
