/*
 * Keeps one Caliburn.Micro window manager and one event aggregator for the whole application, each
 * created on first access and returned from then on.
 */
using Caliburn.Micro;

namespace Agility.Utility
{
    public static class WindowManagementProvider
    {
        private static WindowManager _windowManager;

        public static WindowManager WindowManager => _windowManager ?? (_windowManager = new WindowManager());
    }

    public static class EventAggregationProvider
    { 
        private static EventAggregator _eventAggregator;

        public static EventAggregator EventAggregator => _eventAggregator ?? (_eventAggregator = new EventAggregator());
    }
}
