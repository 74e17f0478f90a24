using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using Agility.Models;
using Agility.Network;
using Agility.Network.Jobs;
using Agility.Utility.Enums;
using Agility.Utility.Messaging;
using Agility.ViewModels;
using Agility.ViewModels.Runs;
using Agility.ViewModels.StartList;
using Xunit;

namespace Agility.Tests
{
    /// <summary>
    /// Job 8 (the start order dialogs and hand editing) and job 10/11 (the writing list).
    /// Four teams start in this order in both runs: Rex and Max (both Ann's), Bea, Kim.
    /// </summary>
    public class ScreensTests : IDisposable
    {
        private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tal");
        private readonly RunModel _agility, _jumping;

        public ScreensTests()
        {
            Database.Instance.Create(_file, DateTime.Today, DateTime.Today, "Cup", "en");
            Services.StartLocal();
            _agility = NewRun("Agility");
            _jumping = NewRun("Jumping");
            foreach (var (handler, dog) in new[] { ("Ann", "Rex"), ("Ann", "Max"), ("Bob", "Bea"), ("Cid", "Kim") })
                new TeamModel { HandlerName = handler, DogName = dog, Size = Size.S, Present = 1 }.Save();
        }

        public void Dispose()
        {
            Services.Finish();
            File.Delete(_file);
        }

        private static RunModel NewRun(string name)
        {
            var run = new RunModel { Name = name, Length = 100, Time = 40, MaxTime = 60 };
            run.Save();
            return run;
        }

        private static string[] Order(RunModel run) => Services.Client.GetStartList(run.Id).Select(i => i.Team.DogName).ToArray();

        private static long TeamId(string dog) => Services.Client.GetTeams().Single(t => t.DogName == dog).Id;

        [Fact]
        public void SortDialogOrdersTheRunByTheChosenRunsResults()
        {
            Services.Client.SaveResult(new ResultModel { TeamId = TeamId("Rex"), RunId = _agility.Id, Time = 30 }, 0);
            Services.Client.SaveResult(new ResultModel { TeamId = TeamId("Bea"), RunId = _agility.Id, Time = 20 }, 0);
            var runs = new ObservableCollection<RunViewModel>(Services.Client.GetRuns().Select(r => new RunViewModel(r)));

            var dialog = new RunSortDialogViewModel(runs, runs.Single(r => r.Id == _jumping.Id));
            dialog.SelectedRun = runs.Single(r => r.Id == _agility.Id);
            dialog.Confirm();

            // The best starts last; teams without a result start first.
            Assert.Equal(new[] { "Kim", "Max", "Rex", "Bea" }, Order(_jumping));
        }

        [Fact]
        public void SpacingDialogSeparatesAHandlersTeams()
        {
            new RunSpacingDialogViewModel(new RunViewModel(_agility)) { Spacing = 1 }.Confirm();

            Assert.Equal(new[] { "Rex", "Bea", "Max", "Kim" }, Order(_agility));
        }

        [Fact]
        public void StartListEditMovesTheSelectedTeam()
        {
            var list = new SinglesStartListViewModel(new RunViewModel(_agility));
            list.ActiveStartListItem = list.StartListItems[2];

            list.MoveUp();
            Assert.Equal(new[] { "Rex", "Bea", "Max", "Kim" }, Order(_agility));
            Assert.Equal("Bea", list.ActiveStartListItem.Team.DogName);

            list.MoveDown();
            list.MoveDown();
            Assert.Equal(new[] { "Rex", "Max", "Kim", "Bea" }, Order(_agility));
        }

        [Fact]
        public void WritingListMovesItsMarksAndSavesTheStopwatchData()
        {
            var list = new WritingListViewModel(new RunViewModel(_agility));
            var items = list.WritingListItems;
            var data = new StopwatchData(new StopwatchDataModel { Milliseconds = 34567, Mistakes = 1, Refusals = 2 });
            list.Handle(data);
            Assert.Equal(0, list.CurrentMistakes); // not locked: the stopwatch is not taken

            list.ActiveWritingListItem = items[1];
            list.SetCurrent();
            list.ActiveWritingListItem = items[0];
            list.SetCurrent();
            list.ActiveWritingListItem = items[1];
            list.SetNext();
            Assert.Equal(new[] { CurrentRunTeamState.Current, CurrentRunTeamState.Next, CurrentRunTeamState.None }, items.Take(3).Select(i => i.State));

            list.AutoLock = true;
            list.Handle(data);
            list.CommitData();

            Assert.Equal(new[] { CurrentRunTeamState.Last, CurrentRunTeamState.Current, CurrentRunTeamState.Next }, items.Take(3).Select(i => i.State));
            var until = DateTime.Now.AddSeconds(5);
            ResultModel saved;
            while ((saved = Services.Client.GetStartList(_agility.Id).Single(i => i.Team.DogName == "Rex").Result).Time == 0 && DateTime.Now < until)
                Thread.Sleep(20);
            Assert.Equal((34.57f, 1L, 2L), (saved.Time, saved.Mistakes, saved.Refusals));
        }
    }
}
