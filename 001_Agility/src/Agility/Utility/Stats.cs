/*
 * Builds localized one-line summaries of results and runs. Each fills a format string that is read
 * from the resources in the requested culture.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Agility.Models;
using Agility.Models.Computed;

namespace Agility.Utility
{
    public static class Stats
    {
        public static string GetResultStats(List<ComputedResultModel> results, CultureInfo culture)
        {
            var acceptedResults = results.Where(r => !r.Disq).ToList();
            // A result is clean when its total penalty is within float.Epsilon of zero, which in
            // effect means exactly zero; disqualified results were already removed.
            var noPenalty = acceptedResults.Count(r => System.Math.Abs(r.TotalPenalty - 0) < float.Epsilon);

            var sb = new StringBuilder();
            var resultStatsFormat = Properties.Resources.ResourceManager.GetString("ResultStatsFormat", culture);
            // Format arguments: {0} is all results, {1} the disqualified ones, {2} the clean ones.
            sb.AppendFormat(resultStatsFormat, results.Count, results.Count(r => r.Disq), noPenalty);

            // The speed range is added only when a result was not disqualified, since Max and Min
            // throw on an empty sequence.
            if (acceptedResults.Count > 0)
            {
                var minMaxSpeedFormat = Properties.Resources.ResourceManager.GetString("MinMaxSpeedFormat", culture);

                sb.Append(" --- ");
                sb.AppendFormat(minMaxSpeedFormat, acceptedResults.Max(r => r.Speed), acceptedResults.Min(r => r.Speed));
            }

            return sb.ToString();
        }

        public static string GetRunInfo(RunModel run, float minTime, float maxTime, CultureInfo culture)
        {
            // A null run gives an empty string rather than a partly filled format.
            if (run == null)
            {
                return "";
            }

            var runInfoFormat = Properties.Resources.ResourceManager.GetString("RunInfoFormat", culture);
            return string.Format(runInfoFormat,
                minTime,
                maxTime,
                run.Judge,
                run.Length,
                run.Hurdles);
        }
    }
}
