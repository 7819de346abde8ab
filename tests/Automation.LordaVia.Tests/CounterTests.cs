using System;
using System.Collections.Generic;
using System.Threading;
using Automation.LordaVia;
using Xunit;

namespace Automation.LordaVia.Tests
{
    // The instant counters. Rising edges written on DO port 0 bit k count on counter k;
    // what a counter channel puts out (timer pulse, PWM) is what the meters read on that channel.
    public class CounterTests
    {
        /// <summary>
        /// Each pass writes the whole port low, then only the chosen bit high, so n passes give n
        /// rising edges; n = 3 writes 0,b,0,b,0,b,0. Ending low lets the next call start with a
        /// fresh edge. Other bits of port 0 are cleared as well.
        /// </summary>
        static void Pulses(InstantDoCtrl dout, int bit, int n)
        {
            for (int i = 0; i < n; i++)
            {
                Assert.Equal(ErrorCode.Success, dout.Write(0, (byte)0));
                Assert.Equal(ErrorCode.Success, dout.Write(0, (byte)(1 << bit)));
            }
            Assert.Equal(ErrorCode.Success, dout.Write(0, (byte)0));
        }

        static T Select<T>(T ctrl, int device = 0) where T : DaqCtrlBase
        {
            ctrl.SelectedDevice = new DeviceInformation(device);
            return ctrl;
        }

        static bool WaitFor(Func<bool> done)
        {
            // Polls up to 200 times at 10 ms, about 2 s; the last check after the loop still
            // counts a condition met during the final sleep.
            for (int i = 0; i < 200 && !done(); i++) Thread.Sleep(10);
            return done();
        }

        [Fact]
        public void EventCounterCountsTheEdgesWritten()
        {
            using (var dout = Select(new InstantDoCtrl()))
            using (var ec = Select(new EventCounterCtrl()))
            {
                ec.ChannelStart = 2;
                ec.Enabled = true;
                Pulses(dout, 2, 5);
                // Bit 1 feeds counter 1, so counter 2 must still read 5.
                Pulses(dout, 1, 3);
                Assert.Equal(5, ec.Value);
                ec.Enabled = false;
                // While disabled, the counter ignores edges and keeps its last value.
                Pulses(dout, 2, 2);
                Assert.Equal(5, ec.Value);
            }
        }

        [Fact]
        public void FreqMeterReadsWhatTheTimerPulsePutsOut()
        {
            using (var tmr = Select(new TimerPulseCtrl()))
            using (var fm = Select(new FreqMeterCtrl()))
            {
                var ticks = new List<CntrEventArgs>();
                // Ticks arrive on another thread, so every access to the list takes its lock.
                tmr.TimerTick += (s, e) => { lock (ticks) ticks.Add(e); };
                tmr.ChannelStart = 1;
                tmr.Frequency = 250;
                var t0 = DateTime.UtcNow;
                tmr.Enabled = true;
                Assert.True(WaitFor(() => { lock (ticks) return ticks.Count >= 20; }));
                // 20 ticks at 4 ms is 80 ms; the window leaves margin on both sides for timing
                // jitter.
                Assert.InRange((DateTime.UtcNow - t0).TotalMilliseconds, 76, 150);   // one tick a 4 ms period
                lock (ticks) Assert.All(ticks, e => Assert.Equal(1, e.Channel));
                fm.ChannelStart = 1;
                fm.Enabled = true;
                double f;
                Assert.Equal(ErrorCode.Success, fm.Read(out f));
                Assert.Equal(250, f, 6);
                tmr.Frequency = 400;      // restarts the running output
                Assert.Equal(ErrorCode.Success, fm.Read(out f));
                Assert.Equal(400, f, 6);
                tmr.Enabled = false;
                Assert.Equal(ErrorCode.Success, fm.Read(out f));
                Assert.Equal(0, f);
                int n;
                lock (ticks) n = ticks.Count;
                Thread.Sleep(50);
                // No tick may arrive once the timer is disabled.
                lock (ticks) Assert.Equal(n, ticks.Count);
            }
        }

        [Fact]
        public void OneShotFiresAfterItsDelay()
        {
            using (var os = Select(new OneShotCtrl()))
            {
                var got = new List<CntrEventArgs>();
                os.OneShot += (s, e) => { lock (got) got.Add(e); };
                os.ChannelStart = 3;
                os.Channels[3].DelayCount = 150;     // 150 ms on the stand-in's 1 kHz clock
                var t0 = DateTime.UtcNow;
                os.Enabled = true;
                Assert.True(WaitFor(() => { lock (got) return got.Count > 0; }));
                // Leaves 10 ms of slack under the 150 ms delay.
                Assert.True((DateTime.UtcNow - t0).TotalMilliseconds >= 140);
                Assert.Equal(EventId.EvtCtrOneShot, got[0].Id);
                Assert.Equal(3, got[0].Channel);
            }
        }

        [Fact]
        public void PwMeterReadsWhatThePwModulatorPutsOut()
        {
            using (var po = Select(new PwModulatorCtrl(), 1))
            using (var pi = Select(new PwMeterCtrl(), 1))
            {
                po.ChannelStart = 0;
                po.PulseWidth = new PulseWidth(0.002, 0.003);
                po.Enabled = true;
                pi.ChannelStart = 0;
                pi.ChannelCount = 2;
                var overflow = new List<CntrEventArgs>();
                pi.Overflow += (s, e) => { lock (overflow) overflow.Add(e); };
                // Timeup of 2.5 ms lies between the 2 ms high and 3 ms low periods, so only the
                // low period overruns it.
                pi.Channels[0].Timeup = 0.0025;      // the low period outlasts it
                pi.Enabled = true;
                var pw = new PulseWidth[2];
                Assert.Equal(ErrorCode.Success, pi.Read(2, pw));
                Assert.Equal(0.002, pw[0].HiPeriod, 9);
                Assert.Equal(0.003, pw[0].LoPeriod, 9);
                // Channel 1 has no modulator running and reads zero.
                Assert.Equal(0, pw[1].HiPeriod);
                Assert.True(WaitFor(() => { lock (overflow) return overflow.Count > 0; }));
                Assert.Equal(EventId.EvtCtrPwmInOverflow, overflow[0].Id);
                Assert.Equal(0, overflow[0].Channel);
            }
        }

        [Fact]
        public void UdCounterCountsResetsSnapsAndCompares()
        {
            using (var dout = Select(new InstantDoCtrl()))
            using (var ud = Select(new UdCounterCtrl()))
            {
                var got = new List<UdCntrEventArgs>();
                ud.UdCntrEvent += (s, e) => { lock (got) got.Add(e); };
                ud.ChannelStart = 0;
                ud.ChannelCount = 2;
                ud.Channels[0].InitialValue = 100;
                ud.Channels[1].CountingType = CountingType.DownCount;
                ud.Enabled = true;
                Assert.Equal(ErrorCode.Success, ud.CompareSetTable(0, 2, new[] { 102, 104 }));
                Pulses(dout, 0, 3);
                Pulses(dout, 1, 2);
                var v = new int[2];
                Assert.Equal(ErrorCode.Success, ud.Read(2, v));
                // Channel 0 starts at its InitialValue 100 and takes 3 edges to 103; channel 1
                // counts down from 0 through 2 edges to -2.
                Assert.Equal(new[] { 103, -2 }, v);
                Assert.True(WaitFor(() => { lock (got) return got.Count == 1; }));
                // Counting 101, 102, 103 passes 102 but never 104, so exactly one compare event
                // fires: the first table entry, at value 102.
                Assert.Equal(new[] { 1, 102 }, new[] { got[0].MatchedCount, got[0].MatchedValue });

                Assert.Equal(ErrorCode.Success, ud.CompareSetInterval(0, 105, 5, 3));
                // Clearing right after setting the interval means the next count through 105
                // raises nothing.
                Assert.Equal(ErrorCode.Success, ud.CompareClear(0));
                Assert.Equal(ErrorCode.Success, ud.SnapStart(EventId.DiintOfChannel0 + 1));
                Pulses(dout, 0, 3);                  // passes 105: cleared, no event
                // The pause lets any stray compare event land before the count of two is checked.
                Thread.Sleep(50);
                Pulses(dout, 1, 1);
                Assert.True(WaitFor(() => { lock (got) return got.Count == 2; }));
                Assert.Equal(EventId.DiintOfChannel0 + 1, got[1].Id);
                // The snapshot on DI channel 1's edge holds both counters: 103 plus 3 is 106, and
                // -2 less 1 is -3.
                Assert.Equal(new[] { 106, -3 }, new[] { got[1].Data[0], got[1].Data[1] });
                Assert.Equal(ErrorCode.Success, ud.SnapStop(EventId.DiintOfChannel0 + 1));

                Assert.Equal(ErrorCode.Success, ud.CompareSetInterval(0, 101, 1, 1));
                // Reset returns channel 0 to its InitialValue 100 and channel 1 to 0.
                Assert.Equal(ErrorCode.Success, ud.ValueReset());
                Assert.Equal(ErrorCode.Success, ud.Read(2, v));
                Assert.Equal(new[] { 100, 0 }, v);
                Pulses(dout, 0, 1);
                Pulses(dout, 1, 1);
                Assert.True(WaitFor(() => { lock (got) return got.Count == 3; }));
                Thread.Sleep(50);
                Assert.Equal(3, got.Count);          // the snap stopped
                // One edge on channel 0 reaches 101, the only point of an interval starting at 101
                // with one step.
                Assert.Equal(new[] { 1, 101 }, new[] { got[2].MatchedCount, got[2].MatchedValue });
            }
        }

        [Fact]
        public void AbsCounterReadsPositionAndStatusFromItsChannelSettings()
        {
            using (var dout = Select(new InstantDoCtrl(), 1))
            using (var abs = Select(new AbsCounterCtrl(), 1))
            {
                abs.ChannelStart = 2;
                abs.ChannelCount = 2;
                int p2, p3, st;
                // The single-value read returns the first channel, 2; the array read fills
                // channels 2 and 3 in that order.
                Assert.Equal(ErrorCode.Success, abs.Read(out p2));
                var pos = new int[2];
                Assert.Equal(ErrorCode.Success, abs.Read(2, pos));
                p3 = pos[1];
                Pulses(dout, 2, 6);
                Pulses(dout, 3, 1);
                abs.Channels[3].CodingType = CodingType.GrayCode;
                abs.Channels[2].CompareValue0 = p2 + 6;
                abs.Channels[2].Compare0Enabled = true;
                abs.Channels[2].CompareValue1 = p2 + 7;
                abs.Channels[2].Compare1Enabled = true;
                Assert.Equal(ErrorCode.Success, abs.Read(2, pos));
                Assert.Equal(p2 + 6, pos[0]);
                // Gray code of the binary position n is n ^ (n >> 1); for n = 5 that is 5 ^ 2 = 7.
                Assert.Equal((p3 + 1) ^ ((p3 + 1) >> 1), pos[1]);
                Assert.Equal(ErrorCode.Success, abs.StatusRead(out st));
                // Channel 2 sits exactly on CompareValue0 and short of CompareValue1; channel 3
                // has no compare enabled and reads 0.
                Assert.Equal(1, st);
                var status = new int[2];
                Assert.Equal(ErrorCode.Success, abs.StatusRead(2, status));
                Assert.Equal(new[] { 1, 0 }, status);
            }
        }

        [Fact]
        public void ErrorPaths()
        {
            using (var ec = new EventCounterCtrl())
            {
                // before a device is selected
                Assert.Equal(ErrorCode.ErrorFuncNotInited, Assert.Throws<DaqException>(() => ec.Enabled = true).Error);
                // A channel setting made before selection fails with a different code than
                // enabling.
                Assert.Equal(ErrorCode.ErrorDeviceNotOpened, Assert.Throws<DaqException>(() => ec.ChannelStart = 0).Error);
                Select(ec);
                // a channel the device lacks
                Assert.Equal(ErrorCode.ErrorParamOutOfRange, Assert.Throws<DaqException>(() => ec.ChannelStart = 4).Error);
                // With ChannelStart 0, a count of 5 reaches past the device's last counter, as
                // does start 4 above.
                Assert.Equal(ErrorCode.ErrorParamOutOfRange, Assert.Throws<DaqException>(() => ec.ChannelCount = 5).Error);
                // a capability the channel does not support: the model's counters have no gate
                Assert.Equal(ErrorCode.ErrorPropValueNotSpted, Assert.Throws<DaqException>(() => ec.Channels[0].Gated = true).Error);
            }
        }
    }
}
