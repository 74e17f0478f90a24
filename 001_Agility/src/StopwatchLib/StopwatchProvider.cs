/*
 * Holds one shared stopwatch for code inside this assembly, null until assigned.
 */
using Stopwatch;

namespace StopwatchLib
{
    static public class StopwatchProvider
    {
        internal static StopwatchBase Stopwatch
        {
            get;set;
        }
    }
}
