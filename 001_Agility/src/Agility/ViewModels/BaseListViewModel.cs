/*
 * Keeps list screens in step with team and run changes. The constructor subscribes to the shared
 * event aggregator, and both event handlers go through Update. Subclasses supply UpdateItems, and
 * closing the screen unsubscribes it.
 */
using System.Threading;
using Agility.Utility;
using Agility.Utility.Messaging;
using Caliburn.Micro;

namespace Agility.ViewModels
{
    public abstract class BaseListViewModel : Screen,
        IHandle<TeamsChangedEvent>, IHandle<RunsChangedEvent>, ICloseable
    {
        protected BaseListViewModel()
        {
            EventAggregationProvider.EventAggregator.Subscribe(this);
        }

        /// <summary>
        /// An active screen rebuilds its items on the calling thread, while an inactive one
        /// rebuilds them on a thread-pool worker.
        /// </summary>
        private void Update()
        {
            if (IsActive)
            {
                UpdateItems();
            }
            else
            {
                ThreadPool.QueueUserWorkItem(_ => UpdateItems());
            }
        }

        protected abstract void UpdateItems();

        public void Handle(TeamsChangedEvent e)
        {
            Update();
        }
        
        public void Handle(RunsChangedEvent e)
        {
            Update();
        }

        /// <summary>
        /// Only a real close unsubscribes. A plain deactivation keeps receiving events, so the
        /// hidden list is still refreshed through the background path in Update.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                EventAggregationProvider.EventAggregator.Unsubscribe(this);
            }

            base.OnDeactivate(close);
        }

        public bool IsCloseable()
        {
            return true;
        }
    }
}
