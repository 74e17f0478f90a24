using Agility.Models;
using Caliburn.Micro;

namespace Agility.Utility.Messaging
{
    // Messages sent through EventAggregationProvider.EventAggregator.

    /// <summary>Teams (or squads, attendance, start numbers) were changed.</summary>
    public class TeamsChangedEvent { }

    /// <summary>Runs were added or changed.</summary>
    public class RunsChangedEvent { }

    /// <summary>Sums were added, changed or deleted.</summary>
    public class SumsChangedEvent { }

    /// <summary>Results (or the start order) of the run with this Id changed.</summary>
    public class ResultsChangedEvent
    {
        public ResultsChangedEvent(long id) { Id = id; }
        public long Id { get; }
    }

    /// <summary>The run with this Id was deleted.</summary>
    public class RunDestroyedEvent
    {
        public RunDestroyedEvent(long id) { Id = id; }
        public long Id { get; }
    }

    /// <summary>The day chosen in the teams screen changed (see TeamViewModel.CurrentDay).</summary>
    public class CurrentDayChangedEvent { }

    /// <summary>Asks the main window to open this screen as a document.</summary>
    public class ShowViewModel
    {
        public ShowViewModel(Screen viewModel) { ViewModel = viewModel; }
        public Screen ViewModel { get; }
    }

    /// <summary>A stopwatch was connected (StopwatchLib.StopwatchProvider holds it).</summary>
    public class StopwatchConnected { }

    /// <summary>The stopwatch measured this.</summary>
    public class StopwatchData
    {
        public StopwatchData(StopwatchDataModel data) { Data = data; }
        public StopwatchDataModel Data { get; }
    }

    /// <summary>A save of this item was sent under this token.</summary>
    public class TokenAddedEvent<T>
    {
        public TokenAddedEvent(T item, int token)
        {
            Item = item;
            Token = token;
        }

        public T Item { get; }
        public int Token { get; }
    }
}
