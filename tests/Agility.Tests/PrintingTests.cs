/*
 * Checks the printed lists end to end. A shared fixture writes two competition files with known
 * teams, runs, results and sums. Each test triggers a screen command, catches the BrowserViewModel
 * that the command publishes through the event aggregator, and inspects the HTML it renders. The
 * fixture builds Autumn first and finishes its services, then builds Spring and leaves it open, so
 * tests work against Spring unless they switch competitions themselves. Tests that change a result
 * or the open competition put it back before they end, and each test's screens and browser are
 * released in its Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Agility.Models;
using Agility.Network;
using Agility.Utility;
using Agility.Utility.Enums;
using Agility.Utility.Messaging;
using Agility.ViewModels;
using Caliburn.Micro;
using Xunit;

namespace Agility.Tests
{
    /// <summary>
    /// Two competitions with the same four teams (Rex, Bea and Kim form the squad Foxes), two singles
    /// runs and a squad run, their results and two sums. The second one stays open.
    /// </summary>
    public class PrintingFixture : IDisposable
    {
        /// <summary>
        /// Random names in the temp folder keep repeated test runs from sharing a competition file.
        /// </summary>
        public readonly string Autumn = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tal");
        public readonly string Spring = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tal");
        /// <summary>
        /// Fill overwrites these on each call, so after construction they point at the Spring
        /// competition's records.
        /// </summary>
        public RunModel AgilityRun, SquadRun;
        public SumModel Sum, SquadSum;

        public PrintingFixture()
        {
            // Autumn's services are finished before Spring is created; Spring's are left running
            // for the tests.
            Fill(Autumn, "Autumn Cup");
            Services.Finish();
            Fill(Spring, "Spring Cup");
        }

        private void Fill(string file, string name)
        {
            // Start and end are the same day, which the lists and the multi-competition captions
            // are expected to print as 5/4/2024.
            Database.Instance.Create(file, new DateTime(2024, 5, 4), new DateTime(2024, 5, 4), name, "en");
            Services.StartLocal();
            AgilityRun = NewRun("Agility", RunStyle.A, false);
            var jumping = NewRun("Jumping", RunStyle.J, false);
            SquadRun = NewRun("Team jumping", RunStyle.J, true);
            // Four teams share one category and size, with start numbers 1 to 4 and book numbers
            // B0 to B3; only the first is a club member.
            var teams = new[] { ("Ann", "Novak", "Rex", "CZ"), ("Bob", "Dvorak", "Bea", "CZ"), ("Cid", "Cerny", "Kim", "CZ"), ("Dan", "Weber", "Max", "DE") }
                .Select((t, i) => new TeamModel { StartNum = i + 1, BookNumber = "B" + i, HandlerName = t.Item1, HandlerSurname = t.Item2, DogName = t.Item3,
                    DogNick = "", Country = t.Item4, Category = Category.A1, Size = Size.S, Present = 1, ClubMember = i == 0 }).ToList();
            teams.ForEach(t => t.Save());
            // The squad takes the first three teams, so Dan Weber runs singles only.
            new SquadModel { Name = "Foxes", Teams = teams.Take(3).ToList() }.Save();

            // Agility times are 30.5, 35.25, 33 and 40 s; Bob gets one mistake and Cid three
            // refusals, so the lists have faults to print, not only clean runs.
            Result(teams[0], AgilityRun, 30.5f); Result(teams[1], AgilityRun, 35.25f, mistakes: 1); Result(teams[2], AgilityRun, 33, refusals: 3); Result(teams[3], AgilityRun, 40);
            Result(teams[0], jumping, 28); Result(teams[1], jumping, 29); Result(teams[2], jumping, 31); Result(teams[3], jumping, 33);
            // The squad times add up to 40 + 41 + 42 = 123 s, the total the squad lists are
            // expected to show.
            Result(teams[0], SquadRun, 40); Result(teams[1], SquadRun, 41); Result(teams[2], SquadRun, 42);
            // Ann's sum is 30.5 + 28 = 58.5 s, which the sums list is expected to print as 58.50.
            Sum = new SumModel { Runs = new List<RunModel> { AgilityRun, jumping } };
            Sum.Save();
            SquadSum = new SumModel { Squads = true, Runs = new List<RunModel> { SquadRun } };
            SquadSum.Save();
        }

        private static RunModel NewRun(string name, RunStyle style, bool squads)
        {
            var run = new RunModel { Name = name, Style = style, Squads = squads, Length = 200, Time = 60, MaxTime = 90, Judge = "Jana Judge" };
            run.Save();
            return run;
        }

        /// <summary>
        /// Results are saved through the local client, the same path the result-change test uses
        /// later.
        /// </summary>
        private static void Result(TeamModel team, RunModel run, float time, long mistakes = 0, long refusals = 0)
        {
            Services.Client.SaveResult(new ResultModel { TeamId = team.Id, RunId = run.Id, Time = time, Mistakes = mistakes, Refusals = refusals }, 0);
        }

        public void Dispose()
        {
            // Services are finished before the files are deleted, since Spring is still open when
            // the class's tests end.
            Services.Finish();
            File.Delete(Autumn);
            File.Delete(Spring);
        }
    }

    /// <summary>
    /// Jobs 9, 12, 13, 14 and 15: each list goes from its screen command through BrowserViewModel to
    /// the HTML of its template; the multi-competition sums go to files.
    /// </summary>
    public class PrintingTests : IClassFixture<PrintingFixture>, IHandle<ShowViewModel>, IDisposable
    {
        private readonly PrintingFixture _f;
        /// <summary>
        /// Set by the ShowViewModel handler. It stays null until a command shows something, and
        /// becomes null if a non-browser view model is shown.
        /// </summary>
        private BrowserViewModel _shown;
        /// <summary>List screens the tests open; closed with the test so that no later change reloads them.</summary>
        private readonly List<object> _screens = new List<object>();

        public PrintingTests(PrintingFixture fixture)
        {
            _f = fixture;
            // Subscribing is how the tests learn which browser a screen command opened.
            EventAggregationProvider.EventAggregator.Subscribe(this);
        }

        void IHandle<ShowViewModel>.Handle(ShowViewModel message) => _shown = message.ViewModel as BrowserViewModel;

        /// <summary>A closed browser document no longer renders on change events.</summary>
        public void Dispose()
        {
            // Opened list screens are unsubscribed too, so a change made by a later test does not
            // make them print again.
            EventAggregationProvider.EventAggregator.Unsubscribe(this);
            _screens.ForEach(EventAggregationProvider.EventAggregator.Unsubscribe);
            ((IScreen)_shown)?.Deactivate(true);
        }

        /// <summary>
        /// Runs a screen command, activates the browser it published and waits for non-empty HTML.
        /// </summary>
        private string Print(Action command)
        {
            command();
            // Fails at once when the command showed nothing, before the wait could touch a null
            // browser.
            Assert.NotNull(_shown);
            ((IScreen)_shown).Activate();
            return WaitForContent(_ => true);
        }

        private string WaitForContent(Func<string, bool> ready)
        {
            // Polls every 100 ms for at most 600 rounds, about 60 s. On timeout it returns
            // whatever is there and leaves the failure to the caller's asserts.
            for (var i = 0; i < 600 && (_shown.BrowserContent == "" || !ready(_shown.BrowserContent)); i++) Thread.Sleep(100);
            return _shown.BrowserContent;
        }

        private T Open<T>(T screen)
        {
            // The screen is kept for Dispose to unsubscribe, and the same instance is returned so
            // calls can chain.
            _screens.Add(screen);
            return screen;
        }

        private void OnRun(RunModel run, Action<RunsViewModel> command)
        {
            // RunsViewModel acts on ActiveRuns, and exactly one entry is what the run lists need.
            var runs = Open(new RunsViewModel());
            runs.ActiveRuns.Add(new RunViewModel(run));
            command(runs);
        }

        [Theory]
        [InlineData("participants", "Participant list|Spring Cup|Ann Novak|Dan Weber|DE|Foxes")]
        [InlineData("statistics", "Statistics|Jana Judge|5/4/2024|<td>4</td>")]
        [InlineData("start list", "Start list|Agility|Ann Novak|Bob Dvorak|Cid Cerny|Dan Weber")]
        [InlineData("writing list", "Writing list|Ann Novak|30.50&nbsp;s|35.25&nbsp;s|DIS")]
        [InlineData("results", "Results|Standard time: 60 s|Ann Novak|30.50&nbsp;s|<td>1.</td>|<td>3.</td>|Dan Weber|Cid Cerny</td>|DIS|5.00")]
        [InlineData("squad start list", "Squad start list|Foxes|Ann Novak|Cid Cerny")]
        [InlineData("squad writing list", "Squad writing list|Foxes|Bob Dvorak")]
        [InlineData("squad results", "Squad results|Foxes|<td rowspan=\"3\">1.</td>|41.00&nbsp;s|123.00&nbsp;s")]
        [InlineData("sums", "Sums|Jumping S - Time|Ann Novak|<td>1.</td>|58.50&nbsp;s|Dan Weber")]
        [InlineData("squad sums", "Squad sums|Foxes|123.00&nbsp;s|Cid Cerny")]
        public void ListIsPrintedFromTheCompetitionFile(string kind, string expected)
        {
            // The default arm handles squad sums. Squad results use PrintResults, while singles
            // use ShowResults.
            var html = Print(kind switch
            {
                "participants" => () => Open(new TeamsViewModel()).PrintParticipantsList(),
                "statistics" => () => Open(new TeamsViewModel()).PrintStats(),
                "start list" => () => OnRun(_f.AgilityRun, r => r.ShowStartList()),
                "writing list" => () => OnRun(_f.AgilityRun, r => r.ShowWritingList()),
                "results" => () => OnRun(_f.AgilityRun, r => r.ShowResults()),
                "squad start list" => () => OnRun(_f.SquadRun, r => r.ShowStartList()),
                "squad writing list" => () => OnRun(_f.SquadRun, r => r.ShowWritingList()),
                "squad results" => () => OnRun(_f.SquadRun, r => r.PrintResults()),
                "sums" => () => new SumViewModel(_f.Sum).Print(),
                _ => () => new SumViewModel(_f.SquadSum).Print(),
            });

            // Each fragment must appear somewhere in the page; their order is not checked.
            foreach (var part in expected.Split('|'))
                Assert.Contains(part, html);
        }

        /// <summary>The run's lists need one selected run: with none or several, nothing is shown.</summary>
        [Fact]
        public void RunListsNeedOneSelectedRun()
        {
            var runs = Open(new RunsViewModel());
            // The first round selects no run, the second selects two. _shown is never reset, so a
            // browser shown in either round fails the assertion.
            foreach (var selected in new[] { new RunModel[0], new[] { _f.AgilityRun, _f.SquadRun } })
            {
                runs.ActiveRuns = selected.Select(r => new RunViewModel(r)).ToList();
                runs.ShowStartList();
                runs.ShowWritingList();
                runs.PrintResults();
                Assert.Null(_shown);
            }
        }

        [Fact]
        public void ResultsAreRenderedAgainWhenAResultChanges()
        {
            var html = Print(() => OnRun(_f.AgilityRun, r => r.ShowResults()));
            Assert.Contains("40.00&nbsp;s", html);
            // Max is Dan Weber's dog and the only team with that name.
            var max = Services.Client.GetTeams().Single(t => t.DogName == "Max");

            // 29 s beats Ann's 30.5 s, so the open results list must re-render with start number 4
            // in first place.
            Services.Client.SaveResult(new ResultModel { TeamId = max.Id, RunId = _f.AgilityRun.Id, Time = 29 }, 0);

            html = WaitForContent(h => h.Contains("29.00&nbsp;s"));
            Assert.Contains("29.00&nbsp;s", html);
            Assert.Matches("<td>1.</td>\\s*<td>4</td>", html);
            // Puts Max back at 40 s and waits until the list shows it, so later tests see the
            // fixture's data again.
            Services.Client.SaveResult(new ResultModel { TeamId = max.Id, RunId = _f.AgilityRun.Id, Time = 40 }, 0);
            WaitForContent(h => !h.Contains("29.00&nbsp;s"));
        }

        [Fact]
        public void MultiCompetitionSumsAreExportedPerGroupAndCombined()
        {
            // A fresh folder lets the test assert the exact list of exported files.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            // StartViewModel caches the templates at start; MultiCompetitionSumViewModel.Done exports.
            Templates.CacheTemplates();
            // Spring comes first, then Autumn. Both have runs named Agility and Jumping, and the
            // captions show which competition each came from.
            var competitions = new[] { _f.Spring, _f.Autumn }.Select(MultiCompentitonSummer.RetrieveInfo).ToList();

            MultiCompentitonSummer.ExportSums("Sums", competitions, dir);

            // The single group yields an HTML and a PDF, plus one combined PDF. Sorting the names
            // makes the comparison independent of directory order.
            Assert.Equal(new[] { "A S.html", "A S.pdf", "Sums.pdf" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n));
            var html = File.ReadAllText(Path.Combine(dir, "A S.html"));
            foreach (var part in new[] { "Ann Novak", "Dan Weber", "<td>IV</td>", "Spring Cup (5/4/2024) - Agility", "Autumn Cup (5/4/2024) - Jumping" })
                Assert.Contains(part, html);
            // The combined file is opened in import mode only to count its pages.
            Assert.Equal(1, PdfSharp.Pdf.IO.PdfReader.Open(Path.Combine(dir, "Sums.pdf"), PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import).PageCount);
            Directory.Delete(dir, true);
        }

        /// <summary>The labels come from the competition's print language: "cs" from the Czech satellite resources, "en" from the neutral ones.</summary>
        [Fact]
        public void ListIsPrintedInTheCompetitionsPrintLanguage()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tal");
            string czech;
            // Spring is closed first because this test needs another competition open in its
            // place.
            Services.Finish();
            try
            {
                Database.Instance.Create(file, new DateTime(2024, 5, 4), new DateTime(2024, 5, 4), "Jarní pohár", "cs");
                Services.StartLocal();
                var run = new RunModel { Name = "Agility", Style = RunStyle.A, Length = 200, Time = 60, MaxTime = 90, Judge = "Jana Judge" };
                run.Save();
                // Czech letters may come out as HTML entities, so the Czech page is decoded before
                // the checks; the English labels are plain ASCII.
                czech = System.Net.WebUtility.HtmlDecode(Print(() => OnRun(run, r => r.ShowStartList())));
                ((IScreen)_shown).Deactivate(true);
            }
            finally
            {
                Services.Finish();
                File.Delete(file);
                // Reopening Spring in finally restores the fixture's open competition even if the
                // Czech part fails.
                Database.Instance.Init(_f.Spring);
                Services.StartLocal();
            }
            // This Print replaces _shown, which is why the Czech browser is closed inside the try
            // block; Dispose only closes the last one shown.
            var english = Print(() => OnRun(_f.AgilityRun, r => r.ShowStartList()));

            foreach (var part in new[] { "Startovní listina", "<th>Pořadí</th>", "<th>Psovod</th>", "<th>Plemeno</th>" })
                Assert.Contains(part, czech);
            foreach (var part in new[] { "Start list", "<th>Order</th>", "<th>Handler</th>", "<th>Breed</th>" })
                Assert.Contains(part, english);
        }
    }
}
