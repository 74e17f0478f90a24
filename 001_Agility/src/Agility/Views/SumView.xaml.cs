using System.Windows;
using System.Windows.Controls;

namespace Agility.Views
{
    /// <summary>
    /// Interaction logic for SumView.xaml
    /// </summary>
    public partial class SumView : Window
    {
        /// <summary>
        /// Named controls bind to view model members of the same name, so renaming either side
        /// silently breaks the binding.
        /// </summary>
        public SumView()
        {
            InitializeComponent();
        }
    } //class
} //namespace
