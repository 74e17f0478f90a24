using System;
using System.Threading;
using Agility.Utility;
using Agility.Utility.Messaging;
using Caliburn.Micro;
using Xunit;

namespace Agility.Tests
{
    /// <summary>
    /// A writing-list row saves on the thread pool; Client.SaveResult publishes ResultsChangedEvent
    /// once the result is stored. Waiting for it keeps the test's own reads and the closing of the
    /// file from running beside the save on the one connection.
    /// </summary>
    public sealed class SaveWaiter : IHandle<ResultsChangedEvent>, IDisposable
    {
        private readonly SemaphoreSlim _saved = new SemaphoreSlim(0);

        public SaveWaiter() => EventAggregationProvider.EventAggregator.Subscribe(this);

        public void Handle(ResultsChangedEvent message) => _saved.Release();

        public void Wait() => Assert.True(_saved.Wait(5000), "the row was not saved");

        public void Dispose() => EventAggregationProvider.EventAggregator.Unsubscribe(this);
    }
}
