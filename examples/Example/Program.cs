using System;
using Automation.LordaVia;

// Lists the devices of the driver, selects one, and uses a few controls.
class Program
{
    static void Main()
    {
        foreach (DeviceTreeNode node in DeviceCtrl.InstalledDevices)
            Console.WriteLine("device {0}: {1}", node.DeviceNumber, node.Description);

        using (var firmware = new FirmwareCtrls())
        {
            firmware.SelectedDevice = new DeviceInformation(0);
            DeviceCtrl device = firmware.Device;
            device.BoardId = 3;
            Console.WriteLine("selected {0}, board id {1}", device.Description, device.BoardId);
            foreach (FirmwareCtrl fw in firmware.Firmwares)
                Console.WriteLine("firmware {0}, version {1}", fw.Description, fw.VersionOnDevice);
            device.BoardId = 0;
        }

        // Analog output channel k of the stand-in drives analog input channel k.
        using (var output = new InstantAoCtrl())
        using (var input = new InstantAiCtrl())
        {
            output.SelectedDevice = new DeviceInformation(0);
            input.SelectedDevice = new DeviceInformation(0);
            output.Write(0, 2, new[] { 2.5, -1.25 });
            double[] volts = new double[2];
            input.Read(0, 2, volts);
            Console.WriteLine("analog inputs 0 and 1 read {0} V and {1} V", volts[0], volts[1]);
        }

        // Digital output port 0 of the stand-in drives digital input port 0, and each rising edge
        // on its bit 0 counts on counter 0.
        using (var output = new InstantDoCtrl())
        using (var input = new InstantDiCtrl())
        using (var counter = new EventCounterCtrl())
        {
            output.SelectedDevice = new DeviceInformation(0);
            input.SelectedDevice = new DeviceInformation(0);
            counter.SelectedDevice = new DeviceInformation(0);
            counter.ChannelStart = 0;
            counter.Enabled = true;
            for (int i = 0; i < 3; i++)
            {
                output.Write(0, (byte)0x5B);
                output.Write(0, (byte)0x5A);
            }
            byte value;
            input.Read(0, out value);
            Console.WriteLine("input port 0 reads 0x{0:X2}, counter 0 counted {1} edges", value, counter.Value);
        }
    }
}
