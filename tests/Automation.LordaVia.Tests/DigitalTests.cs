using System;
using System.Collections.Generic;
using System.Threading;
using Automation.LordaVia;
using Xunit;

namespace Automation.LordaVia.Tests
{
    // J11-J14: instant and buffered digital input and output; DO port p drives DI port p.
    public class DigitalTests
    {
        [Fact]
        public void J12_InstantDoWritesWhatTheInputReads()
        {
            using (var dout = new InstantDoCtrl())
            using (var din = new InstantDiCtrl())
            {
                dout.SelectedDevice = new DeviceInformation(1);
                din.SelectedDevice = new DeviceInformation(1);
                Assert.Equal(ErrorCode.Success, dout.Write(0, 2, new byte[] { 0xA5, 0x3C }));
                Assert.Equal(ErrorCode.Success, dout.WriteBit(1, 0, 1));
                Assert.Equal(ErrorCode.Success, dout.Write(0, (byte)0x0F));

                byte b;
                var ports = new byte[2];
                Assert.Equal(ErrorCode.Success, dout.Read(0, 2, ports));
                Assert.Equal(new byte[] { 0x0F, 0x3D }, ports);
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
        public void J11_InstantDiSnapEventsFromTheWiredOutput()
        {
            using (var dout = new InstantDoCtrl())
            using (var din = new InstantDiCtrl())
            {
                dout.SelectedDevice = new DeviceInformation(1);
                din.SelectedDevice = new DeviceInformation(1);
                dout.Write(0, 2, new byte[] { 0, 0 });
                din.DiintChannels[9].Enabled = true;          // port 1 bit 1
                din.DiintChannels[9].TrigEdge = ActiveSignal.RisingEdge;
                din.DiCosintPorts[1].Mask = 0xF0;
                din.DiPmintPorts[0].Mask = 0x0F;
                din.DiPmintPorts[0].Pattern = 0x05;
                din.NoiseFilterBlockTime = 5;
                din.NoiseFilterBlockTime = 500;               // out of the feature's range: refused
                Assert.Equal(5, din.NoiseFilterBlockTime);
                Assert.Equal(100, din.Features.DiNoiseFilterBlockTimeRange.Max);

                var events = new List<string>();
                din.Interrupt += (s, e) => events.Add("int " + (e.Id - EventId.EvtDiInterrupt) + " " + e.PortData[1]);
                din.ChangeOfState += (s, e) => events.Add("cos " + e.SrcNum + " " + e.PortData[1]);
                din.PatternMatch += (s, e) => events.Add("pm " + e.SrcNum + " " + e.PortData[0]);
                dout.Write(1, (byte)0x02);                    // before SnapStart: nothing
                Assert.Equal(ErrorCode.Success, din.SnapStart());
                dout.Write(1, (byte)0x00);
                dout.Write(1, (byte)0x02);                    // rising edge on bit 1
                dout.Write(1, (byte)0x12);                    // change in the masked high bits
                dout.Write(0, (byte)0xF5);                    // low bits match 0x05
                dout.Write(0, (byte)0xE5);                    // still matching: no new event
                Assert.Equal(ErrorCode.Success, din.SnapStop());
                dout.Write(1, (byte)0x00);
                Assert.Equal(new[] { "int 9 2", "cos 1 18", "pm 0 245" }, events);

                din.Ports[1].DiInversePort = 0xFF;            // the input now reads the output inverted
                byte b;
                din.Read(1, out b);
                Assert.Equal(0xFF, b);
            }
        }

        [Fact]
        public void J11_J12_PortOrBitOutOfRange()
        {
            using (var dout = new InstantDoCtrl())
            using (var din = new InstantDiCtrl())
            {
                dout.SelectedDevice = new DeviceInformation(1);
                din.SelectedDevice = new DeviceInformation(1);
                byte b;
                Assert.Equal(ErrorCode.ErrorParamOutOfRange, dout.Write(2, (byte)1));
                Assert.Equal(ErrorCode.ErrorParamOutOfRange, dout.Write(1, 2, new byte[2]));
                Assert.Equal(ErrorCode.ErrorParamOutOfRange, dout.WriteBit(0, 8, 1));
                Assert.Equal(ErrorCode.ErrorParamOutOfRange, dout.ReadBit(-1, 0, out b));
                Assert.Equal(ErrorCode.ErrorParamOutOfRange, din.Read(2, out b));
                Assert.Equal(ErrorCode.ErrorParamOutOfRange, din.ReadBit(0, 8, out b));
            }
        }
    }
}
