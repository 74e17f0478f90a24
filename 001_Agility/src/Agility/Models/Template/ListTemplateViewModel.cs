/*
 * Holds template data for rows of type T over a set of runs. Column titles, date, point flags and
 * the info line are derived from Runs on each read. Reload does nothing, so Data and Runs are set
 * from outside.
 */
using System.Collections.Generic;
using System.Linq;
using Agility.Models.Computed;
using static Agility.Network.Services;
using Agility.Utility;
using Agility.Utility.Enums;

namespace Agility.Models.Template
{
    public class ListTemplateViewModel<T> : BaseTemplateViewModel, IRunDependent
    {
        public List<T> Data { get; set; }
        public List<int> RunIds { get; set; } = new List<int>();
        public List<RunModel> Runs { get; set; } = new List<RunModel>();
        public List<string> FullRunNames = new List<string>();

        public virtual List<string> RunColumnTitles => Runs.Select(r => r.Name + " " + r.Size).ToList();
        private int? RunsLastDay => Runs.Max(r => (int?) r.Day);

        /// <summary>
        /// Gives the date of the latest day among the runs; for example, runs on days 1 and 2 give
        /// DateFrom plus one day. With no runs, Max yields null and the date is empty.
        /// </summary>
        public override string Date =>
            !RunsLastDay.HasValue
                ? ""
                : Client.GetParams().DateFrom.AddDays(RunsLastDay.Value - 1).ToString(Culture.DateTimeFormat.ShortDatePattern);

        /// <summary>
        /// An empty run list counts as point ranked, since All over nothing is true.
        /// </summary>
        public bool PointRanked => Runs?.All(r => r.PointRanked) ?? false;
        public bool IncludeSizeInName => Runs?.Any(r => r.IsMultiSize) ?? false;
        public bool IncludeRunList => FullRunNames.Any();
        /// <summary>
        /// Zip pairs the lists by position and stops at the shorter one.
        /// </summary>
        public IEnumerable<(string Short, string Long)> RunShortAndLongNamePairs => RunColumnTitles.Zip(FullRunNames, (a, b) => (a, b));

        public override string Info => GenerateInfo();

        private string GenerateInfo()
        {
            // Run details are shown only when exactly one run is selected.
            var times = Runs.Count == 1 ? Client.GetRunTimes(Runs[0].Id) : null;
            return times == null ? "" : Stats.GetRunInfo(Runs[0], times.Item1, times.Item2, Culture);
        }

        public override void Reload()
        {}
    }
}
