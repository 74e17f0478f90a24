/*
 * Gathers per-day competition statistics for printing. Reload fills every list from Client: day
 * stats, formatted dates, sorted judge names, and present-team counts for Czech non-members, Czech
 * club members and foreign handlers. The per-day lists follow the order of Client.Days.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agility.Models.Computed;
using static Agility.Network.Services;
using Agility.Properties;
using Agility.Utility;

namespace Agility.Models.Template
{
    public class StatisticsTemplateViewModel : BaseTemplateViewModel
    {
        public List<DayStatModel> Statistics { private set; get; }
        public List<string> FormattedDates { private set; get; }
        public List<List<string>> JudgeLists { private set; get; }

        public List<int> PresentNonClubMembersCounts { private set; get; }
        public List<int> PresentClubMembersCounts { private set; get; }
        public List<int> PresentForeignHandlerCounts { private set; get; }

        public override void Reload()
        {
            var dateFrom = Client.GetParams().DateFrom;

            Statistics = Client.GetDayStats();
            FormattedDates = Client.Days.Select(d => DayNumberToFormattedDate(d, dateFrom)).ToList();
            // A single day prints its date alone; several days print "first - last".
            Date = FormattedDates.Count == 1 ? FormattedDates[0] : (FormattedDates[0] + " - " + FormattedDates.Last());
            JudgeLists = GetDailyJudgeLists();

            // Number of present agilityists/dogs
            var teams = Client.GetTeams();
            // IsCzech ignores case, and these filters are lazy, so each per-day count runs them
            // again.
            var czechTeams = teams.Where(t => t.IsCzech);
            var foreignTeams = teams.Where(t => !t.IsCzech);
            PresentNonClubMembersCounts = GetPresentTeamCountPerDay(czechTeams.Where(t => !t.ClubMember));
            PresentClubMembersCounts = GetPresentTeamCountPerDay(czechTeams.Where(t => t.ClubMember));
            // Foreign teams are counted once, not split by club membership.
            PresentForeignHandlerCounts = GetPresentTeamCountPerDay(foreignTeams);
        }

        private List<int> GetPresentTeamCountPerDay(IEnumerable<TeamModel> teams) {
            return Client.Days.Select(d => teams.Count(t => t.IsPresent(d))).ToList();
        }

        private List<List<string>> GetDailyJudgeLists()
        {
            var runs = Client.GetRuns();

            // For each day, judge names are trimmed, with null treated as empty. Duplicates are
            // removed after trimming, so "A " and "A" merge. Empty names are dropped, and the rest
            // are sorted with the default string comparer.
            return Client.Days
                .Select(d => runs.Where(r => r.Day == d)                  // Runs on given day
                    .Select(r => (r.Judge ?? "").Trim()).Distinct()            // Judge names
                    .Where(j => !string.IsNullOrEmpty(j))                      // Skip runs with no judges
                    .OrderBy(j => j)                                           // Alphabetically
                    .ToList())
                .ToList();
        }

        /// <summary>
        /// Day 1 gives startDate itself and day 3 the date two days later, in the print culture's
        /// short date pattern.
        /// </summary>
        private string DayNumberToFormattedDate(int day, DateTime startDate)
        {
            return startDate.AddDays(day - 1).ToString(Culture.DateTimeFormat.ShortDatePattern);
        }
    }
}
