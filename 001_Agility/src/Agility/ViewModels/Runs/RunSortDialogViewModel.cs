/*
 * Lets the user pick another run and reorders the active run's start list by that run's results
 * through Database.Instance. It then publishes ResultsChangedEvent for the active run so that open
 * lists reload, and closes with true. Cancel closes with false and changes nothing.
 */
using System.Collections.ObjectModel;
using Agility.Network;
using Agility.Properties;
using Agility.Utility;
using Agility.Utility.Messaging;
using Caliburn.Micro;

namespace Agility.ViewModels.Runs
{
    /// <summary>
    /// Sorts the active run's start list by the results of the run chosen here.
    /// </summary>
    class RunSortDialogViewModel : Screen
    {
        /// <summary>
        /// Fixed at construction. Its Id is the run whose start list gets reordered.
        /// </summary>
        private readonly RunViewModel _active;

        public RunSortDialogViewModel(ObservableCollection<RunViewModel> runs, RunViewModel active)
        {
            Runs = runs;
            _active = active;
        }

        public override string DisplayName { get => Resources.SortStartListByRun; set { } }

        public ObservableCollection<RunViewModel> Runs { get; }

        public RunViewModel SelectedRun { get; set; }

        public void Confirm()
        {
            // Confirm with no run chosen leaves the dialog open and changes nothing.
            if (SelectedRun == null)
            {
                return;
            }

            Database.Instance.SortByRunResults(_active.Id, SelectedRun.Id);
            EventAggregationProvider.EventAggregator.Publish(new ResultsChangedEvent(_active.Id));
            // Runs only after the sort and the publish have returned, so true means the reorder
            // was done.
            TryClose(true);
        }

        public void Cancel()
        {
            TryClose(false);
        }
    }
}
