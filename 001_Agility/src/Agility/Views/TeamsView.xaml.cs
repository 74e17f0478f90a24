using System.Windows.Controls;

namespace Agility.Views
{
    /// <summary>
    /// Interaction logic for TeamsView.xaml
    /// </summary>
    public partial class TeamsView : UserControl
    {
        /// <summary>
        /// Buttons call view model methods that match their x:Name, so the names must stay in step.
        /// </summary>
        public TeamsView()
        {
            InitializeComponent();
        }
    } //class
} //namespace
