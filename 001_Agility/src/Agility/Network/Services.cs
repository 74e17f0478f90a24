/*
 * Keeps one flag for whether the local data service is running and offers Client, a thin layer
 * that every screen goes through to reach Database.Instance. Reads are passed straight through and
 * publish nothing. Each change is passed through and then a message goes out on the shared event
 * aggregator: TeamsChangedEvent for teams, squads, presence and start numbers, RunsChangedEvent
 * for runs, ResultsChangedEvent with a run Id for results and start order, and SumsChangedEvent
 * for sums. The message is published only after the database call returns, so a listener that
 * reloads on it reads the changed data; if the call throws, nothing is published.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agility.Models;
using Agility.Models.Computed;
using Agility.Utility;
using Agility.Utility.Enums;
using Agility.Utility.Messaging;

namespace Agility.Network
{
    /// <summary>
    /// Starts and ends the data service. Only the local one exists: Client works on the
    /// competition file that Database.Instance has open.
    /// </summary>
    public static class Services
    {
        /// <summary>
        /// Set by StartLocal and cleared by Finish. It stops Finish from closing the database when
        /// the local service was never started or has already been finished.
        /// </summary>
        private static bool _local;

        /// <summary>
        /// Call after Database.Instance.Create or Init.
        /// </summary>
        public static void StartLocal()
        {
            _local = true;
        }

        /// <summary>
        /// Networking is switched off (StartViewModel.ShouldShowNetworking): no server is joined.
        /// </summary>
        public static void ConnectToServer(string ipAddress)
        {
        }

        /// <summary>
        /// Networking is switched off: no network stopwatch is joined.
        /// </summary>
        public static void ConnectStopwatch(string address)
        {
        }

        public static void Finish()
        {
            if (_local)
            {
                // The flag is cleared before Close, so a second Finish does nothing, even one that
                // follows a Close that threw.
                _local = false;
                Database.Instance.Close();
            }
        }

        /// <summary>
        /// What the screens read and change. Each change is followed by the event that tells the
        /// screens to reload.
        /// </summary>
        public static class Client
        {
            /// <summary>
            /// An expression-bodied property, so Database.Instance is read again on every call and
            /// Client always works on the instance held at that moment.
            /// </summary>
            private static Database DB => Database.Instance;

            private static void Publish(object message)
            {
                // Client's messages go through the same aggregator that the view models publish to
                // directly, so one subscription receives both kinds.
                EventAggregationProvider.EventAggregator.Publish(message);
            }

            /// <summary>The competition days, 1-based.</summary>
            public static IEnumerable<int> Days => Enumerable.Range(1, GetParams().Days);

            /// <summary>
            /// These reads only forward to the database and publish nothing, so a caller has to
            /// reload when it receives a change message.
            /// </summary>
            public static ParamsModel GetParams() => DB.GetParams();
            public static List<TeamModel> GetTeams() => DB.GetTeams();
            public static List<SquadModel> GetSquads() => DB.GetSquads();
            public static List<RunModel> GetRuns() => DB.GetRuns();
            public static List<SumModel> GetSums() => DB.GetSums();
            public static List<DayStatModel> GetDayStats() => DB.GetDayStats();
            /// <summary>
            /// limitToSize is passed on unchanged, null included; the database call decides what
            /// null means.
            /// </summary>
            public static List<ComputedResultModel> GetResults(long runId, Size? limitToSize = null) => DB.GetResults(runId, limitToSize);
            public static Tuple<float, float> GetRunTimes(long runId) => DB.GetRunTimes(runId);
            public static List<ComputedSquadResultModel> GetSquadResults(long runId) => DB.GetSquadResults(runId);
            /// <summary>
            /// The start-list editor passes true so that removed teams show, and the writing list
            /// passes false.
            /// </summary>
            public static List<StartListItemModel> GetStartList(long runId, bool includeRemoved = false) => DB.GetStartList(runId, includeRemoved);
            public static List<SquadStartListItemModel> GetSquadStartList(long runId) => DB.GetSquadStartList(runId);
            public static List<SinglesSumResultModel> ComputeSinglesSum(int sumId) => DB.ComputeSinglesSum(sumId);
            public static List<SquadSumResultModel> ComputeSquadSum(int sumId) => DB.ComputeSquadSum(sumId);

            public static void SaveTeam(TeamModel team)
            {
                DB.UpdateTeam(team);
                Publish(new TeamsChangedEvent());
            }

            public static void DestroyTeam(TeamModel team)
            {
                DB.DestroyTeam(team);
                Publish(new TeamsChangedEvent());
            }

            public static void AddTeams(List<TeamModel> teams)
            {
                DB.AddTeams(teams);
                Publish(new TeamsChangedEvent());
            }

            public static void CopyPresenceFromPreviousDay(int toDay)
            {
                DB.CopyPresenceFromPreviousDay(toDay);
                Publish(new TeamsChangedEvent());
            }

            public static void InvertPresence(int day)
            {
                DB.InvertPresence(day);
                Publish(new TeamsChangedEvent());
            }

            public static void SetAllToPresent(int day)
            {
                DB.SetAllToPresent(day);
                Publish(new TeamsChangedEvent());
            }

            /// <summary>
            /// Start numbers are stored with the teams, so this publishes TeamsChangedEvent rather
            /// than a results message.
            /// </summary>
            public static void GenerateStartNumbers(bool useCategories, int minimumSpacing)
            {
                DB.GenerateStartNumbers(useCategories, minimumSpacing);
                Publish(new TeamsChangedEvent());
            }

            public static void RemoveFromSubsequentRuns(TeamModel team)
            {
                DB.RemoveFromSubsequentRuns(team);
                Publish(new TeamsChangedEvent());
            }

            /// <summary>Squad membership is stored on the teams, so the teams change.</summary>
            public static void SaveSquad(SquadModel squad)
            {
                // Squad membership is kept on the teams, so this publishes TeamsChangedEvent, not
                // a message of its own.
                DB.UpdateSquad(squad);
                Publish(new TeamsChangedEvent());
            }

            public static void DestroySquad(SquadModel squad)
            {
                DB.DestroySquad(squad);
                Publish(new TeamsChangedEvent());
            }

            public static void SaveRun(RunModel run)
            {
                DB.UpdateRun(run);
                Publish(new RunsChangedEvent());
            }

            public static void SaveRuns(List<RunModel> runs)
            {
                DB.UpdateRuns(runs);
                Publish(new RunsChangedEvent());
            }

            public static void GenerateRuns(RunModel run)
            {
                DB.GenerateRuns(run);
                Publish(new RunsChangedEvent());
            }

            /// <summary>False (and nothing published) when the run has results.</summary>
            public static bool DestroyRun(RunModel run)
            {
                // The Id is read before the delete, so RunDestroyedEvent carries the run's Id
                // whatever DB.DestroyRun does to the model.
                var id = run.Id;
                if (!DB.DestroyRun(run)) return false;
                // RunDestroyedEvent is published before RunsChangedEvent, and only after
                // DB.DestroyRun has reported success.
                Publish(new RunDestroyedEvent(id));
                Publish(new RunsChangedEvent());
                return true;
            }

            /// <summary>The token pairs a networked answer with its request; locally it is not needed.</summary>
            public static void SaveResult(ResultModel result, int token)
            {
                DB.UpdateResult(result);
                // The message carries the run of the saved result, so listeners can tell which run
                // changed.
                Publish(new ResultsChangedEvent(result.RunId));
            }

            public static void CopyStartList(long fromId, long toId)
            {
                DB.CopyStartList(fromId, toId);
                // Only the target run's start order changes, so the message names toId and not
                // fromId.
                Publish(new ResultsChangedEvent(toId));
            }

            public static void RegenerateStartList(long runId, bool randomize = false)
            {
                DB.RegenerateStartList(runId, randomize);
                Publish(new ResultsChangedEvent(runId));
            }

            public static void SaveSum(SumModel sum)
            {
                DB.UpdateSum(sum);
                Publish(new SumsChangedEvent());
            }

            public static void DestroySum(SumModel sum)
            {
                DB.DestroySum(sum);
                Publish(new SumsChangedEvent());
            }
        }
    }
}
