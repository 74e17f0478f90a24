// Stand-in for the RomanNumerals package's Convert, written from Agility's callers
// (MultiCompentitonSummer): hands the conversion on to Humanizer.Core.
using Humanizer;

namespace RomanNumerals
{
    public static class Convert
    {
        /// <summary>1 gives "I", 4 gives "IV".</summary>
        public static string ToRomanNumerals(int number)
        {
            return number.ToRoman();
        }
    }
}
