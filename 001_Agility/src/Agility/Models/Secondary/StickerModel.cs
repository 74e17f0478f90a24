/*
 * Builds a CSV file with one row per team holding its individual and squad placings.
 * GetStickerData fetches teams, runs and sums through the shared Client and creates one model per
 * team. For each run or sum it finds the matching teams with StickerFinder and writes a formatted
 * rank into the agility, jumping or total field. WriteCsv sorts the rows by size, country and
 * start number, writes them to the file and reports a write failure as false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Agility.Models.Computed;
using Agility.Models.Interfaces;
using static Agility.Network.Services;
using Agility.Utility;
using Agility.Utility.Enums;

namespace Agility.Models.Secondary
{
    class StickerModel
    {
        public string Jumping { get; set; }

        public string Agility { get; set; }

        public string Total { get; set; }

        public string SquadJumping { get; set; }

        public string SquadAgility { get; set; }

        public string SquadTotal { get; set; }

        public TeamModel Team { get; set; }

        /// <summary>
        /// Every placing starts as "-", so a team that has no result in a run or sum keeps "-" in
        /// the CSV.
        /// </summary>
        public StickerModel(TeamModel team)
        {
            Team = team;
            Jumping = "-";
            Agility = "-";
            Total = "-";
            SquadJumping = "-";
            SquadAgility = "-";
            SquadTotal = "-";
        }

        /// <summary>
        /// Quotes each value and joins the values with commas, in the same column order as the
        /// header in WriteCsv.
        /// </summary>
        private string GetPropsForCsv()
        {
            return string.Join(",", new List<string>
            {
                Team.Size.ToString(),
                Team.Country,
                Team.SquadId.ToString(),
                Team.StartNum.ToString(),
                Team.HandlerFullName,
                Team.DogName,
                Agility,
                Jumping,
                Total,
                SquadAgility,
                SquadJumping,
                SquadTotal
            }.Select(s => $"\"{s}\""));
        }

        public static bool WriteCsv(string filename)
        {
            var teamData = GetStickerData()
                .OrderBy(s => s.Team.Size)
                .ThenBy(s => s.Team.Country)
                .ThenBy(s => s.Team.StartNum)
                .ToList();

            // The header has no newline of its own; each row appends one first, so no blank line
            // follows the header.
            var sb = new StringBuilder("size,country,squadid,sn,handler,dog,agi,jum,total,sagi,sjum,stotal");
            foreach (var team in teamData)
            {
                sb.AppendLine();
                sb.Append(team.GetPropsForCsv());
            }

            try
            {
                // Only opening and writing the file sit inside the try, so errors while fetching
                // data still propagate to the caller.
                using var file = new StreamWriter(filename);
                file.WriteLine(sb);
                file.Close();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs are processed before sums, and results from a later run overwrite a placing set by
        /// an earlier run with the same style.
        /// </summary>
        private static List<StickerModel> GetStickerData()
        {
            var stickerData = Client.GetTeams().Select(s => new StickerModel(s)).ToList();
            foreach (var run in Client.GetRuns())
            {
                // Squad runs fill the squad columns and individual runs fill the single columns;
                // the run style then picks agility or jumping.
                if(run.Squads)
                    SetStickerRank(
                        results: Client.GetSquadResults((int)run.Id),
                        allTeams: stickerData, 
                        style: run.Style, 
                        agiSetter: (s, r) => s.SquadAgility = r, 
                        jumpSetter: (s, r) => s.SquadJumping = r);
                else
                    SetStickerRank(
                        results: Client.GetResults((int)run.Id),
                        allTeams: stickerData,
                        style: run.Style,
                        agiSetter: (s, r) => s.Agility = r,
                        jumpSetter: (s, r) => s.Jumping = r);
            }
            // Sums are computed on request, and their ranks fill only the total columns.
            foreach (var sum in Client.GetSums())
            {
                if(sum.Squads)
                    SetStickerTotalRank(
                        results: Client.ComputeSquadSum((int)sum.Id),
                        allTeams: stickerData,
                        totalSetter: (s, r) => s.SquadTotal = r);
                else
                    SetStickerTotalRank(
                        results: Client.ComputeSinglesSum((int)sum.Id),
                        allTeams: stickerData,
                        totalSetter: (s, r) => s.Total = r);
            }
            return stickerData;
        }

        /// <summary>
        /// Single results match one team by id, while squad results match every team whose SquadId
        /// equals the squad's id.
        /// </summary>
        private static Func<StickerModel, bool> StickerFinder(GenericComputedResultModel r)
        {
            if (r is ComputedResultModel model) return t => t.Team.Id == model.Id;
            if (r is ComputedSquadResultModel squadModel) return t => t.Team.SquadId == squadModel.Squad.Id;
            if (r is SinglesSumResultModel sumModel) return t => t.Team.Id == sumModel.Team.Id;
            if (r is SquadSumResultModel squadSumModel) return t => t.Team.SquadId == squadSumModel.Squad.Id;
            // Any other result type is rejected with an exception.
            throw new InvalidCastException();
        }

        private static void SetStickerRank<T, TR>(List<T> results, List<TR> allTeams, RunStyle style, Action<TR, string> agiSetter, Action<TR, string> jumpSetter) 
            where T : GenericComputedResultModel
            where TR : StickerModel
        {
            foreach (var result in results)
            {
                var finder = StickerFinder(result);
                // The rank string is computed once per result and shared by all matching teams.
                var rankString = FormatRank(result, results);

                foreach (var team in allTeams.FindAll(t => finder(t)))
                {
                    // Styles other than A and J leave the team's placings unchanged.
                    switch (style)
                    {
                        case RunStyle.A:
                            agiSetter(team, rankString);
                            break;
                        case RunStyle.J:
                            jumpSetter(team, rankString);
                            break;
                    }
                }
            }
        }

        private static void SetStickerTotalRank<T, TR>(List<T> results, List<TR> allTeams, Action<TR, string> totalSetter)
            where T : GenericComputedResultModel
            where TR : StickerModel
        {
            foreach (var result in results)
            {
                var finder = StickerFinder(result);
                
                foreach (var team in allTeams.FindAll(t => finder(t)))
                {
                    // The rank is reformatted for each matching team, because the total columns
                    // use no precomputed string.
                    totalSetter(team, FormatRank(result, results));
                }
            }
        }

        /// <summary>
        /// A disqualified result prints "DIS". Otherwise it prints the ordinal rank, or the
        /// ordinals of Rank and RankTo joined by a hyphen when tied, followed by "of" and the count
        /// of all results, disqualified ones included.
        /// </summary>
        private static string FormatRank(GenericComputedResultModel result,
            IEnumerable<GenericComputedResultModel> results)
        {
            if (result.Disq) return "DIS";
            return $"{(result.RankData.SameRankCount == 1 ? result.Rank.AsOrdinal() : result.Rank.AsOrdinal() + "-" + result.RankData.RankTo.AsOrdinal())} of {results.Count()}";
        }
    }
}
