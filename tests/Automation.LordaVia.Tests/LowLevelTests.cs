using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using Automation.LordaVia;
using Xunit;

namespace Automation.LordaVia.Tests
{
    // The low-level layer of part 001 ("BioDaq.dll" through the stand-in).
    public class LowLevelTests
    {
        /// <summary>
        /// Fails the test unless module index 0 of the type exists. The cast throws if the module
        /// is not a T.
        /// </summary>
        static T Module<T>(LordaViaDevice dev, ModuleType type) where T : LordaViaModule
        {
            LordaViaModule m;
            Assert.Equal(ErrorCode.Success, dev.GetModule(type, 0, out m));
            return (T)m;
        }

        [Fact]
        public void EnumeratesDevicesAndModules()
        {
            var devices = new List<string>();
            LordaViaEnumerator.EnumerateDevices(a => { devices.Add(a.DeviceNumber + ":" + a.Description); return true; });
            Assert.Equal(new[] { "0:DemoDevice,BID#0", "1:DemoDevice,BID#1" }, devices);

            var modules = new List<string>();
            LordaViaEnumerator.EnumerateModules(ModuleType.DaqCounter, a =>
            {
                modules.Add(a.DeviceNumber + "/" + a.ModuleIndex + ":" + (a.Module is LordaViaCntr));
                return true;
            });
            Assert.Equal(new[] { "0/0:True", "1/0:True" }, modules);
        }

        [Fact]
        public void DeviceOpenModulesRegistersPrivateRegionReset()
        {
            LordaViaDevice dev, byDesc;
            // Opening by description has to resolve to the same device number the enumeration
            // reported.
            Assert.Equal(ErrorCode.Success, LordaViaDevice.Open("DemoDevice,BID#1", AccessMode.ModeWrite, out byDesc));
            Assert.Equal(1, byDesc.DeviceNumber);
            byDesc.Close();

            Assert.Equal(ErrorCode.Success, LordaViaDevice.Open(0, AccessMode.ModeWrite, out dev));
            LordaViaAi ai; LordaViaAo ao; LordaViaDio dio; LordaViaCntr cntr;
            Assert.Equal(ErrorCode.Success, dev.GetModule(0, out ai));
            Assert.Equal(ErrorCode.Success, dev.GetModule(0, out ao));
            Assert.Equal(ErrorCode.Success, dev.GetModule(0, out dio));
            Assert.Equal(ErrorCode.Success, dev.GetModule(0, out cntr));
            Assert.NotNull(ai); Assert.NotNull(ao); Assert.NotNull(dio); Assert.NotNull(cntr);

            var regs = new byte[4];
            Assert.Equal(ErrorCode.Success, dev.WriteRegister(16, 4, new byte[] { 1, 2, 3, 4 }));
            Assert.Equal(ErrorCode.Success, dev.ReadRegister(16, 4, regs));
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, regs);
            var priv = new byte[3];
            Assert.Equal(ErrorCode.Success, dev.WritePrivateRegion(0, 3, new byte[] { 7, 8, 9 }));
            Assert.Equal(ErrorCode.Success, dev.ReadPrivateRegion(0, 3, priv));
            Assert.Equal(new byte[] { 7, 8, 9 }, priv);

            Assert.Equal(ErrorCode.Success, dev.RefreshProperties());
            WaitHandle changed;
            Assert.Equal(ErrorCode.Success, dev.Event.GetHandle(EventId.EvtPropertyChanged, out changed));
            // Notification is switched on and the handle is taken before the Set, so the change
            // signals the event.
            dev.Property.NotifyPropertyChanged = 1;
            Assert.Equal(ErrorCode.Success, dev.Property.Set(PropertyId.CFG_DeviceLoadingTimeInit, 0));
            Assert.True(changed.WaitOne(2000));

            byte port;
            Assert.Equal(ErrorCode.Success, dio.DoWrite(0, 0x3C));
            // The reset must clear DO port 0, because DI port 0 then reads 0 although 0x3C was
            // written.
            Assert.Equal(ErrorCode.Success, dev.Reset(0));
            Assert.Equal(ErrorCode.Success, dio.DiRead(0, out port));
            Assert.Equal(0, port);
            dev.Close();
        }

        [Fact]
        public void AiReadsWhatAoDrivesBufferedAndScaled()
        {
            LordaViaDevice dev;
            Assert.Equal(ErrorCode.Success, LordaViaDevice.Open(0, AccessMode.ModeWrite, out dev));
            var ai = Module<LordaViaAi>(dev, ModuleType.DaqAi);
            var ao = Module<LordaViaAo>(dev, ModuleType.DaqAo);
            Assert.Equal(ErrorCode.Success, ao.Write(0, 2.5));
            Assert.Equal(ErrorCode.Success, ao.Write(1, -4.0));

            var scaled = new double[3];
            var raw = new ushort[3];
            unsafe
            {
                // A null raw pointer asks for scaled values only. Channel 2 is never driven, so it
                // is expected to read 0 V.
                fixed (double* s = scaled) Assert.Equal(ErrorCode.Success, LordaViaApi.AdxAiReadSamples(ai.Handle, 0, 3, null, s));
                Assert.Equal(ErrorCode.Success, ai.Property.Set(PropertyId.CFG_VrgTypeOfChannels, 4)); // ch 0: +/-5 V
                // The raw read comes after the range change, so the code follows +/-5 V: (2.5 + 5)
                // / 10 of 65535 is about 49151, which is 0xBFFF.
                fixed (ushort* r = raw) Assert.Equal(ErrorCode.Success, LordaViaApi.AdxAiReadSamples(ai.Handle, 0, 1, r, null));
            }
            Assert.Equal(2.5, scaled[0], 2); Assert.Equal(-4.0, scaled[1], 2); Assert.Equal(0.0, scaled[2], 2);
            Assert.Equal(0xBFFF, raw[0]); // 2.5 V of +/-5 V over 16 bits

            Assert.Equal(ErrorCode.Success, ai.Property.Set(PropertyId.CFG_ScanChannelCount, 2));
            IntPtr buffer;
            Assert.Equal(ErrorCode.Success, ai.BfdAiPrepare(4, out buffer));
            WaitHandle ready;
            Assert.Equal(ErrorCode.Success, ai.Event.GetHandle(EventId.EvtBufferedAiDataReady, out ready));
            Assert.Equal(ErrorCode.Success, ai.BfdAiRunOnce(true));
            Assert.True(ready.WaitOne(2000));
            var data = new double[4];
            int offset = 0;
            Assert.Equal(ErrorCode.Success, ai.BfdAiScaleData(buffer, data, 4, ref offset));
            // With two channels per scan, 4 samples are two scans, so the values alternate between
            // channel 0 and channel 1.
            Assert.Equal(new[] { 2.5, -4.0, 2.5, -4.0 }, Array.ConvertAll(data, x => Math.Round(x, 2)));
            Assert.Equal(ErrorCode.Success, ai.BfdAiRelease());
            dev.Close();
        }

        [Fact]
        public void AoWritesRawAndBuffered()
        {
            LordaViaDevice dev;
            Assert.Equal(ErrorCode.Success, LordaViaDevice.Open(0, AccessMode.ModeWrite, out dev));
            var ai = Module<LordaViaAi>(dev, ModuleType.DaqAi);
            var ao = Module<LordaViaAo>(dev, ModuleType.DaqAo);
            Func<int, double> read = ch =>
            {
                double v = double.NaN;
                // NaN as the start value makes a read that never writes the sample fail the
                // comparison.
                unsafe { Assert.Equal(ErrorCode.Success, LordaViaApi.AdxAiReadSamples(ai.Handle, ch, 1, null, &v)); }
                return Math.Round(v, 2);
            };
            Assert.Equal(ErrorCode.Success, ao.Write(1, (short)0xFFF));   // full scale of +/-10 V
            Assert.Equal(10.0, read(1));

            Assert.Equal(ErrorCode.Success, ao.Property.Set(PropertyId.CFG_ScanChannelCount, 2));
            IntPtr buffer;
            Assert.Equal(ErrorCode.Success, ao.BfdAoPrepare(4, out buffer));
            int offset = 0;
            // Four values over two channels make two scans. After one run the last scan (3.0,
            // -3.0) is what stays on the outputs.
            Assert.Equal(ErrorCode.Success, ao.BfdAoScaleData(new[] { 1.0, 2.0, 3.0, -3.0 }, buffer, 4, ref offset));
            Assert.Equal(ErrorCode.Success, ao.BfdAoRunOnce(false));
            Assert.Equal(3.0, read(0), 1);
            Assert.Equal(-3.0, read(1), 1);
            Assert.Equal(ErrorCode.Success, ao.BfdAoStop(1));   // any action but 0 releases the buffer
            // After BfdAoStop(1) the buffer is gone, so running again reports not inited instead
            // of reusing the old data.
            Assert.Equal(ErrorCode.ErrorFuncNotInited, ao.BfdAoRunOnce(false));
            dev.Close();
        }

        [Fact]
        public void DioPortsBitsReadBackAndBuffered()
        {
            LordaViaDevice dev;
            Assert.Equal(ErrorCode.Success, LordaViaDevice.Open(1, AccessMode.ModeWrite, out dev));
            var dio = Module<LordaViaDio>(dev, ModuleType.DaqDio);
            byte v, bit;
            IntPtr snap;
            WaitHandle snapped;
            EventId line9 = EventId.DiintOfChannel0 + 9;   // DI port 1 bit 1
            Assert.Equal(ErrorCode.Success, dio.Event.GetHandle(line9, out snapped));
            // The snapshot is armed before the writes so that setting bit 1 of port 1 triggers it.
            Assert.Equal(ErrorCode.Success, dio.DiSnapStart(line9, 1, 1, out snap));
            Assert.Equal(ErrorCode.Success, dio.DoWrite(1, 0xA5));
            // 0xA5 has bit 1 clear; setting it gives 0xA7. The snapshot and the DI read both
            // expect that value, so DO port 1 is read back on DI port 1.
            Assert.Equal(ErrorCode.Success, dio.DoWriteBit(1, 1, 1));
            Assert.True(snapped.WaitOne(2000));
            Assert.Equal(0xA7, Marshal.ReadByte(snap));
            Assert.Equal(ErrorCode.Success, dio.DiSnapStop(line9));
            Assert.Equal(ErrorCode.Success, dio.DiRead(1, out v));
            Assert.Equal(0xA7, v);
            // 0xA7 has bit 2 set and bit 3 clear, which the next bit reads check.
            Assert.Equal(ErrorCode.Success, dio.DiReadBit(1, 2, out bit));
            Assert.Equal(1, bit);
            Assert.Equal(ErrorCode.Success, dio.DoRead(1, out v));
            Assert.Equal(0xA7, v);
            Assert.Equal(ErrorCode.Success, dio.DoReadBit(1, 3, out bit));
            Assert.Equal(0, bit);

            IntPtr outBuf, inBuf;
            Assert.Equal(ErrorCode.Success, dio.Property.Set(PropertyId.CFG_DoScanPortCount, 2));
            Assert.Equal(ErrorCode.Success, dio.Property.Set(PropertyId.CFG_DiScanPortCount, 2));
            Assert.Equal(ErrorCode.Success, dio.BfdDoPrepare(2, out outBuf));
            // The DO buffer is filled before either run. DO runs before DI so the DI scan captures
            // the bytes just written.
            Marshal.Copy(new byte[] { 0x66, 0x99 }, 0, outBuf, 2);
            Assert.Equal(ErrorCode.Success, dio.BfdDiPrepare(2, out inBuf));
            Assert.Equal(ErrorCode.Success, dio.BfdDoRunOnce(false));
            Assert.Equal(ErrorCode.Success, dio.BfdDiRunOnce(false));
            var got = new byte[2];
            Marshal.Copy(inBuf, got, 0, 2);
            Assert.Equal(new byte[] { 0x66, 0x99 }, got);
            Assert.Equal(ErrorCode.Success, dio.BfdDoStop(1));   // any action but 0 releases the buffer
            Assert.Equal(ErrorCode.ErrorFuncNotInited, dio.BfdDoRunOnce(false));
            Assert.Equal(ErrorCode.Success, dio.BfdDiRelease());
            dev.Close();
        }

        [Fact]
        public void CountersCountMeasureAndPutOut()
        {
            LordaViaDevice dev;
            Assert.Equal(ErrorCode.Success, LordaViaDevice.Open(0, AccessMode.ModeWrite, out dev));
            var dio = Module<LordaViaDio>(dev, ModuleType.DaqDio);
            var cntr = Module<LordaViaCntr>(dev, ModuleType.DaqCounter);
            // Each pulse is a rising then a falling edge on DO port 0 bit k. The counts below
            // expect counter k to see those edges.
            Action<int, int> pulses = (k, n) => { for (int i = 0; i < n; i++) { dio.DoWriteBit(0, k, 1); dio.DoWriteBit(0, k, 0); } };

            int count;
            Assert.Equal(ErrorCode.Success, cntr.EventCountStart(2, 1));
            pulses(2, 3);
            Assert.Equal(ErrorCode.Success, cntr.EventCountRead(2, out count));
            Assert.Equal(3, count);

            Assert.Equal(ErrorCode.Success, cntr.UpDownCountStart(3, 1, true));
            pulses(3, 2);
            Assert.Equal(ErrorCode.Success, cntr.UpDownCountRead(3, out count));
            Assert.Equal(2, count);
            IntPtr load, hold;
            EventId line3 = EventId.DiintOfChannel0 + 3;   // DI port 0 bit 3, driven by DO port 0 bit 3
            Assert.Equal(ErrorCode.Success, cntr.CounterSnapStart(line3, 3, 1, out load, out hold));
            Assert.Equal(ErrorCode.Success, cntr.UpDownCountValueReset(3, 1));
            Assert.Equal(ErrorCode.Success, cntr.UpDownCountRead(3, out count));
            Assert.Equal(0, count);
            WaitHandle reached;
            var table = new[] { 1, 3, 5 };
            Assert.Equal(ErrorCode.Success, cntr.Event.GetHandle(EventId.EvtUdCounter + 3, out reached));
            Assert.Equal(ErrorCode.Success, cntr.CounterCompareSetTable(3, table.Length, table));
            // Four pulses take the count from 0 to 4. That passes table entries 1 and 3 but not 5.
            pulses(3, 4);
            Assert.True(reached.WaitOne(2000));
            Assert.Equal(2, cntr.Event.GetStatus(EventId.EvtUdCounter + 3));   // 1 and 3 reached, 5 not
            Assert.Equal(new[] { 2, 4 }, new[] { Marshal.ReadInt32(load), Marshal.ReadInt32(hold) });
            Assert.Equal(ErrorCode.Success, cntr.CounterSnapStop(line3));

            double f, hi, lo;
            // The frequency given to counter 0 is expected back exactly from the frequency
            // measurement on the same counter.
            Assert.Equal(ErrorCode.Success, cntr.Property.Set(PropertyId.CFG_TmrFrequencyOfCounters, 250.0));
            Assert.Equal(ErrorCode.Success, cntr.TimerPulseStart(0, 1));
            Assert.Equal(ErrorCode.Success, cntr.FreqMeasureStart(0, 1));
            Assert.Equal(ErrorCode.Success, cntr.FreqMeasureRead(0, out f));
            Assert.Equal(250.0, f);

            // The counter is reset before PWM so the timer pulse started above no longer drives
            // counter 0.
            Assert.Equal(ErrorCode.Success, cntr.Reset(0, 1));
            Assert.Equal(ErrorCode.Success, cntr.Property.Set(PropertyId.CFG_PoHiPeriodOfCounters, 0.002));
            Assert.Equal(ErrorCode.Success, cntr.Property.Set(PropertyId.CFG_PoLoPeriodOfCounters, 0.003));
            Assert.Equal(ErrorCode.Success, cntr.PwmOutStart(0, 1));
            Assert.Equal(ErrorCode.Success, cntr.PwmInStart(0, 1));
            Assert.Equal(ErrorCode.Success, cntr.PwmInRead(0, out hi, out lo));
            Assert.Equal(0.002, hi); Assert.Equal(0.003, lo);

            Assert.Equal(ErrorCode.Success, cntr.Property.Set(PropertyId.CFG_OsDelayCountOfCounters, 20));
            Assert.Equal(ErrorCode.Success, cntr.OneShotStart(0, 1));
            // Polls for at most 100 x 10 ms, about one second, until the one-shot event is
            // flagged.
            for (int i = 0; i < 100 && cntr.Event.GetStatus(EventId.EvtCtrOneShot) == 0; i++) Thread.Sleep(10);
            Assert.Equal(1, cntr.Event.GetStatus(EventId.EvtCtrOneShot));
            Assert.Equal(ErrorCode.Success, cntr.Reset(0, 4));
            dev.Close();
        }

        [Fact]
        public void MissingDeviceModuleOrClosedDeviceGivesErrors()
        {
            LordaViaDevice dev;
            // A failed open leaves the out value null.
            Assert.Equal(ErrorCode.ErrorDeviceNotExist, LordaViaDevice.Open(7, AccessMode.ModeRead, out dev));
            Assert.Null(dev);
            Assert.Equal(ErrorCode.ErrorDeviceNotExist, LordaViaDevice.Open("NoSuchDevice,BID#9", AccessMode.ModeRead, out dev));

            Assert.Equal(ErrorCode.Success, LordaViaDevice.Open(0, AccessMode.ModeRead, out dev));
            LordaViaAi ai;
            // Device 0 has only AI module index 0, so index 1 is out of range and yields null.
            Assert.Equal(ErrorCode.ErrorParamOutOfRange, dev.GetModule(1, out ai));
            Assert.Null(ai);
            dev.Close();
            // After Close the same object answers with an error code instead of throwing.
            Assert.Equal(ErrorCode.ErrorHandleNotValid, dev.GetModule(0, out ai));
            Assert.Equal(ErrorCode.ErrorHandleNotValid, dev.ReadRegister(0, 1, new byte[1]));
        }
    }
}
