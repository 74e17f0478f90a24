/*
 * Simulates a stopwatch without reading the port. A pool thread records a start time and drives
 * the base class's DataReceived every 500 ms until Disconnect. Each call stores the time elapsed
 * since that start.
 */
using Agility.Models;
using System;
using System.Threading;

namespace Stopwatch
{
    /// <summary>
    /// Pure Starting time and finishing time, no mistakes/refusals.
    /// </summary>
    internal class FakeStopwatch : StopwatchBase
    {
        private long _start;

        public FakeStopwatch(string port) : base(port)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                _start = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                while (!_shouldStop)
                {
                    // Null sender and args are fine because DataReceived reads neither.
                    DataReceived(null, null);
                    Thread.Sleep(500);
                }
            });
        }

        protected override void ParseSerialData()
        {
            Data = new StopwatchDataModel
            {
                HasRFData = false,
                Milliseconds = (int)(DateTimeOffset.Now.ToUnixTimeMilliseconds() - _start)
            };
        }
    }
}
