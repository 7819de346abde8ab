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
