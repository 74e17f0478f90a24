using System.Windows;
using System.Windows.Controls;

namespace Agility.Views
{
    /// <summary>
    /// Interaction logic for MultiCompetitionSumView.xaml
    /// </summary>
    public partial class MultiCompetitionSumView : Window
    {
        /// <summary>
        /// The Remove and Done buttons follow the view model's RemoveCompetitionEnabled and DoneEnabled.
        /// </summary>
        public MultiCompetitionSumView()
        {
            InitializeComponent();
        } //constructor
    } //class
} //namespace
