using System;
using System.Collections.Generic;
using System.Threading;
using Automation.LordaVia;
using Xunit;

namespace Automation.LordaVia.Tests
{
    // J9-J10: instant and buffered analog output; AO channel k drives AI channel k of the stand-in.
    public class AnalogOutputTests
    {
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
        public void J9_InstantAoWritesWhatAiReads()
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
                Assert.Equal(ErrorCode.Success, ao.Write(0, (short)4095));
                Assert.Equal(new[] { 10.0, 7.5 }, ReadAi(0));
                Assert.Equal(ErrorCode.Success, ao.Write(0, 0));
                Assert.Equal(0.0, ReadAi(0)[0], 9);
            }
        }

        [Fact]
        public void J9_InstantAoRefusesValuesAndChannelsOutOfRange()
        {
            using (var ao = new InstantAoCtrl())
            {
                ao.SelectedDevice = new DeviceInformation(1);
                Assert.Equal(ErrorCode.Success, ao.Write(0, 4.0));
                ao.Channels[0].ValueRange = (ValueRange)6;           // 0..5 V
                Assert.Equal(ErrorCode.ErrorParamOutOfRange, ao.Write(0, 5.5));
                Assert.Equal(ErrorCode.ErrorParamOutOfRange, ao.Write(0, -0.5));
                Assert.Equal(ErrorCode.ErrorParamOutOfRange, ao.Write(0, (short)4096));
                Assert.Equal(ErrorCode.ErrorParamOutOfRange, ao.Write(2, 1.0));
                Assert.Equal(ErrorCode.ErrorParamOutOfRange, ao.Write(1, 2, new[] { 1.0, 1.0 }));
                var e = Assert.Throws<DaqException>(() => ao.Channels[1].ValueRange = ValueRange.ThermocoupleJ);
                Assert.Equal(ErrorCode.ErrorPropValueNotSpted, e.Error);
            }
        }
    }
}
