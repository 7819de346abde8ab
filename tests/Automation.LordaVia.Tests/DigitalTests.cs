using System;
using System.Collections.Generic;
using System.Threading;
using Automation.LordaVia;
using Xunit;

namespace Automation.LordaVia.Tests
{
    // Instant and buffered digital input and output; DO port p drives DI port p.
    public class DigitalTests
    {
        [Fact]
        public void InstantDoWritesWhatTheInputReads()
        {
            using (var dout = new InstantDoCtrl())
            using (var din = new InstantDiCtrl())
            {
                dout.SelectedDevice = new DeviceInformation(1);
                din.SelectedDevice = new DeviceInformation(1);
                Assert.Equal(ErrorCode.Success, dout.Write(0, 2, new byte[] { 0xA5, 0x3C }));
                // Setting port 1 bit 0 turns 0x3C into 0x3D.
                Assert.Equal(ErrorCode.Success, dout.WriteBit(1, 0, 1));
                // The single-port write replaces 0xA5 on port 0 with 0x0F.
                Assert.Equal(ErrorCode.Success, dout.Write(0, (byte)0x0F));

                byte b;
                var ports = new byte[2];
                Assert.Equal(ErrorCode.Success, dout.Read(0, 2, ports));
                Assert.Equal(new byte[] { 0x0F, 0x3D }, ports);
                // 0x3D is 0011 1101, so bit 2 is 1; bit 4 of 0x0F, read below, is 0.
                Assert.Equal(ErrorCode.Success, dout.ReadBit(1, 2, out b));
                Assert.Equal(1, b);

                Assert.Equal(ErrorCode.Success, din.Read(0, 2, ports));
                Assert.Equal(new byte[] { 0x0F, 0x3D }, ports);
                Assert.Equal(ErrorCode.Success, din.Read(1, out b));
                Assert.Equal(0x3D, b);
                Assert.Equal(ErrorCode.Success, din.ReadBit(0, 4, out b));
                Assert.Equal(0, b);
            }
        }

        [Fact]
        public void InstantDiSnapEventsFromTheWiredOutput()
        {
            using (var dout = new InstantDoCtrl())
            using (var din = new InstantDiCtrl())
            {
                dout.SelectedDevice = new DeviceInformation(1);
                din.SelectedDevice = new DeviceInformation(1);
                // Both ports start at 0, so only the writes after SnapStart make edges and
                // changes.
                dout.Write(0, 2, new byte[] { 0, 0 });
                din.DiintChannels[9].Enabled = true;          // port 1 bit 1
                din.DiintChannels[9].TrigEdge = ActiveSignal.RisingEdge;
                din.DiCosintPorts[1].Mask = 0xF0;
                din.DiPmintPorts[0].Mask = 0x0F;
                din.DiPmintPorts[0].Pattern = 0x05;
                din.NoiseFilterBlockTime = 5;
                din.NoiseFilterBlockTime = 500;               // out of the feature's range: refused
                Assert.Equal(5, din.NoiseFilterBlockTime);

                var events = new List<string>();
                // Subtracting EvtDiInterrupt from the id gives the interrupt channel, 9 here.
                din.Interrupt += (s, e) => events.Add("int " + (e.Id - EventId.EvtDiInterrupt) + " " + e.PortData[1]);
                din.ChangeOfState += (s, e) => events.Add("cos " + e.SrcNum + " " + e.PortData[1]);
                din.PatternMatch += (s, e) => events.Add("pm " + e.SrcNum + " " + e.PortData[0]);
                dout.Write(1, (byte)0x02);                    // before SnapStart: nothing
                Assert.Equal(ErrorCode.Success, din.SnapStart());
                // Port 1 falls to 0 with no rising edge, and its bits under mask 0xF0 stay 0, so
                // nothing is raised.
                dout.Write(1, (byte)0x00);
                dout.Write(1, (byte)0x02);                    // rising edge on bit 1
                // 0x12 is 18, the value the change event reports; bit 1 stays high, so no second
                // interrupt.
                dout.Write(1, (byte)0x12);                    // change in the masked high bits
                dout.Write(0, (byte)0xF5);                    // low bits match 0x05
                dout.Write(0, (byte)0xE5);                    // still matching: no new event
                Assert.Equal(ErrorCode.Success, din.SnapStop());
                dout.Write(1, (byte)0x00);
                // Expected: interrupt channel 9 with port 1 at 2, a port 1 change with 0x12 = 18,
                // a port 0 match with 0xF5 = 245. The writes after SnapStop add nothing, and the
                // check runs with no wait.
                Assert.Equal(new[] { "int 9 2", "cos 1 18", "pm 0 245" }, events);

                // Port 1 was last written 0x00, so inverted it reads 0xFF.
                din.Ports[1].DiInversePort = 0xFF;            // the input now reads the output inverted
                byte b;
                din.Read(1, out b);
                Assert.Equal(0xFF, b);
            }
        }

        /// <summary>
        /// Returns nothing; callers assert on the condition afterwards.
        /// </summary>
        static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 200 && !done(); i++) Thread.Sleep(10);
        }

        [Fact]
        public void BufferedDiSamplesTheWiredOutput()
        {
            using (var dout = new InstantDoCtrl())
            using (var bdi = new BufferedDiCtrl())
            {
                dout.SelectedDevice = new DeviceInformation(1);
                bdi.SelectedDevice = new DeviceInformation(1);
                dout.Write(0, 2, new byte[] { 0x5A, 0xC3 });
                // 2 ports times 4 scans times 2 sections is 16 bytes, the BufferCapacity checked
                // after Prepare.
                bdi.ScanPort.PortCount = 2;
                bdi.ScanPort.SectionLength = 4;
                bdi.ScanPort.SectionCount = 2;
                bdi.ConvertClock.Rate = 1000;
                bdi.Streaming = true;

                var got = new List<byte>();
                var errors = new List<ErrorCode>();
                int sections = 0, stopped = 0;
                bdi.DataReady += (s, e) =>
                {
                    // Each section delivers e.Count bytes; GetData's code is kept so all reads can
                    // be asserted successful.
                    var data = new byte[e.Count];
                    errors.Add(bdi.GetData(e.Count, data));
                    got.AddRange(data);
                    sections++;
                };
                bdi.Stopped += (s, e) => stopped++;
                Assert.Equal(ErrorCode.Success, bdi.Prepare());
                Assert.Equal(16, bdi.BufferCapacity);
                Assert.Equal(ErrorCode.Success, bdi.Start());
                WaitFor(() => sections >= 3);              // streaming: more sections than the buffer holds
                Assert.Equal(ErrorCode.Success, bdi.Stop());
                WaitFor(() => stopped == 1);

                Assert.Equal(1, stopped);
                // At least 3 sections of 8 bytes each, so at least 24 bytes.
                Assert.True(got.Count >= 24);
                Assert.All(errors, e => Assert.Equal(ErrorCode.Success, e));
                // Samples interleave port 0 then port 1 for each scan.
                for (int i = 0; i < got.Count; i++) Assert.Equal(i % 2 == 0 ? 0x5A : 0xC3, got[i]);

                using (var ao = new InstantAoCtrl())
                {
                    ao.SelectedDevice = new DeviceInformation(1);
                    // AO 0 starts at 0 V, below the trigger level, so RunOnce waits for the late
                    // thread.
                    ao.Write(0, 0.0);
                    bdi.Streaming = false;
                    bdi.Trigger.Source = (SignalDrop)16;          // AI channel 0
                    bdi.Trigger.Action = (TriggerAction)1;        // start
                    bdi.Trigger.Level = 1.0;
                    got.Clear();
                    // The pattern changes before AO 0 rises past the 1.0 level, so every sample
                    // taken after the trigger holds 0x66 and 0x99.
                    var late = new Thread(() => { Thread.Sleep(100); dout.Write(0, 2, new byte[] { 0x66, 0x99 }); ao.Write(0, 2.0); });
                    late.Start();
                    Assert.Equal(ErrorCode.Success, bdi.RunOnce());   // one pass after the trigger; returns when it ends
                    late.Join();
                }
                // The streaming stop and the triggered run each raise Stopped once.
                Assert.Equal(2, stopped);
                Assert.Equal(16, got.Count);                          // two sections of 4 scans of 2 ports
                for (int i = 0; i < got.Count; i++) Assert.Equal(i % 2 == 0 ? 0x66 : 0x99, got[i]);
            }
        }

        [Fact]
        public void BufferedDoWritesItsDataOnTheWiredInput()
        {
            using (var dout = new InstantDoCtrl())
            using (var bdo = new BufferedDoCtrl())
            using (var din = new InstantDiCtrl())
            {
                dout.SelectedDevice = new DeviceInformation(1);
                bdo.SelectedDevice = new DeviceInformation(1);
                din.SelectedDevice = new DeviceInformation(1);
                Assert.Null(bdo.Trigger1);                        // the stand-in reports one trigger
                dout.Write(1, (byte)0);
                // One port, 3 scans a section, 2 sections: 6 bytes, the length of data.
                bdo.ScanPort.PortStart = 1;
                bdo.ScanPort.PortCount = 1;
                bdo.ScanPort.SectionLength = 3;
                bdo.ScanPort.SectionCount = 2;
                bdo.ConvertClock.Rate = 1000;
                // With mask 0xFF and every data byte differing from the one before, each output
                // sample is a change, so seen must equal data in order.
                din.DiCosintPorts[1].Mask = 0xFF;
                var seen = new List<byte>();
                din.ChangeOfState += (s, e) => seen.Add(e.PortData[1]);
                din.SnapStart();

                var sent = new List<int>();
                int stopped = 0;
                bdo.DataTransmitted += (s, e) => sent.Add(e.Count);
                bdo.Stopped += (s, e) => stopped++;
                var data = new byte[] { 0x11, 0x22, 0x33, 0x44, 0x55, 0x66 };
                Assert.Equal(ErrorCode.Success, bdo.Prepare());
                Assert.Equal(ErrorCode.Success, bdo.SetData(6, data));
                int before = -1;
                using (var ao = new InstantAoCtrl())
                {
                    ao.SelectedDevice = new DeviceInformation(1);
                    ao.Write(0, 0.0);
                    bdo.Trigger.Source = (SignalDrop)16;          // AI channel 0
                    bdo.Trigger.Action = (TriggerAction)1;        // start
                    bdo.Trigger.Level = 1.0;
                    var late = new Thread(() => { Thread.Sleep(100); before = seen.Count; ao.Write(0, 2.0); });
                    late.Start();
                    Assert.Equal(ErrorCode.Success, bdo.RunOnce());   // one pass after the trigger; returns when it ends
                    late.Join();
                }
                // before was read while AO 0 was still at 0 V.
                Assert.Equal(0, before);                              // nothing put out before the trigger
                Assert.Equal(1, stopped);
                // One DataTransmitted per 3-byte section.
                Assert.Equal(new[] { 3, 3 }, sent);
                Assert.Equal(data, seen);
                bdo.Trigger.Action = (TriggerAction)0;

                bdo.ConvertClock.Rate = 10;                       // a section now takes 300 ms
                Assert.Equal(ErrorCode.Success, bdo.Start());
                // Stop(0) comes long before the 300 ms section ends.
                Assert.Equal(ErrorCode.Success, bdo.Stop(0));
                WaitFor(() => stopped == 2);
                Assert.Equal(2, stopped);
                Assert.Equal(2, sent.Count);                      // stopped before its first section
                Assert.Equal(ErrorCode.Success, bdo.Start());
                Assert.Equal(ErrorCode.Success, bdo.Stop(1));
                Assert.Equal(ControlState.Idle, bdo.State);       // any action but 0 releases the buffer
            }
        }

        [Fact]
        public void BufferedDiBufferErrors()
        {
            using (var bdi = new BufferedDiCtrl())
            {
                bdi.SelectedDevice = new DeviceInformation(1);
                // GetData before Prepare is refused.
                Assert.Equal(ErrorCode.ErrorFuncNotInited, bdi.GetData(4, new byte[4]));
                Assert.Equal(ErrorCode.Success, bdi.Prepare());
                // A 3-byte array cannot take 4 samples.
                Assert.Equal(ErrorCode.ErrorBufferTooSmall, bdi.GetData(4, new byte[3]));
            }
        }
    }
}
