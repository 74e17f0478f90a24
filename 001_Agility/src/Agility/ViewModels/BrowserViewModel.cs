/*
 * Renders a template view model to a string with the Razor engine and exposes it as
 * BrowserContent. Result, run and team events call Reload, which marks the data stale. Activation,
 * view loading and a Reload while active call RefreshData. RefreshData reloads the template view
 * model and re-runs the template on a thread-pool worker. The _needsDataRefresh flag is tested and
 * cleared under a lock on this instance, so several queued refreshes produce one render.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using Agility.Models;
using Agility.Models.Template;
using Agility.Network;
using Agility.Utility;
using Agility.Utility.Messaging;
using Caliburn.Micro;
using RazorEngine;
using RazorEngine.Templating;

namespace Agility.ViewModels
{
    class BrowserViewModel : Screen,
        IHandle<ResultsChangedEvent>, IHandle<RunDestroyedEvent>, IHandle<RunsChangedEvent>, IHandle<TeamsChangedEvent>
    {
        /// <summary>
        /// Set from a worker thread inside RefreshData, and each set raises a change notification.
        /// </summary>
        public string BrowserContent
        {
            get => _browserContent;
            set
            {
                _browserContent = value;
                NotifyOfPropertyChange(() => BrowserContent);
            }
        }

        private readonly string _templateName;
        private readonly BaseTemplateViewModel _templateVM;
        private bool _needsDataRefresh = true;
        private string _browserContent = "";

        public BrowserViewModel(Expression<Func<string>> templateExpr, BaseTemplateViewModel templateVM)
        {
            // The key comes from the expression through GetTemplateKey and is the key later passed
            // to Engine.Razor.Run.
            _templateName = templateExpr.GetTemplateKey();
            _templateVM = templateVM;
            EventAggregationProvider.EventAggregator.Subscribe(this);
        }
        
        protected override void OnActivate()
        {
            base.OnActivate();
            RefreshData();
        }

        public override string DisplayName => Properties.Resources.Print + " - " +
                                              Properties.Resources.ResourceManager.GetString(_templateVM.TitleKey) +
                                              " " + _templateVM.Subtitle;

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            RefreshData();
        }

        /// <summary>
        /// OnActivate and OnViewLoaded can both queue work. The first worker to take the lock
        /// clears the flag and renders, and the second finds the flag false and returns. A later
        /// Reload sets the flag again.
        /// </summary>
        private void RefreshData()
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                lock (this)
                {
                    if (!_needsDataRefresh)
                    {
                        return;
                    }
                    _needsDataRefresh = false;
                    
                    _templateVM.Reload();
				
                    BrowserContent = Engine.Razor.Run(_templateName, null, _templateVM);
                }
            });
        }

        /// <summary>
        /// Only template view models that implement IRunDependent are tied to runs. For any other
        /// kind, result and run-deletion events are ignored.
        /// </summary>
        private bool DoesTemplateVMDependOnRun(long runId)
        {
            var dependent = _templateVM as IRunDependent;
            if (dependent == null)
            {
                return false;
            }

            return dependent.Runs.Any(r => r.Id == runId);
        }

        public void Handle(ResultsChangedEvent message)
        {
            if (DoesTemplateVMDependOnRun(message.Id)) Reload();
        }

        public void Handle(RunDestroyedEvent message)
        {
            if (DoesTemplateVMDependOnRun(message.Id)) Reload();
        }

        /// <summary>
        /// While inactive, only the flag is set. The render happens on the next OnActivate or
        /// OnViewLoaded.
        /// </summary>
        private void Reload()
        {
            _needsDataRefresh = true;
            if (IsActive)
            {
                RefreshData();
            }
        }

        public void Handle(RunsChangedEvent message)
        {
            Reload();
        }

        public void Handle(TeamsChangedEvent message)
        {
            Reload();
        }

        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                EventAggregationProvider.EventAggregator.Unsubscribe(this);
            }

            base.OnDeactivate(close);
        }
    }
}
