// Stand-in for Caliburn.Micro's Bootstrapper: on creation it lists the application's assembly in
// AssemblySource.Instance, hooks the running Application's Startup and Exit (when asked to) and
// calls Configure; DisplayRootViewFor shows the first window. A subclass supplies the container
// through GetInstance, GetAllInstances and BuildUp.
using System;
using System.Collections.Generic;
using System.Windows;

namespace Caliburn.Micro
{
    public class Bootstrapper
    {
        public Bootstrapper(bool useApplication = true)
        {
            var assembly = GetType().Assembly;
            if (!AssemblySource.Instance.Contains(assembly))
                AssemblySource.Instance.Add(assembly);

            var application = useApplication ? Application.Current : null;
            if (application != null)
            {
                application.Startup += OnStartup;
                application.Exit += OnExit;
            }

            Configure();
        }

        protected virtual void Configure()
        {
        }

        protected virtual object GetInstance(Type service, string key)
        {
            return Activator.CreateInstance(service);
        }

        protected virtual IEnumerable<object> GetAllInstances(Type service)
        {
            return new[] { Activator.CreateInstance(service) };
        }

        protected virtual void BuildUp(object instance)
        {
        }

        protected virtual void OnStartup(object sender, StartupEventArgs e)
        {
        }

        protected virtual void OnExit(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The window manager and the view model both come from GetInstance.
        /// </summary>
        protected void DisplayRootViewFor(Type viewModelType)
        {
            var windowManager = (IWindowManager)GetInstance(typeof(IWindowManager), null);
            windowManager.ShowWindow(GetInstance(viewModelType, null));
        }
    }
}
