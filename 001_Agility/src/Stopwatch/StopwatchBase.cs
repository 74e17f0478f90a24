using Agility.Models;
using Agility.Utility; 
using Agility.Utility.Messaging;
using System;
using System.IO.Ports;
using System.Threading;

namespace Stopwatch
{
    internal abstract class StopwatchBase
    {
        protected abstract void ParseSerialData();
        
        /// <summary>
        /// Minimum gap between published results; more frequent parses only update Data.
        /// </summary>
        const int EVENT_FREQ_MS = 100;
        protected volatile bool _shouldStop = false;
        protected SerialPort _port;
        public volatile StopwatchDataModel Data;
        protected Thread _thread;
        private long _lastEventRaisedTime; // in ms

        protected StopwatchBase(string port)
        {
            // Opening retries forever, so it runs on its own thread to keep the constructor from
            // blocking.
            _thread = new Thread(() => Open(port));
            _thread.Start();
        }

        /// <summary>
        /// Finalizer closes the port if Disconnect was never called.
        /// </summary>
        ~StopwatchBase()
        {
            Disconnect();
        }

        public void Disconnect()
        {
            // Set before closing so event handlers still running return early.
            _shouldStop = true;
            if (_port != null && _port.IsOpen)
            {
                _port.Close();
            }
        }

        private void Open(string portname)
        {
            _port = new SerialPort(portname, 9600, Parity.None, 8, StopBits.One);
            _port.DataReceived += DataReceived;
            // Retries every 500 ms until the port opens; open failures are swallowed and the loop
            // has no exit otherwise.
            while (!_port.IsOpen)
            {
                try
                {
                    _port.Open();
                }
                catch { }
                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// Called from the serial port's event thread, or directly by FakeStopwatch.
        /// </summary>
        protected void DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            if (_shouldStop)
            {
                return;
            }
            ParseSerialData();
            long currTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();

            // Strict greater-than: results are published only when more than 100 ms have passed;
            // the latest Data is sent, not each parsed result.
            if (currTime - _lastEventRaisedTime > EVENT_FREQ_MS)
            {
                if (Data != null)
                {
                    EventAggregationProvider.EventAggregator.Publish(new StopwatchData(Data));
                }
                // Time is updated even when Data is null, so the next publish still waits 100 ms.
                _lastEventRaisedTime = currTime;
            }
        }

        protected void DiscardBytes(int count)
        {
            // ReadByte blocks until each byte is available.
            for (int i = 0; i < count; i++)
            {
                _port.ReadByte();
            }
        }
    }
}
