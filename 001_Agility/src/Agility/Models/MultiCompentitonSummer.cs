/*
 * Builds sum reports that combine runs from several competition files. Each chosen file is opened
 * through its own Database, and its runs marked for inclusion are read, excluding squad runs,
 * along with their results that carry a book number. The runs of all files are then grouped by
 * variant, size, category, squads and point ranking. Each group of two or more runs gets a singles
 * sum keyed by book number, rendered through the Razor template into HTML and saved as HTML and A4
 * landscape PDF. All group reports are then merged into one PDF named after the title.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Agility.Models.Computed;
using Agility.Models.Template;
using Agility.Network;
using Agility.Utility.Enums;
using PdfSharp.Pdf;
using RazorEngine;
using RazorEngine.Templating;
using TheArtOfDev.HtmlRenderer.Core;
using TheArtOfDev.HtmlRenderer.PdfSharp;

namespace Agility.Models
{
    public static class MultiCompentitonSummer
    {
        private class RunResult
        {
            public CompetitionToSum Competition { get; set; }
            public RunModel Run { get; set; }
            public List<ComputedResultModel> Results;
        }

        public class CompetitionToSum
        {
            public string DisplayName { get; set; }
            public DateTime Date { get; set; }
            public string DisplayDate { get { return Date.ToShortDateString(); } }
            public string Filename { get; set; }
            /// <summary>
            /// True when the file name equals, as an exact string, the file of the competition
            /// currently open through Database.Instance.
            /// </summary>
            public bool ThisCompetition { get; set; }
        }

        /// <summary>
        /// Opens a separate Database only to read the parameters and closes it again; Date is the
        /// competition's DateFrom.
        /// </summary>
        public static CompetitionToSum RetrieveInfo(string fileName)
        {
            var db = new Database();
            db.Init(fileName);
            var p = db.GetParams();
            db.Close();
            return new CompetitionToSum
            {
                DisplayName = p.CompetitionName,
                Date = p.DateFrom,
                Filename = fileName,
                ThisCompetition = fileName == Database.Instance.Filename
            };
        }

        public static void ExportSums(string title, List<CompetitionToSum> competitions, string outputDir)
        {
            var allRuns = competitions.SelectMany(GetCompetitionResult);
            var sumReports = new List<string>();
            // Only groups with two or more runs are summed; a combination that appears in just one
            // competition gets no report.
            foreach (var runGroup in allRuns.GroupRuns().Where(r => r.Count > 1))
            {
                var runInfoGroup = runGroup
                    .Select(r => r.Run)
                    .ToList();
                var resultsGroup = runGroup
                    .Select(r => r.Results)
                    .ToList();
                // Runs and result lists are passed in the same order, and results are matched
                // across runs by team book number.
                var sum = Database.ComputeSinglesSum(
                    runInfoGroup,
                    resultsGroup,
                    r => r.Team.BookNumber);
                if (sum.Count == 0)
                {
                    continue;
                }

                var first = runGroup.First();
                // The base name is the style and size descriptions, plus the category only for the
                // Separate variant; it names both the HTML and the PDF file.
                var fileNameBase = $"{first.Run.Style.Description()} {first.Run.Size.Description()}" +
                    ( first.Run.Variant == RunVariant.Separate
                        ? $" {first.Run.Category.ToString()}"
                        : "");
                var report = GetSumHTML(title, fileNameBase, runGroup, sum);
                sumReports.Add(report);

                ExportSumReport(report, outputDir, fileNameBase);
            }

            if (sumReports.Count > 0)
            {
                ExportAggregateSumReport(title, outputDir, sumReports);
            }
        }

        private static void ExportAggregateSumReport(string title, string outputDir, List<string> sumReports)
        {
            var filename = System.IO.Path.Combine(outputDir, $"{title}.pdf");
            var pdf = new PdfSharp.Pdf.PdfDocument();
            foreach (var report in sumReports)
            {
                var doc = GetPdfDocumentFromHtml(report);
                using (var ms = new System.IO.MemoryStream())
                {
                    doc.Save(ms);
                    // The rendered document is saved to memory and reopened in Import mode,
                    // because PdfSharp only copies pages from an imported document; pages keep the
                    // group order.
                    foreach (var page in PdfSharp.Pdf.IO.PdfReader.Open(ms, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import).Pages)
                    {
                        pdf.AddPage(page);
                    }
                }
            }
            pdf.Save(filename);
        }

        private static void ExportSumReport(string html, string outputDir, string fileNameBase)
        {
            var filename = System.IO.Path.Combine(outputDir, $"{fileNameBase}.html");
            System.IO.File.WriteAllText(filename, html);

            filename = System.IO.Path.Combine(outputDir, $"{fileNameBase}.pdf");
            var doc = GetPdfDocumentFromHtml(html);
            doc.Save(filename);
        }

        private static PdfDocument GetPdfDocumentFromHtml(string html)
        {
            return PdfGenerator.GeneratePdf(html, new PdfGenerateConfig()
            {
                PageSize = PdfSharp.PageSize.A4,
                PageOrientation = PdfSharp.PageOrientation.Landscape
            });
        }

        private static string GetSumHTML(string title, string subtitle, List<RunResult> runResults, List<SinglesSumResultModel> sum)
        {
            var templateVM = new MultiCompetitionSumTemplateViewModel
            {
                OverrideTitle = title,
                Subtitle = subtitle,
                Data = sum,
                Runs = runResults.Select(r => r.Run).ToList(),
                RunColumnTitlesGetter = () => runResults.Select((_, i) => RomanNumerals.Convert.ToRomanNumerals(i + 1)).ToList(),
                CompetitionName = ""
            };
            // Each column gets the competition name, the run's own date (start date plus Day minus
            // one, so day 2 is the next day) in the template culture's short date pattern, and the
            // run name.
            templateVM.FullRunNames = runResults.Select(r => $"{r.Competition.DisplayName} (" +
                $"{r.Competition.Date.AddDays(r.Run.Day - 1).ToString(templateVM.Culture.DateTimeFormat.ShortDatePattern)}) - {r.Run.Name}").ToList();

            return Engine.Razor.Run("sums_template", null, templateVM);
        }

        private static IEnumerable<List<RunResult>> GroupRuns(this IEnumerable<RunResult> runs)
        {
            // LINQ ordering is stable, so groups that differ only in squads or point ranking stay
            // in the order they were first seen.
            return runs.GroupBy(r => (r.Run.Variant, r.Run.Size, r.Run.Category, r.Run.Squads, r.Run.PointRanked))
                .OrderBy(g => g.Key.Variant)
                .ThenBy(g => g.Key.Size)
                .ThenBy(g => g.Key.Category)
                .Select(g => g.ToList());
        }

        private static List<RunResult> GetCompetitionResult(CompetitionToSum competition)
        {
            var db = new Database();
            try
            {
                db.Init(competition.Filename);

                var runs = db.GetRuns();
                // ToList runs the lazy query, including every GetResults call, before the finally
                // block closes the database.
                return runs
                    .Where(run => !run.Squads && run.IncludeInMultiCompetitionSums)
                    .Select(run => new RunResult
                    {
                        Competition = competition,
                        Run = run,
                        Results = db.GetResults(run.Id)
                            .Where(r => r.Team.BookNumber.Length > 0)
                            .ToList()
                    })
                    .ToList();
            }
            finally
            {
                db.Close();
            }
        }
    }
}
