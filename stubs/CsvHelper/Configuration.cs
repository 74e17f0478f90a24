// Stand-in for CsvHelper's configuration types before 2.0, written from Agility's callers
// (TeamModel, RunModel, ByRowResultExportModel).
using System;

namespace CsvHelper.Configuration
{
    /// <summary>How a property maps to a CSV column when records are read.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CsvFieldAttribute : Attribute
    {
        /// <summary>The header name of the column; the property name when not set.</summary>
        public string Name { get; set; }

        /// <summary>The property is not read from the file.</summary>
        public bool Ignore { get; set; }

        /// <summary>The value given when the file has no such column.</summary>
        public object Default { get; set; }
    }

    public class CsvConfiguration
    {
        public char Delimiter { get; set; } = ',';
    }
}
