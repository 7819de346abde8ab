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
    }
}
