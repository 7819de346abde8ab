using System;
using System.Collections.Generic;
using System.Threading;
using Automation.LordaVia;
using Xunit;

namespace Automation.LordaVia.Tests
{
    // Instant and buffered analog output; AO channel k drives AI channel k of the stand-in.
    public class AnalogOutputTests
    {
        /// <summary>
        /// Reads AI channels 0 and 1, which AO channels 0 and 1 drive.
        /// </summary>
        static double[] ReadAi(int device)
        {
            using (var ai = new InstantAiCtrl())
            {
                ai.SelectedDevice = new DeviceInformation(device);
                var v = new double[2];
                Assert.Equal(ErrorCode.Success, ai.Read(0, 2, v));
                return v;
            }
        }

        [Fact]
        public void InstantAoWritesWhatAiReads()
        {
            using (var ao = new InstantAoCtrl())
            {
                ao.SelectedDevice = new DeviceInformation(0);
                Assert.Equal(2, ao.ChannelCount);

                Assert.Equal(ErrorCode.Success, ao.Write(0, 2, new[] { 1.25, -3.5 }));
                Assert.Equal(new[] { 1.25, -3.5 }, ReadAi(0));

                Assert.Equal(ErrorCode.Success, ao.Write(1, 7.5));
                ao.Channels[0].ValueRange = (ValueRange)5;           // 0..10 V: raw 4095 is 10 V
                Assert.Equal((ValueRange)5, ao.Channels[0].ValueRange);
                // On 0..10 V, raw 4095 is full scale, 10 V; channel 1 keeps the 7.5 V written
                // before.
                Assert.Equal(ErrorCode.Success, ao.Write(0, (short)4095));
                Assert.Equal(new[] { 10.0, 7.5 }, ReadAi(0));
                Assert.Equal(ErrorCode.Success, ao.Write(0, 0));
                // Compared to 9 decimal places.
                Assert.Equal(0.0, ReadAi(0)[0], 9);
            }
        }

        [Fact]
        public void InstantAoRefusesAValueRangeNotListed()
        {
            using (var ao = new InstantAoCtrl())
            {
                ao.SelectedDevice = new DeviceInformation(1);
                // An unlisted range is reported by a throw from the setter, not by a returned
                // code.
                var e = Assert.Throws<DaqException>(() => ao.Channels[1].ValueRange = ValueRange.ThermocoupleJ);
                Assert.Equal(ErrorCode.ErrorPropValueNotSpted, e.Error);
            }
        }
            // collects the buffered AO events the control raises, on whatever thread raises them
        class Events
        {
            public readonly List<string> Log = new List<string>();
            public readonly ManualResetEvent Ended = new ManualResetEvent(false);
            /// <summary>
            /// end names the event that sets Ended. Every event of the four kinds is logged as "Id
            /// Offset Count", in arrival order, under the lock, because they may arrive on another
            /// thread.
            /// </summary>
            public Events(BufferedAoCtrl ao, EventId end)
            {
                EventHandler<BfdAoEventArgs> h = (s, e) =>
                {
                    lock (Log) Log.Add(e.Id + " " + e.Offset + " " + e.Count);
                    if (e.Id == end) Ended.Set();
                };
                ao.DataTransmitted += h;
                ao.Underrun += h;
                ao.TransitStopped += h;
                ao.Stopped += h;
            }
            public string[] Wait()
            {
                // Fails the test if end is not seen within 3 s.
                Assert.True(Ended.WaitOne(3000));
                lock (Log) return Log.ToArray();
            }
        }

        [Fact]
        public void BufferedAoPutsTheBufferOutWithEvents()
        {
            using (var ao = new BufferedAoCtrl())
            {
                ao.SelectedDevice = new DeviceInformation(0);
                Assert.Null(ao.Trigger1);                            // the stand-in reports one trigger
                ao.ScanChannel.ChannelStart = 0;
                ao.ScanChannel.ChannelCount = 2;
                ao.ScanChannel.Samples = 4;
                ao.ScanChannel.IntervalCount = 2;
                ao.ConvertClock.Rate = 1000;
                ao.Trigger.Source = (SignalDrop)17;                  // AI channel 1
                ao.Trigger.Action = (TriggerAction)1;                // start
                ao.Trigger.Level = 1.0;
                ao.Trigger.DelayCount = 10;
                var events = new Events(ao, EventId.EvtBufferedAoTransStopped);

                // 8 values = 4 samples * 2 channels, matching the capacity of 8.
                Assert.Equal(ErrorCode.Success, ao.SetData(8, new[] { 0.5, -0.5, 1, -1, 1.5, -1.5, 2, -2 }));
                Assert.Equal(ErrorCode.Success, ao.Prepare());
                Assert.Equal(8, ao.BufferCapacity);
                using (var trigger = new InstantAoCtrl())
                {
                    trigger.SelectedDevice = new DeviceInformation(0);
                    // AI channel 1 starts at 0 V, so the later 2.0 V write crosses the 1.0 V level
                    // upward.
                    trigger.Write(1, 0.0);
                    Assert.Equal(ErrorCode.Success, ao.Start());
                    Thread.Sleep(100);
                    lock (events.Log) Assert.Empty(events.Log);      // nothing put out before the trigger
                    trigger.Write(1, 2.0);                            // AI channel 1 rises past the level
                }
                // IntervalCount 2 * 2 channels = 4 values per DataTransmitted, at offsets 0 and 4;
                // TransStopped covers all 8.
                Assert.Equal(new[] { "EvtBufferedAoDataTransmitted 0 4", "EvtBufferedAoDataTransmitted 4 4", "EvtBufferedAoTransStopped 0 8" }, events.Wait());
                Assert.Equal(ControlState.Stopped, ao.State);
                // The last scan, 2.0 and -2.0, stays on the outputs after the run.
                Assert.Equal(new[] { 2.0, -2.0 }, ReadAi(0));

                ao.Trigger.Action = (TriggerAction)0;
                Assert.Equal(ErrorCode.Success, ao.SetData(8, new[] { 0.5, -0.5, 1, -1, 1.5, -1.5, 0.25, -0.25 }));
                Assert.Equal(ErrorCode.Success, ao.RunOnce());     // returns when its one pass has ended
                // RunOnce needs no edge with action 0; the last scan, 0.25 and -0.25, remains.
                Assert.Equal(new[] { 0.25, -0.25 }, ReadAi(0));
            }
        }

        [Fact]
        public void BufferedAoStreamsRawDataUntilStopped()
        {
            using (var ao = new BufferedAoCtrl())
            {
                ao.SelectedDevice = new DeviceInformation(1);
                ao.ScanChannel.ChannelCount = 2;
                ao.ScanChannel.Samples = 2;
                ao.Streaming = true;
                var events = new Events(ao, EventId.EvtBufferedAoUnderrun);
                Assert.Equal(ErrorCode.Success, ao.SetData(4, new short[] { 4095, 0, 4095, 0 }));   // +/-10 V: 10 V, -10 V
                Assert.Equal(ErrorCode.Success, ao.Start());
                Assert.Contains("EvtBufferedAoUnderrun 0 4", events.Wait());
                // Streaming with no new data underruns but keeps running.
                Assert.Equal(ControlState.Running, ao.State);
                // Settings are refused with ErrorFuncBusy while running.
                Assert.Equal(ErrorCode.ErrorFuncBusy, Assert.Throws<DaqException>(() => ao.ScanChannel.Samples = 8).Error);

                events.Ended.Reset();
                // A second handler, so Stopped rather than Underrun now ends the wait.
                ao.Stopped += (s, e) => events.Ended.Set();
                Assert.Equal(ErrorCode.Success, ao.Stop(0));
                Assert.Contains(events.Wait(), e => e.StartsWith("EvtBufferedAoStopped"));
                Assert.Equal(ControlState.Stopped, ao.State);
                // The last values put out stay on the outputs.
                Assert.Equal(new[] { 10.0, -10.0 }, ReadAi(1));
            }
        }

        [Fact]
        public void BufferedAoRefusesBadDataAndClampsSettings()
        {
            using (var ao = new BufferedAoCtrl())
            {
                ao.SelectedDevice = new DeviceInformation(0);
                ao.ScanChannel.ChannelStart = 5;                       // past the last channel: the last one
                ao.ScanChannel.ChannelCount = 3;                       // more than there are: all
                Assert.Equal(1, ao.ScanChannel.ChannelStart);
                Assert.Equal(2, ao.ScanChannel.ChannelCount);
                ao.ConvertClock.Rate = 1e9;
                // 1e9 is clamped to the top of the convert clock range.
                Assert.Equal(ao.Features.ConvertClockRange.Max, ao.ConvertClock.Rate);
                Assert.Throws<DaqException>(() => ao.Trigger.Source = (SignalDrop)9);

                // Asking for 4 values from an array of 2 is returned as ErrorBufferTooSmall, not
                // thrown.
                Assert.Equal(ErrorCode.ErrorBufferTooSmall, ao.SetData(4, new double[2]));
            }
        }
    }
}
