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
        private Timer _pendingPublish;

        protected StopwatchBase(string port)
        {
            // Opening retries until Disconnect, so it runs on its own thread to keep the constructor
            // from blocking, and in the background so it never keeps the program from exiting.
            _thread = new Thread(() => Open(port)) { IsBackground = true };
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
            // Retries every 500 ms until the port opens or Disconnect is called; open failures are
            // swallowed. A port opened while Disconnect ran is closed again.
            while (!_shouldStop && !_port.IsOpen)
            {
                try
                {
                    _port.Open();
                }
                catch { }
                Thread.Sleep(500);
            }
            if (_shouldStop && _port.IsOpen)
            {
                _port.Close();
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
            // the latest Data is sent, not each parsed result. A result parsed sooner is sent
            // 100 ms later, unless a newer one comes first, so the last one is never lost.
            if (currTime - _lastEventRaisedTime > EVENT_FREQ_MS)
            {
                _pendingPublish?.Change(Timeout.Infinite, Timeout.Infinite);
                if (Data != null)
                {
                    EventAggregationProvider.EventAggregator.Publish(new StopwatchData(Data));
                }
                // Time is updated even when Data is null, so the next publish still waits 100 ms.
                _lastEventRaisedTime = currTime;
            }
            else
            {
                _pendingPublish ??= new Timer(_ =>
                {
                    if (!_shouldStop && Data != null)
                    {
                        EventAggregationProvider.EventAggregator.Publish(new StopwatchData(Data));
                        _lastEventRaisedTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                    }
                });
                _pendingPublish.Change(EVENT_FREQ_MS, Timeout.Infinite);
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
