/*
 * Reads a five-digit time that follows five equals signs in text from the port. Input is buffered
 * until a match, or dropped once the buffer passes 100 characters.
 */
using Agility.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Stopwatch
{
    /// <summary>
    /// Pure Starting time and finishing time, no mistakes/refusals.
    /// </summary>
    internal class SimpleStopwatch : StopwatchBase
    {
        static Regex _matcher = new Regex(@"=====([0-9]{5})");
        string _buffer = "";

        public SimpleStopwatch(string port) : base(port)
        {
        }

        protected override void ParseSerialData()
        {
            if (_buffer.Length > 100)
            {
                _buffer = "";
            }
            _buffer += _port.ReadExisting();
            Match match = _matcher.Match(_buffer);
            if (!match.Success)
            {
                return;
            }
            // The digits are reversed before splitting, so "12345" becomes "54321", which gives
            // minutes 5, seconds 43 and hundredths 21, for 343210 ms in total.
            char[] arr = match.Groups[1].Value.ToCharArray();
            Array.Reverse(arr);
            string backwards = new string(arr);
            List<int> units = new List<string>() { backwards.Substring(0, 1), backwards.Substring(1, 2), backwards.Substring(3, 2) }.Select(int.Parse).ToList();
            // The third unit is scaled by 10 to milliseconds, so 21 becomes 210.
            Data = new StopwatchDataModel { HasRFData = false, Milliseconds = TimeToMilliseconds(units[0], units[1], units[2] * 10) };
            _buffer = "";
        }

        public static int TimeToMilliseconds(int minutes, int seconds, int milliseconds)
        {
            return ((minutes * 60) + seconds) * 1000 + milliseconds;
        }
    }
}
