/*
 * Checks the scoring and data rules by driving them the way the program's jobs do. Each case
 * starts a competition through the Comp helper, stores runs, teams and results, and reads the
 * computed values back through Client, which is imported statically from Services. Penalties,
 * ratings, course times, ranks, points and sums are asserted on those reads, eligibility on the
 * start list, and attendance on the team read through Comp.Get. The spacing case calls
 * Database.Instance.EnsureSpacing on teams that are never saved. The migration case writes an old
 * file with a raw SQLite connection and opens it with Init and StartLocal instead of Comp.New.
 */
using System;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using Agility.Models;
using Agility.Network;
using Agility.Properties;
using Agility.Utility.Enums;
using Xunit;
using static Agility.Network.Services;

namespace Agility.Tests
{
    /// <summary>
    /// The rules the data jobs rest on (Network/Database.cs and the computed models), each group
    /// through the same calls as the jobs.
    /// </summary>
    public class RulesTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each case and disposes it after the case, whether it
        /// failed or not, so Comp.Close runs once per case.
        /// </summary>
        public void Dispose() => Comp.Close();

        /// <summary>
        /// The expected values fit a 40 s course time, one penalty point per second over it, and 5
        /// per mistake or refusal: 45.5 s gives 5.5, and 41 s with three mistakes gives 1 + 15 =
        /// 16. The rating steps up at 6, 16 and 26 points. Three refusals, 60.5 s or the disq flag
        /// each give BO with Disq true.
        /// </summary>
        [Theory]
        [InlineData(35f, 0, 0, false, "0 V False")]
        [InlineData(45.5f, 0, 0, false, "5.5 V False")]
        [InlineData(46f, 0, 0, false, "6 VD False")]
        [InlineData(41f, 3, 0, false, "16 D False")]
        [InlineData(41f, 5, 0, false, "26 BO False")]
        [InlineData(40f, 0, 3, false, "15 BO True")]
        [InlineData(60.5f, 0, 0, false, "20.5 BO True")]
        [InlineData(30f, 0, 0, true, "0 BO True")]
        public void Penalties_DisqualificationAndRating(float time, int mistakes, int refusals, bool disq, string expected)
        {
            // The program runs in Czech (AgilityBootstrapper): a decimal comma must not reach the SQL.
            var culture = CultureInfo.CurrentCulture;
            // The culture is set before Comp.New so that every write and read of the case runs
            // under the comma culture. The finally block restores the thread's culture for the
            // next case.
            CultureInfo.CurrentCulture = new CultureInfo("cs-CZ");
            try
            {
                Comp.New();
                // A fractional length such as 200.5 would be written as 200,5 under cs-CZ, so the
                // stored length is tested as well as the time.
                var run = Comp.Run(set: r => r.Length = 200.5f);
                Comp.Result(Comp.Team("A"), run, time, mistakes, refusals, disq);
                var r = Client.GetResults(run.Id).Single();
                // Invariant formatting prints the float penalty with a dot, so 5.5 compares as
                // written instead of as 5,5.
                Assert.Equal(expected, FormattableString.Invariant($"{r.TotalPenalty} {r.Rating} {r.Disq}"));
                // Speed is length over time, compared to three places: 200.5 / 45.5 ≈ 4.407.
                Assert.Equal(200.5f / time, r.Speed, 3);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// The course time is the best time times the factor, but with minimum speed 6 it comes out
        /// as 50 instead of 60. The maximum time is the factor times the unrounded course time,
        /// rounded to hundredths: 33.33 × 1.1 = 36.663 gives 36.66, while 36.663 × 2 = 73.326 gives
        /// 73.33, not 36.66 × 2 = 73.32.
        /// </summary>
        [Theory]
        [InlineData(0f, 40f, 1.5f, 1.5f, 60f, 90f)]
        [InlineData(6f, 40f, 1.5f, 1.5f, 50f, 75f)]
        [InlineData(0f, 33.33f, 1.1f, 2f, 36.66f, 73.33f)]
        public void CourseAndMaximumTime_FromTheBestResult(float minSpeed, float best, float factor, float maxFactor, float time, float maxTime)
        {
            Comp.New();
            // Time and MaxTime carry the factors here, and TimeCalc asks for the times to be
            // derived from the best result.
            var run = Comp.Run(set: r => { r.TimeCalc = true; r.MinSpeed = minSpeed; r.Time = factor; r.MaxTime = maxFactor; });
            // The slower result goes in first, so the best time must be found rather than taken
            // from the first or last stored result.
            Comp.Result(Comp.Team("A"), run, best + 10);
            Comp.Result(Comp.Team("B"), run, best);
            Assert.Equal(Tuple.Create(time, maxTime), Client.GetRunTimes(run.Id));
        }

        [Fact]
        public void Ranks_FasterFirstAtEqualPenaltyAndEachSizeApart()
        {
            Comp.New();
            // RunSize.ML lets M and L teams share one run as two subgroups.
            var run = Comp.Run(RunSize.ML);
            Comp.Result(Comp.Team("M1", Size.M), run, 38);
            Comp.Result(Comp.Team("L1"), run, 38);
            Comp.Result(Comp.Team("L2"), run, 45);
            Comp.Result(Comp.Team("M2", Size.M), run, 30, mistakes: 1);
            // M2 is fastest but has a mistake, and it still ranks before L2, whose 45 s is slower.
            // SubGroupDisplayRank counts within each size: M1 and M2 are 1. and 2. among M, and L1
            // and L2 likewise among L. M1 and L1 tie on time and penalty and share 1.-2.
            Assert.Equal(new[] { "M1 1.-2. 1.", "L1 1.-2. 1.", "M2 3. 2.", "L2 4. 2." },
                Client.GetResults(run.Id).Select(r => $"{r.Team.HandlerName} {r.DisplayRank} {r.SubGroupDisplayRank}"));
        }

        /// <summary>
        /// With PointEO the points count down from the number of results: 4, 3, 2. The pattern 5,3
        /// hands out its values in rank order and repeats its last one, so the third team also gets
        /// 3. The disqualified team gets 0 in both cases.
        /// </summary>
        [Theory]
        [InlineData(true, "", "4 3 2 0")]
        [InlineData(false, "5,3", "5 3 3 0")]
        public void Points_CountDownOrByPattern(bool eo, string pattern, string points)
        {
            Comp.New();
            var run = Comp.Run(set: r => { r.PointRanked = true; r.PointEO = eo; r.PointPattern = pattern; });
            Comp.Result(Comp.Team("A"), run, 30);
            Comp.Result(Comp.Team("B"), run, 35);
            Comp.Result(Comp.Team("C"), run, 38);
            // Three refusals disqualify D, so it ranks last despite the second-best time and
            // scores 0.
            Comp.Result(Comp.Team("D"), run, 31, refusals: 3);
            Assert.Equal(points, string.Join(" ", Client.GetResults(run.Id).Select(r => r.Points)));
        }

        [Fact]
        public void PointSum_MissingRunCountsZero()
        {
            Comp.New();
            // Each run has two results, so counting down gives 2 to its winner and 1 to its
            // second.
            var (r1, r2) = (Comp.Run(set: r => r.PointRanked = r.PointEO = true), Comp.Run(set: r => r.PointRanked = r.PointEO = true));
            var (a, b, c) = (Comp.Team("A"), Comp.Team("B"), Comp.Team("C"));
            Comp.Result(a, r1, 30);
            Comp.Result(b, r1, 35);
            Comp.Result(b, r2, 30);
            Comp.Result(c, r2, 35);
            var sum = Comp.Sum(false, r1, r2);
            // B sums 1 + 2 = 3 and ranks first. A and C each lack one run, which shows as 0 in
            // that run's slot, leaving A with 2 and C with 1.
            Assert.Equal(new[] { "B 1 1 + 2", "A 2 2 + 0", "C 3 0 + 1" },
                Client.ComputeSinglesSum((int)sum.Id).Select(s => $"{s.Team.HandlerName} {s.Rank} {s.GetPointsAsString()}"));
        }

        /// <summary>
        /// present is a day bit mask (1 is day one, 2 is day two), and the case with 2 is left out
        /// of the run, as is a size outside the run's sizes. Open admits an A1 team to an A3 run
        /// but not a V team to a V run, while Closed admits only the run's own category.
        /// </summary>
        [Theory]
        [InlineData(Size.L, Category.A1, 1, RunSize.L, RunVariant.Open, Category.A3, true)]
        [InlineData(Size.S, Category.A1, 1, RunSize.L, RunVariant.Open, Category.A1, false)]
        [InlineData(Size.M, Category.A1, 1, RunSize.ML, RunVariant.Open, Category.A1, true)]
        [InlineData(Size.L, Category.A1, 2, RunSize.L, RunVariant.Open, Category.A1, false)]
        [InlineData(Size.L, Category.V, 1, RunSize.L, RunVariant.Open, Category.V, false)]
        [InlineData(Size.L, Category.V, 1, RunSize.L, RunVariant.Closed, Category.V, true)]
        [InlineData(Size.L, Category.A1, 1, RunSize.L, RunVariant.Closed, Category.A2, false)]
        [InlineData(Size.L, Category.A2, 1, RunSize.L, RunVariant.Closed, Category.A2, true)]
        public void Eligibility_TeamEntersTheRunsItMay(Size size, Category category, long present, RunSize runSize, RunVariant variant, Category runCategory, bool enters)
        {
            Comp.New(2);
            var run = Comp.Run(runSize, set: r => { r.Variant = variant; r.Category = runCategory; });
            Comp.Team("A", size, category, present);
            // The start list shows the team, and UpdateTeam has given it its place (a stored Sort).
            Assert.Equal(enters ? new[] { true } : new bool[0], Client.GetStartList(run.Id).Select(i => i.Sort.Id > 0));
        }

        /// <summary>
        /// Spacing is the least number of other handlers' teams between two teams of one handler:
        /// AAB with 1 becomes ABA, and AABC with 2 becomes ABCA. AA cannot be spaced and keeps its
        /// order.
        /// </summary>
        [Theory]
        [InlineData("AAB", 1, "ABA")]
        [InlineData("AAABC", 1, "ABACA")]
        [InlineData("AABC", 2, "ABCA")]
        [InlineData("AA", 1, "AA")]
        public void Spacing_KeepsAHandlersTeamsApart(string handlers, int spacing, string order)
        {
            // The teams are only built in memory and never saved, so no competition is set up
            // first.
            var teams = handlers.Select(h => new TeamModel { HandlerName = h.ToString() });
            Assert.Equal(order, string.Concat(Database.Instance.EnsureSpacing(teams, spacing).Select(t => t.HandlerName)));
        }

        /// <summary>
        /// Bit 0 is day one. Copying into day 3 sets bit 2 to the value of bit 1 and leaves the
        /// other bits alone, so 101 becomes 001 and 010 becomes 110. Day 1 has no previous day and
        /// stays 011.
        /// </summary>
        [Theory]
        [InlineData(0b101, 3, 0b001)]
        [InlineData(0b010, 3, 0b110)]
        [InlineData(0b011, 1, 0b011)]
        public void Attendance_CopiedDayTakesOnlyThePreviousDay(long present, int day, long expected)
        {
            Comp.New(3);
            var t = Comp.Team("A", present: present);
            Client.CopyPresenceFromPreviousDay(day);
            Assert.Equal(expected, Comp.Get(t).Present);
        }

        [Fact]
        public void Migration_RenumbersEveryOldRunSizeOnce()
        {
            var file = Comp.FileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tal");
            // The using block closes this connection before Init opens the same file.
            using (var c = new SQLiteConnection("Data Source = " + file))
            {
                c.Open();
                // Resources.schema creates the version-1 tables, where Runs.Size holds the old
                // codes 0 to 5.
                new SQLiteCommand(Resources.schema, c).ExecuteNonQuery();
                var insert = new SQLiteCommand("insert into Params (CompetitionName, DateFrom, DateTo) values (@name, @date, @date);", c);
                insert.Parameters.AddWithValue("@name", "Old");
                insert.Parameters.AddWithValue("@date", "2019-06-01");
                insert.ExecuteNonQuery();
                var run = new SQLiteCommand("insert into Runs (Name, Size) values (@name, @size);", c);
                foreach (var size in Enumerable.Range(0, 6))
                {
                    run.Parameters.AddWithValue("@name", "R" + size);
                    run.Parameters.AddWithValue("@size", size);
                    run.ExecuteNonQuery();
                    // The parameters are cleared after each insert so that the next pass adds
                    // @name and @size afresh rather than a second copy of each.
                    run.Parameters.Clear();
                }
            }
            // Init comes before StartLocal, the same order StartTests uses to open an older file.
            Database.Instance.Init(file);
            Services.StartLocal();
            // The six expected sizes all differ, so two old codes renumbered onto one size would
            // fail.
            Assert.Equal(new[] { RunSize.S, RunSize.M, RunSize.L, RunSize.SM, RunSize.ML, RunSize.SML }, Client.GetRuns().Select(r => r.Size));
        }
    }
}
