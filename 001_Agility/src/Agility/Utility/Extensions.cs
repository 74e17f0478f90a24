using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Agility.Utility
{
    public static class Extensions
    {
        public static string AsOrdinal(this int i)
        {
            var lastDigit = i % 10;
            // Tens digit, used to catch 11, 12 and 13, which take "th". Example: 112 gives 1 here,
            // so "112th".
            var nextToLast = (int) Math.Floor((decimal) i/10) % 10;
            
            var suffixes = new Dictionary<int, string> { {1, "st"}, {2, "nd"}, {3, "rd"} };
            string suffix;

            if (nextToLast == 1)
            {
                suffix = "th";
            }
            else
            {
                // Only a last digit of 1, 2 or 3 gets a special suffix; 0 and 4 to 9 get "th".
                // Example: 23 gives "23rd".
                suffix = suffixes.ContainsKey(lastDigit) ? suffixes[lastDigit] : "th";
            }
            
            return i + suffix;
        }

        /// <summary>
        /// Gets a value by key, or a default value if no such key is present in the dictionary.
        /// </summary>
        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
        {
            TValue result;
            return dictionary.TryGetValue(key, out result) ? result : defaultValue;
        }
        
        /// <summary>
        /// Gets a value by key, or a default value if no such key is present in the dictionary.
        /// </summary>
        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TValue> defaultValueProvider)
        {
            TValue result;
            return dictionary.TryGetValue(key, out result) ? result : defaultValueProvider();
        }

        public static string GetPropertyName<T>(this Expression<Func<T>> propertyExpression)
        {
            // Throws if the lambda body is not a plain member access, such as a method call.
            return ((MemberExpression)propertyExpression.Body).Member.Name;
        }

        /// <summary>
        /// Orders by the type's own CompareTo; the sort is stable, so equal items keep their input
        /// order.
        /// </summary>
        public static IEnumerable<T> Sorted<T>(this IEnumerable<T> e) where T : IComparable<T>
        {
            return e.OrderBy(o => o, new ComparableComparer<T>());
        }

        private class ComparableComparer<T> : Comparer<T> where T : IComparable<T>
        {
            public override int Compare(T x, T y)
            {
                return x.CompareTo(y);
            }
        }
}
}
