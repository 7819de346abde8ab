using System;
using System.Text;

namespace Automation.LordaVia
{
    /// <summary>
    /// A class that represents the Lordavia enumerate device and module.
    /// </summary>
    public static class LordaViaEnumerator
    {
            
        #region --Public Methods and Properities--
        
        /// <summary>
        /// Enmurate the installed device.
        /// </summary>
        /// <param name="enumDevice"> The function calls to handle enumerate devices. </param>
        public static void EnumerateDevices(EnumDeviceDelegate enumDevice)
        {
            // DaqAny lists every device, whatever modules it has.
            EnumerateDevices(ModuleType.DaqAny, enumDevice);
        }

        /// <summary>
        /// Enmurate the module only that the device containing.
        /// </summary>
        /// <param name="enumDevice"> The function calls, if caller defined, to handle enumerate devices by module type </param>
        /// <param name="typeWanted"> The module type searching for </param>
        public static void EnumerateDevices(ModuleType typeWanted, EnumDeviceDelegate enumDevice)
        {
            int deviceIndex = 0;
            int deviceNum;
            StringBuilder descBuffer = new StringBuilder(256);
            int subDeviceCount;
            ErrorCode ret;

            bool continued = true;

            // DaqDevice is used as the sign to skip the module check.
            if (typeWanted == ModuleType.DaqAny)
                typeWanted = ModuleType.DaqDevice;

            while (continued)
            {
                // A device number of -1 marks the end of the list. An entry that fails with any
                // other number is skipped and the next index is tried. The wrapper appends the
                // description, so the buffer is emptied first.
                descBuffer.Length = 0;
                ret = LordaViaApi.AdxDeviceGetLinkageInfo(-1, deviceIndex++, out deviceNum, descBuffer, out subDeviceCount);

                if (deviceNum == -1)
                    return;

                LordaViaDevice device;
                // Each device is opened read-only for the callback and closed right after it, so
                // the args.Device the caller gets is closed once the callback returns.
                if (ret == ErrorCode.Success && LordaViaDevice.Open(deviceNum, AccessMode.ModeRead, out device) == ErrorCode.Success)
                {
                    LordaViaModule module;
                    // A device is listed only if it has at least one module of the wanted type,
                    // which is checked at index 0.
                    if (typeWanted == ModuleType.DaqDevice || device.GetModule(typeWanted, 0, out module) == ErrorCode.Success)
                    {
                        EnumDeviceArgs args;
                        args.DeviceNumber = deviceNum;
                        args.Description = descBuffer.ToString();
                        args.Device = device;

                        // When the callback returns false, the loop stops after this device has
                        // been closed.
                        continued = enumDevice(args);
                    }
                    device.Close();
                }
            }
        }

        /// <summary>
        /// Enmurate the module only that the device containing by calling 'EnumerateDevices'
        /// </summary>
        /// <param name="typeWanted"> The module type searching for </param>
        /// <param name="enumModule"> The function calls to handle enumerate device modules </param>
        public static void EnumerateModules(ModuleType typeWanted, EnumModuleDelegate enumModule)
        {
            // This goes through every device and then through module indexes from 0 until
            // GetModule fails.
            EnumerateDevices(delegate(EnumDeviceArgs devArgs)
            {
                EnumModuleArgs moduleArgs;
                moduleArgs.DeviceNumber = devArgs.DeviceNumber;
                moduleArgs.Description = devArgs.Description;
                moduleArgs.Device = devArgs.Device;

                LordaViaModule module;
                int moduleIndex = 0;
                while (devArgs.Device.GetModule(typeWanted, moduleIndex, out module) == ErrorCode.Success)
                {
                    moduleArgs.ModuleIndex = moduleIndex;
                    moduleArgs.Module = module;

                    // Returning false here stops both the module loop and the device loop.
                    if (!enumModule(moduleArgs))
                        return false;

                    moduleIndex++;
                }

                return true;
            });
        }

        #endregion

        #region --Public Structures and Delegates--

        /// <summary>
        /// Device arguments 'EnumerateDevices' to handle.
        /// </summary>
        public struct EnumDeviceArgs
        {
            public int DeviceNumber;        // The device number for opening
            public String Description;      // The device description
            /// <summary>
            /// EnumerateDevices closes this device after the callback, which adds to any Close done
            /// by the caller.
            /// </summary>
            public LordaViaDevice Device;       // device already been opened, caller must guarentee to close it
        }


        /// <summary>
        /// The calls to handle device arguments given by 'EnumerateDevices'. see 'EnumDeviceArgs'.
        /// </summary>
        /// <param name="args"> The 'EnumDeviceArgs' variable given by 'EnumerateDevices'</param>
        /// <returns> 'true' to continue, and 'false' to break </returns>
        public delegate bool EnumDeviceDelegate(EnumDeviceArgs args);


        /// <summary>
        /// Module arguments 'EnumerateModules' to handle.
        /// </summary>
        public struct EnumModuleArgs
        {
            public int DeviceNumber;       // The device number for opening
            public String Description;     // the device description
            /// <summary>
            /// The device is closed by the enumerator after the callback returns.
            /// </summary>
            public LordaViaDevice Device;      // Already opened device, caller should not to close it
            public int ModuleIndex;        // the index
            public LordaViaModule Module;      // The module interface
        }

        /// <summary>
        /// The calls to handle module arguments given by 'EnumerateModules'. see 'EnumModuleArgs'.
        /// </summary>
        /// <param name="args"> The 'EnumModuleArgs' variable given by 'EnumerateModules'</param>
        /// <returns> 'true' to continue, and 'false' to break </returns>
        public delegate bool EnumModuleDelegate(EnumModuleArgs args);
        
        #endregion
    }
}
