/*
 * Drives the writing list of one run as the screen would, on a fresh file with one run and four
 * present teams of one handler. SetCurrent and SetNext move the Current and Next marks, stopwatch
 * data is handed in with AutoLock off and then on, and CommitData saves the current team's time.
 * SaveWaiter holds the test until the save's ResultsChangedEvent before the marks and the stored
 * result are read. Dispose ends the services and deletes the file.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Agility.Models;
using Agility.Network;
using Agility.Network.Jobs;
using Agility.Utility.Messaging;
using Agility.ViewModels;
using Xunit;

namespace Agility.Tests
{
    /// <summary>
    /// Job 10: the writing list's marks of the last, current and next team. (Its dialogs, hand
    /// editing and saving are followed in DataJobsTests and StopwatchTests.)
    /// </summary>
    public class ScreensTests : IDisposable
    {
        private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tal");

        public void Dispose()
        {
            Services.Finish();
            File.Delete(_file);
        }

        [Fact]
        public void WritingListMovesItsMarksOnCommit()
        {
            Database.Instance.Create(_file, DateTime.Today, DateTime.Today, "Cup", "en");
            Services.StartLocal();
            var run = new RunModel { Name = "Agility" };
            run.Save();
            foreach (var dog in new[] { "Rex", "Max", "Bea", "Kim" })
                new TeamModel { HandlerName = "Ann", DogName = dog, Present = 1 }.Save();
            var list = new WritingListViewModel(new RunViewModel(run));
            var items = list.WritingListItems;
            CurrentRunTeamState[] States() => items.Select(i => i.State).ToArray();

            // Setting Current on item 0 takes the mark off item 1, and SetNext then marks item 1.
            list.ActiveWritingListItem = items[1];
            list.SetCurrent();
            list.ActiveWritingListItem = items[0];
            list.SetCurrent();
            list.ActiveWritingListItem = items[1];
            list.SetNext();
            // Each mark is held by one team.
            Assert.Equal(new[] { CurrentRunTeamState.Current, CurrentRunTeamState.Next, CurrentRunTeamState.None, CurrentRunTeamState.None }, States());

            var data = new StopwatchData(new StopwatchDataModel { Milliseconds = 34567, Mistakes = 1 });
            list.Handle(data);
            Assert.Equal("0,00", list.CurrentDisplayTime); // an unlocked list does not take the stopwatch
            list.AutoLock = true;
            list.Handle(data);
            // 34567 ms shows as 34,57, rounded to hundredths.
            Assert.Equal(("34,57", 1), (list.CurrentDisplayTime, list.CurrentMistakes));

            using (var save = new SaveWaiter())
            {
                list.CommitData();
                save.Wait();
            }
            // The commit moves each mark one team on: Current becomes Last, Next becomes Current,
            // and the following team becomes Next.
            Assert.Equal(new[] { CurrentRunTeamState.Last, CurrentRunTeamState.Current, CurrentRunTeamState.Next, CurrentRunTeamState.None }, States());
            Assert.Equal("Rex", Services.Client.GetResults(run.Id).Single().Team.DogName);
        }
    }
}
