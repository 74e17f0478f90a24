// Stand-in for PetaPoco's class-to-table mapping, written from Agility's models: which properties
// are columns, the table name, the primary key, and the conversion of stored values.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace PetaPoco
{
    internal class PocoColumn
    {
        public PropertyInfo Property;
        public bool ResultColumn;
    }

    internal class PocoData
    {
        private static readonly ConcurrentDictionary<Type, PocoData> _cache = new ConcurrentDictionary<Type, PocoData>();
        private static readonly ConcurrentDictionary<(Type, Type), PropertyInfo> _joinProperties = new ConcurrentDictionary<(Type, Type), PropertyInfo>();

        public Type Type { get; private set; }
        public string TableName { get; private set; }
        public string PrimaryKey { get; private set; }
        public PropertyInfo PrimaryKeyProperty { get; private set; }

        /// <summary>Column name to property, case-insensitive.</summary>
        public Dictionary<string, PocoColumn> Columns { get; private set; }

        public static PocoData For(Type type) => _cache.GetOrAdd(type, t => new PocoData(t));

        private PocoData(Type type)
        {
            Type = type;
            TableName = type.GetCustomAttribute<TableNameAttribute>(true)?.Value ?? type.Name;
            PrimaryKey = type.GetCustomAttribute<PrimaryKeyAttribute>(true)?.Value ?? "Id";
            var explicitColumns = type.IsDefined(typeof(ExplicitColumnsAttribute), true);

            Columns = new Dictionary<string, PocoColumn>(StringComparer.OrdinalIgnoreCase);
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // The most derived property of a name wins, so one that hides a base property decides
            // whether that name is a column.
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    if (p.GetIndexParameters().Length > 0 || !seen.Add(p.Name)) continue;
                    if (p.Name.Equals(PrimaryKey, StringComparison.OrdinalIgnoreCase)) PrimaryKeyProperty = p;
                    if (p.GetSetMethod() == null || p.GetGetMethod() == null) continue;
                    if (p.IsDefined(typeof(IgnoreAttribute), true)) continue;
                    var result = p.IsDefined(typeof(ResultColumnAttribute), true);
                    if (explicitColumns && !result) continue;
                    Columns[p.Name] = new PocoColumn { Property = p, ResultColumn = result };
                }
            }
        }

        /// <summary>Columns written by Insert and Update: all but result columns and the key.</summary>
        public IEnumerable<PocoColumn> WritableColumns =>
            Columns.Values.Where(c => !c.ResultColumn && !c.Property.Name.Equals(PrimaryKey, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// The first writable property of <paramref name="target"/> whose type is
        /// <paramref name="valueType"/>, or null.
        /// </summary>
        public static PropertyInfo JoinProperty(Type target, Type valueType) =>
            _joinProperties.GetOrAdd((target, valueType), k => k.Item1
                .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(p => p.PropertyType == k.Item2 && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0));

        /// <summary>Converts a value read from the database to the property type.</summary>
        public static object ConvertValue(object value, Type target)
        {
            var type = Nullable.GetUnderlyingType(target) ?? target;
            if (type.IsInstanceOfType(value)) return value;

            if (type.IsEnum)
            {
                if (value is string name) return Enum.Parse(type, name, true);
                return Enum.ToObject(type, Convert.ChangeType(value, Enum.GetUnderlyingType(type), CultureInfo.InvariantCulture));
            }

            if (type == typeof(bool))
            {
                if (value is string text)
                {
                    return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number)
                        ? number != 0
                        : bool.Parse(text);
                }
                return Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
            }

            if (type == typeof(DateTime) && value is string date)
            {
                return DateTime.Parse(date, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces);
            }

            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>Converts a property or argument value to what the provider stores.</summary>
        public static object ToDbValue(object value)
        {
            if (value == null) return DBNull.Value;
            var type = value.GetType();
            if (type.IsEnum) return Convert.ChangeType(value, Enum.GetUnderlyingType(type), CultureInfo.InvariantCulture);
            return value;
        }
    }
}
