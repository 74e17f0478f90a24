/*
 * Sets up a Caliburn.Micro WPF application whose service lookups are answered by a MEF container.
 * Configure fills the container from the AssemblySource assemblies and adds shared services to it.
 * GetInstance, GetAllInstances and BuildUp then answer framework requests from that container. At
 * startup the Czech culture is set, NBug dialogs get localized text, crash handlers are hooked up
 * and either a file is opened or the start view is shown. On exit, Services.Finish runs on a
 * separate thread before the framework's own shutdown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using Agility.Network;
using Agility.Properties;
using Agility.Utility;
using Agility.ViewModels;
using Caliburn.Micro;
using NBug;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.Primitives;

namespace Agility
{
    public class AgilityBootstrapper : Bootstrapper
    {
        /// <summary>
        /// Created in Configure; the lookup overrides and OnStartup dereference it, so they depend
        /// on Configure having run first.
        /// </summary>
        private CompositionContainer _container;

        public AgilityBootstrapper() : base(true)
        {
        }

        protected override void Configure()
        {
            // One AssemblyCatalog per assembly in AssemblySource, so exported parts in any of
            // those assemblies can be composed.
            var catalog = new AggregateCatalog(AssemblySource.Instance.Select(x => new AssemblyCatalog(x)).OfType<ComposablePartCatalog>());
            _container = new CompositionContainer(catalog);

            var batch = new CompositionBatch();
            // The framework's shared window manager and event aggregator are registered under
            // their interface contracts, so importers receive these same instances.
            batch.AddExportedValue<IWindowManager>(WindowManagementProvider.WindowManager);
            batch.AddExportedValue<IEventAggregator>(EventAggregationProvider.EventAggregator);

            // The container and catalog export themselves, so parts can import them to compose
            // further objects.
            batch.AddExportedValue(_container);
            batch.AddExportedValue(catalog);
            _container.Compose(batch);
        }

        protected override object GetInstance(Type service, string key)
        {
            // A non-empty key is used as the contract as is; otherwise the contract comes from the
            // type, e.g. typeof(IWindowManager) gives "Caliburn.Micro.IWindowManager".
            string contract = string.IsNullOrEmpty(key) ? AttributedModelServices.GetContractName(service) : key;

            var exports = _container.GetExportedValues<object>(contract);
            // With several exports for the contract, only the first is returned; with none, the
            // exception below is thrown.
            if (exports.Count() > 0)
            {
                return exports.First();
            }

            throw new Exception(string.Format("Could not locate any instances of contract {0}.", contract));
        }

        protected override IEnumerable<object> GetAllInstances(Type service)
        {
            // Unlike GetInstance, this does not throw when nothing matches.
            return _container.GetExportedValues<object>(AttributedModelServices.GetContractName(service));
        }

        protected override void BuildUp(object instance)
        {
            // Fills the object's imports without adding the object itself to the container.
            _container.SatisfyImportsOnce(instance);
        }

        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            // Resource lookups, the current UI thread and all threads created later use cs-CZ,
            // whatever the system culture is.
            Resources.Culture = new CultureInfo("cs-CZ");
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("cs-CZ");
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("cs-CZ");
            CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("cs-CZ");

            // Exception Handling -----------
            NBug.Settings.Resources.UI_Dialog_Full_Exception_Tab = Properties.NBugLocalization.UI_Dialog_Full_Exception_Tab;
            // NBug dialog texts are replaced with the project's localized strings before the
            // handlers that can show the dialog are attached.
            NBug.Settings.Resources.UI_Dialog_Full_General_Tab = Properties.NBugLocalization.UI_Dialog_Full_General_Tab;
            NBug.Settings.Resources.UI_Dialog_Full_How_to_Reproduce_the_Error_Notification = Properties.NBugLocalization.UI_Dialog_Full_How_to_Reproduce_the_Error_Notification;
            NBug.Settings.Resources.UI_Dialog_Full_Message = Properties.NBugLocalization.UI_Dialog_Full_Message;
            NBug.Settings.Resources.UI_Dialog_Full_Quit_Button = Properties.NBugLocalization.UI_Dialog_Full_Quit_Button;
            NBug.Settings.Resources.UI_Dialog_Full_Report_Contents_Tab = Properties.NBugLocalization.UI_Dialog_Full_Report_Contents_Tab;
            NBug.Settings.Resources.UI_Dialog_Full_Send_and_Quit_Button = Properties.NBugLocalization.UI_Dialog_Full_Send_and_Quit_Button;
            NBug.Settings.Resources.UI_Dialog_Full_Title = Properties.NBugLocalization.UI_Dialog_Full_Title;
            // Covers exceptions from any thread as well as those raised on the WPF dispatcher.
            AppDomain.CurrentDomain.UnhandledException += Handler.UnhandledException;
            Application.Current.DispatcherUnhandledException += Handler.DispatcherUnhandledException;

            // ValueChanged
            ConventionManager.AddElementConvention<DecimalUpDown>(UpDownBase<decimal?>.ValueProperty, "Value", "ValueChanged");
            // Lets Caliburn bind these Xceed up-down controls by name to Value and use
            // ValueChanged as their default action event.
            ConventionManager.AddElementConvention<DoubleUpDown>(UpDownBase<double?>.ValueProperty, "Value", "ValueChanged");

            // Starting with a file?
            var startViewModel = new StartViewModel();
            // The start view model is composed into the container so that lookups for its contract
            // can find this instance.
            var serviceBatch = new CompositionBatch();
            serviceBatch.AddExportedValue(startViewModel);
            _container.Compose(serviceBatch);

            // Exactly one command-line argument is treated as a file to open; zero or several
            // arguments show the start view instead.
            if (e.Args.Length == 1)
                startViewModel.StartWithFile(e.Args[0]);
            else
                DisplayRootViewFor(typeof(StartViewModel));
        }

        protected override void OnExit(object sender, EventArgs e)
        {
            // Services.Finish runs off the calling thread, and base.OnExit runs only after Finish
            // returns.
            new Thread(() =>
            {
                Services.Finish();
                base.OnExit(sender, e);
            }).Start();
        }
    }
}
