using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using Automation.LordaVia;
using Xunit;

namespace Automation.LordaVia.Tests
{
    // Device list and selection, device control, control state, driver helpers, firmware.
    public class DeviceTests
    {
        [Fact]
        public void InstalledDevicesAndSelection()
        {
            var installed = DeviceCtrl.InstalledDevices;
            Assert.Equal(new[] { 0, 1 }, installed.Select(n => n.DeviceNumber));
            using (var ctrl = new FirmwareCtrls())
            {
                // Both lists give the same descriptions in the same order.
                Assert.Equal(installed.Select(n => n.Description), ctrl.SupportedDevices.Select(n => n.Description));

                ctrl.SelectedDevice = new DeviceInformation(1);
                Assert.True(ctrl.Initialized);
                Assert.Equal(installed[1].Description, ctrl.SelectedDevice.Description);

                // Selecting by description resolves to the matching device number.
                ctrl.SelectedDevice = new DeviceInformation(installed[0].Description);
                Assert.Equal(0, ctrl.SelectedDevice.DeviceNumber);
            }
        }

        [Fact]
        public void MissingDeviceThrowsAndLeavesNoneSelected()
        {
            using (var ctrl = new FirmwareCtrls())
            {
                var e = Assert.Throws<DaqException>(() => ctrl.SelectedDevice = new DeviceInformation(7));
                Assert.Equal(ErrorCode.ErrorDeviceNotExist, e.Error);
                Assert.Throws<DaqException>(() => ctrl.SelectedDevice = new DeviceInformation("NoSuchDevice,BID#9"));
                // After the failed selections, the control stays uninitialized and reports device
                // number -1.
                Assert.False(ctrl.Initialized);
                Assert.Equal(-1, ctrl.SelectedDevice.DeviceNumber);
            }
        }

        [Fact]
        public void DeviceControl()
        {
            using (var ctrl = new FirmwareCtrls())
            {
                DeviceCtrl dev = ctrl.Device;
                Assert.Equal(-1, dev.DeviceNumber);
                ctrl.SelectedDevice = new DeviceInformation(1);
                // The Device object taken before selection follows the later selection instead of
                // staying at -1.
                Assert.Equal(1, dev.DeviceNumber);
                Assert.Equal(ctrl.SelectedDevice.Description, dev.Description);
                Assert.Equal(ProductId.BD_DEMO, dev.ProductId);
                Assert.Equal(ErrorCode.Success, dev.Refresh());

                int changes = 0;
                EventHandler<DeviceEventArgs> onChange = (s, e) => { if (e.Id == EventId.EvtPropertyChanged) changes++; };
                dev.PropertyChanged += onChange;
                dev.BoardId = 5;
                Assert.Equal(5, dev.BoardId);
                // One set raises exactly one property-changed event.
                Assert.Equal(1, changes);
                dev.PropertyChanged -= onChange;
                dev.BoardId = 1;
                // With the handler removed, restoring the board id to 1 counts no further change.
                Assert.Equal(1, changes);

                byte[] written = { 1, 2, 3, 4 };
                Assert.Equal(ErrorCode.Success, dev.WriteRegister(0, 8, written.Length, written));
                byte[] read = new byte[4];
                Assert.Equal(ErrorCode.Success, dev.ReadRegister(0, 8, read.Length, read));
                Assert.Equal(written, read);

                Assert.Equal(ErrorCode.Success, dev.WritePrivateRegion(0, 3, new byte[] { 9, 8, 7 }));
                read = new byte[3];
                Assert.Equal(ErrorCode.Success, dev.ReadPrivateRegion(0, 3, read));
                Assert.Equal(new byte[] { 9, 8, 7 }, read);
                // An access of 4 bytes at offset 254 is refused through the return code, not an
                // exception.
                Assert.Equal(ErrorCode.ErrorParamOutOfRange, dev.ReadRegister(0, 254, 4, new byte[4]));

                // Hardware-specific values round-trip through both the int and the double
                // overloads.
                Assert.Equal(ErrorCode.Success, dev.setHwSpecific("Gain", 3));
                int gain;
                Assert.Equal(ErrorCode.Success, dev.getHwSpecific("Gain", out gain));
                Assert.Equal(3, gain);
                Assert.Equal(ErrorCode.Success, dev.setHwSpecific("Offset", 0.25));
                double offset;
                Assert.Equal(ErrorCode.Success, dev.getHwSpecific("Offset", out offset));
                Assert.Equal(0.25, offset);
            }

            // a control whose Device was read, left to the finalizer: both native objects are released once
            for (int i = 0; i < 4; i++)
                new Action(() => { var ai = new InstantAiCtrl(); ai.SelectedDevice = new DeviceInformation(0); Assert.Equal(ProductId.BD_DEMO, ai.Device.ProductId); })();
            // Each control was created inside its own delegate, so none is still reachable here.
            // Collecting and waiting runs their finalizers within this test, not at process exit.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        [Fact]
        public void LoadProfileLoadsOntoTheSelectedDevice()
        {
            // GetTempFileName creates the file; the finally deletes it whatever fails.
            string path = Path.GetTempFileName();
            try
            {
                // The keys acRate and acCount are checked below as AutoConvertClockRate and
                // AutoConvertChannelCount.
                File.WriteAllText(path, "acRate=250\nacCount=3\n");
                using (var ctrl = new InstantAiCtrl())
                {
                    // LoadProfile reports the unselected device through its return code rather
                    // than by throwing.
                    Assert.Equal(ErrorCode.ErrorFuncNotInited, ctrl.LoadProfile(path));
                    ctrl.SelectedDevice = new DeviceInformation(1);
                    Assert.Equal(ErrorCode.Success, ctrl.LoadProfile(path));
                    Assert.Equal(250.0, ctrl.AutoConvertClockRate);
                    Assert.Equal(3, ctrl.AutoConvertChannelCount);
                }
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void StateStreamRestoresDeviceAndSettings()
        {
            var stream = new MemoryStream();
            using (var ctrl = new InstantAiCtrl())
            {
                ctrl.SelectedDevice = new DeviceInformation(1);
                ctrl.Channels[2].ValueRange = (ValueRange)4;
                Assert.Equal((ValueRange)4, ctrl.Channels[2].ValueRange);   // reading it back also refreshes the cached settings
                new BinaryFormatter().Serialize(stream, ctrl._StateStream);
            }
            stream.Position = 0;
            using (var restored = new InstantAiCtrl())
            {
                // Assigning the stream reselects device 1 and reapplies the saved channel
                // settings.
                restored._StateStream = (DeviceStateStreamer)new BinaryFormatter().Deserialize(stream);
                Assert.Equal(1, restored.SelectedDevice.DeviceNumber);
                Assert.Equal((ValueRange)4, restored.Channels[2].ValueRange);
                // Channel 1 was never set and must come back as 3.
                Assert.Equal((ValueRange)3, restored.Channels[1].ValueRange);
            }
        }

        [Fact]
        public void DriverHelpers()
        {
            var text = new StringBuilder();
            Assert.Equal(ErrorCode.Success, LordaViaApi.AdxEnumToString("SignalDrop", 7, 256, text));
            int value;
            // The text AdxEnumToString wrote parses back to the same value, 7.
            Assert.Equal(ErrorCode.Success, LordaViaApi.AdxStringToEnum("SignalDrop", text.ToString(), out value));
            Assert.Equal(7, value);
            // Text that names no value is a format error.
            Assert.Equal(ErrorCode.ErrorParamFmtUnexpted, LordaViaApi.AdxStringToEnum("SignalDrop", "seven", out value));

            var desc = new StringBuilder();
            MathInterval range;
            ValueUnit unit;
            Assert.Equal(ErrorCode.Success, LordaViaApi.AdxGetValueRangeInformation(ValueRange.ThermocoupleJ, 512, desc, out range, out unit));
            Assert.True(range.Min < 0 && range.Max > range.Min);
            Assert.NotEqual("", desc.ToString());
            // A capacity of 4 is too small for the description, and the call reports that even
            // with no builder passed.
            Assert.Equal(ErrorCode.ErrorBufferTooSmall, LordaViaApi.AdxGetValueRangeInformation(ValueRange.ThermocoupleJ, 4, null, out range, out unit));

            SignalPosition position;
            desc.Clear();
            Assert.Equal(ErrorCode.Success, LordaViaApi.AdxGetSignalConnectionInformation((SignalDrop)3, 512, desc, out position));
            Assert.Contains("3", desc.ToString());

            var edges = LordaViaApi.AdxQueryActiveManagedEdge();
            // Exactly one managed edge is expected, and the login below uses its name.
            Assert.Single(edges);
            using (var ctrl = new FirmwareCtrls())
            {
                Assert.Equal(ErrorCode.ErrorEdgeNotFound, ctrl.Login("no-such-edge"));
                Assert.Equal(ErrorCode.Success, ctrl.Login(edges[0].EdgeName));
                Assert.Equal(edges[0].EdgeName, ctrl.EthdaqEdge);
                Assert.Equal(ErrorCode.Success, ctrl.Logout());
                // Logout clears the edge name to an empty string.
                Assert.Equal("", ctrl.EthdaqEdge);
            }
        }

        [Fact]
        public void FirmwareLoadAndOverwrite()
        {
            string path = Path.GetTempFileName();
            try
            {
                using (var ctrl = new FirmwareCtrls())
                {
                    ctrl.SelectedDevice = new DeviceInformation(0);
                    FirmwareCtrl fw = ctrl.Firmwares.Single();
                    // Overwriting before any file is loaded is refused.
                    Assert.Equal(ErrorCode.ErrorFuncNotInited, fw.Overwrite(FwAction.FwNormal, ""));
                    Assert.Equal(ErrorCode.ErrorFileOpenFailed, fw.LoadFwFile(path + ".missing"));
                    foreach (string version in new[] { "2.5", "3.7-rc2" })   // a second overwrite after the first has finished
                    {
                        File.WriteAllText(path, "version " + version + "\n");
                        Assert.Equal(ErrorCode.Success, fw.LoadFwFile(path));
                        Assert.Equal(version, fw.VersionOnFile);
                        Assert.Equal(ErrorCode.Success, fw.Overwrite(FwAction.FwNormal, ""));
                        // Overwrite returns at once; progress is polled for up to about 2 s until
                        // it reaches 100.
                        for (int i = 0; i < 200 && fw.OverwriteProgressing < 100; i++) Thread.Sleep(10);
                        Assert.Equal(100, fw.OverwriteProgressing);
                        Assert.Equal(version, fw.VersionOnDevice);
                    }
                }
                using (var other = new FirmwareCtrls())   // the image is the device's, not the control's
                {
                    other.SelectedDevice = new DeviceInformation(0);
                    // A fresh control finds the last version written.
                    Assert.Equal("3.7-rc2", other.Firmwares.Single().VersionOnDevice);
                }
            }
            finally { File.Delete(path); }
        }
    }
}
