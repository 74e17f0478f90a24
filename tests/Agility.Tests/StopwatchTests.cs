/*
 * Connects each stopwatch type through ConnectStopwatchViewModel and feeds it bytes from the
 * device end of a socat pseudo-terminal pair created per case in its own temp folder. Published
 * StopwatchData reaches Handle and is queued. The tests wait on that queue with timeouts, because
 * the port opens on the stopwatch's own thread. Dispose undoes the setup: it unsubscribes,
 * disconnects and clears StopwatchProvider.Stopwatch, finishes the services, stops socat and
 * deletes the folder.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Agility.Models;
using Agility.Network;
using Agility.Utility;
using Agility.Utility.Messaging;
using Agility.ViewModels;
using Caliburn.Micro;
using Stopwatch.ViewModels;
using StopwatchLib;
using Xunit;

namespace Agility.Tests
{
    /// <summary>
    /// Job 11: the stopwatch menu connects a device, whose times reach the writing list.
    /// The device is one end of a pseudo-terminal pair (socat); the stopwatch opens the other
    /// end as its serial port.
    /// </summary>
    public class StopwatchTests : IHandle<StopwatchData>, IDisposable
    {
        /// <summary>
        /// A blocking queue lets the test thread wait, with a timeout, for the data that Handle
        /// adds.
        /// </summary>
        private readonly BlockingCollection<StopwatchDataModel> _received = new BlockingCollection<StopwatchDataModel>();
        private readonly string _dir = Directory.CreateTempSubdirectory("stopwatch").FullName;
        private readonly Process _socat;

        public StopwatchTests()
        {
            // socat links two raw pseudo-terminals without echo, so bytes written to the device
            // link come out at the port link.
            _socat = Process.Start("socat", $"pty,raw,echo=0,link={PortEnd} pty,raw,echo=0,link={DeviceEnd}");
            var until = DateTime.Now.AddSeconds(5);
            // Polls every 50 ms, for at most 5 s, until both links exist.
            while (!(File.Exists(PortEnd) && File.Exists(DeviceEnd)) && DateTime.Now < until)
            {
                Thread.Sleep(50);
            }
            EventAggregationProvider.EventAggregator.Subscribe(this);
        }

        private string PortEnd => Path.Combine(_dir, "port");
        private string DeviceEnd => Path.Combine(_dir, "device");

        void IHandle<StopwatchData>.Handle(StopwatchData message) => _received.Add(message.Data);

        public void Dispose()
        {
            EventAggregationProvider.EventAggregator.Unsubscribe(this);
            // The call is null-conditional because the rounding cases never connect a stopwatch.
            StopwatchProvider.Stopwatch?.Disconnect();
            StopwatchProvider.Stopwatch = null;
            Services.Finish();
            // socat is stopped and awaited before the folder holding its links is deleted.
            _socat.Kill();
            _socat.WaitForExit();
            Directory.Delete(_dir, true);
        }

        private static void Connect(StopwatchType type, string port)
        {
            var connect = new ConnectStopwatchViewModel { ActivePort = port, Type = type };
            connect.Start();
        }

        [Theory]
        // Five digits sent backwards: 74830 is 0 min, 38 s, 47 hundredths.
        [InlineData(StopwatchType.TRV2007, "=====74830\r\n", 38470, 0, 0)]
        // Header RW: (after a stray R), 4 bytes, time 0x009646 little-endian, 1 byte, mistakes, 3 bytes, refusals.
        [InlineData(StopwatchType.TRV2010, "RRW:\0\0\0\0\u0046\u0096\0\0\u0001\0\0\0\u0002", 38470, 1, 2)]
        [InlineData(StopwatchType.CUSTOM, "\n38470,1,2\n", 38470, 1, 2)]
        public void DeviceBytesArePublishedAsStopwatchData(StopwatchType type, string sent, int milliseconds, int mistakes, int refusals)
        {
            Connect(type, PortEnd);

            // The port opens on the stopwatch's own thread: the device repeats until heard.
            StopwatchDataModel data = null;
            using (var device = new FileStream(DeviceEnd, FileMode.Open, FileAccess.Write))
            {
                var bytes = Encoding.Latin1.GetBytes(sent);
                // At most 20 writes 250 ms apart, about 5 s in all. TryTake leaves data null on a
                // timeout, which keeps the loop going.
                for (int i = 0; i < 20 && data == null; i++)
                {
                    device.Write(bytes);
                    device.Flush();
                    _received.TryTake(out data, 250);
                }
            }

            Assert.NotNull(data);
            Assert.Equal(milliseconds, data.Milliseconds);
            Assert.Equal(mistakes, data.Mistakes);
            Assert.Equal(refusals, data.Refusals);
        }

        [Fact]
        public void LastResultSoonAfterAnotherIsPublished()
        {
            Connect(StopwatchType.CUSTOM, PortEnd);

            StopwatchDataModel data = null;
            using (var device = new FileStream(DeviceEnd, FileMode.Open, FileAccess.Write))
            {
                for (int i = 0; i < 20 && data == null; i++)
                {
                    device.Write(Encoding.Latin1.GetBytes("\n1000,0,0\n"));
                    device.Flush();
                    _received.TryTake(out data, 250);
                }
                // The final result follows at once, well within 100 ms of the one published.
                device.Write(Encoding.Latin1.GetBytes("\n2000,1,0\n"));
                device.Flush();
            }
            // Reads until a second passes with nothing new, so data ends as the last published
            // result. Had the second result been dropped, data would still hold 1000 ms and no
            // mistakes.
            while (_received.TryTake(out var next, 1000))
            {
                data = next;
            }

            Assert.Equal((2000, 1), (data.Milliseconds, data.Mistakes));
        }

        /// <summary>Disconnect ends the retrying on a port that is not there.</summary>
        [Fact]
        public void DisconnectStopsOpeningAMissingPort()
        {
            Connect(StopwatchType.CUSTOM, Path.Combine(_dir, "missing"));
            var stopwatch = StopwatchProvider.Stopwatch;
            // Lets the opening thread run against the missing port for a while before Disconnect.
            Thread.Sleep(600);

            stopwatch.Disconnect();

            // The private _thread field is read by reflection, and Join returns false if the
            // thread is still running after 2 s.
            var thread = (Thread)stopwatch.GetType().GetField("_thread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(stopwatch);
            Assert.True(thread.Join(2000), "the opening thread ended");
        }

        /// <summary>
        /// Milliseconds round half up to whole hundredths: 38474 gives 38470, 38475 gives 38480,
        /// and 9995 carries over to 10000, shown as 10,00. FormattedTime keeps counting seconds
        /// past a minute, as in 62,01.
        /// </summary>
        [Theory]
        [InlineData(38474, 38470, "38,47")]
        [InlineData(38475, 38480, "38,48")]
        [InlineData(9995, 10000, "10,00")]
        [InlineData(62005, 62010, "62,01")]
        public void TimesAreRoundedToHundredths(int measured, int milliseconds, string shown)
        {
            var data = new StopwatchDataModel { Milliseconds = measured };

            Assert.Equal(milliseconds, data.Milliseconds);
            Assert.Equal(shown, data.FormattedTime);
        }

        [Fact]
        public void TestStopwatchTimeIsSavedAsTheCurrentTeamsResult()
        {
            Database.Instance.Create(Path.Combine(_dir, "competition.tal"), DateTime.Today, DateTime.Today, "Cup", "cs");
            Services.StartLocal();
            var run = new RunModel { Name = "Jumping" };
            Services.Client.SaveRun(run);
            new TeamModel { HandlerName = "Eva", DogName = "Rex", Present = 1 }.Save();
            // AutoLock lets the list take stopwatch data, which ScreensTests shows it ignores
            // without it.
            var list = new WritingListViewModel(new RunViewModel(run)) { AutoLock = true };
            list.ActiveWritingListItem = list.WritingListItems.Single();
            list.SetCurrent();

            Connect(StopwatchType.Test, PortEnd);
            // It ticks every 500 ms from 0; the list shows the last time it took.
            var zero = new StopwatchDataModel().FormattedTime;
            var until = DateTime.Now.AddSeconds(5);
            while (list.CurrentDisplayTime == zero && DateTime.Now < until)
            {
                Thread.Sleep(50);
            }
            Assert.NotEqual(zero, list.CurrentDisplayTime);
            using (var save = new SaveWaiter())
            {
                list.CommitData();
                save.Wait();
            }
            StopwatchProvider.Stopwatch.Disconnect();

            var saved = Services.Client.GetStartList(run.Id).Single().Result;
            // Each published time in seconds is divided as a decimal and rounded to hundredths, so
            // the saved float can match whichever tick the list held at commit.
            var published = _received.Select(d => (float)Math.Round(d.Milliseconds / 1000m, 2));
            Assert.Contains(saved.Time, published);
            Assert.Equal(0, saved.Mistakes);
        }
    }
}
