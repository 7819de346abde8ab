using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Automation.LordaVia
{
    /// <summary>
    /// Native form of DeviceInformation with a UTF-16 description, read and written by
    /// TDaqCtrlBase.getSelectedDevice and setSelectedDevice. Fields map by position and follow the
    /// field order of DeviceInformation: number, module index, access mode, description.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct DeviceInformationUTF16
    {
        public int DeviceNumber;                // Device number
        public int ModuleIndex;                 // Module index
        public AccessMode DeviceMode;           // Access mode
        /// <summary>
        /// 128 bytes hold 64 UTF-16 code units of description text.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] Description;              // Device Description

        public DeviceInformationUTF16(DeviceInformation x)
        {
            DeviceNumber = x.DeviceNumber;
            ModuleIndex = x.ModuleIndex;
            DeviceMode = x.DeviceMode;
            // The array must be exactly 128 bytes to be marshaled; the last unit stays NUL.
            Description = new byte[128];
            if (x.Description != null)
            {
                byte[] text = Encoding.Unicode.GetBytes(x.Description);
                Array.Copy(text, Description, Math.Min(text.Length, Description.Length - 2));
            }
        }
    }

    /// <summary>
    /// Same field order as the UTF16 variant; only the character width differs.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct DeviceInformationUTF32
    {
        public int DeviceNumber;                // Device number
        public int ModuleIndex;                 // Module index
        public AccessMode DeviceMode;           // Access mode
        /// <summary>
        /// 256 bytes hold the same 64 characters at 4 bytes each.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] Description;              // Device Description

        public DeviceInformationUTF32(DeviceInformation x)
        {
            DeviceNumber = x.DeviceNumber;
            ModuleIndex = x.ModuleIndex;
            DeviceMode = x.DeviceMode;
            // The array must be exactly 256 bytes to be marshaled; the last unit stays NUL.
            Description = new byte[256];
            if (x.Description != null)
            {
                byte[] text = Encoding.UTF32.GetBytes(x.Description);
                Array.Copy(text, Description, Math.Min(text.Length, Description.Length - 4));
            }
        }
    }
}
