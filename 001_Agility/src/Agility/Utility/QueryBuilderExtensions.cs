/*
 * Adds a where-condition that matches a column against the numeric values of related sizes. The
 * sizes come from SizeConfig's run-size table, read in either direction.
 */
using System;
using System.Collections.Generic;
using Agility.Utility.Enums;
using System.Linq;

namespace Agility.Utility
{
    public static class QueryBuilderExtensions
    {
        public static void AddSizeCondition(this QueryBuilder sql, string fieldName, RunSize size)
        {
            var dogSizes = SizeConfig.sizeMappings[size].Select(p => (int) p);

            sql.Where(BuildSizeCondition(fieldName, dogSizes));
        }

        public static void AddSizeCondition(this QueryBuilder sql, string fieldName, Size size)
        {
            // Reverse lookup: every run size whose list holds the dog size; Size.M matches M, SM,
            // ML, SML, MMedLL and XSSM.
            var runSizes = SizeConfig.sizeMappings
                       .Where(p => p.Value.Contains(size))
                       .Select(p => (int) p.Key);

            sql.Where(BuildSizeCondition(fieldName, runSizes));
        }

        private static string BuildSizeCondition(string fieldName, IEnumerable<int> sizes)
        {
            // Gives "f == 2 OR f == 3" as text; QueryBuilder.Where then puts it in parentheses.
            var conditions = sizes.Select(size => String.Format("{0} == {1}", fieldName, size));

            return string.Join(" OR ", conditions);
        }
    }
}
