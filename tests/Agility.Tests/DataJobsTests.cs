/*
 * Runs each data job of the program against a fresh competition file and checks the rows it leaves
 * there, through the view models or through the Client calls their screens make. The static Comp
 * helper holds the path of the current file. New must run first in each test, since the other
 * helpers save through the models and Client. Close, called from Dispose after each test, finishes
 * the services and deletes the file. xUnit makes a new DataJobsTests for every test and runs the
 * tests of one class one after another, so the shared FileName serves one test at a time here.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Agility.Models;
using Agility.Models.Computed;
using Agility.Models.Secondary;
using Agility.Models.Template;
using Agility.Network;
using Agility.Utility.Enums;
using Agility.ViewModels;
using Agility.ViewModels.Runs;
using Agility.ViewModels.StartList;
using CsvHelper;
using Xunit;
using static Agility.Network.Services;

namespace Agility.Tests
{
    /// <summary>
    /// A competition file made as StartViewModel.NewCompetition makes it, filled through the
    /// models' own Save (the call that the edit screens end in) and Client.
    /// </summary>
    static class Comp
    {
        /// <summary>
        /// Path of the open competition file, or null once Close has run; Close deletes the file it
        /// names.
        /// </summary>
        public static string FileName;

        /// <summary>
        /// The competition starts on 4 May 2024 and lasts the given number of days: days 1 gives an
        /// end of 4 May, days 2 an end of 5 May.
        /// </summary>
        public static void New(int days = 1)
        {
            // A GUID name gives every test its own file in the temp folder.
            FileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tal");
            Database.Instance.Create(FileName, new DateTime(2024, 5, 4), new DateTime(2024, 5, 3 + days), "Cup", "en");
            Services.StartLocal();
        }

        public static void Close()
        {
            Services.Finish();
            // A null FileName, from a Close with no New before it or from a second Close, skips
            // the delete; resetting it makes a repeated Close leave the file system alone.
            if (FileName != null) File.Delete(FileName);
            FileName = null;
        }

        /// <summary>
        /// The other texts come from the name, so "A" gives surname "SA", dog "DA" and book "BA",
        /// as the export rows below show. The tests treat Present as one bit a day: 1 is day 1, 2
        /// is day 2, 3 is both. set runs before Save, so whatever it changes is stored.
        /// </summary>
        public static TeamModel Team(string name, Size size = Size.L, Category category = Category.A1, long present = 1, long startNum = 0, Action<TeamModel> set = null)
        {
            var t = new TeamModel { HandlerName = name, HandlerSurname = "S" + name, DogName = "D" + name, DogNick = "", BookNumber = "B" + name, Size = size, Category = category, Present = present, StartNum = startNum };
            set?.Invoke(t);
            t.Save();
            return t;
        }

        /// <summary>
        /// These defaults (length 200, time 40, maximum 60, judge Novak) are the numbers the result
        /// and export expectations below are worked from.
        /// </summary>
        public static RunModel Run(RunSize size = RunSize.L, int day = 1, bool squads = false, Action<RunModel> set = null)
        {
            var r = new RunModel { Name = "Jump", Style = RunStyle.J, Size = size, Day = day, Length = 200, Time = 40, MaxTime = 60, Squads = squads, Judge = "Novak" };
            set?.Invoke(r);
            r.Save();
            return r;
        }

        public static SquadModel Squad(string name, params TeamModel[] teams)
        {
            // Members keep the order they are passed in.
            var s = new SquadModel { Name = name, Teams = teams.ToList() };
            s.Save();
            return s;
        }

        public static SumModel Sum(bool squads, params RunModel[] runs)
        {
            var s = new SumModel { Squads = squads, Runs = runs.ToList() };
            s.Save();
            return s;
        }

        public static void Result(TeamModel t, RunModel r, float time, long mistakes = 0, long refusals = 0, bool disq = false) =>
            Client.SaveResult(new ResultModel { TeamId = t.Id, RunId = r.Id, Time = time, Mistakes = mistakes, Refusals = refusals, Disqualified = disq }, 0);

        /// <summary>
        /// The run's start order as a comma list of handler names, or "" when the list is empty;
        /// entries removed from the run appear only with includeRemoved.
        /// </summary>
        public static string Order(RunModel r, bool includeRemoved = false) =>
            string.Join(",", Client.GetStartList(r.Id, includeRemoved).Select(i => i.Team.HandlerName));

        /// <summary>
        /// Reads the team back from the file, so asserts see the stored values and not the object
        /// the test holds.
        /// </summary>
        public static TeamModel Get(TeamModel t) => Client.GetTeams().Single(x => x.Id == t.Id);
    }

    /// <summary>
    /// Issue 9: each data job from the call its screen makes to rows in the competition file.
    /// Where the screen first asks through a WPF MessageBox or a file dialog (which do not run
    /// here), the test starts at the call the screen makes after it.
    /// </summary>
    public class DataJobsTests : IDisposable
    {
        /// <summary>
        /// xUnit calls this after every test, even when an assert fails, so each test's file is
        /// removed.
        /// </summary>
        public void Dispose() => Comp.Close();

        // 1. TeamsViewModel.NewTeam / EditTeam open TeamEditViewModel; DestroyTeam ends in its Destroy.
        [Fact]
        public void Teams_NewEditCancelDelete()
        {
            Comp.New(2);
            var run = Comp.Run();
            var vm = new TeamEditViewModel(new TeamModel { Squad = new SquadModel() }, 2);
            vm.Activate();
            vm.HandlerName = "Jana";
            vm.Country = "SK";
            vm.Size = Size.L;
            // Ticking the first of TeamPresents is expected to store Present 1, the day-1 bit.
            vm.TeamPresents[0].IsPresent = true;
            vm.Save();
            var saved = Client.GetTeams().Single();
            Assert.Equal(("Jana", "SK", 1L), (saved.HandlerName, saved.Country, saved.Present));
            // Saving a new team is expected to give it an entry in the run that already exists.
            Assert.Equal("Jana", Comp.Order(run));

            var edit = new TeamEditViewModel(saved, 2);
            edit.Activate();
            edit.HandlerName = "Petr";
            // The setter rejects the whitespace country with an ArgumentException or a type
            // derived from it.
            Assert.ThrowsAny<ArgumentException>(() => edit.Country = " ");
            // Cancel brings back the stored name; nothing from this editor was saved, so the file
            // still holds "Jana".
            edit.Cancel();
            Assert.Equal("Jana", edit.HandlerName);
            Assert.Equal("Jana", Client.GetTeams().Single().HandlerName);

            edit.Destroy();
            Assert.Empty(Client.GetTeams());
            // Destroying the team also takes its entry out of the run's start list.
            Assert.Equal("", Comp.Order(run));
        }

        // 1. A team made as TeamsViewModel.NewTeam makes it holds "" where nothing was typed, as an imported one.
        [Fact]
        public void Teams_NewTeamLeftEmptyHoldsEmptyTexts()
        {
            Comp.New();
            var vm = new TeamEditViewModel(new TeamModel { Squad = new SquadModel() }, 1);
            vm.Activate();
            vm.DogName = "Rex";
            vm.Save();
            var saved = Client.GetTeams().Single();
            // Texts left untouched are stored as "" rather than null, and DogFullName is expected
            // as "Rex " with a trailing space.
            Assert.Equal(("", "Rex "), (saved.BookNumber, saved.DogFullName));
        }

        // 1. The team editor's Squads box: its choice is the team's squad.
        [Fact]
        public void Teams_SquadChosenInTheEditorIsSaved()
        {
            Comp.New();
            var a = Comp.Team("A");
            Comp.Squad("X");
            var y = Comp.Squad("Y");
            var vm = new TeamEditViewModel(Comp.Get(a), 1);
            vm.Activate();
            // A has no squad yet, so nothing is chosen.
            Assert.Null(vm.SelectedSquad);
            vm.SelectedSquad = vm.Squads.Single(s => s.Id == y.Id);
            vm.Save();
            Assert.Equal(y.Id, Comp.Get(a).SquadId);
            var again = new TeamEditViewModel(Comp.Get(a), 1);
            // A fresh editor is expected to choose the very object from its own Squads list, not
            // an equal copy.
            Assert.Same(again.Squads.Single(s => s.Id == y.Id), again.SelectedSquad);
        }

        // 1. Attendance: TeamsViewModel's commands after their confirmation, TeamViewModel.TogglePresence.
        [Fact]
        public void Teams_AttendancePerDay()
        {
            Comp.New(2);
            var day2 = Comp.Run(day: 2);
            var teams = new[] { Comp.Team("A", present: 1), Comp.Team("B", present: 3), Comp.Team("C", present: 0) };
            // Copying takes each team's day-1 bit into day 2: A goes from 1 to 3, B stays 3 and C
            // stays 0.
            Client.CopyPresenceFromPreviousDay(2); // 3 3 0
            Assert.Equal("B,A", Comp.Order(day2));
            Client.SetAllToPresent(1);             // 3 3 1
            // Only the day-2 bit flips: the two 3s become 1 and C's 1 becomes 3.
            Client.InvertPresence(2);              // 1 1 3
            // CurrentDay is static, so TogglePresence works on the day set here, and this test
            // does not set it back.
            TeamViewModel.CurrentDay = 2;
            new TeamViewModel(Comp.Get(teams[0])).TogglePresence(); // 3 1 3
            Assert.Equal(new long[] { 3, 1, 3 }, teams.Select(t => Comp.Get(t).Present));
            // Day 2's start list holds the teams that have the day-2 bit, A and C.
            Assert.Equal("A,C", Comp.Order(day2));
        }

        // 1. TeamsViewModel.RemoveFromSubsequentRuns after its confirmation.
        [Fact]
        public void Teams_WithdrawFromLaterRuns()
        {
            Comp.New();
            var (r1, r2, squadRun) = (Comp.Run(), Comp.Run(), Comp.Run(squads: true));
            var a = Comp.Team("A");
            Comp.Squad("X", Comp.Team("B")); // squad Id 1 = A's Id
            Comp.Result(a, r1, 30);
            Client.RemoveFromSubsequentRuns(Comp.Get(a));
            // r1 keeps A, which has a result there; r2 drops A but still lists it as removed; the
            // squad run holds only B, its one squad member, although the squad's Id equals A's.
            Assert.Equal(("A,B", "B", "A,B", "B"), (Comp.Order(r1), Comp.Order(r2), Comp.Order(r2, true), Comp.Order(squadRun)));
        }

        // 2. TeamsViewModel.ImportTeams: the file chosen in its (WinForms) dialog is read so and handed to Client.AddTeams.
        static void Import(string csv)
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, csv, Encoding.UTF8);
            // Read as UTF-8, the way ImportTeams reads the chosen file.
            using (var fs = new StreamReader(file, Encoding.UTF8))
            {
                var csvReader = new CsvReader(fs);
                // ToList enumerates GetRecords before AddTeams runs, so a row that fails to read
                // throws before anything is handed on.
                Client.AddTeams(csvReader.GetRecords<TeamModel>().ToList());
            }
        }

        /// <summary>
        /// Thirteen columns and no size column.
        /// </summary>
        const string CsvHeader = "book,first_name,surname,dog_name,kennel,breed,dog_nickname,note,country,category,paid,ka_member,osa\n";

        [Fact]
        public void ImportTeams_FromCsv()
        {
            Comp.New();
            // Traced: a paid of "350.0" becomes 350 and an empty paid becomes 0; "ano" gives
            // ClubMember true and "no" gives false.
            Import(CsvHeader + "12,Jana,Nova,Bara,z Lesa,Kolie,,,CZ,A2,350.0,ano,x\n13,Petr,Maly,Ace,,Pudl,Aik,late,SK,A3,,no,\n");
            // No size column: S.
            Assert.Equal(new[] { ("Jana", "12", Category.A2, Size.S, 350L, true), ("Petr", "13", Category.A3, Size.S, 0L, false) },
                Client.GetTeams().OrderBy(t => t.HandlerName).Select(t => (t.HandlerName, t.BookNumber, t.Category, t.Size, t.Paid, t.ClubMember)));
        }

        /// <summary>
        /// Z9 is no category and "maybe" is no yes-or-no value, so either row fails to read.
        /// </summary>
        [Theory]
        [InlineData("12,Jana,Nova,Bara,,,,,CZ,Z9,0,no,")]
        [InlineData("12,Jana,Nova,Bara,,,,,CZ,A1,0,maybe,")]
        public void ImportTeams_MalformedFileGivesItsMessage(string row)
        {
            Comp.New();
            // CsvReaderException is what ImportTeams catches and shows as ErrorInCSVFile.
            Assert.Throws<CsvReaderException>(() => Import(CsvHeader + row));
            // Nothing is stored, since the exception comes before AddTeams.
            Assert.Empty(Client.GetTeams());
        }

        // 3. TeamsViewModel.GenerateStartNumbers: its dialog's Yes (by category) or No, then the Client call.
        [Theory]
        [InlineData(true, "SA1,SA3,LA1,LA1,LA3")]
        [InlineData(false, "S,S,L,L,L")]
        public void GenerateStartNumbers_BySizeOrSizeAndCategory(bool byCategory, string groups)
        {
            // Sizes and categories are mixed so the two groupings can be told apart: A is L A3, B
            // is S A1, C is L A1, D is S A3 and E is L A1.
            Comp.New();
            Comp.Team("A", Size.L, Category.A3);
            Comp.Team("B", Size.S, Category.A1);
            Comp.Team("C", Size.L, Category.A1);
            Comp.Team("D", Size.S, Category.A3);
            Comp.Team("E", Size.L, Category.A1);
            var dialog = new GenerateStartNumbersDialogViewModel();
            if (byCategory) dialog.Yes(); else dialog.No();
            // Yes is expected to set UseCategories, and the dialog's MinimumSpacing is passed on
            // as the dialog leaves it.
            Client.GenerateStartNumbers(dialog.UseCategories, dialog.MinimumSpacing);
            var teams = Client.GetTeams().OrderBy(t => t.StartNum).ToList();
            Assert.Equal(new long[] { 1, 2, 3, 4, 5 }, teams.Select(t => t.StartNum));
            // Numbers run from 1 to 5 without gaps, with the S teams first; by category, S A1 (B)
            // comes before S A3 (D), and the two L A1 teams come before L A3 (A).
            Assert.Equal(groups, string.Join(",", teams.Select(t => byCategory ? $"{t.Size}{t.Category}" : $"{t.Size}")));
        }

        // 4. SquadsViewModel.NewSquad / EditSquad open SquadViewModel; DestroySquad ends in its Destroy.
        [Fact]
        public void Squads_NewEditOrderDelete()
        {
            Comp.New();
            var run = Comp.Run(squads: true);
            // Makes teams A to D and keeps B for the removal below.
            var b = new[] { "A", "B", "C", "D" }.Select(n => Comp.Team(n)).ToList()[1];
            string Members() => string.Join(",", Client.GetSquads().Single().Teams.Select(t => t.HandlerName));

            var vm = new SquadViewModel(new SquadModel());
            vm.Activate();
            vm.SquadName = "Czechia";
            // Adds every offered team in turn, so the members are A,B,C,D.
            foreach (var t in vm.Items.ToList()) vm.AddItem(t);
            vm.CurrentSelectedItem = vm.SelectedItems[2];
            // Index 2 is C, and moving it up one place gives A,C,B,D.
            vm.SortUp();
            vm.Save();
            Assert.Equal(("Czechia", "A,C,B,D"), (Client.GetSquads().Single().Name, Members()));
            // The squad run is expected to get an entry for the new squad.
            Assert.Equal(vm.Id, Client.GetSquadStartList(run.Id).Single().Squad.Id);

            var edit = new SquadViewModel(Client.GetSquads().Single());
            edit.Activate();
            edit.RemoveItem(b);
            edit.Save();
            Assert.Equal("A,C,D", Members());
            // Taking B out of the squad sets its SquadId back to 0.
            Assert.Equal(0, Comp.Get(b).SquadId);

            // Destroying the squad frees all its members and removes its start-list entry.
            edit.Destroy();
            Assert.Empty(Client.GetSquads());
            Assert.All(Client.GetTeams(), t => Assert.Equal(0, t.SquadId));
            Assert.Empty(Client.GetSquadStartList(run.Id));
        }

        // 4. Cancel in the squad editor (the list's own row) puts the name and members back.
        [Fact]
        public void Squads_CancelPutsNameAndMembersBack()
        {
            Comp.New();
            var (a, b) = (Comp.Team("A"), Comp.Team("B"));
            Comp.Squad("X", a, b);
            var vm = new SquadViewModel(Client.GetSquads().Single());
            vm.Activate();
            vm.SquadName = "Y";
            vm.RemoveItem(b);
            // Cancel is expected to restore both the name and the member list to what was stored.
            vm.Cancel();
            Assert.Equal(("X", "A,B"), (vm.SquadName, string.Join(",", vm.SelectedItems.Select(t => t.HandlerName))));
            vm.Activate();
            // Saving after Cancel stores the restored name X and both members.
            vm.Save();
            Assert.Equal(("X", 2), (Client.GetSquads().Single().Name, Client.GetSquads().Single().Teams.Count));
            // Another model set on the screen brings only its own members.
            vm.Model = new SquadModel();
            Assert.Empty(vm.SelectedItems);
        }

        // 5. RunsViewModel.NewRun / EditActiveRun open RunEditViewModel; PasteParameters and
        // RunEditViewModel.Destroy end, after their confirmation, in SaveRuns and RunEditViewModelData.Destroy.
        [Fact]
        public void Runs_NewForAllSizesEditPasteDelete()
        {
            Comp.New();
            var vm = new RunEditViewModel(new RunViewModel(new RunModel()));
            vm.RunName = "Jump";
            vm.Size = RunSize.L;
            // Lengths and times are typed as text, and "40,5" is expected to be read as 40.5.
            vm.Length = "180";
            vm.Time = "40,5";
            vm.MaxTime = "60";
            vm.PointRanked = true;
            vm.PointPattern = "5,3,1";
            // The setter refuses a pattern whose last part is empty.
            Assert.ThrowsAny<ArgumentException>(() => vm.PointPattern = "5,3,");
            // PropertyChanged names are recorded from here on, so the assert can check that
            // IsValid is announced when PointEO is set.
            var changed = new List<string>();
            vm.PropertyChanged += (_, e) => changed.Add(e.PropertyName);
            vm.PointEO = true;
            Assert.True(vm.IsValid && changed.Contains(nameof(vm.IsValid)), "the cleared pattern takes its error along");
            vm.PointPattern = "5,3,1";
            // Save(true) makes the run for every size; for an ordinary run that is S, M and L,
            // each with the same length, time and pattern.
            vm.Save(true);
            var runs = Client.GetRuns();
            Assert.Equal(new[] { RunSize.S, RunSize.M, RunSize.L }, runs.Select(r => r.Size).OrderBy(s => s));
            Assert.All(runs, r => Assert.Equal((180f, 40.5f, "5,3,1"), (r.Length, r.Time, r.PointPattern)));

            var several = new RunEditViewModel(runs.Select(r => new RunViewModel(r)));
            // The three runs differ in size, so the shared editor shows none.
            Assert.Null(several.Size);
            several.Judge = "Kral";
            // Save(false) is expected to give all three runs the judge while each keeps its own
            // size.
            several.Save(false);
            Assert.Equal(("Kral", 3), (Client.GetRuns().Select(r => r.Judge).Distinct().Single(), Client.GetRuns().Select(r => r.Size).Distinct().Count()));

            var source = Comp.Run(RunSize.XS, set: r => { r.Length = 150; r.Judge = "Ruzicka"; });
            var targets = Client.GetRuns().Where(r => r.Id != source.Id).ToList();
            // Each other run takes the XS run's parameters, and the assert then finds length 150
            // and judge Ruzicka on every run, the source included.
            targets.ForEach(r => r.CopyParamsFrom(source));
            Client.SaveRuns(targets);
            Assert.All(Client.GetRuns(), r => Assert.Equal((150f, "Ruzicka"), (r.Length, r.Judge)));

            var withResult = targets.Single(r => r.Size == RunSize.L);
            Comp.Result(Comp.Team("A"), withResult, 30);
            // A run with a result can't be destroyed: CanDestroy is false and DestroyRun returns
            // false, so the run stays.
            Assert.False(new RunEditViewModel(new RunViewModel(withResult)).CanDestroy);
            Assert.False(Client.DestroyRun(withResult));
            Assert.True(new RunEditViewModel(new RunViewModel(source)).CanDestroy);
            // The source run has no results, so it goes and exactly the target runs remain.
            new RunEditViewModelData(source).Destroy();
            Assert.Equal(targets.Select(r => r.Id).OrderBy(i => i), Client.GetRuns().Select(r => r.Id).OrderBy(i => i));
        }

        // 5. A closed V run made for all sizes: V runs only, one a size.
        [Fact]
        public void Runs_ClosedVForAllSizesMakesVRunsOnly()
        {
            Comp.New();
            var vm = new RunEditViewModel(new RunViewModel(new RunModel()));
            vm.RunName = "Jump";
            vm.Size = RunSize.XS;
            vm.Variant = RunVariant.Closed;
            vm.Category = Category.V;
            vm.Save(true);
            // A closed V run made for all sizes gives five runs, XS through L including MedL, all
            // in category V, unlike the three sizes of the ordinary run above.
            Assert.Equal(new[] { "XS V", "S V", "M V", "MedL V", "L V" }, Client.GetRuns().OrderBy(r => r.Size).Select(r => $"{r.Size} {r.Category}"));
        }

        // 6. RunsViewModel.RegenerateStartList and PasteStartList after their confirmation.
        [Fact]
        public void StartOrder_RegenerateAndPaste()
        {
            Comp.New();
            var (r1, r2) = (Comp.Run(), Comp.Run());
            Comp.Team("A", startNum: 3);
            Comp.Team("B", startNum: 1);
            Comp.Team("C", startNum: 2);
            // Entries start in the order the teams were made, not by start number.
            Assert.Equal("A,B,C", Comp.Order(r1));
            // false orders by start number: B 1, C 2, A 3.
            Client.RegenerateStartList(r1.Id, false);
            Assert.Equal("B,C,A", Comp.Order(r1));
            // With true the order itself is not fixed, so only the Sort values 1 to 3 and the set
            // of teams are checked.
            Client.RegenerateStartList(r2.Id, true);
            Assert.Equal(new long[] { 1, 2, 3 }, Client.GetStartList(r2.Id).Select(i => i.Sort.Value));
            Assert.Equal("A,B,C", string.Join(",", Comp.Order(r2).Split(',').OrderBy(n => n)));
            // Copying gives r2 the order of r1.
            Client.CopyStartList(r1.Id, r2.Id);
            Assert.Equal("B,C,A", Comp.Order(r2));
        }

        // 6. RunsViewModel.SortByRunResults and EnsureSpacing open these dialogs.
        [Fact]
        public void StartOrder_SortByResultsAndKeepSpacing()
        {
            Comp.New();
            var (r1, r2) = (Comp.Run(), Comp.Run());
            // Two teams share the handler name A, and t[1] gets no result.
            var t = new[] { "A", "A", "B", "C", "D" }.Select(n => Comp.Team(n)).ToList();
            Comp.Result(t[0], r1, 35);
            Comp.Result(t[2], r1, 30);
            Comp.Result(t[3], r1, 30, disq: true);
            var runs = new System.Collections.ObjectModel.ObservableCollection<RunViewModel>(Client.GetRuns().Select(r => new RunViewModel(r)));
            var sort = new RunSortDialogViewModel(runs, runs.Single(r => r.Id == r2.Id)) { SelectedRun = runs.Single(r => r.Id == r1.Id) };
            // Traced for r2: B's 30 is best, so B starts last with t[0]'s 35 just before it; D and
            // t[1], which have no result, and C, which was disqualified, come first.
            sort.Confirm();
            // The best result starts last, after the entries without a ranked result.
            Assert.Equal("D,C,A,A,B", Comp.Order(r2));

            // With spacing 1, B is moved between the two A entries.
            new RunSpacingDialogViewModel(new RunViewModel(r1)) { Spacing = 1 }.Confirm();
            Assert.Equal("A,B,A,C,D", Comp.Order(r1));
        }

        // 6. Hand editing in SinglesStartListViewModel (InvertRemoval after its confirmation).
        [Theory]
        [InlineData("D", -2, "A,D,B,C,E")]
        [InlineData("B", 2, "A,C,D,B,E")]
        [InlineData("A", -1, "A,B,C,D,E")]
        public void StartOrder_MoveByHand(string who, int by, string order)
        {
            Comp.New();
            var run = Comp.Run();
            foreach (var n in "ABCDE") Comp.Team(n.ToString());
            var vm = new SinglesStartListViewModel(new RunViewModel(run));
            vm.ActiveStartListItem = vm.StartListItems.Single(i => i.Team.HandlerName == who);
            // i steps toward by, one move per step, so by -2 runs MoveUp twice and a by of 0 would
            // make no move.
            for (var i = 0; i != by; i += Math.Sign(by))
            {
                if (by < 0) vm.MoveUp(); else vm.MoveDown();
            }
            // D, moved up two from fourth place, lands second; B, moved down two, lands fourth; A
            // is already first, so moving it up changes nothing.
            Assert.Equal(order, Comp.Order(run));
            // After each move the Sort values are numbered 1 to 5 again without gaps.
            Assert.Equal(new long[] { 1, 2, 3, 4, 5 }, Client.GetStartList(run.Id).Select(i => i.Sort.Value));
        }

        [Fact]
        public void StartOrder_InvertRemoved()
        {
            Comp.New();
            var run = Comp.Run();
            var b = new[] { "A", "B", "C" }.Select(n => Comp.Team(n)).ToList()[1];
            Client.RemoveFromSubsequentRuns(Comp.Get(b));
            Assert.Equal(("A,C", "A,B,C"), (Comp.Order(run), Comp.Order(run, true)));
            // Inverting swaps the run's active and removed entries, so only B is left in the
            // order.
            Database.Instance.InvertSortRemoved(run.Id);
            Assert.Equal("B", Comp.Order(run));
        }

        // 7. A row of the writing list (WritingListViewModel) saves each change through Client.SaveResult.
        [Fact]
        public void WritingList_RowChangeIsSaved()
        {
            Comp.New();
            var run = Comp.Run();
            Comp.Team("A");
            var row = new WritingListItemViewModel(Client.GetStartList(run.Id).Single());
            // Each change runs inside a SaveWaiter, and Wait is called before the file is read, so
            // the assert sees what the row saved.
            ResultModel Saved(Action change)
            {
                using (var save = new SaveWaiter())
                {
                    change();
                    save.Wait();
                }
                return Client.GetStartList(run.Id).Single().Result;
            }

            Assert.Equal(35.5f, Saved(() => row.Time = 35.5f).Time);
            Assert.Equal(2, Saved(() => row.Mistakes = 2).Mistakes);
            // Traced: 34567 taken as thousandths of a second is 34.567, stored as 34.57; the other
            // two values are the mistakes and refusals, 1 each.
            var r = Saved(() => row.SetResultData(1, 1, 34567m));
            Assert.Equal((34.57f, 1L, 1L), (r.Time, r.Mistakes, r.Refusals));
            // One mistake and one refusal count 5 each, giving a penalty of 10.
            Assert.Equal(5 + 5, Client.GetResults(run.Id).Single().Penalty);
        }

        // 8. RunsViewModel.ShowResults: the results list that its browser page reloads.
        [Fact]
        public void Results_SinglesRun()
        {
            Comp.New();
            // The run keeps Comp.Run's standard time of 40 and maximum of 60, and the pattern
            // gives 5, 3 and 1 points to the first places.
            var run = Comp.Run(set: r => { r.PointRanked = true; r.PointPattern = "5,3,1"; });
            var t = new[] { "A", "B", "C", "D", "E", "F" }.Select(n => Comp.Team(n)).ToList();
            Comp.Result(t[0], run, 38);
            Comp.Result(t[1], run, 38);
            Comp.Result(t[2], run, 42.5f, mistakes: 1);
            Comp.Result(t[3], run, 30, refusals: 3);
            Comp.Result(t[4], run, 61);
            Comp.Result(t[5], run, 0);
            var list = new ReloadingListTemplateViewModel<ComputedResultModel>(() => Client.GetResults(run.Id)) { RunIds = { (int)run.Id } };
            list.Reload();
            // Traced: A and B tie at 38 and share 1.-2. with 5 points each; C's 42.5 is 2.5 over
            // 40, plus 5 for the mistake, making 7.5; D's three refusals give 15 and a
            // disqualification; E's 61 is past the maximum, 21 over time, and also disqualified;
            // F, with time 0, is not listed.
            Assert.Equal(new[] { "A 1.-2. 0 V 5 False", "B 1.-2. 0 V 5 False", "C 3. 7.5 VD 1 False", "D 4. 15 BO 0 True", "E 5. 21 BO 0 True" },
                list.Data.Select(r => $"{r.Team.HandlerName} {r.DisplayRank} {r.TotalPenalty} {r.Rating} {r.Points} {r.Disq}"));
        }

        // 8. RunsViewModel.ShowResults of a squad run.
        [Fact]
        public void Results_SquadRun()
        {
            Comp.New();
            var run = Comp.Run(squads: true);
            var t = "ABCDEFGHI".Select(n => Comp.Team(n.ToString())).ToList();
            Comp.Squad("X", t[0], t[1], t[2], t[3]);
            Comp.Squad("Y", t[4], t[5]);
            Comp.Squad("Z", t[6], t[7], t[8]);
            // Traced: X counts 38, 41 and 30 for 109, with 1 over time and 5 for the mistake
            // making 6, and leaves out the disqualified t[3]; Y has only two members, so one
            // counts as disqualified; Z counts 30 and 36 for 66 beside t[7]'s disqualification. Z
            // ranks above Y because both have one disqualification and Z's 66 beats Y's 74.
            foreach (var (i, time, mistakes, disq) in new[] { (0, 38f, 0, false), (1, 41f, 0, false), (2, 30f, 1, false), (3, 50f, 0, true),
                         (4, 35f, 0, false), (5, 39f, 0, false), (6, 30f, 0, false), (7, 31f, 0, true), (8, 36f, 0, false) })
                Comp.Result(t[i], run, time, mistakes, disq: disq);
            // Best three count; a missing member counts as disqualified.
            Assert.Equal(new[] { "X 1 6 109 0 0", "Z 2 0 66 1 1", "Y 3 0 74 0 1" },
                Client.GetSquadResults(run.Id).Select(r => $"{r.Squad.Name} {r.Rank} {r.TotalPenalty} {r.Time} {r.DisqCount} {r.EffectiveDisqCount}"));
        }

        // 9. SumsViewModel.NewSum opens SumViewModel; PrintSum lists ComputeSinglesSum / ComputeSquadSum.
        [Fact]
        public void Sums_SinglesAndSquads()
        {
            Comp.New();
            var (r1, r2) = (Comp.Run(), Comp.Run());
            var t = "ABCD".Select(n => Comp.Team(n.ToString())).ToList();
            foreach (var (i, run, time, mistakes, disq) in new[] { (0, r1, 38f, 0, false), (0, r2, 41f, 0, false), (1, r1, 45f, 0, false),
                         (1, r2, 30f, 0, false), (2, r1, 30f, 0, false), (3, r1, 30f, 0, false), (3, r2, 30f, 0, true) })
                Comp.Result(t[i], run, time, mistakes, disq: disq);
            var vm = new SumViewModel(new SumModel());
            vm.Activate();
            // Only r1 and r2 exist at this point, so the sum gets both singles runs.
            foreach (var r in vm.Items.ToList()) vm.AddItem(r);
            vm.Save();
            var sum = Client.GetSums().Single();
            // Traced: A has 38+41 = 79 with 1 over time; B has 45+30 = 75 with 5 over; D has 30
            // and a disqualification and ranks after both; C ran only once and is not listed.
            Assert.Equal(2, sum.Runs.Count);
            // C ran once only; D was disqualified once.
            Assert.Equal(new[] { "A 1 1 79", "B 2 5 75", "D 3 0 30" },
                Client.ComputeSinglesSum((int)sum.Id).Select(s => $"{s.Team.HandlerName} {s.Rank} {s.TotalPenalty} {s.TotalTime}"));

            // These new squad runs are for the squad sum; the earlier sum keeps only r1 and r2.
            var (s1, s2) = (Comp.Run(squads: true), Comp.Run(squads: true));
            Comp.Squad("X", t[0], t[1], t[2]);
            Comp.Result(t[0], s1, 41);
            Comp.Result(t[1], s1, 30);
            Comp.Result(t[2], s1, 30);
            Comp.Result(t[0], s2, 30, mistakes: 1);
            var squadSum = Comp.Sum(true, s1, s2);
            var x = Client.ComputeSquadSum((int)squadSum.Id).Single();
            // Traced: 41+30+30 in s1 and 30 in s2 make 131; 1 over time in s1 and 5 for the
            // mistake in s2 make 6; t[1] and t[2] are missing from s2, which gives two
            // disqualifications.
            Assert.Equal((1, 6f, 131f, 2), (x.Rank, x.TotalPenalty, x.Time, x.EffectiveDisqCount));
        }

        // 10. TeamsViewModel.PrintStats shows this template model.
        [Fact]
        public void Statistics_PerDay()
        {
            Comp.New(2);
            Comp.Run(day: 1);
            // The day-2 judges differ only by spaces and are expected to be listed once.
            Comp.Run(day: 2, set: r => r.Judge = " Kral ");
            Comp.Run(day: 2, set: r => r.Judge = "Kral");
            Comp.Team("A", Size.L, Category.A1, 3, set: t => t.ClubMember = true);
            Comp.Team("B", Size.S, Category.A1, 1, set: t => t.Country = "SK");
            Comp.Team("C", Size.L, Category.A3, 2);
            var stats = new StatisticsTemplateViewModel();
            stats.Reload();
            // By the Present bits, day 1 holds A and B, and day 2 holds A and C.
            Assert.Equal(new[] { 2, 2 }, stats.Statistics.Select(s => s.Total));
            Assert.Equal((1, 2), (stats.Statistics[1].TotalForSizeAndCategory(Size.L, Category.A3), stats.Statistics[0].TotalForCategory(Category.A1)));
            // Per day: the club member A is there on both days; B, from SK, counts as foreign on
            // day 1 and not as a non-member; C is the non-member on day 2.
            Assert.Equal("1,1 0,1 1,0", string.Join(" ", new[] { stats.PresentClubMembersCounts, stats.PresentNonClubMembersCounts, stats.PresentForeignHandlerCounts }.Select(c => string.Join(",", c))));
            Assert.Equal(new[] { "Novak", "Kral" }, stats.JudgeLists.Select(j => string.Join("+", j)));
            Assert.Equal("5/4/2024 - 5/5/2024", stats.Date);
        }

        // 11. RunsViewModel's Export menu writes the file chosen in its (WinForms) dialog.
        static List<string> Export(Func<string, bool> write)
        {
            // Agility is an M+L run with two L teams and one M team; Jumping is L only, so M has
            // no result there.
            Comp.New();
            var agility = Comp.Run(RunSize.ML, set: r => { r.Style = RunStyle.A; r.Name = "Agility"; });
            var jumping = Comp.Run();
            var (a, b, m) = (Comp.Team("A"), Comp.Team("B"), Comp.Team("M", Size.M));
            Comp.Result(a, agility, 40);
            Comp.Result(b, agility, 50, refusals: 3);
            Comp.Result(m, agility, 32, mistakes: 2);
            Comp.Result(a, jumping, 42);
            Comp.Result(b, jumping, 39);
            Comp.Sum(false, agility, jumping);
            // Writing under the invariant culture, which is restored even if the write fails,
            // fixes the decimal point and the date format of the expected lines.
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var file = Path.GetTempFileName();
                Assert.True(write(file));
                // Empty lines are dropped before comparing.
                var lines = File.ReadAllLines(file).Where(l => l.Length > 0).ToList();
                File.Delete(file);
                return lines;
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Traced for the speed field: length 200 divided by the times gives 200/32 = 6.25, 200/40
        /// = 5 and 200/50 = 4. Ranks are counted within each size block, so the M team is 1 in its
        /// block, and the disqualified B has rank 0.
        /// </summary>
        [Fact]
        public void Export_KacrResults()
        {
            // The M+L run is written as one block a size.
            Assert.Equal(new[] { "run;200;Novak;40;0;Agility;M;;60;05/04/2024;A;5", "res;1;M SM;DM ;BM;2;0;32;0;10;6.25;VD",
                "run;200;Novak;40;0;Agility;L;;60;05/04/2024;A;5", "res;1;A SA;DA ;BA;0;0;40;0;0;5;V", "res;0;B SB;DB ;BB;0;3;50;10;25;4;BO",
                "run;200;Novak;40;0;Jump;L;;60;05/04/2024;J;5" }, Export(KacrResultExportModel.WriteCsv).Skip(2).Take(6));
        }

        [Fact]
        public void Export_ResultsByRow()
        {
            var lines = Export(ByRowResultExportModel.WriteCsv);
            Assert.StartsWith("start_num;name;surname;", lines[0]);
            // In this file the Agility ranks span both sizes, so A is 1 and M is 2, and B shows
            // DIS.
            Assert.Equal(new[] { "A Agility 1 0 3 V A", "M Agility 2 10 3 VD A", "B Agility DIS DIS 3 BO A", "B Jump 1 0 2 V J", "A Jump 2 2 2 V J" },
                lines.Skip(1).Select(l => l.Split(';')).Select(f => string.Join(" ", f[1], f[7], f[10], f[11], f[12], f[13], f[14])));
        }

        [Fact]
        public void Export_StickerData()
        {
            // Places are counted over the whole run, so M is "2nd of 3" in Agility; in Jumping B's
            // 39 beats A's 42. M has "-" for Jumping, and the squad columns hold "-" because no
            // squad exists.
            Assert.Equal(new[] { "size,country,squadid,sn,handler,dog,agi,jum,total,sagi,sjum,stotal",
                "\"M\",\"CZ\",\"0\",\"0\",\"M SM\",\"DM\",\"2nd of 3\",\"-\",\"-\",\"-\",\"-\",\"-\"",
                "\"L\",\"CZ\",\"0\",\"0\",\"A SA\",\"DA\",\"1st of 3\",\"2nd of 2\",\"1st of 2\",\"-\",\"-\",\"-\"",
                "\"L\",\"CZ\",\"0\",\"0\",\"B SB\",\"DB\",\"DIS\",\"1st of 2\",\"2nd of 2\",\"-\",\"-\",\"-\"" }, Export(StickerModel.WriteCsv));
        }
    }
}
