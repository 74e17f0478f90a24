/*
 * Assembles a SQL select statement from clause fragments gathered by separate calls, which may
 * come in any order. Each fragment is run through string.Format as it is added. Build always emits
 * select and from, even when they are empty, then join, where, group by and order by only when
 * they have entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Agility.Utility
{
    public class QueryBuilder
    {
        private List<string> _select;
        private List<string> _from;
        private List<string> _join;
        private List<string> _where;
        private List<string> _order;
        private List<string> _group;

        public QueryBuilder()
        {
            _select = new List<string>();
            _from = new List<string>();
            _join = new List<string>();
            _where = new List<string>();
            _order = new List<string>();
            _group = new List<string>();
        }

        public void Select(string s, params object[] args)
        {
            // s is always treated as a format string, so literal braces must be doubled, and "{0}"
            // with no args throws FormatException.
            s = string.Format(s, args);
            _select.Add(s);
        }

        public void Where(string s, params IFormattable[] args)
        {
            // Parentheses keep an OR inside one condition grouped once Build joins conditions with
            // " and ": "a or b" and "c" become "(a or b) and (c)".
            s = string.Format("(" + s + ")", args);
            _where.Add(s);
        }

        public void Join(string s, params object[] args)
        {
            s = string.Format(s, args);
            _join.Add(s);
        }

        public void From(string s, params IFormattable[] args)
        {
            s = string.Format(s, args);
            _from.Add(s);
        }

        public void Order(string s, params IFormattable[] args)
        {
            s = string.Format(s, args);
            _order.Add(s);
        }

        public void Group(string s, params IFormattable[] args)
        {
            s = string.Format(s, args);
            _group.Add(s);
        }

        /// <summary>
        /// Example: Select("a"), From("t"), Where("x = {0}", 1) give "select a from t where (x =
        /// 1)".
        /// </summary>
        public string Build()
        {
            var s = new StringBuilder();

            s.Append("select ");
            s.Append(string.Join(", ", _select));
            s.Append(" from ");
            s.Append(string.Join(", ", _from));

            // Joins are separated only by a space, so each fragment must carry its own keyword,
            // e.g. "left join t on ...".
            if (_join.Count > 0)
            {
                s.Append(" ");
                s.Append(string.Join(" ", _join));
            }

            if (_where.Count > 0)
            {
                s.Append(" where ");
                s.Append(string.Join(" and ", _where));
            }

            if (_group.Count > 0)
            {
                s.Append(" group by ");
                s.Append(string.Join(", ", _group));
            }

            if (_order.Count > 0)
            {
                s.Append(" order by ");
                s.Append(string.Join(", ", _order));
            }

            return s.ToString();
        }
    }
}
