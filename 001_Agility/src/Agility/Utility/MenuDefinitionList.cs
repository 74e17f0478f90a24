/*
 * Merges two menu trees by header, recursively: entries sharing a header become one that keeps the
 * first entry's command and merges all their child lists the same way.
 */
using System.Collections.Generic;
using System.Linq;

namespace Agility.Utility
{
    internal static class MenuDefinitionList
    {
        public static List<MenuDefinition> Merge(this List<MenuDefinition> source, IEnumerable<MenuDefinition> target)
        {
            // Example: [File{Open}] merged with [File{Save}, Help] gives [File{Open, Save}, Help].
            return source.Concat(target)
                .GroupBy(e => e.Header) 
                .Select(e => new MenuDefinition(e.First().Header)
                {
                    Command = e.First().Command,
                    Contents = e.Aggregate(new List<MenuDefinition>(), (a, md) => a.Merge(md.Contents))
                })
                .ToList();
        }
    }
}
