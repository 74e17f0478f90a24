/*
 * Serves as the data layer for one SQLite competition file: opening or creating it, upgrading its
 * schema, and reading and writing teams, squads, runs, results, start-order rows (Sorts) and
 * multi-run sums. All access goes through per-thread PetaPoco wrappers on one shared connection,
 * so Init or Create must run first and Close ends use. Start order lives in Sorts rows keyed by
 * run and by team Id, or by squad Id in squad runs; saving teams, squads or runs appends or
 * regenerates them. Results are computed in SQL, then ranked, rated and scored in memory, and that
 * ranking feeds squad results, sums and result-based start orders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agility.Models;
using Agility.Models.Computed;
using System.Data.SQLite;
using Agility.Network.Relators;
using Agility.Properties;
using Agility.Utility;
using Agility.Utility.Enums;
using Agility.Models.Interfaces;
using PetaPoco;
using System.Globalization;
using System.Threading;

namespace Agility.Network
{
    public class Database
    {
        /// <summary>
        /// Shared instance used throughout; the constructor is internal, so outside the assembly
        /// this is the only way in. Nothing here works until Init or Create has opened a file.
        /// </summary>
        public static readonly Database Instance = new Database();

        /// <summary>
        /// The one open SQLite connection; every per-thread PetaPoco wrapper is built on it, and
        /// each call to Open replaces it.
        /// </summary>
        private SQLiteConnection _connection;

        /// <summary>
        /// One PetaPoco wrapper per thread over the shared connection. Value tracking is switched
        /// on in Open so that Close can dispose the wrapper of every thread, not just the calling
        /// one.
        /// </summary>
        private ThreadLocal<PetaPoco.Database> instances;

        internal Database()
        {
        }
        public string Filename { get; private set; }


        /// <summary>
        /// Returns the calling thread's wrapper, creating it on first use. Before Open, or after
        /// Close sets instances to null, this throws instead of returning a wrapper.
        /// </summary>
        internal PetaPoco.Database DB { get => instances.Value; }
        /// <summary>
        /// Opens an existing competition file and upgrades its schema in place; Migrate expects the
        /// SchemaVersion table to exist already.
        /// </summary>
        public void Init(string dbfile)
        {
            Open(dbfile);
            Migrate();
        }

        /// <summary>
        /// Stores the file name and sets up the connection, either straight to the file or, with
        /// useMemory, to an in-memory copy of it. The thread-local wrapper set is rebuilt
        /// afterwards because its factory captures the new connection.
        /// </summary>
        private void Open(string dbfile, bool useMemory = false)
        {
            Filename = dbfile;
            if (useMemory)
            {
                CopyDBToMemory(dbfile);
            }
            else
            {
                _connection = new SQLiteConnection("Data Source = " + dbfile);
                _connection.Open();
            }

            instances = new ThreadLocal<PetaPoco.Database>(() => new PetaPoco.Database(_connection), true);
        }

        private void CopyDBToMemory(string dbfile)
        {
            var source = new SQLiteConnection("Data Source = " + dbfile);
            source.Open();
            _connection = new SQLiteConnection("Data Source = :memory:");
            _connection.Open();
            try
            {
                // Copies the whole main database into the in-memory connection; -1 asks SQLite's
                // online backup to copy all pages in one step.
                source.BackupDatabase(_connection, "main", "main", -1, null, 10);
            }
            catch (SQLiteException e)
            {
                // An exception whose message starts with "SQLite OK" is treated as a finished copy
                // and swallowed; any other SQLite error is rethrown.
                if (!e.Message.StartsWith("SQLite OK"))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Disposes every thread's wrapper, then the tracking container and the connection.
        /// Afterwards DB is unusable until Init or Create opens a file again.
        /// </summary>
        public void Close()
        {
            foreach (var instance in instances.Values)
                instance.Dispose();

            instances.Dispose();
            instances = null;
            _connection.Dispose();
        }

        /// <summary>
        /// Starts a new competition file: runs the bundled schema script, then Migrate so the new
        /// file ends at the same schema version as opened files, then inserts the Params row with
        /// the given name, date range and print language.
        /// </summary>
        public void Create(string file, DateTime dateFrom, DateTime dateTo, string name, string printLanguage)
        {
            Open(file);
            DB.Execute(Resources.schema);
            Migrate();
            var p = new ParamsModel
            {
                CompetitionName = name,
                DateFrom = dateFrom,
                DateTo = dateTo,
                PrintLanguage = printLanguage,
            };
            DB.Insert(p);
        }

        /// <summary>
        /// Upgrades the schema step by step. The version is read once, and every block tests that
        /// same starting value with &lt;=, so a file at version 1 runs all six blocks in order
        /// while a file at version 4 runs only the last three, each block writing the next version
        /// number. A file already at 7 runs nothing. A new step has to be appended with the next
        /// version so that it chains the same way.
        /// </summary>
        private void Migrate()
        {
            int version = DB.ExecuteScalar<int>("select version from SchemaVersion");
            if(version <= 1)
            {
                DB.Execute("alter table Params add column PrintLanguage TEXT;");
                DB.Execute("update Params set PrintLanguage = \"en\";");
                DB.Execute("update SchemaVersion set version = 2;");
            }

            if(version <= 2)
            {
                // Size codes are remapped from the highest down. Doing 4 to 9 before 2 to 4, and 2
                // to 4 before 1 to 2, keeps a freshly written value from being matched by a later
                // statement; in the other order a 2 would end as 9.
                DB.Execute("update Runs set size = 11 where size = 5;");
                DB.Execute("update Runs set size = 9 where size = 4;");
                DB.Execute("update Runs set size = 7 where size = 3;");
                DB.Execute("update Runs set size = 4 where size = 2;");
                DB.Execute("update Runs set size = 2 where size = 1;");
                DB.Execute("update Runs set size = 1 where size = 0;");
                DB.Execute("update SchemaVersion set version = 3;");
            }

            if(version <= 3)
            {
                DB.Execute("alter table Teams add column ClubMember INTEGER NULL;");
                DB.Execute("update SchemaVersion set version = 4;");
            }

            if(version <= 4)
            {
                DB.Execute("alter table Teams add column Note TEXT NULL;");
                DB.Execute("update SchemaVersion set version = 5;");
            }

            if(version <= 5)
            {
                DB.Execute("update Params set PrintLanguage = \"cs\" where PrintLanguage = \"cz\";");
                DB.Execute("update SchemaVersion set version = 6;");
            }

            if (version <= 6)
            {
                DB.Execute("alter table Runs add column IncludeInMultiCompetitionSums INTEGER DEFAULT 1;");
                DB.Execute("update SchemaVersion set version = 7;");
            }
        }

        /// <summary>
        /// Each team row comes back with its squad attached through the left join; teams without a
        /// squad still appear.
        /// </summary>
        public List<TeamModel> GetTeams()
        {
            return DB.Fetch<TeamModel, SquadModel>("select * from Teams left join Squads on Teams.SquadId = Squads.Id;");
        }

        /// <summary>
        /// Rows are ordered by squad Id and then SquadOrder, so the rows of one squad are
        /// consecutive and its members come in their stored order when GenericRelator maps them.
        /// </summary>
        public List<SquadModel> GetSquads()
        {
            var relator = new GenericRelator<SquadModel, TeamModel>();
            return DB.Fetch<SquadModel, TeamModel, SquadModel>(relator.MapIt, "select Squads.*, Teams.* from Squads left join Teams on Teams.SquadId = Squads.Id order by Squads.Id, Teams.SquadOrder;").ToList();
        }

        public List<RunModel> GetRuns()
        {
            return DB.Query<RunModel>("select * from Runs order by Runs.Name, Runs.Size, Runs.Category").ToList();
        }

        /// <summary>
        /// Saves the team and then gives it a start position in every singles run it now qualifies
        /// for and is not yet placed in. Existing positions are kept; new ones go after each run's
        /// current last value, so a team made present later starts at the end.
        /// </summary>
        public void UpdateTeam(TeamModel team)
        {
            DB.Save(team);
            var query = new QueryBuilder();
            // Sorts.Id comes from the left join, so a run where the team already has a sort row at
            // value 0 yields that row's Id and the row is updated rather than duplicated; where no
            // row exists the Id is empty.
            query.Select("Sorts.Id, {0} as TeamId, Runs.Id as RunId", team.Id);
            // The new value is the run's current maximum plus one, or 1 for a run with no sorts
            // yet: with values 1 to 12 already used the team gets 13.
            query.Select("(select ifnull(max(Value),0)+1 from Sorts where RunId == Runs.Id) as Value");
            query.From("Runs");
            query.Join("left join (select * from Sorts where TeamId == {0}) as Sorts on Runs.Id = Sorts.RunId", team.Id);
            // Keeps only runs where the team has no row or a row still at 0, so repeated saves
            // never move a team that already has a place.
            query.Where("ifnull(Sorts.Value, 0) == 0");
            query.AddSizeCondition("Runs.size", team.Size);
            query.Where("Runs.Squads == 0");
            // Presence is a bit mask with day N at bit N-1: a run on day 2 tests mask 2, so a team
            // with Present = 5 (days 1 and 3) is not added to it.
            query.Where("1 << (Runs.Day - 1) & {0}", team.Present);
            // Category V teams only go into closed runs of category V; every other team goes into
            // each run that is not closed and into closed runs of its own category.
            if (team.Category != Category.V)
            {
                query.Where("(Runs.Variant != {0}) or (Runs.Category == {1})", (int)RunVariant.Closed, (int)team.Category);
            }
            else
            {
                query.Where("(Runs.Variant == {0}) and (Runs.Category == {1})", (int)RunVariant.Closed, (int)Category.V);
            }
            CreateSortsForTeamOrSquad(query);
        }

        /// <summary>
        /// Runs the candidate query first and then saves all resulting sort rows in one
        /// transaction, so an exception before Complete leaves none of the new rows written.
        /// </summary>
        private void CreateSortsForTeamOrSquad(QueryBuilder sql)
        {
            var sorts = DB.Query<SortModel>(sql.Build());
            using (var t = DB.GetTransaction())
            {
                foreach (var sort in sorts)
                {
                    DB.Save(sort);
                }
                t.Complete();
            }
        }

        public void DestroyTeam(TeamModel team)
        {
            // Only sorts in singles runs are deleted, since in squad runs TeamId holds a squad Id
            // that may equal this team's Id. The ifnull also catches sorts whose run row no longer
            // exists.
            DB.Execute("delete from Sorts where TeamId = @0 and Id in (select Sorts.Id from Sorts left join Runs on Sorts.RunId = Runs.Id where ifnull(Runs.Squads,0) == 0)", team.Id);
            DB.Delete(team);
        }

        public void UpdateRun(RunModel run)
        {
            UpdateRuns(new List<RunModel> { run });
        }

        /// <summary>
        /// Saves each run and refreshes its start order inside one transaction. A run that was new
        /// gets its whole order generated; an existing one only has unplaced entries appended.
        /// </summary>
        public void UpdateRuns(List<RunModel> runs)
        {
            using (var t = DB.GetTransaction())
            {
                foreach (var run in runs)
                {
                    // IsNew has to be asked before Save, since saving gives the run an Id and it
                    // would no longer count as new.
                    var isNew = DB.IsNew(run);
                    DB.Save(run);

                    if (run.Squads)
                    {
                        UpdateSquadRunSorts(run, isNew);
                    }
                    else
                    {
                        UpdateSinglesRunSorts(run, isNew);
                    }
                }
                t.Complete();
            }
        }

        public bool DestroyRun(RunModel run)
        {
            var id = run.Id;
            var results = GetResults(id);
            // A run with any computed results is kept and false returned; otherwise its sorts, sum
            // links and result rows go before the run itself. GetResults needs the run to exist,
            // so this throws for an unknown Id.
            if (results.Count > 0) return false;
            DB.Execute("delete from Sorts where Sorts.RunId = @0", id);
            DB.Execute("delete from SumRuns where SumRuns.RunId = @0", id);
            DB.Execute("delete from Results where Results.RunId = @0", id);
            DB.Delete(run);
            return true;
        }

        /// <summary>
        /// Saves the squad, rewrites its membership from squad.Teams, then gives the squad a place
        /// in every squad run where it has none yet.
        /// </summary>
        internal void UpdateSquad(SquadModel squad)
        {
            DB.Save(squad);
            // All current members are detached first, so a team left out of squad.Teams ends with
            // SquadId 0; the loop below reattaches the listed ones.
            DB.Execute("update Teams set SquadId = 0 where SquadId = @0", squad.Id);
            int order = 0;
            using (var t = DB.GetTransaction())
            {
                foreach (var s in squad.Teams)
                {
                    // Members are numbered 0, 1, 2 in list order; SquadOrder sets member order in
                    // squad listings and start lists.
                    s.SquadOrder = order++;
                    s.SquadId = squad.Id;
                    DB.Save(s);
                }
                t.Complete();
            };

            // Same placement query as UpdateTeam, but keyed by the squad Id and limited to squad
            // runs, with no size, day or category filter.
            var query = new QueryBuilder();
            query.Select("Sorts.Id, {0} as TeamId, Runs.Id as RunId", squad.Id);
            query.Select("(select ifnull(max(Value),0)+1 from Sorts where RunId == Runs.Id) as Value");
            query.From("Runs");
            query.Join("left join (select * from Sorts where TeamId == {0}) as Sorts on Runs.Id = Sorts.RunId", squad.Id);
            query.Where("ifnull(Sorts.Value, 0) == 0");
            query.Where("Runs.Squads == 1");
            CreateSortsForTeamOrSquad(query);
        }

        /// <summary>
        /// Gives the course time and maximum time of a run. With TimeCalc off both come straight
        /// from the run; with it on, run.Time and run.MaxTime act as multipliers and the course
        /// time is built from the best result. Throws for an unknown run and returns (0, 0) when
        /// the run has no results yet.
        /// </summary>
        internal Tuple<float, float> GetRunTimes(long id)
        {
            var run = DB.SingleOrDefault<RunModel>("from Runs where Id = @0", id);
            float time = 0;
            if (run == null) throw new Exception("GetRunTimes: Run does not exist.");
            if (run.TimeCalc)
            {
                // Limits of 999 keep almost every result from going over time, so ranking rests on
                // faults and times. This does not loop back here, as the four-argument GetResults
                // takes the times as given.
                var results = GetResults(id, 999, 999);
                if (results.Count == 0) return Tuple.Create(0f, 0f);
                // When the best speed is below the run's minimum, the minimum sets the time
                // instead: length 200, MinSpeed 4 and Time 1.2 give (200 / 4) * 1.2 = 60.
                // Otherwise a best time of 35.5 with Time 1.2 gives 42.6.
                if (results[0].Speed < run.MinSpeed)
                {
                    if (run.MinSpeed > 0) time = (run.Length / run.MinSpeed) * run.Time;
                }
                else
                {
                    time = results[0].Result.Time * run.Time;
                }

                // Maximum time is a multiple of the course time: 60 with MaxTime 1.5 gives 90.
                // Both are rounded to two decimals.
                var maxTime = time * run.MaxTime;
                return Tuple.Create((float)Math.Round(time, 2), (float)Math.Round(maxTime, 2));
            }
            else
            {
                return Tuple.Create(run.Time, run.MaxTime);
            }
        }

        /// <summary>
        /// Computes the run's course and maximum times first, then the ranked results against them,
        /// with absent teams left out.
        /// </summary>
        public List<ComputedResultModel> GetResults(long id, Size? limitToSize = null)
        {
            var times = GetRunTimes(id);
            return GetResults(id, times.Item1, times.Item2, false, limitToSize);
        }

        /// <summary>
        /// Lists the teams of a squad run grouped into squads, in start order. Returns an empty
        /// list for a missing run or a singles run. Only squad members matching the run's size, day
        /// and category rules are included.
        /// </summary>
        internal List<SquadStartListItemModel> GetSquadStartList(long id)
        {
            var run = DB.SingleOrDefault<RunModel>("from Runs where Id = @0", id);
            if (run == null || !run.Squads) return new List<SquadStartListItemModel>();

            var query = new QueryBuilder();
            query.Select("Teams.*");
            query.From("Teams");
            query.AddSizeCondition("Teams.size", run.Size);
            query.Where("Teams.Present & {0}", run.PresenceMask());
            query.Select("Squads.*");
            query.Join("left outer join Squads on Teams.SquadId = Squads.Id");
            // TeamId is filled with the squad Id so the mapped sort row lines up with Sorts rows
            // of squad runs, which are keyed by squad.
            query.Select("Sorts.Id, {0} as RunId, Teams.SquadId as TeamId, Sorts.Value, Removed", run.Id);
            query.Join("left outer join (select * from Sorts where RunId == {0}) as Sorts on Teams.SquadId = Sorts.TeamId", run.Id);
            if (run.Variant == RunVariant.Closed)
            {
                query.Where("Teams.Category == {0}", (int)run.Category);
            }
            else
            {
                query.Where("Teams.Category != {0}", (int)Category.V);
            }
            query.Where("Teams.SquadId != 0");
            query.Order("Sorts.Value, Squads.Id, Teams.SquadOrder");
            var relator = new SquadStartListRelator();
            var result = DB.Fetch<SquadStartListItemModel, TeamModel, SquadModel, SortModel, SquadStartListItemModel>(relator.MapIt, query.Build()).ToList();
            ComputeRealOrder(result);
            return result;
        }

        /// <summary>
        /// Gives 1, 2, 3 and so on to entries not marked removed, in list order; removed ones are
        /// skipped and keep whatever RealOrder they had, so A, B (removed), C get 1, unchanged, 2.
        /// </summary>
        private void ComputeRealOrder(IEnumerable<IHasSort> res)
        {
            var order = 0;
            foreach (var item in res)
            {
                if (!item.Sort.Removed)
                {
                    item.RealOrder = ++order;
                }
            }
        }

        /// <summary>
        /// Builds squad scores from the run's ranked single results. As rawResults is already in
        /// rank order, the first three members of a squad found in it are its best three, and only
        /// their penalties and times count.
        /// </summary>
        internal List<ComputedSquadResultModel> GetSquadResults(long id)
        {
            var rawResults = GetResults(id);

            // One entry per squad, taken from the Squad attached to its first member; teams with
            // SquadId 0 belong to no squad.
            var squads = rawResults.Where(r => r.Team.SquadId != 0).GroupBy(r => r.Team.SquadId).Select(g => g.First().Team.Squad);

            var results = new List<ComputedSquadResultModel>();
            foreach (var squad in squads)
            {
                var res = rawResults.FindAll(r => r.Team.SquadId == squad.Id).ToList();
                var result = new ComputedSquadResultModel { Squad = squad, Results = res };

                // Math.Min keeps GetRange within the list, so a two-member squad takes both
                // members.
                var bestThree = result.Results.GetRange(0, Math.Min(3, res.Count));
                var bestThreeAdjusted = bestThree.Where(r => !r.Disq).ToList();
                result.Penalty = bestThreeAdjusted.Sum(r => r.Penalty);
                result.TimePenalty = bestThreeAdjusted.Sum(r => r.TimePenalty);
                result.TotalPenalty = bestThreeAdjusted.Sum(r => r.TotalPenalty);
                result.Time = bestThreeAdjusted.Sum(r => r.Result.Time);
                result.DisqCount = bestThree.Count(r => r.Disq);
                // Missing members count as disqualified: a squad with only two results, one of
                // them disqualified, gets 1 + 1 = 2, while DisqCount stays 1.
                result.EffectiveDisqCount = Math.Max(3 - result.Results.Count, 0) + result.DisqCount;
                results.Add(result);
            }

            return ComputeRanks(results).Select(r =>
            {
                r.Item1.RankData = r.Item2;
                return r.Item1;
            }).OrderBy(r => r.Rank).ToList();
        }

        private static IEnumerable<(T, RankData)> ComputeRanks<T>(IEnumerable<T> results) where T : GenericComputedResultModel
            => ComputeRanks<T, int>(results);

        /// <summary>
        /// With a sub-group key the results are split by it and each group is ranked on its own by
        /// the one-argument overload; without one, the whole set is ranked together.
        /// </summary>
        private static IEnumerable<(T, RankData)> ComputeRanks<T, TE>(IEnumerable<T> results, Func<T, TE> subGroupGetter = null) where T : GenericComputedResultModel

        {
            if (subGroupGetter != null)
            {
                return results.GroupBy(subGroupGetter).SelectMany(g => ComputeRanks(g));
            }

            var result = new Dictionary<int, List<T>>();

            var rank = 0;
            // sameRankCount counts how many entries share the current rank, so after a tie the next rank
            // skips ahead (1,1,3 style ranking). Ties are found with CompareTo, not by matching
            // penalties.
            var sameRankCount = 1;
            T last = null;
            // Sorted() sets the order. For four entries where the middle two tie, ranks come out
            // 1, 2, 2, 4, and both rank-2 entries share one RankData with SameRankCount 2.
            foreach (var r in results.Sorted())
            {
                if (last == null || r.CompareTo(last) != 0)
                {
                    rank += sameRankCount;
                    sameRankCount = 1;
                }
                else
                {
                    sameRankCount++;
                }

                if (!result.ContainsKey(rank)) result[rank] = new List<T>();
                result[rank].Add(r);
                last = r;
            }
            // Every entry of a rank group gets the same RankData object. Output order follows the
            // dictionary, so callers sort by Rank afterwards.
            return result.SelectMany(kv =>
            {
                var rankData = new RankData { Rank = kv.Key, SameRankCount = kv.Value.Count };
                return kv.Value.Select(r => (r, rankData));
            });
        }

        /// <summary>
        /// Builds and runs the result query with explicit course and maximum times, maps each row
        /// into a result with its team, result row and squad, then ranks, rates and scores the
        /// list.
        /// </summary>
        internal List<ComputedResultModel> GetResults(long id, float time, float maxTime, bool includeAbsent = false, Size? limitToSize = null)
        {
            var sql = ResultQuery(id, time, maxTime, includeAbsent, limitToSize).Build();
            var results = DB.Query<ComputedResultModel, TeamModel, ResultModel, SquadModel>(sql).ToList();
            return ComputeResultRanksAndPoints(results, id);
        }

        /// <summary>
        /// Ranks the whole field, and in a multi-size run also ranks within each team size while
        /// keeping the list in overall rank order. Then every result gets a rating from its total
        /// penalty and disqualification, and points if the run is point-ranked.
        /// </summary>
        private List<ComputedResultModel> ComputeResultRanksAndPoints(List<ComputedResultModel> results, long runId)
        {

            var run = DB.SingleOrDefault<RunModel>("from Runs where Id = @0", runId);


            results = ComputeRanks(results).Select(r =>
            {
                r.Item1.RankData = r.Item2;
                return r.Item1;
            }).OrderBy(r => r.Rank).ToList();

            if (run.IsMultiSize)
            {
                results = ComputeRanks(results, r => r.Team.Size).Select(r =>
                {
                    r.Item1.SubGroupRankData = r.Item2;
                    return r.Item1;
                }).OrderBy(r => r.Rank).ToList();
            }

            foreach (var r in results)
            {
                // Under the course time the query gives a time penalty of -0, which prints as "-0".
                r.TimePenalty = Math.Abs(r.TimePenalty);
                // Thresholds on TotalPenalty for results not disqualified: under 6 gives V, 6 to
                // under 16 gives VD, 16 to under 26 gives D. A total of 26 or more, or any
                // disqualification, gives BO; so 15.9 is VD and 16.0 is D.
                if (!r.Disq && r.TotalPenalty < 26f)
                {
                    if (r.TotalPenalty < 16f)
                    {
                        r.Rating = r.TotalPenalty < 6f ? "V" : "VD";
                    }
                    else
                    {
                        r.Rating = "D";
                    }
                }
                else
                {
                    r.Rating = "BO";
                }
            }

            if (run.PointRanked)
            {
                ComputeResultPoints(results, run);
            }
            return results;
        }

        /// <summary>
        /// Points come either from place, with the field size as the top score, or from a comma
        /// list of per-place points. With neither set, points stay as they were.
        /// </summary>
        private void ComputeResultPoints(ICollection<ComputedResultModel> results, RunModel run)
        {
            void applyScoring(Action<ComputedResultModel> scoringFunction)
            {
                foreach (var r in results)
                {
                    if (r.Disq) return;
                    scoringFunction(r);
                }
            }

            if (run.PointEO)
            {
                // With 10 results rank 1 gets 10 points and rank 10 gets 1; tied entries share a
                // rank and so get the same points.
                applyScoring(r => r.Points = results.Count - r.Rank + 1);
            }
            else if (!string.IsNullOrEmpty(run.PointPattern))
            {
                // Pattern "10,8,6" gives rank 1 ten points, rank 2 eight, and rank 3 and below
                // six, as ranks beyond the list reuse its last entry. A non-numeric entry makes
                // Convert.ToInt32 throw.
                var points = run.PointPattern.Split(',').Select(s => Convert.ToInt32(s)).ToList();
                applyScoring(r =>
                    {
                        r.Points = r.Rank <= points.Count ? points[r.Rank - 1] : points.Last();
                    });
            }
        }

        /// <summary>
        /// Builds the SQL for a run's results without running it. Penalty, time penalty, speed and
        /// disqualification are computed per row, and numbers are written with invariant culture so
        /// the decimal separator in the SQL text is a dot.
        /// </summary>
        internal QueryBuilder ResultQuery(long id, float time, float maxTime, bool includeAbsent = false, Size? limitToSize = null)
        {
            var run = DB.SingleOrDefault<RunModel>("from Runs where Id = @0", id);
            // Team sizes allowed into the run come from SizeConfig's mapping for the run's size,
            // turned into numbers for an IN list; limitToSize can narrow this to one size.
            var allowedSizes = SizeConfig.sizeMappings[run.Size].Select(s => ((int)s).ToString());

            var query = new QueryBuilder();
            query.Select("Results.Mistakes*5 + Results.Refusals*5 as Penalty");
            // The comparison yields 1 or 0, so the product is the overshoot or nothing: time 42.3
            // against course time 40 gives 2.3, while 38.0 gives 0. Mistakes and refusals add 5
            // each.
            query.Select("(Results.Time - {0})*(Results.Time > {0}) as TimePenalty", Convert.ToString(time, CultureInfo.InvariantCulture));
            query.Select("Results.Mistakes*5 + Results.Refusals*5 + (Results.Time - {0})*(Results.Time > {0}) as TotalPenalty", Convert.ToString(time, CultureInfo.InvariantCulture));
            // Speed is run length over the team's time; the ifnull turns the null that SQLite
            // gives for division by a zero time into 0.
            query.Select("ifnull({0}/Results.Time, 0) as Speed", Convert.ToString(run.Length, CultureInfo.InvariantCulture));
            // Disqualified when the time passes the maximum time, when flagged, or at three
            // refusals; with includeAbsent a missing time (0) also counts.
            var disqCond = "(Results.Time > {0}) or (Results.Disqualified) or (Results.Refusals >= 3)";
            if (includeAbsent) disqCond += " or (Results.Time == 0)";
            query.Select(disqCond + " as Disq", Convert.ToString(maxTime, CultureInfo.InvariantCulture));
            query.Select("Teams.*, Results.*, Squads.*");
            query.From("Teams");
            query.Join("left outer join Results on Teams.Id == Results.TeamId");
            query.Join("left outer join Squads on Teams.SquadId = Squads.Id");
            query.Where("Teams.Present & {0}", run.PresenceMask());
            query.Where("Results.RunId == {0}", run.Id);
            if (run.Variant == RunVariant.Closed)
            {
                query.Where("Teams.Category == {0}", (int)run.Category);
            }
            else
            {
                query.Where("Teams.Category != {0}", (int)Category.V);
            }
            if (limitToSize.HasValue) query.Where("Teams.Size == {0}", (int)limitToSize.Value);
            query.Where("Teams.Size in (" + string.Join(",", allowedSizes) + ")");
            // Drops teams with no recorded time unless disqualified. Since Results.RunId is tested
            // in WHERE, teams without a result row for this run are dropped too, despite the outer
            // join.
            query.Where("(Results.Time > 0) or Disq");
            return query;
        }

        /// <summary>
        /// Insert or update keyed by team and run, not by the given Id: when a row for that pair
        /// exists, its Id replaces result.Id so the update hits that row.
        /// </summary>
        public void UpdateResult(ResultModel result)
        {
            var orig = DB.SingleOrDefault<ResultModel>("select * from Results where TeamId = @0 and RunId = @1", result.TeamId, result.RunId);
            if (orig == null)
            {
                DB.Insert(result);
            }
            else
            {
                result.Id = orig.Id;
                DB.Update(result);
            }
        }

        /// <summary>
        /// Lists every team eligible for the run with its squad, its result in this run and its
        /// sort row, in start order; in squad runs members come squad by squad and share the
        /// squad's sort. Repeated start values are renumbered and saved, and removed entries are
        /// dropped unless includeRemoved is set.
        /// </summary>
        public List<StartListItemModel> GetStartList(long id, bool includeRemoved = false)
        {
            var run = DB.SingleOrDefault<RunModel>("from Runs where Id = @0", id);
            if (run == null) return new List<StartListItemModel>();

            var query = new QueryBuilder();
            query.Select("Teams.*");
            query.From("Teams");
            query.AddSizeCondition("Teams.size", run.Size);
            query.Where("Teams.Present & {0}", run.PresenceMask());
            query.Select("Squads.*");
            query.Join("left outer join Squads on Teams.SquadId = Squads.Id");
            query.Select("Results.Id, {0} as RunId, Teams.Id as TeamId, Time, Disqualified, Refusals, Mistakes", run.Id);
            query.Join("left outer join (select * from Results where Results.RunId == {0}) as Results on Results.TeamId = Teams.Id", run.Id);
            // In squad runs the sort is joined by SquadId, because squad runs key Sorts by squad
            // Id; in singles runs it is joined by team Id.
            query.Select("Sorts.Id, {0} as RunId, {1} as TeamId, Value, Removed", run.Id, run.Squads ? "Teams.SquadId" : "Teams.Id");
            query.Join("left outer join (select * from Sorts where RunId == {0}) as Sorts on Teams.{1} = Sorts.TeamId", run.Id, run.Squads ? "SquadId" : "Id");
            if (run.Variant == RunVariant.Closed)
            {
                query.Where("Teams.Category == {0}", (int)run.Category);
            }
            else
            {
                query.Where("Teams.Category != {0}", (int)Category.V);
            }

            if (run.Squads)
            {
                query.Where("Teams.SquadId != 0");
                query.Order("Sorts.Value, Teams.SquadId, Teams.SquadOrder");
            }
            else
            {
                query.Order("Sorts.Value, Teams.StartNum");
            }
            // If a team or squad has several sort rows in this run, row_number keeps only the one
            // with the lowest Id, so it appears once; teams without any sort pass through the null
            // test.
            query.Join("left outer join (select Id, row_number() over (partition by TeamId order by Id) rn from Sorts where RunId = {0}) Dupe on Dupe.Id = Sorts.Id", run.Id);
            query.Where("Dupe.rn = 1 OR Dupe.Id is null");

            var result = DB.Query<StartListItemModel, TeamModel, SquadModel, ResultModel, SortModel>(query.Build()).ToList();
            ComputeRealOrder(result);

            if (run.Squads)
            {
                // if some squads have the same order number but members from different squads fix it
                if (result.Select(r => (r.Team.SquadId, r.Sort.Value)).Distinct().GroupBy(r => r.Value).Any(g => g.Count() > 1)
                    )
                {
                    // When two squads share a value, the list is renumbered from 1 in its current
                    // order with one entry per squad, so one save per squad writes its shared sort
                    // row.
                    GenerateSortNumbers(0, result.Distinct(new GenericEqualityComparer<StartListItemModel>((a, b) => a.Team.SquadId == b.Team.SquadId)));
                }
            }
            else
            {                
                // if some competitors have the same start without squads, fix it
                if (result.GroupBy(r => r.Sort.Value).Any(g => g.Count() > 1))
                {
                    // Any repeated value, including several 0s from teams not yet placed,
                    // renumbers the whole list from 1 in its current order.
                    GenerateSortNumbers(0, result);
                }
            }

            if (!includeRemoved)
            {
                result = result.Where(i => !i.Sort.Removed).ToList();
            }

            return result;
        }

        /// <summary>
        /// Copies the start order of one run onto another of the same kind, both singles or both
        /// squad runs: the target's sort rows are replaced by copies of the source's, then entries
        /// still unnumbered are appended. Same Id, a missing run or mismatched kinds do nothing.
        /// </summary>
        public void CopyStartList(long fromId, long toId)
        {
            var fromRun = DB.SingleOrDefault<RunModel>("from Runs where Id = @0", fromId);
            var toRun = DB.SingleOrDefault<RunModel>("from Runs where Id = @0", toId);
            if (fromId == toId || fromRun == null || toRun == null || fromRun.Squads != toRun.Squads)
            {
                return;
            }
            using (var t = DB.GetTransaction())
            {
                DB.Execute("delete from Sorts where RunId == @0", toId);
                var sorts = DB.Fetch<SortModel>("from Sorts where RunId == @0", fromId);
                foreach (var s in sorts)
                {
                    // Id reset to 0 so each copy is written as a new row belonging to the target
                    // run.
                    s.Id = 0;
                    s.RunId = toId;
                    DB.Insert(s);
                }

                // With reorder false only entries still at value 0 are numbered, after the highest
                // copied value.
                if (toRun.Squads)
                {
                    UpdateSquadRunSorts(toRun, false);
                }
                else
                {
                    UpdateSinglesRunSorts(toRun, false);
                }

                t.Complete();
            }
        }

        /// <summary>
        /// Reads the stored value first; an Id with no row makes orig null and the comparison below
        /// throw.
        /// </summary>
        internal void UpdateSort(SortModel sort)
        {
            using (var t = DB.GetTransaction())
            {
                var orig = DB.SingleOrDefault<SortModel>("from Sorts where Id == @0", sort.Id);
                // Moving down shifts the block (orig, new] up by one. Moving up shifts [new, orig)
                // down by one. For example, moving 5 to 2 makes the old 2,3,4 into 3,4,5 and
                // stores 2 for the moved sort.
                if (orig.Value < sort.Value)
                {
                    // Moving 2 down to 5: rows with values 2 to 5 drop by one, so the old 3, 4, 5
                    // become 2, 3, 4; the moved row, briefly 1, is set to 5 by the Save below.
                    DB.Execute("update Sorts set Value = Value - 1 where Value >= @0 and Value <= @1 and RunId == @2", orig.Value, sort.Value, sort.RunId);
                }
                else if (orig.Value > sort.Value)
                {
                    DB.Execute("update Sorts set Value = Value + 1 where Value > @0 and Value <= @1 and RunId == @2", sort.Value - 1, orig.Value, sort.RunId);
                }
                DB.Save(sort);
                t.Complete();
            }
        }

        /// <summary>
        /// Flips the removed flag of every sort in the run at once, so removed entries come back
        /// and all others become removed.
        /// </summary>
        internal void InvertSortRemoved(long runId)
        {
            DB.Execute("update Sorts set removed = (not removed) where RunId == @0", runId);
        }

        /// <summary>
        /// Each sum comes with the runs linked through SumRuns; ordering by sum Id keeps one sum's
        /// rows together for the relator.
        /// </summary>
        public List<SumModel> GetSums()
        {
            var relator = new GenericRelator<SumModel, RunModel>();
            return DB.Fetch<SumModel, RunModel, SumModel>(relator.MapIt,
                "select Sums.*, Runs.* from Sums left join SumRuns on Sums.Id = SumRuns.SumId left join Runs on SumRuns.RunId = Runs.Id order by Sums.Id, Runs.Id;").ToList();
        }

        /// <summary>
        /// Saves the sum, then replaces its links: all SumRuns rows for it are deleted and one row
        /// is inserted per run in sum.Runs.
        /// </summary>
        internal void UpdateSum(SumModel sum)
        {
            DB.Save(sum);

            DB.Execute("delete from SumRuns where SumRuns.SumId = @0", sum.Id);

            using (var t = DB.GetTransaction())
            {
                foreach (var r in sum.Runs)
                {
                    DB.Execute("insert into SumRuns (SumId, RunId) values (@0, @1)", sum.Id, r.Id);
                }
                t.Complete();
            }
        }

        /// <summary>
        /// Loads the sum's runs in Id order, computes each run's results, and combines them per
        /// team Id.
        /// </summary>
        public List<SinglesSumResultModel> ComputeSinglesSum(int id)
        {
            var sum = DB.SingleOrDefault<SumModel>("from Sums where Id = @0", id);
            var runs = DB.Fetch<RunModel>("select Runs.* from SumRuns left join Runs on SumRuns.RunId = Runs.Id where SumRuns.SumId = @0 order by Runs.Id", id).ToList();

            var results = runs.Select(r => GetResults(r.Id)).ToList();
            return ComputeSinglesSum(runs, results, r => r.Team.Id);
        }

        /// <summary>
        /// Combines per-run results into one ranked table keyed by summingKey. An empty run list
        /// gives an empty table.
        /// </summary>
        public static List<SinglesSumResultModel> ComputeSinglesSum<TKey>(List<RunModel> runs, 
            List<List<ComputedResultModel>> results, Func<GenericSingleResultModel, TKey> summingKey) where TKey : IEquatable<TKey>
        {
            if (runs.Count == 0)
            {
                return new List<SinglesSumResultModel>();
            }

            List<SinglesSumResultModel> rawResult;
            // Points are added up only when every run is point-ranked; one run without points
            // switches to combining results instead.
            if (runs.All(r => r.PointRanked))
            {
                rawResult = ComputePointRankedSum(results, summingKey);
            }
            else
            {
                // Keeps only keys with an entry in every run: with three runs, a team with results
                // in two is left out. FromResultList builds each combined entry.
                rawResult = results.SelectMany(r => r).GroupBy(result => summingKey(result)).Where(teamResults => teamResults.Count() == runs.Count).Select(teamResults => SinglesSumResultModel.FromResultList(teamResults.ToList())).ToList();
            }

            return ComputeRanks(rawResult).Select(r =>
            {
                r.Item1.RankData = r.Item2;
                return r.Item1;
            }).OrderBy(r => r.Rank).ToList();
        }

        /// <summary>
        /// Builds one entry per key with a Points list aligned to run position, filling gaps with
        /// 0. A team first seen in run 3 starts with 0, 0 before its own points, and a team absent
        /// from run 2 gets 0 there. Unlike the other path, teams with gaps stay in.
        /// </summary>
        private static List<SinglesSumResultModel> ComputePointRankedSum<TKey>(List<List<ComputedResultModel>> runResults, Func<GenericSingleResultModel, TKey> summingKey) where TKey : IEquatable<TKey>
        {
            var results = new List<SinglesSumResultModel>();
            int i = 0;
            foreach (var item in runResults)
            {
                i++;
                foreach (var r in item)
                {
                    var res = results.Find(s => summingKey(s).Equals(summingKey(r)));
                    if (res == null)
                    {
                        res = new SinglesSumResultModel
                        {
                            Team = r.Team,
                        };
                        results.Add(res);
                        // Pads one 0 for each earlier run; i is 1-based, so in run 3 two zeros are
                        // added.
                        for (int j = 1; j < i; j++)
                        {
                            res.Points.Add(0);
                        }
                    }
                    res.Points.Add(r.Points);
                }
                // Entries already known but missing from this run get 0, keeping every Points list
                // as long as the number of runs processed so far.
                foreach (var r in results.Where(s => !item.Any(r => summingKey(r).Equals(summingKey(s)))))
                {
                    r.Points.Add(0);
                }
            }

            return results.OrderByDescending(s => s.TotalPoints).ToList();
        }

        /// <summary>
        /// Adds up each squad's results over all runs of the sum, then ranks only squads that have
        /// a result in every run. No runs gives an empty list.
        /// </summary>
        public List<SquadSumResultModel> ComputeSquadSum(int id)
        {
            var sum = DB.SingleOrDefault<SumModel>("from Sums where Id = @0", id);
            var runs = DB.Fetch<RunModel>("select Runs.* from SumRuns left join Runs on SumRuns.RunId = Runs.Id where SumRuns.SumId = @0 order by Runs.Id", id).ToList();

            if (runs.Count == 0)
            {
                return new List<SquadSumResultModel>();
            }

            var result = new Dictionary<long, SquadSumResultModel>();
            foreach (var run in runs)
            {
                var squads = GetSquadResults(run.Id);
                foreach (var r in squads)
                {
                    if (!result.ContainsKey(r.Squad.Id)) result[r.Squad.Id] = new SquadSumResultModel { Squad = r.Squad };
                    var squad = result[r.Squad.Id];
                    squad.Penalty += r.Penalty;
                    squad.TotalPenalty += r.TotalPenalty;
                    squad.TimePenalty += r.TimePenalty;
                    squad.Time += r.Time;
                    squad.DisqCount += r.DisqCount;
                    squad.EffectiveDisqCount += r.EffectiveDisqCount;
                    if (squad.SquadResults == null) squad.SquadResults = new List<ComputedSquadResultModel>();
                    squad.SquadResults.Add(r);
                }
            }

            // SquadResults is created with a squad's first result, so every squad here has a list,
            // and its count equals the number of runs the squad placed in.
            return ComputeRanks(result.Values.Where(c => c.SquadResults.Count == runs.Count).ToList()).Select(r =>
            {
                r.Item1.RankData = r.Item2;
                return r.Item1;               
            }).OrderBy(r => r.Rank).ToList();
        }

        /// <summary>
        /// An unsaved squad (Id 0 or below) is ignored. Its sorts in squad runs are deleted,
        /// members are detached with SquadId NULL, and the squad row goes.
        /// </summary>
        public void DestroySquad(SquadModel squad)
        {
            if (squad.Id <= 0) return;
            DB.Execute("delete from Sorts where TeamId = @0 and Id in (select Sorts.Id from Sorts left join Runs on Sorts.RunId = Runs.Id where ifnull(Runs.Squads,0) == 1)", squad.Id);
            DB.Execute("update Teams set SquadId = NULL where SquadId = @0", squad.Id);
            DB.Delete(squad);
        }

        /// <summary>
        /// Ignores unsaved sums; deletes the run links before the sum row.
        /// </summary>
        public void DestroySum(SumModel sum)
        {
            if (sum.Id <= 0) return;

            DB.Execute("delete from SumRuns where SumRuns.SumId = @0", sum.Id);
            DB.Delete(sum);
        }

        public ParamsModel GetParams()
        {
            return DB.Single<ParamsModel>("select * from Params;");
        }

        /// <summary>
        /// Copies each team's presence bit from day toDay-1 to day toDay and then places newly
        /// present teams at the end of that day's runs. Day 1 has no previous day, so values below
        /// 2 do nothing.
        /// </summary>
        public void CopyPresenceFromPreviousDay(int toDay)
        {
            if (toDay < 2)
            {
                return;
            }

            // The first part clears day toDay's bit, the second copies the bit below into it. For
            // toDay 3, bit value 4 is cleared and bit 2 shifted into it: Present 3 (days 1 and 2)
            // becomes 7, and Present 5 (days 1 and 3) becomes 1.
            DB.Execute("UPDATE Teams SET Present = ((Present & ~((1 << (@0 - 2)) << 1)) | ((Present & (1 << (@0 - 2))) << 1))", toDay);
            // As in SetAllToPresent, a team now present is put at the end of that day's runs.
            foreach (var team in DB.Fetch<TeamModel>("Select * from teams;")) UpdateTeam(team);
        }

        /// <summary>
        /// Sets the start order of run runId from the results of run originId, choosing squad or
        /// singles handling by the target run.
        /// </summary>
        public void SortByRunResults(long runId, long originId)
        {
            // origin result -> run
            var run = DB.Single<RunModel>("from Runs where Runs.Id = @0", runId);
            if (run.Squads)
            {
                SortSquadRunByResults(run, originId);
            }
            else
            {
                SortSinglesRunByResults(run, originId);
            }
        }

        /// <summary>
        /// Marks the team removed in every singles run where it has no recorded time and is not
        /// already removed; runs where it has a time stay as they are.
        /// </summary>
        public void RemoveFromSubsequentRuns(TeamModel team)
        {
            var query = new QueryBuilder();
            query.Select("Sorts.*");
            query.From("Sorts");
            query.Join("left join (select * from Results where Results.TeamId = {0}) as R on R.RunId = Sorts.RunId", team.Id);
            // ifnull treats a missing result row and a zero time alike.
            query.Where("ifnull(R.Time, 0) == 0");
            query.Where("Sorts.TeamId == {0}", team.Id);
            // In squad runs TeamId holds a squad Id, which may equal this team's Id.
            query.Where("Sorts.RunId in (select Id from Runs where Squads == 0)");
            query.Where("ifnull(Sorts.Removed, 0) == 0");
            var sorts = DB.Fetch<SortModel>(query.Build());
            using (var t = DB.GetTransaction())
            {
                foreach (var sort in sorts)
                {
                    sort.Removed = true;
                    DB.Save(sort);
                }
                t.Complete();
            }
        }

        /// <summary>
        /// Creates copies of a run for every size from SizeConfig and, for closed runs, every
        /// category, skipping the combination the run itself already covers. Each copy has Id 0, so
        /// UpdateRun treats it as new and generates its full start order.
        /// </summary>
        public void GenerateRuns(RunModel run)
        {
            var newRuns = new List<RunModel>();
            var cloneConfigure = new Func<RunSize, RunModel>(s =>
            {
                var newRun = run.Clone() as RunModel;
                newRun.Id = 0;
                newRun.Size = s;
                newRuns.Add(newRun);
                return newRun;
            });

            var sizes = SizeConfig.GetRunSizesToGenerate(run);
            var categories = SizeConfig.GetRunCategoriesToGenerate(run);
            foreach (var size in sizes)
            {
                // Open runs and category V runs are copied once per size, skipping the run's own
                // size.
                if (run.Variant == RunVariant.Open || run.Category == Category.V)
                {
                    if (run.Size != size)
                    {
                        cloneConfigure(size);
                    }
                    continue;
                }

                // Closed runs get one copy per size and category pair, skipping only the run's own
                // pair, so its own size is still copied for the other categories.
                if (run.Variant == RunVariant.Closed)
                {
                    foreach (var c in categories.Where(c => c != run.Category || run.Size != size))
                    {
                        cloneConfigure(size).Category = c;
                    }
                }
            }

            using (var t = DB.GetTransaction())
            {
                foreach (var r in newRuns)
                {
                    UpdateRun(r);
                }
                t.Complete();
            }
        }

        /// <summary>
        /// One entry per competition day, days numbered 1 to Params.Days.
        /// </summary>
        public List<DayStatModel> GetDayStats()
        {
            return Enumerable.Range(1, GetParams().Days).Select(GetDayStats).ToList();
        }

        /// <summary>
        /// Counts present teams per size and category on one day; day 3 uses mask 1 &lt;&lt; 2 = 4.
        /// Combinations with no teams are simply absent from the dictionary.
        /// </summary>
        public DayStatModel GetDayStats(int day)
        {
            int day_mask = 1 << (day - 1);
            return new DayStatModel(DB.Fetch<dynamic>(
                "select Size, Category, count(*) as Count From teams where present & @0 group by size, category;", day_mask)
                .ToDictionary(
                        x => Tuple.Create((Size)x.Size, (Category)x.Category),
                        x => (int)x.Count));
        }

        /// <summary>
        /// Rebuilds the whole start order of a run, by start number or shuffled when randomize is
        /// set; unknown runs are ignored.
        /// </summary>
        public void RegenerateStartList(long id, bool randomize = false)
        {
            var run = DB.SingleOrDefault<RunModel>("from Runs where Id = @0", id);
            if (run == null)
            {
                return;
            }

            if (run.Squads)
            {
                UpdateSquadRunSorts(run, true, randomize);
            }
            else
            {
                UpdateSinglesRunSorts(run, true, randomize);
            }
        }

        /// <summary>
        /// Respaces the current start list of a singles run with a window of spacing entries and
        /// renumbers it from 1; squad runs are left alone. Only entries not removed are renumbered.
        /// </summary>
        public void EnsureSpacing(long runId, int spacing)
        {
            var run = DB.SingleOrDefault<RunModel>("from Runs where Runs.Id == @0", runId);
            if (run.Squads) return;

            var items = GetStartList(runId);

            items = EnsureSpacing(items, spacing);

            GenerateSortNumbers(0, items);
        }

        public void AddTeams(List<TeamModel> teams)
        {
            using (var t = DB.GetTransaction())
            {
                foreach (var team in teams)
                {
                    UpdateTeam(team);
                }
                t.Complete();
            }
        }

        /// <summary>
        /// Assigns start numbers 1, 2, 3 and so on to all teams: grouped by size, and by category
        /// when asked, shuffled inside each group and spaced, with groups following one another in
        /// size then category order.
        /// </summary>
        public void GenerateStartNumbers(bool useCategories, int minimumSpacing)
        {
            Random rand = new Random();
            var q = GetTeams().OrderBy(t => t.Size);
            if (useCategories) q = q.ThenBy(t => t.Category);
            // GroupBy keeps groups in order of first appearance, so the size and category ordering
            // above carries over, and rand.Next() only shuffles within a group. Spacing is applied
            // per group, not across group boundaries.
            IEnumerable<TeamModel> newOrder = q.ThenBy(_ => rand.Next()).GroupBy(x => Tuple.Create(x.Size, useCategories ? (Category?)x.Category : null))
                .Select(g => EnsureSpacing(g, minimumSpacing)).SelectMany(i => i);
            int startNum = 1;
            using (var t = DB.GetTransaction())
            {
                foreach (var item in newOrder)
                {
                    item.StartNum = startNum++;
                    DB.Save(item);
                }
                t.Complete();
            }
        }

        /// <summary>
        /// Flips one day's presence for every team and saves each through UpdateTeam, so teams now
        /// present get places at the end of that day's runs, while teams now absent keep their
        /// existing sorts.
        /// </summary>
        public void InvertPresence(int day)
        {
            var teams = DB.Fetch<TeamModel>("Select * from teams;");
            using (var t = DB.GetTransaction())
            {
                foreach (var team in teams)
                {
                    team.SetPresent(day, !team.IsPresent(day));
                    UpdateTeam(team);
                }
                t.Complete();
            }
        }

        /// <summary>
        /// Marks every team present on the day and places each in runs it has newly become eligible
        /// for; UpdateTeam leaves existing places as they are.
        /// </summary>
        public void SetAllToPresent(int day)
        {
            var teams = DB.Fetch<TeamModel>("Select * from teams;");
            using (var t = DB.GetTransaction())
            {
                foreach (var team in teams)
                {
                    team.SetPresent(day, true);
                    UpdateTeam(team);
                }
                t.Complete();
            }
        }

        /// <summary>
        /// Numbers a singles run's start list. With reorder the whole list is renumbered from 1,
        /// either shuffled and then spaced with the default window of 15, or ordered by start
        /// number then handler surname; without it only entries still at 0 get values after the
        /// current maximum. Removed entries are not in the list and keep their values.
        /// </summary>
        internal void UpdateSinglesRunSorts(RunModel run, bool reorder, bool randomize = false)
        {
            var startList = GetStartList(run.Id);
            if (startList.Count == 0)
            {
                return;
            }
            long counter = 0;
            IEnumerable<StartListItemModel> toProcess;
            if (reorder)
            {
                if (randomize)
                {
                    var rand = new Random();
                    toProcess = startList.OrderBy(_ => rand.Next());
                    toProcess = EnsureSpacing(toProcess.ToList());
                }
                else
                {
                    toProcess = startList.OrderBy(s => s.Team.StartNum).ThenBy(s => s.Team.HandlerSurname);
                }
                counter = 0;
            }
            else
            {
                // With values 1 to 8 and two entries at 0, those two get 9 and 10 in list order.
                toProcess = startList.Where(s => s.Sort.Value == 0);
                counter = startList.Select(s => s.Sort.Value).Max();
            }

            GenerateSortNumbers(counter, toProcess);
        }

        /// <summary>
        /// Writes consecutive values starting at counter + 1 in the given order, in one
        /// transaction: counter 7 gives 8, 9, 10 and so on, while counter 0 numbers from 1.
        /// </summary>
        public void GenerateSortNumbers(long counter, IEnumerable<IHasSort> toProcess)
        {
            using (var t = DB.GetTransaction())
            {
                foreach (var item in toProcess)
                {
                    item.Sort.Value = ++counter;
                    DB.Save(item.Sort);
                }
                t.Complete();
            }
        }

        /// <summary>
        /// Spaces the list twice in opposite directions: first on the reversed list, then on that
        /// result turned back. DoSpacing pushes clashing entries later, so the first pass moves
        /// them toward the front of the real order and the second toward the back.
        /// </summary>
        internal List<T> EnsureSpacing<T>(IEnumerable<T> items, int spacing = 15) where T : ICanBeSpaced
        {
            var res = items.ToList();

            res.Reverse();
            res = DoSpacing(res, spacing);

            res.Reverse();
            res = DoSpacing(res, spacing);
            return res;
        }

        /// <summary>
        /// Squad version of UpdateSinglesRunSorts: shuffled or ordered by the first member's start
        /// number and surname, with no spacing step. The non-random order needs at least one team
        /// in each Squad.Teams, as First() throws on an empty list.
        /// </summary>
        internal void UpdateSquadRunSorts(RunModel run, bool reorder, bool randomize = false)
        {
            var startList = Database.Instance.GetSquadStartList(run.Id);
            if (startList.Count == 0)
            {
                return;
            }
            long counter = 0;
            IEnumerable<SquadStartListItemModel> toProcess;
            if (reorder)
            {
                if (randomize)
                {
                    var rand = new Random();
                    toProcess = startList.OrderBy(_ => rand.Next());
                }
                else
                {
                    toProcess = startList.OrderBy(v => v.Squad.Teams.First().StartNum).ThenBy(v => v.Squad.Teams.First().HandlerSurname);
                }
                counter = 0;
            }
            else
            {
                toProcess = startList.Where(s => s.Sort.Value == 0);
                counter = startList.Select(s => s.Sort.Value).Max();
            }

            GenerateSortNumbers(counter, toProcess);
        }

        /// <summary>
        /// Reorders items so that two with the same SpacingCondition do not sit within spacing
        /// places of each other where that can be managed. An item whose condition is among the
        /// last spacing placed conditions waits in delayed, and waiting items are placed as soon as
        /// their condition leaves that window, before the next incoming item. Items still waiting
        /// at the end are appended as they are.
        /// </summary>
        internal List<T> DoSpacing<T>(IEnumerable<T> items, int spacing) where T : ICanBeSpaced
        {
            var res = new List<T>();
            var delayed = new List<T>();
            // Window of recently placed conditions; items with IgnoreForSpacing are placed without
            // entering it.
            var last = new Queue<string>();
            ICanBeSpaced add(T t)
            {
                res.Add(t);
                if (!t.IgnoreForSpacing) last.Enqueue(t.SpacingCondition);
                if (last.Count > spacing) last.Dequeue();
                return t;
            }
            foreach (var item in items)
            {
                // The Where runs lazily against last, which add changes, so two waiting items with
                // the same condition are not both released at once. With spacing 2 and conditions
                // A, A, B, C the result is A, B, C, A: the second A is still blocked before C and
                // ends up appended.
                foreach (var delayedItem in delayed.ToList().Where(s => !last.Contains(s.SpacingCondition)))
                {
                    delayed.Remove(delayedItem);
                    add(delayedItem);
                }
                if (item.IgnoreForSpacing || !last.Contains(item.SpacingCondition))
                {
                    add(item);
                }
                else
                {
                    delayed.Add(item);
                }
            }
            res.AddRange(delayed);
            return res;
        }

        /// <summary>
        /// Orders a singles run by the ranking of another run; entries disqualified there are
        /// treated like entries with no result.
        /// </summary>
        internal void SortSinglesRunByResults(RunModel run, long originId)
        {
            var results = Instance.GetResults(originId);
            var startList = Instance.GetStartList(run.Id); // in run order
            // extraCriterion rejects a match whose origin result is disqualified, and extraStep
            // spaces the unmatched remainder with the default window.
            SortRunByResults(startList, results, l => EnsureSpacing(l), (_, r) => !r.Disq);
        }

        internal void SortSquadRunByResults(RunModel run, long originId)
        {
            var results = Database.Instance.GetSquadResults(originId);
            var startList = Database.Instance.GetSquadStartList(run.Id); // in run order
            SortRunByResults(startList, results);
        }

        /// <summary>
        /// Builds the new order as matched entries in result order followed by the unmatched ones,
        /// then reverses it and numbers from 1, so the best result starts last. Results A, B, C
        /// with D unmatched give D, C, B, A with values 1 to 4.
        /// </summary>
        private void SortRunByResults<T, TR>(List<T> startList, IEnumerable<TR> results, Func<List<T>, List<T>> extraStep = null, Func<T, TR, bool> extraCriterion = null) where T : class, IHasSort, IHasId where TR : IHasId
        {
            var newOrder = new List<T>();
            foreach (var res in results)
            {
                var found = startList.Find(s => s.Id == res.Id && (extraCriterion == null || extraCriterion(s, res)));
                if (found != null) newOrder.Add(found);
            }

            // Entries are matched by Id through IHasId. Unmatched ones stay in start-list order
            // here; the reversal below puts them at the front, in reverse.
            var delayed = startList.Where(s => newOrder.All(o => o.Id != s.Id)).ToList();
            if (extraStep != null) delayed = extraStep(delayed);
            newOrder.AddRange(delayed);
            newOrder.Reverse();
            GenerateSortNumbers(counter: 0, toProcess: newOrder);
        }
    }
}
