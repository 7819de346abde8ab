using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Automation.LordaVia;
using Xunit;

namespace Automation.LordaVia.Tests
{
    // Instant, buffered and waveform analog input; what they read is what AO wrote
    // (AO channel k drives AI channel k, the other inputs read 0 V).
    public class AnalogInputTests
    {
        const ValueRange PlusMinus10V = (ValueRange)3, ZeroTo5V = (ValueRange)6;

        /// <summary>
        /// Maps -10..+10 V linearly onto 0..0xFFFF: Code(2.5) = round(12.5 / 20 * 65535) = 40959.
        /// Code(0) is 32767.5, which Math.Round rounds to even: 32768.
        /// </summary>
        static int Code(double volts) => (int)Math.Round((volts + 10) / 20 * 0xFFFF);   // raw code on +/-10 V

        /// <summary>
        /// Writes volts to AO channels 0, 1, ... in order, which the matching AI channels then
        /// read. The caller holds the control in its using.
        /// </summary>
        static InstantAoCtrl Output(int device, params double[] volts)
        {
            var ao = new InstantAoCtrl();
            ao.SelectedDevice = new DeviceInformation(device);
            Assert.Equal(ErrorCode.Success, ao.Write(0, volts.Length, volts));
            return ao;
        }

        [Fact]
        public void InstantReadChannelsCjcAndSensorCalibration()
        {
            using (var ao = Output(0, 2.5, -1.5))
            using (var ai = new InstantAiCtrl())
            {
                ai.SelectedDevice = new DeviceInformation(0);
                Assert.Equal(8, ai.ChannelCount);

                Assert.Equal(ErrorCode.Success, ai.Read(0, out double one));
                Assert.Equal(2.5, one, 6);
                double[] scaled = new double[3];
                short[] raw = new short[3];
                Assert.Equal(ErrorCode.Success, ai.Read(0, 3, raw, scaled));
                Assert.Equal(new[] { 2.5, -1.5, 0.0 }, scaled);
                // raw is short, so a code above 32767 comes back negative (40959 reads as -24577);
                // the ushort cast restores it.
                Assert.Equal((int)Math.Round(12.5 / 20 * 0xFFFF), (ushort)raw[0]);

                // channel settings change what is read: a 0..5 V range clamps, differential subtracts
                ai.Channels[1].ValueRange = ZeroTo5V;
                Assert.Equal(ZeroTo5V, ai.Channels[1].ValueRange);
                Assert.Equal(ErrorCode.Success, ai.Read(1, 1, raw, scaled));
                // Channel 1 carries -1.5 V, below the 0..5 V range, so both the scaled and the raw
                // value clamp to 0.
                Assert.Equal(0.0, scaled[0]);
                Assert.Equal(0, raw[0]);
                ai.Channels[0].SignalType = AiSignalType.Differential;
                Assert.Equal(7, ai.ChannelCount);       // the pair of channels 0 and 1 counts once
                Assert.Equal(ErrorCode.Success, ai.Read(0, out one));
                // Differential reads channel 0 minus channel 1: 2.5 - (-1.5) = 4.0 V.
                Assert.Equal(4.0, one, 6);
                // Back to single-ended so the CJC and calibration checks read channel 0 alone.
                ai.Channels[0].SignalType = AiSignalType.SingleEnded;

                // CJC: on a thermocouple range a channel reads CJC value + 100 * volts
                ai.Cjc.Value = 20;
                Assert.Equal(20.0, ai.Cjc.Value);
                ai.Channels[0].ValueRange = ValueRange.ThermocoupleJ;
                Assert.Equal(ErrorCode.Success, ai.Read(0, out one));
                // 20 + 100 * 2.5 = 270.
                Assert.Equal(270.0, one, 6);
                ai.Channels[0].ValueRange = PlusMinus10V;

                // sensor calibration takes what the channel sees now as its zero
                Assert.Equal(ErrorCode.Success, ai.runSensorCalibration(0));
                ao.Write(0, 3.0);
                Assert.Equal(ErrorCode.Success, ai.Read(0, out one));
                // 3.0 - 2.5 = 0.5.
                Assert.Equal(0.5, one, 6);
            }
        }

        [Fact]
        public void InstantAiErrorPaths()
        {
            using (var ai = new InstantAiCtrl())
            {
                // Channels stays null until a device is selected.
                Assert.Null(ai.Channels);
                ai.SelectedDevice = new DeviceInformation(1);
                // An unlisted range is reported by a throw from the setter, not by a returned
                // code.
                var e = Assert.Throws<DaqException>(() => ai.Channels[0].ValueRange = (ValueRange)42);
                Assert.Equal(ErrorCode.ErrorPropValueNotSpted, e.Error);
            }
        }

        [Fact]
        public void BufferedAiTriggeredRunThenStreamingStop()
        {
            using (var ao = Output(0, 1.25, -0.5))
            using (var ai = new BufferedAiCtrl())
            {
                ai.SelectedDevice = new DeviceInformation(0);
                Assert.Null(ai.Trigger1);               // the stand-in reports one trigger
                ai.ScanChannel.ChannelStart = 0;
                ai.ScanChannel.ChannelCount = 3;
                ai.ScanChannel.Samples = 100;
                ai.ScanChannel.IntervalCount = 20;
                ai.ConvertClock.Rate = 3000;            // 3 channels converted in 1 ms
                ai.ScanClock.Rate = 1000;               // a scan every 1 ms
                ai.ScanClock.ScanCount = 60;            // the one-buffer run ends after 60 scans
                ai.Trigger.Source = (SignalDrop)17;     // stand-in drop: AI channel 1
                ai.Trigger.Edge = ActiveSignal.RisingEdge;
                ai.Trigger.Level = 0.0;
                ai.Trigger.Action = (TriggerAction)1;   // start on the trigger
                var ready = new List<BfdAiEventArgs>();
                var stopped = new SemaphoreSlim(0);
                ai.DataReady += (s, e) => { lock (ready) ready.Add(e); };
                ai.Stopped += (s, e) => stopped.Release();

                Assert.Equal(ErrorCode.Success, ai.Prepare());
                // 3 channels * 100 samples = 300.
                Assert.Equal(300, ai.BufferCapacity);
                Assert.Equal(ErrorCode.Success, ai.Start());
                Thread.Sleep(100);
                lock (ready) Assert.Empty(ready);       // AI channel 1 is still below the level
                var clock = Stopwatch.StartNew();
                ao.Write(1, 0.5);                       // rising edge across 0 V on AI channel 1
                Assert.True(stopped.Wait(3000));
                // 60 scans at 1000 per second need about 60 ms after the edge; 55 ms leaves room
                // for timer granularity.
                Assert.True(clock.Elapsed.TotalSeconds >= 0.055);
                lock (ready)
                {
                    // IntervalCount 20 scans * 3 channels = 60 samples per event; 3 events = 180
                    // samples = 60 scans.
                    Assert.Equal(new[] { 60, 60, 60 }, ready.Select(e => e.Count));
                    // Only the first event carries the trigger mark.
                    Assert.Equal(1, ready[0].MarkCount);
                }

                short[] raw = new short[3];
                Assert.Equal(ErrorCode.Success, ai.GetData(3, raw));
                // Even the first scan shows channel 1 at 0.5 V, so the buffer holds only scans
                // taken after the edge.
                Assert.Equal(new[] { Code(1.25), Code(0.5), Code(0) }, raw.Select(r => (int)(ushort)r));
                double[] scaled = new double[177];
                // 3 + 177 = 180 samples, all 60 scans; 177 = 59 scans * 3.
                Assert.Equal(ErrorCode.Success, ai.GetData(177, scaled));
                Assert.Equal(Enumerable.Repeat(new[] { 1.25, 0.5, 0.0 }, 59).SelectMany(x => x), scaled);

                ai.Trigger.Action = (TriggerAction)0;
                // With action 0 the run starts without waiting for an edge, and streaming keeps it
                // going until Stop.
                ai.Streaming = true;
                lock (ready) ready.Clear();
                Assert.Equal(ErrorCode.Success, ai.Start());
                // Polls up to 300 * 5 ms = 1.5 s for the first DataReady.
                for (int i = 0; i < 300; i++) { lock (ready) if (ready.Count > 0) break; Thread.Sleep(5); }
                Assert.Equal(ErrorCode.Success, ai.Stop());
                Assert.True(stopped.Wait(1000));
                Assert.Equal(ControlState.Stopped, ai.State);
                lock (ready) Assert.NotEmpty(ready);

                lock (ready) ready.Clear();
                Assert.Equal(ErrorCode.Success, ai.RunOnce());   // returns when its one-buffer pass has ended
                // Wait(0): Stopped must already have been raised by the time RunOnce returned.
                Assert.True(stopped.Wait(0));
                lock (ready) Assert.Equal(new[] { 60, 60, 60 }, ready.Select(e => e.Count));
            }
        }

        [Fact]
        public void WaveformAiRecordAndMarks()
        {
            using (var ao = Output(1, 0.0, 3.0))
            using (var ai = new WaveformAiCtrl())
            {
                ai.SelectedDevice = new DeviceInformation(1);
                Assert.Null(ai.Trigger1);               // the stand-in reports one trigger
                ai.Conversion.ChannelStart = 0;
                ai.Conversion.ChannelCount = 2;
                ai.Conversion.ClockRate = 1000;
                ai.Record.SectionLength = 25;
                ai.Record.SectionCount = 2;
                ai.Record.Cycles = 1;                   // 50 scans, then the run ends
                ai.Trigger.Source = (SignalDrop)16;     // stand-in drop: AI channel 0
                ai.Trigger.Level = 1.0;
                ai.Trigger.Action = (TriggerAction)1;
                var ready = new List<BfdAiEventArgs>();
                ai.DataReady += (s, e) => { lock (ready) ready.Add(e); };

                Assert.Equal(ErrorCode.Success, ai.Prepare());
                // 2 channels * 25 * 2 sections = 100.
                Assert.Equal(100, ai.BufferCapacity);
                Assert.Equal(ErrorCode.Success, ai.Start());
                // Before the trigger a 50 ms wait gets nothing and returns WarningFuncTimeout.
                Assert.Equal(ErrorCode.WarningFuncTimeout, ai.GetData(2, new double[2], 50, out int returned));
                Assert.Equal(0, returned);
                ao.Write(0, 2.0);                       // the trigger: AI channel 0 rises across 1 V

                short[] raw16 = new short[10];
                Assert.Equal(ErrorCode.Success, ai.GetData(10, raw16, 1000, out returned));
                Assert.Equal(10, returned);
                Assert.Equal(new[] { Code(2.0), Code(3.0) }, raw16.Take(2).Select(r => (int)(ushort)r));
                int[] raw32 = new int[10];
                Assert.Equal(ErrorCode.Success, ai.GetData(10, raw32, 1000, out returned));
                // int samples hold the code without sign, so no ushort cast is needed.
                Assert.Equal(new[] { Code(2.0), Code(3.0) }, raw32.Take(2));
                double[] scaled = new double[90];
                // The run holds 50 scans * 2 = 100 samples; 10 + 10 are already taken, so a
                // request for 90 gets the 80 left and WarningFuncStopped.
                Assert.Equal(ErrorCode.WarningFuncStopped, ai.GetData(90, scaled, 2000, out returned));
                Assert.Equal(80, returned);
                Assert.Equal(Enumerable.Repeat(new[] { 2.0, 3.0 }, 40).SelectMany(x => x), scaled.Take(80));
                lock (ready)
                {
                    Assert.Equal(new[] { 50, 50 }, ready.Select(e => e.Count));
                    // One DataReady per 25-scan section (50 samples); only the first carries the
                    // trigger mark.
                    Assert.Equal(new[] { 1, 0 }, ready.Select(e => e.MarkCount));
                }
            }
        }
    }
}
