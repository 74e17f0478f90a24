/*
 * Parses text records of milliseconds, mistakes and refusals from the port. Incoming text is
 * appended to a buffer and the regex is tried on the whole buffer. The buffer is emptied after a
 * match, or once it passes 100 characters.
 */
using Agility.Models;
using System.Text.RegularExpressions;

namespace Stopwatch
{
    internal class PalataStopwatch : StopwatchBase
    {
        /// <summary>
        /// The record must sit between non-digit characters, so "x12345,2,1\r" gives 12345 ms, 2
        /// mistakes and 1 refusal. Nothing parses until the character after the record arrives.
        /// </summary>
        static Regex _matcher = new Regex(@"[^\d](\d{1,6}),(\d{1,2}),(\d{1,2})[^\d]");
        string _buffer = "";

        public PalataStopwatch(string port) : base(port)
        {

        }

        protected override void ParseSerialData()
        {
            if (_buffer.Length > 100)
            {
                _buffer = "";
            }
            _buffer += _port.ReadExisting();
            if (!ParseData(_buffer))
            {
                return;
            }
            _buffer = "";
        }

        bool ParseData(string data)
        {
            Match match = _matcher.Match(data);
            if (!match.Success)
            {
                return false;
            }

            int ms = int.Parse(match.Groups[1].Value);
            int mistakes = int.Parse(match.Groups[2].Value);
            int refusals = int.Parse(match.Groups[3].Value);
            Data = new StopwatchDataModel { HasRFData = true, Milliseconds = ms, Mistakes = mistakes, Refusals = refusals };
            return true;
        }

    }
}
