// Stand-in for CsvHelper's CsvWriter before 2.0, written from Agility's callers
// (ByRowResultExportModel): writes fields one by one, quoting those that need it.
using System;
using System.IO;
using CsvHelper.Configuration;

namespace CsvHelper
{
    public class CsvWriter : IDisposable
    {
        private readonly TextWriter _writer;
        private readonly CsvConfiguration _configuration;
        private bool _recordStarted;

        public CsvWriter(TextWriter writer, CsvConfiguration configuration)
        {
            _writer = writer;
            _configuration = configuration;
        }

        /// <summary>
        /// A field holding the delimiter, a quote or a line break is put in quotes, with each
        /// quote doubled.
        /// </summary>
        public void WriteField(string field)
        {
            field = field ?? "";
            if (field.IndexOfAny(new[] { _configuration.Delimiter, '"', '\r', '\n' }) >= 0)
            {
                field = "\"" + field.Replace("\"", "\"\"") + "\"";
            }
            if (_recordStarted) _writer.Write(_configuration.Delimiter);
            _writer.Write(field);
            _recordStarted = true;
        }

        /// <summary>Ends the current record with a line break.</summary>
        public void NextRecord()
        {
            _writer.WriteLine();
            _recordStarted = false;
        }

        /// <summary>Flushes; the TextWriter stays with its owner.</summary>
        public void Dispose()
        {
            _writer.Flush();
        }
    }
}
