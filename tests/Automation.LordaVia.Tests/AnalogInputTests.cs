using System;
using System.Threading;
using Automation.LordaVia;
using Xunit;

namespace Automation.LordaVia.Tests
{
    // J6-J8: instant, buffered and waveform analog input; what they read is what AO wrote
    // (AO channel k drives AI channel k, the other inputs read 0 V).
    public class AnalogInputTests
    {
        const ValueRange PlusMinus10V = (ValueRange)3, ZeroTo5V = (ValueRange)6;

        static InstantAoCtrl Output(int device, params double[] volts)
        {
            var ao = new InstantAoCtrl();
            ao.SelectedDevice = new DeviceInformation(device);
            Assert.Equal(ErrorCode.Success, ao.Write(0, volts.Length, volts));
            return ao;
        }

        [Fact]
        public void J6_InstantReadChannelsCjcAndSensorCalibration()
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
                Assert.Equal((int)Math.Round(12.5 / 20 * 0xFFFF), (ushort)raw[0]);

                // channel settings change what is read: a 0..5 V range clamps, differential subtracts
                ai.Channels[1].ValueRange = ZeroTo5V;
                Assert.Equal(ZeroTo5V, ai.Channels[1].ValueRange);
                Assert.Equal(ErrorCode.Success, ai.Read(1, 1, raw, scaled));
                Assert.Equal(0.0, scaled[0]);
                Assert.Equal(0, raw[0]);
                ai.Channels[0].SignalType = AiSignalType.Differential;
                Assert.Equal(ErrorCode.Success, ai.Read(0, out one));
                Assert.Equal(4.0, one, 6);
                ai.Channels[0].SignalType = AiSignalType.SingleEnded;

                // CJC: on a thermocouple range a channel reads CJC value + 100 * volts
                ai.Cjc.Value = 20;
                Assert.Equal(20.0, ai.Cjc.Value);
                ai.Channels[0].ValueRange = ValueRange.ThermocoupleJ;
                Assert.Equal(ErrorCode.Success, ai.Read(0, out one));
                Assert.Equal(270.0, one, 6);
                ai.Channels[0].ValueRange = PlusMinus10V;

                // sensor calibration takes what the channel sees now as its zero
                Assert.Equal(ErrorCode.Success, ai.runSensorCalibration(0));
                ao.Write(0, 3.0);
                Assert.Equal(ErrorCode.Success, ai.Read(0, out one));
                Assert.Equal(0.5, one, 6);
            }
        }

        [Fact]
        public void J6_ErrorPaths()
        {
            using (var ai = new InstantAiCtrl())
            {
                Assert.Equal(ErrorCode.ErrorFuncNotInited, ai.Read(0, out double v));
                Assert.Null(ai.Channels);
                ai.SelectedDevice = new DeviceInformation(1);
                Assert.Equal(ErrorCode.ErrorParamOutOfRange, ai.Read(8, out v));
                Assert.Equal(ErrorCode.ErrorParamOutOfRange, ai.Read(6, 3, new double[3]));
                Assert.Equal(ErrorCode.ErrorParamOutOfRange, ai.runSensorCalibration(9));
                var e = Assert.Throws<DaqException>(() => ai.Channels[0].ValueRange = (ValueRange)42);
                Assert.Equal(ErrorCode.ErrorPropValueNotSpted, e.Error);
            }
        }
    }
}
