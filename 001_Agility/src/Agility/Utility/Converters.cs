/*
 * Provides two TypeConverters that parse text. ExtendedBoolStringConverter reads yes and no style
 * words into booleans and writes booleans back as "1" or "0". LongFloatConverter parses decimal
 * text in the invariant culture into a rounded long and writes a long back as plain digits.
 * Non-string input and other target types are passed to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Agility.Utility
{
    namespace Converters
    {
        public class ExtendedBoolStringConverter : TypeConverter
        {
            /// <summary>
            /// Input is trimmed and lowercased before matching, so " YES " matches; unrecognized
            /// words fall through to the base converter.
            /// </summary>
            static string[] _trueValues = {"yes", "ano", "1"};
            static string[] _falseValues = {"no", "ne", "0"};

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                if (sourceType == typeof(string))
                {
                    return true;
                }
                return base.CanConvertFrom(context, sourceType);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                if (value is string s)
                {
                    var str = s.Trim().ToLower();
                    if (_trueValues.Contains(str)) return true;
                    if (_falseValues.Contains(str)) return false;
                }
                return base.ConvertFrom(context, culture, value);
            }

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType == typeof(string))
                {
                    // Convert.ToInt64 turns true into 1 and false into 0.
                    return Convert.ToInt64(value).ToString();
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }

        public class LongFloatConverter : TypeConverter
        {
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                if (sourceType == typeof(string))
                {
                    return true;
                }
                return base.CanConvertFrom(context, sourceType);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                if (value is string)
                {
                    long returnValue = 0;
                    // Empty text yields 0 instead of a parse error, but whitespace-only text still
                    // reaches float.Parse.
                    if ((string) value != "")
                    {
                        // Parses with a dot decimal separator, then Convert.ToInt64 rounds halves
                        // to even: "2.5" gives 2, "3.5" gives 4 and "12.7" gives 13.
                        returnValue = Convert.ToInt64(float.Parse((string) value, CultureInfo.InvariantCulture));
                    }
                    return returnValue;
                }
                return base.ConvertFrom(context, culture, value);
            }

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType == typeof (string))
                {
                    // The value must be a boxed long; any other type throws InvalidCastException.
                    return ((long) value).ToString();
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
    }
}
