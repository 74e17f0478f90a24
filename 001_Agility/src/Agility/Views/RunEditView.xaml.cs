using System.Windows;
using System.Windows.Controls;

namespace Agility.Views
{
    /// <summary>
    /// Interaction logic for RunEditView.xaml
    /// </summary>
    public partial class RunEditView : Window
    {
        /// <summary>
        /// allCategories is named after Save's parameter, which takes its check state.
        /// </summary>
        public RunEditView()
        {
            InitializeComponent();
        } //constructor
    } //class
} //namespace
