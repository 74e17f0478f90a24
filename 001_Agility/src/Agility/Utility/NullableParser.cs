/*
 * Parses strings into nullable numbers through one generic helper that takes each type's TryParse
 * as a delegate. Both null input and unparsable text give null.
 */
using System.Globalization;

namespace Agility.Utility
{
    internal static class NullableParser
    {
        public delegate bool TryDelegate<T>(string s, out T result);

        /// <summary>
        /// Null input counts as success with a null result; on failure result holds whatever the
        /// delegate wrote, e.g. 0.
        /// </summary>
        private static bool TryParse<T>(string s, out T? result, TryDelegate<T> tryDelegate) where T : struct
        {
            if (s == null)
            {
                result = null;
                return true;
            }

            T primitive;
            var returnValue = tryDelegate(s, out primitive);
            result = primitive;
            return returnValue;
        }

        private static T? Parse<T>(string s, TryDelegate<T> tryDelegate) where T : struct
        {
            if (s == null)
            {
                return null;
            }

            T primitive;
            var success = tryDelegate(s, out primitive);

            return success ? primitive : (T?) null;
        }

        public static float? ParseFloat(string s)
        {
            // Commas become dots, so "3,5" and "3.5" both give 3.5 under the invariant culture.
            // Only a decimal point is allowed, so signs, spaces or a thousands separator make it
            // return null.
            return Parse<float>(s?.Replace(",", "."), FloatWrapper);
        }

        public static int? ParseInt(string s)
        {
            // Uses the default integer styles in the current culture.
            return Parse<int>(s, int.TryParse);
        }

        public static long? ParseLong(string s)
        {
            return Parse<long>(s, long.TryParse);
        }

        private static bool FloatWrapper(string s, out float result)
        {
            return float.TryParse(s, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out result);
        }
    }
}
