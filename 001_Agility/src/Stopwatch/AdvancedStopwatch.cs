/*
 * Turns a binary serial stream into timing results. Bytes are read one at a time into a three-byte
 * sliding window. When the window equals the start marker, the fixed-layout record that follows is
 * read straight from the port and stored in Data.
 */
using Agility.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Stopwatch
{
    internal class AdvancedStopwatch : StopwatchBase
    {
        private readonly Queue<int> _buffer = new Queue<int>();
        static readonly List<int> _start = new List<int>() { 82, 87, 58 };

        public AdvancedStopwatch(string port) : base(port)
        {

        }

        protected override void ParseSerialData()
        {
            while (_port.BytesToRead > 0)
            {
                _buffer.Enqueue(_port.ReadByte());
                if (_buffer.Count > 3)
                {
                    _buffer.Dequeue();
                }

                if (_buffer.Count >= 3 && _buffer.SequenceEqual(_start))
                {
                    StopwatchDataModel newData = new StopwatchDataModel();
                    newData.HasRFData = true;
                    // Clearing the window keeps the marker from matching again on the next byte.
                    _buffer.Clear();
                    DiscardBytes(4);
                    int millis = 0;
                    for (int i = 0; i < 3; i++)
                    {
                        // The three bytes come least significant first, so 0x10, 0x27, 0x00 gives
                        // 16 + 39 * 256 = 10000 ms.
                        millis += (int)Math.Pow(0x100, i) * _port.ReadByte();
                    }
                    newData.Milliseconds = millis;
                    DiscardBytes(1);
                    newData.Mistakes = _port.ReadByte();
                    DiscardBytes(3);
                    newData.Refusals = _port.ReadByte();
                    Data = newData;
                }
            }
        }

    }
}
