using Agility.Network;
using Agility.Properties;
using Agility.Utility;
using Agility.Utility.Messaging;
using Caliburn.Micro;

namespace Agility.ViewModels.Runs
{
    /// <summary>
    /// Reorders the run's start list so that a handler's teams start at least Spacing places
    /// apart.
    /// </summary>
    class RunSpacingDialogViewModel : Screen
    {
        private readonly RunViewModel _run;

        public RunSpacingDialogViewModel(RunViewModel run)
        {
            _run = run;
        }

        public override string DisplayName { get => Resources.ForceSpacing; set { } }

        public int Spacing { get; set; } = 15;

        public void Confirm()
        {
            Database.Instance.EnsureSpacing(_run.Id, Spacing);
            EventAggregationProvider.EventAggregator.Publish(new ResultsChangedEvent(_run.Id));
            TryClose(true);
        }

        public void Cancel()
        {
            TryClose(false);
        }
    }
}
