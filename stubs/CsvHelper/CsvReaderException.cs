// Stand-in for CsvHelper's CsvReaderException before 2.0, written from Agility's callers
// (TeamsViewModel): raised for input that can't be read into records.
using System;

namespace CsvHelper
{
    public class CsvReaderException : Exception
    {
        public CsvReaderException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
