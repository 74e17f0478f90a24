/*
 * Screen that lets the user pick a serial port and a stopwatch type, then creates the matching
 * stopwatch. Port names are read once at construction, so ports attached later do not appear. Type
 * defaults to TRV2007, and ActivePort to the first port or null.
 */
using Agility.Utility.Messaging;
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;

namespace Stopwatch.ViewModels
{
    internal class StopwatchViewModel : Screen
    {
        public BindableCollection<string> Ports { get; }

        public string ActivePort { get; set; }

        public List<StopwatchType> Types { get; } = new List<StopwatchType>();

        public StopwatchType Type { get; set; }

        protected StopwatchBase _stopwatch = null;

        public StopwatchViewModel()
        {
            Ports = new BindableCollection<string>();
            Ports.AddRange(SerialPort.GetPortNames());
            Types.Add(StopwatchType.TRV2007);
            Types.Add(StopwatchType.TRV2010);
            Types.Add(StopwatchType.CUSTOM);
            Type = StopwatchType.TRV2007;
            ActivePort = Ports.FirstOrDefault();
        }

        public virtual void Start()
        {
            // Start creates at most one stopwatch per view model and does nothing without a
            // selected port.
            if (_stopwatch != null || string.IsNullOrEmpty(ActivePort))
            {
                return;
            }
            switch (Type)
            {
                case StopwatchType.TRV2007:
                    _stopwatch = new SimpleStopwatch(ActivePort);
                    break;
                case StopwatchType.TRV2010:
                    _stopwatch = new AdvancedStopwatch(ActivePort);
                    break;
                case StopwatchType.CUSTOM:
                    _stopwatch = new PalataStopwatch(ActivePort);
                    break;
                // Sim leaves _stopwatch null, so a later Start can still create one. Sim and Test
                // are not offered in Types.
                case StopwatchType.Sim:
                    break;
                case StopwatchType.Test:
                    _stopwatch = new FakeStopwatch(ActivePort);
                    break;
            }
        }

    }
}
