/*
 * Builds the results export as text. Two header lines name the fields of run lines and result
 * lines. Then, for each run and each single size it covers, a "run" line is followed by that
 * size's "res" lines. All text is gathered in a StringBuilder first and written to the file in one
 * go, and WriteCsv returns false only when the write fails.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Agility.Models.Computed;
using static Agility.Network.Services;
using Agility.Utility;
using Agility.Utility.Enums;

namespace Agility.Models.Secondary
{
    static class KacrResultExportModel
    {
        /// <summary>
        /// A disqualified team gets rank 0; the fields follow the second header line.
        /// </summary>
        static string GetCsvLine(ComputedResultModel result)
        {
            return string.Join(";", new List<string> {
                "res",
                (result.Disq ? 0 : result.Rank).ToString(),
                result.Team.HandlerFullName,
                result.Team.DogFullName,
                result.Team.BookNumber,
                result.Result.Mistakes.ToString(),
                result.Result.Refusals.ToString(),
                result.Result.Time.ToString(),
                result.TimePenalty.ToString(),
                result.TotalPenalty.ToString(),
                result.Speed.ToString(),
                result.Rating
            });
        }

        static string GetCsvLine(RunModel run)
        {
            var times = Client.GetRunTimes(run.Id);
            string sep = ";";
            var segments = new List<string> {
                "run",
                run.Length.ToString(),
                run.Judge,
                times.Item1.ToString(), // Standard time
                run.Hurdles.ToString(),
                run.Name,
                run.Size.ToString(),
                run.DisplayCategory,
                times.Item2.ToString() // Max time
            };
            var competitionParams = Client.GetParams();

            // Day 1 prints DateFrom itself and Day 2 prints the following day.
            segments.Add(competitionParams.DateFrom.AddDays(run.Day-1).ToShortDateString());
            segments.Add(run.Style.ToString());
            // Length over standard time, for example 200 / 50 = 4.
            segments.Add((run.Length / times.Item1).ToString()); // Speed (minimum)
            return string.Join(sep, segments);
        }

        public static bool WriteCsv(string filename)
        {
            var output = new StringBuilder();
            output.AppendLine("length;referee;standard_time;hurdle_count;name;size;category;max_time;date;style;speed");
            output.AppendLine("rank;handler;dog;book;mistakes;refusals;time;time_penalty;total_penalty;speed;rating");

            foreach (var run in Client.GetRuns())
            {
                WriteRun(output, run);
            }


            try {
                // Uses the default UTF-8 writer and overwrites the file. The file is closed also
                // when the write fails.
                using var file = new StreamWriter(filename);
                file.WriteLine(output);
                file.Close();
                return true;
            } catch {
                return false;
            }
        }

        static void WriteRun(StringBuilder output, RunModel run)
        {
            // A multi-size run is written once per concrete size, each time with its own run line.
            foreach (var size in SizeConfig.sizeMappings[run.Size])
            {
                WriteRun(output, run, size);
            }
        }

        static void WriteRun(StringBuilder output, RunModel run, Size limitToSize)
        {
            // Rewrites run.Size to the key that maps to exactly this one size, so the run line
            // names the single size; the run object keeps the last size written. First requires
            // such a key to exist.
            run.Size = SizeConfig.sizeMappings.First(kv => kv.Value.Count == 1 && kv.Value[0] == limitToSize).Key;
            var results = Client.GetResults(run.Id, limitToSize);
            // A size with no results produces neither a run line nor result lines.
            if (results.Count == 0)
            {
                return;
            }

            output.AppendLine(GetCsvLine(run));
            foreach (var result in results)
            {
                output.AppendLine(GetCsvLine(result));
            }
        }
    }
}
