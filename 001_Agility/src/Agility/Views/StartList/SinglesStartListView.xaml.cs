using System.Windows.Controls;

namespace Agility.Views.StartList
{
    /// <summary>
    /// Interaction logic for SinglesStartListView.xaml
    /// </summary>
    public partial class SinglesStartListView : UserControl
    {
        /// <summary>
        /// ProxyElement stays collapsed, so it takes up no layout space.
        /// </summary>
        public SinglesStartListView()
        {
            InitializeComponent();
        } //constructor
    } //class
} //namespace
