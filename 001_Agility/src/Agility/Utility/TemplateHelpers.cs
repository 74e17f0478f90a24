/*
 * Formats values for report templates. A disqualified entry shows "DIS"; otherwise the value
 * shows, with times and speeds to two decimals in the current culture.
 */
using RazorEngine.Text;

namespace Agility.Utility
{
    public static class TemplateHelpers
    {
        public static string FloatOrDIS(bool disq, float theFloat)
        {
            return !disq ? $"{theFloat:0.00}" : "DIS";
        }

        public static IEncodedString TimeOrDIS(bool disq, float time)
        {
            // RawString keeps the "&nbsp;" entity from being HTML-encoded, so number and unit stay
            // on one line; the plain string helpers are encoded as usual.
            return new RawString(disq ? "DIS" : $"{time:0.00}&nbsp;s");
        }

        public static string RankOrDIS(bool disq, string rank)
        {
            return !disq ? rank : "DIS";
        }

        public static IEncodedString SpeedOrDIS(bool disq, float speed)
        {
            return new RawString(disq ? "DIS" : $"{speed:0.00}&nbsp;m/s");
        }

        public static string MistakesOrDIS(bool disq, long mistakes)
        {
            return !disq ? $"{mistakes}" : "DIS";
        }

        public static string RatingOrDIS(bool disq, string rating)
        {
            return !disq ? rating : "DIS";
        }
    }
}
