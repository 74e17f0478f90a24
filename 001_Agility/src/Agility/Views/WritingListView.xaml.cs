using System.Windows.Controls;

namespace Agility.Views
{
    /// <summary>
    /// Interaction logic for WritingListView.xaml
    /// </summary>
    public partial class WritingListView : UserControl
    {
        /// <summary>
        /// Labels such as CurrentMistakes bind by name, so renaming one stops its value from
        /// showing.
        /// </summary>
        public WritingListView()
        {
            InitializeComponent();
        }
    } //class
} //namespace
