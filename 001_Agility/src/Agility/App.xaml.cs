using System.Windows;

namespace Agility
{
    /// <summary>
    /// The WPF application. AgilityBootstrapper hooks its Startup and Exit and shows the first
    /// window.
    /// </summary>
    public partial class App : Application
    {
        private readonly AgilityBootstrapper _bootstrapper;

        public App()
        {
            _bootstrapper = new AgilityBootstrapper();
        }
    }
}
