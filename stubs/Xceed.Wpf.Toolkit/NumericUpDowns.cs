// Stand-in for Xceed.Wpf.Toolkit's DecimalUpDown and DoubleUpDown: up-down boxes for a nullable
// number, typed in the current culture, stepping by 1 (from 0 when empty).
using System.Globalization;
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit
{
    public class DecimalUpDown : UpDownBase<decimal?>
    {
        protected override bool TryParse(string text, out decimal? value)
        {
            value = null;
            if (string.IsNullOrWhiteSpace(text))
                return true;
            if (!decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out var parsed))
                return false;
            value = parsed;
            return true;
        }

        protected override string Format(decimal? value)
        {
            return value?.ToString(CultureInfo.CurrentCulture) ?? "";
        }

        protected override decimal? Step(decimal? value, int direction)
        {
            return (value ?? 0m) + direction;
        }
    }

    public class DoubleUpDown : UpDownBase<double?>
    {
        protected override bool TryParse(string text, out double? value)
        {
            value = null;
            if (string.IsNullOrWhiteSpace(text))
                return true;
            if (!double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out var parsed))
                return false;
            value = parsed;
            return true;
        }

        protected override string Format(double? value)
        {
            return value?.ToString(CultureInfo.CurrentCulture) ?? "";
        }

        protected override double? Step(double? value, int direction)
        {
            return (value ?? 0d) + direction;
        }
    }
}
