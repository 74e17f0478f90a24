/*
 * A stopwatch screen that, once started, makes its stopwatch the shared one in StopwatchProvider,
 * publishes a StopwatchConnected event and closes itself.
 */
using Caliburn.Micro;
using Stopwatch.ViewModels;
using StopwatchLib;
using Agility.Utility;
using Agility.Utility.Messaging;
using Agility.Properties;

namespace Agility.ViewModels
{
    class ConnectStopwatchViewModel : StopwatchViewModel
    {
        public override string DisplayName { get => Resources.ConnectStopwatch; set { } }

        public override void Start()
        {
            base.Start();
            StopwatchProvider.Stopwatch = _stopwatch;
            EventAggregationProvider.EventAggregator.Publish(new StopwatchConnected());
            TryClose();
        }
    }
}
