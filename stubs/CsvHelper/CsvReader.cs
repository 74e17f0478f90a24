// Stand-in for CsvHelper's CsvReader before 2.0, written from Agility's callers (TeamsViewModel,
// TeamModel): reads comma-separated records under a header row into objects, by the [CsvField]
// names and the properties' type converters ([TypeConverter] included).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using CsvHelper.Configuration;

namespace CsvHelper
{
    public class CsvReader
    {
        private readonly TextReader _reader;
        private readonly char _delimiter = ',';
        private int _row;

        public CsvReader(TextReader reader)
        {
            _reader = reader;
        }

        /// <summary>
        /// The first row names the columns. Each public settable property not marked
        /// [CsvField(Ignore = true)] is read from the column of its CsvField name (or its own
        /// name); a column the file lacks gives the CsvField Default, or an error without one.
        /// Records are read as the sequence is enumerated.
        /// </summary>
        public IEnumerable<T> GetRecords<T>() where T : new()
        {
            var header = ReadRecord();
            if (header == null) yield break;

            var properties = TypeDescriptor.GetProperties(typeof(T));
            var fields = new List<(PropertyDescriptor property, int index, object fallback)>();
            foreach (var info in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (info.GetSetMethod() == null || info.GetIndexParameters().Length > 0) continue;
                var attribute = info.GetCustomAttribute<CsvFieldAttribute>(true);
                if (attribute != null && attribute.Ignore) continue;

                var name = attribute?.Name ?? info.Name;
                var index = Array.FindIndex(header, h => string.Equals(h.Trim(), name, StringComparison.OrdinalIgnoreCase));
                if (index < 0 && attribute?.Default == null)
                {
                    throw new CsvReaderException($"Field '{name}' does not exist in the CSV header.");
                }
                fields.Add((properties[info.Name], index, attribute?.Default));
            }

            string[] record;
            while ((record = ReadRecord()) != null)
            {
                if (record.Length != header.Length)
                {
                    throw new CsvReaderException($"Row {_row} has {record.Length} fields, the header has {header.Length}.");
                }

                var item = new T();
                foreach (var (property, index, fallback) in fields)
                {
                    if (index < 0)
                    {
                        property.SetValue(item, fallback);
                        continue;
                    }
                    try
                    {
                        property.SetValue(item, property.Converter.ConvertFromString(record[index]));
                    }
                    catch (Exception e)
                    {
                        throw new CsvReaderException(
                            $"Row {_row}, field '{header[index]}': the text '{record[index]}' can't be read as {property.PropertyType.Name}. {e.Message}", e);
                    }
                }
                yield return item;
            }
        }

        /// <summary>
        /// The fields of the next record, or null at the end. Blank lines are skipped. A quoted
        /// field may hold delimiters, line breaks and doubled quotes.
        /// </summary>
        private string[] ReadRecord()
        {
            int c;
            // Skips blank lines before the record.
            while ((c = _reader.Peek()) == '\r' || c == '\n') _reader.Read();
            if (c < 0) return null;
            _row++;

            var fields = new List<string>();
            var field = new StringBuilder();
            while (true)
            {
                c = _reader.Read();
                if (c == '"' && field.Length == 0)
                {
                    ReadQuoted(field);
                    c = _reader.Read();
                    if (c >= 0 && c != _delimiter && c != '\r' && c != '\n')
                    {
                        throw new CsvReaderException($"Row {_row}: text after a closing quote.");
                    }
                }

                if (c == _delimiter)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                    continue;
                }
                if (c < 0 || c == '\r' || c == '\n')
                {
                    if (c == '\r' && _reader.Peek() == '\n') _reader.Read();
                    fields.Add(field.ToString());
                    return fields.ToArray();
                }
                field.Append((char)c);
            }
        }

        private void ReadQuoted(StringBuilder field)
        {
            while (true)
            {
                var c = _reader.Read();
                if (c < 0) throw new CsvReaderException($"Row {_row}: a quoted field is not closed.");
                if (c == '"')
                {
                    if (_reader.Peek() != '"') return;
                    _reader.Read();
                }
                field.Append((char)c);
            }
        }
    }
}
