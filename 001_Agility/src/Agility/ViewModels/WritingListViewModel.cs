using System.Linq;
using Agility.Models;
using Agility.Network;
using Agility.Network.Jobs;
using Agility.Utility;
using Agility.Utility.Messaging;
using Caliburn.Micro;

namespace Agility.ViewModels
{
    /// <summary>
    /// Results entry for one run: each row saves itself when edited, the last, current and next
    /// teams are marked, and while the run is locked the stopwatch's data goes to the current team.
    /// </summary>
    class WritingListViewModel : Screen, IHandle<StopwatchData>
    {
        private readonly RunViewModel _run;
        private StopwatchDataModel _data = new StopwatchDataModel();
        private bool _runLocked;

        public WritingListViewModel(RunViewModel run)
        {
            _run = run;
            WritingListItems = new BindableCollection<WritingListItemViewModel>();
            ForceRefresh();
            EventAggregationProvider.EventAggregator.Subscribe(this);
        }

        public override string DisplayName { get => Properties.Resources.ResultsWriting + " - " + _run.FullName; set { } }

        public BindableCollection<WritingListItemViewModel> WritingListItems { get; }

        public WritingListItemViewModel ActiveWritingListItem { get; set; }

        /// <summary>
        /// Set by the main window on the one writing list it keeps open, which then takes the
        /// stopwatch's data at once.
        /// </summary>
        public bool AutoLock
        {
            get => RunLocked;
            set => RunLocked = value;
        }

        /// <summary>
        /// Only a locked run takes the stopwatch's data.
        /// </summary>
        public bool RunLocked
        {
            get => _runLocked;
            set
            {
                _runLocked = value;
                NotifyOfPropertyChange(() => RunLocked);
            }
        }

        public string CurrentDisplayTime => _data.FormattedTime;
        public int CurrentMistakes => _data.Mistakes;
        public int CurrentRefusals => _data.Refusals;

        private bool _disq;
        public bool Disq
        {
            get => _disq;
            set
            {
                _disq = value;
                NotifyOfPropertyChange(() => Disq);
            }
        }

        public void Handle(StopwatchData message)
        {
            if (!RunLocked)
            {
                return;
            }

            _data = message.Data;
            NotifyOfPropertyChange(() => CurrentDisplayTime);
            NotifyOfPropertyChange(() => CurrentMistakes);
            NotifyOfPropertyChange(() => CurrentRefusals);
        }

        /// <summary>
        /// Saves the shown data as the current team's result, then moves the marks on: the
        /// current team becomes the last, the next the current, and the one after it the next.
        /// </summary>
        public void CommitData()
        {
            var current = ItemIn(CurrentRunTeamState.Current);
            if (current == null)
            {
                return;
            }

            current.SetResultData(CurrentMistakes, CurrentRefusals, _data.Milliseconds, Disq);
            Disq = false;

            var next = ItemIn(CurrentRunTeamState.Next);
            Mark(current, CurrentRunTeamState.Last);
            if (next != null)
            {
                Mark(next, CurrentRunTeamState.Current);
                Mark(WritingListItems.SkipWhile(i => i != next).Skip(1).FirstOrDefault(), CurrentRunTeamState.Next);
            }
        }

        public void SetLast() => Mark(ActiveWritingListItem, CurrentRunTeamState.Last);
        public void SetCurrent() => Mark(ActiveWritingListItem, CurrentRunTeamState.Current);
        public void SetNext() => Mark(ActiveWritingListItem, CurrentRunTeamState.Next);

        /// <summary>
        /// Each mark is held by one team at most, so the team that had it loses it.
        /// </summary>
        private void Mark(WritingListItemViewModel item, CurrentRunTeamState state)
        {
            if (item == null)
            {
                return;
            }

            ItemIn(state)?.SetState(CurrentRunTeamState.None);
            item.SetState(state);
        }

        private WritingListItemViewModel ItemIn(CurrentRunTeamState state) => WritingListItems.FirstOrDefault(i => i.State == state);

        /// <summary>
        /// Reads the list again; the marks stay with their teams.
        /// </summary>
        public void ForceRefresh()
        {
            var states = WritingListItems.ToDictionary(i => i.Id, i => i.State);
            var items = Services.Client.GetStartList(_run.Id, false).Select(i => new WritingListItemViewModel(i)).ToList();
            foreach (var item in items)
            {
                if (states.TryGetValue(item.Id, out var state))
                {
                    item.SetState(state);
                }
            }

            WritingListItems.Clear();
            WritingListItems.AddRange(items);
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
