using System.Windows;
using System.Windows.Controls;

namespace Agility.Views
{
    /// <summary>
    /// Interaction logic for StartView.xaml
    /// </summary>
    public partial class StartView : Window
    {
        /// <summary>
        /// name, dateFrom and dateTo are named after NewCompetition's parameters, which take
        /// their values.
        /// </summary>
        public StartView()
        {
            InitializeComponent();
        } //constructor
    } //class
} //namespace
