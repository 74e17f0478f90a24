using System.Windows.Controls;

namespace Agility.Views
{
    /// <summary>
    /// Interaction logic for SumsView.xaml
    /// </summary>
    public partial class SumsView : UserControl
    {
        /// <summary>
        /// The sum list is named after EditSum's parameter, which takes its selected sum.
        /// </summary>
        public SumsView()
        {
            InitializeComponent();
        } //constructor
    } //class
} //namespace
