/*
 * Tests for the buffered counter controls, each pairing a control that produces signals with one
 * that measures them on the same device and checking both the returned samples and the DataReady,
 * DataTransmitted and Stopped events. Event handlers add to lists under a lock, since the test
 * thread reads those same lists while the controls are running. WaitFor polls for those events
 * with a bounded wait, so a missing event fails an assertion instead of hanging the test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Automation.LordaVia;
using Xunit;

namespace Automation.LordaVia.Tests
{
    // The buffered counters. A meter samples the pulse widths a channel puts out, the
    // modulator puts out the pulse widths handed in, the up-down counter samples the rising edges
    // written on DO port 0 bit k; the stand-in's trigger source 16 + k is AI channel k (AO k drives it).
    public class BufferedCounterTests
    {
        /// <summary>
        /// Sets the device and returns the same control, so a constructor call can be wrapped
        /// directly in a using statement.
        /// </summary>
        static T Select<T>(T ctrl, int device = 0) where T : DaqCtrlBase
        {
            ctrl.SelectedDevice = new DeviceInformation(device);
            return ctrl;
        }

        /// <summary>
        /// Polls at most 300 times with 10 ms sleeps, about 3 s, then checks once more, so a
        /// condition met during the last sleep still passes. False means the wait timed out, and
        /// every caller asserts on it.
        /// </summary>
        static bool WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 300 && !done(); i++) Thread.Sleep(10);
            return done();
        }

        /// <summary>
        /// Each pass sets only the given bit of port 0 and then clears the whole port, giving n
        /// rising edges on that bit; the other bits of the port are left at 0.
        /// </summary>
        static void Pulses(InstantDoCtrl dout, int bit, int n)
        {
            for (int i = 0; i < n; i++)
            {
                Assert.Equal(ErrorCode.Success, dout.Write(0, (byte)(1 << bit)));
                Assert.Equal(ErrorCode.Success, dout.Write(0, (byte)0));
            }
        }

        [Fact]
        public void BufferedPwMeterSamplesThePulseWidthsPutOut()
        {
            using (var po = Select(new PwModulatorCtrl()))
            using (var meter = Select(new BufferedPwMeterCtrl()))
            {
                // The modulator on channel 2 produces the 2 ms high, 3 ms low pulses that the
                // meter should see.
                po.ChannelStart = 2;
                po.PulseWidth = new PulseWidth(0.002, 0.003);
                po.Enabled = true;

                // One byte per counter, so only entry 2 being set selects channel 2 alone.
                meter.ChannelMap = new byte[] { 0, 0, 1, 0 };
                // Two sections of 16 samples each. The run is ended by clearing Enabled below,
                // which should raise exactly one Stopped event.
                meter.Record.SectionLength = 16;
                meter.Record.SectionCount = 2;
                meter.Record.Cycles = 0;
                var ready = new List<BfdCntrEventArgs>();
                var stopped = new List<BfdCntrEventArgs>();
                meter.DataReady += (s, e) => { lock (ready) ready.Add(e); };
                meter.Stopped += (s, e) => { lock (stopped) stopped.Add(e); };
                Assert.Equal(ErrorCode.Success, meter.Prepare());
                meter.Enabled = true;

                var data = new PulseWidth[20];
                int returned;
                double startTime;
                // Asks for 20 samples of channel 2 and waits up to the 2000 timeout; each sample
                // must match the modulator's widths exactly.
                Assert.Equal(ErrorCode.Success, meter.GetData(2, 20, data, 2000, out returned, out startTime));
                Assert.Equal(20, returned);
                Assert.All(data, pw => { Assert.Equal(0.002, pw.HiPeriod); Assert.Equal(0.003, pw.LoPeriod); });
                Assert.True(WaitFor(() => { lock (ready) return ready.Count >= 2; }));
                lock (ready)
                {
                    // The event id is EvtCiDataReady plus the channel number, here 2.
                    Assert.Equal((EventId)((int)EventId.EvtCiDataReady + 2), ready[0].Id);
                    Assert.Equal(new[] { 2, 2 }, ready.Take(2).Select(e => e.Channel));
                    // Offsets 0 and 16 are where the two 16-sample sections start in the buffer.
                    Assert.Equal(new[] { 0, 16 }, ready.Take(2).Select(e => e.Offset));
                    Assert.Equal(new[] { 16, 16 }, ready.Take(2).Select(e => e.Count));
                }

                meter.Enabled = false;
                Assert.True(WaitFor(() => { lock (stopped) return stopped.Count == 1; }));
                Assert.Equal(2, stopped[0].Channel);
                // Release after the stop is what brings State back to Idle.
                meter.Release();
                Assert.Equal(ControlState.Idle, meter.State);
            }
        }

        [Fact]
        public void BufferedPwModulatorPutsOutTheWidthsHandedIn()
        {
            using (var bpo = Select(new BufferedPwModulatorCtrl()))
            using (var pi = Select(new PwMeterCtrl()))
            {
                // Only entry 1 is set, which gives ChannelStart 1 and ChannelCount 1.
                bpo.ChannelMap = new byte[] { 0, 1, 0, 0 };
                Assert.Equal(new[] { 1, 1 }, new[] { bpo.ChannelStart, bpo.ChannelCount });
                // Eight samples sent in intervals of 4 without streaming should produce two
                // DataTransmitted events, at offsets 0 and 4, each carrying 4 samples.
                bpo.Samples = 8;
                bpo.IntervalCount = 4;
                bpo.Streaming = false;
                bpo.SampleClkRate = 500;
                var sent = new List<BfdCntrEventArgs>();
                var stopped = new List<BfdCntrEventArgs>();
                bpo.DataTransmitted += (s, e) => { lock (sent) sent.Add(e); };
                bpo.Stopped += (s, e) => { lock (stopped) stopped.Add(e); };
                Assert.Equal(ErrorCode.Success, bpo.Prepare());
                // High periods run from 1 ms to 8 ms and low periods are 0.5 ms. After the run the
                // meter still reads the last width, widths[7], which is 8 ms high.
                var widths = Enumerable.Range(1, 8).Select(i => new PulseWidth(i * 0.001, 0.0005)).ToArray();
                Assert.Equal(ErrorCode.Success, bpo.SetData(1, 8, widths));

                pi.ChannelStart = 1;
                pi.Enabled = true;
                bpo.Enabled = true;
                Assert.True(WaitFor(() => { lock (stopped) return stopped.Count == 1; }));
                lock (sent)
                {
                    Assert.Equal(new[] { 0, 4 }, sent.Select(e => e.Offset));
                    Assert.Equal(new[] { 4, 4 }, sent.Select(e => e.Count));
                    Assert.All(sent, e => Assert.Equal(1, e.Channel));
                }
                PulseWidth pw;
                Assert.Equal(ErrorCode.Success, pi.Read(out pw));
                Assert.Equal(widths[7].HiPeriod, pw.HiPeriod);
                Assert.Equal(widths[7].LoPeriod, pw.LoPeriod);

                bpo.Enabled = false;
                // Once the output is disabled the meter's high period should drop to 0.
                Assert.True(WaitFor(() => { PulseWidth p; pi.Read(out p); return p.HiPeriod == 0; }));
            }
        }

        [Fact]
        public void BufferedUdCounterSamplesTheEdgesFromItsTrigger()
        {
            using (var dout = Select(new InstantDoCtrl()))
            using (var ao = Select(new InstantAoCtrl()))
            using (var ud = new BufferedUdCounterCtrl())
            {
                // The triggers stay null until a device is selected.
                Assert.Null(ud.Trigger);                   // no device selected yet
                Assert.Null(ud.Trigger1);
                Select(ud);
                Assert.Equal(ErrorCode.Success, ao.Write(0, 0.0));
                ud.ChannelStart = 3;
                ud.ChannelCount = 2;                       // channels 3 and 0, wrapping past the last counter
                Assert.Equal(new byte[] { 1, 0, 0, 1 }, ud.ChannelMap);
                ud.SampleClkRate = 1e9;                    // clamped to the sample clock range
                Assert.Equal(100000, ud.SampleClkRate);
                ud.SampleClkRate = 200;
                // Four sections of 8 samples make a 32-sample buffer. With 2 channels and one
                // cycle this gives 4 × 2 = 8 DataReady events and one Stopped event per channel, 2
                // in all.
                ud.Record.SectionLength = 8;
                ud.Record.SectionCount = 4;
                ud.Record.Cycles = 1;
                ud.Trigger.Source = (SignalDrop)16;        // AI channel 0
                ud.Trigger.Edge = ActiveSignal.RisingEdge;
                // AO 0 is at 0 V here. The 5 V write below raises AI 0 through the 2.5 V level on
                // a rising edge, and that edge starts sampling.
                ud.Trigger.Level = 2.5;
                ud.Trigger.Action = (TriggerAction)1;      // start
                ud.Trigger.DelayCount = 2;
                var ready = new List<BfdCntrEventArgs>();
                var stopped = new List<BfdCntrEventArgs>();
                ud.DataReady += (s, e) => { lock (ready) ready.Add(e); };
                ud.Stopped += (s, e) => { lock (stopped) stopped.Add(e); };
                Assert.Equal(ErrorCode.Success, ud.Prepare());
                ud.Enabled = true;
                Assert.True(WaitFor(() => ud.State == ControlState.Running));

                // These three edges come before the trigger, so they must not produce any sample
                // events.
                Pulses(dout, 0, 3);
                Thread.Sleep(60);
                lock (ready) Assert.Empty(ready);          // no samples before the trigger
                Assert.Equal(ErrorCode.Success, ao.Write(0, 5.0));
                Pulses(dout, 0, 5);
                Assert.True(WaitFor(() => { lock (stopped) return stopped.Count == 2; }));
                lock (ready) Assert.Equal(8, ready.Count);

                var counts = new int[32];
                Assert.Equal(ErrorCode.Success, ud.GetData(0, 32, counts));
                // Every sample is between 3 and 8: the three edges before the trigger are already
                // counted when sampling begins, and all 3 + 5 edges give a final count of 8. The
                // sorted comparison checks that the counts never decrease.
                Assert.All(counts, n => Assert.InRange(n, 3, 8));
                Assert.Equal(8, counts[31]);
                Assert.Equal(counts.OrderBy(n => n), counts);
                ud.Enabled = false;
            }
        }
    }
}
