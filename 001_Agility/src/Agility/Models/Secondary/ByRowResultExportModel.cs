/*
 * Exports every result of every run as one semicolon-separated row, taking the runs and results
 * from Client. WriteCsv writes a fixed header, then one record per result built by GetCsvLine,
 * with the run's result count as total_teams. It reports success as a bool rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Agility.Models.Computed;
using static Agility.Network.Services;
using Agility.Utility.Enums;
using CsvHelper;
using CsvHelper.Configuration;

namespace Agility.Models.Secondary
{
    static class ByRowResultExportModel
    {
        /// <summary>
        /// Fields follow the header order. A disqualified team shows "DIS" for both rank and
        /// penalty; otherwise the penalty is rounded to two decimals.
        /// </summary>
        static IEnumerable<string> GetCsvLine(ComputedResultModel result, RunModel run, int totalTeams) {
            return new List<string> {
                    result.Team.StartNum.ToString(),
                    result.Team.HandlerName,
                    result.Team.HandlerSurname,
                    result.Team.DogFullName,
                    result.Team.Country,
                    result.Team.Size.ToString(),
                    result.Team.BookNumber,
                    run.Name,
                    run.DisplayCategory,
                    run.Judge,
                    result.Disq ? "DIS" : result.Rank.ToString(),
                    result.Disq ? "DIS" : Math.Round(result.TotalPenalty, 2).ToString(),
                    totalTeams.ToString(),
                    result.Rating,
                    run.Style.ToString()
                };
        }

        public static bool WriteCsv(string filename)
        {
            var header = "start_num;name;surname;dog_name;country;size;book;run_name;category;judge;rank;total_penalty;total_teams;rating;style";

            try {
                using (var file = new FileStream(filename, FileMode.Create))
                using (var sw = new StreamWriter(file, Encoding.UTF8))
                {
                    // The header goes straight to the StreamWriter before CsvWriter wraps it, so
                    // CsvHelper does not quote or split it.
                    sw.WriteLine(header);
                    using (var csv = new CsvWriter(sw, new CsvConfiguration { Delimiter = ';' })) {
                        foreach (var run in Client.GetRuns()) {
                            var results = Client.GetResults(run.Id);
                            // Counts every result of the run, disqualified ones included.
                            int totalTeams = results.Count;

                            foreach (var result in results) {
                                foreach (var field in GetCsvLine(result, run, totalTeams)) {
                                    csv.WriteField(field);
                                }
                                csv.NextRecord();
                            }
                        }
                    }
                }
                return true;
            } catch {
                return false;
            }
        }
    }
}
