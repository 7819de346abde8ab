/*
 * Binds the control-base functions of biodaq: creating and disposing a controller for a Scenario,
 * registering event handlers, loading a profile, login and logout, device selection, and handles
 * to the device, module and supported lists. String arguments are encoded to byte arrays by
 * LordaViaApi before the private imports are called. Device information crosses the boundary as
 * one of two struct layouts, chosen on each call by LordaViaApi.IsUnixPlatform, and is converted
 * to and from the managed DeviceInformation.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Automation.LordaVia
{
    internal static class TDaqCtrlBase
    {
        /// <summary>
        /// d is marshaled as a native function pointer, so the caller must keep the delegate
        /// referenced while it is registered; the runtime does not keep it alive on behalf of the
        /// native side.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TDaqCtrlBase_addEventHandler")]
        [SuppressUnmanagedCodeSecurity()]
        internal extern static void addEventHandler(IntPtr obj, EventId id, Delegate d, IntPtr userParam);
        [DllImport("biodaq", EntryPoint = "TDaqCtrlBase_removeEventHandler")]
        [SuppressUnmanagedCodeSecurity()]
        internal extern static void removeEventHandler(IntPtr obj, EventId id, Delegate d, IntPtr userParam);

        /// <summary>
        /// Wraps the native call so callers pass a .NET string. The name is converted by
        /// LordaViaApi.StringToUTFArray into the byte array the native entry point takes.
        /// </summary>
        public static ErrorCode LoadProfile(IntPtr obj, string fileName)
        {
            return LoadProfile(obj, LordaViaApi.StringToUTFArray(fileName));
        }

        /// <summary>
        /// Each of the three strings is encoded separately, and timeout is forwarded unchanged.
        /// </summary>
        public static ErrorCode Login(IntPtr obj, string edgeName, string account, string password, int timeout)
        {
            return Login(obj, LordaViaApi.StringToUTFArray(edgeName), LordaViaApi.StringToUTFArray(account), LordaViaApi.StringToUTFArray(password), timeout);
        }

        [DllImport("biodaq", EntryPoint = "TDaqCtrlBase_LoadProfile", CharSet = CharSet.Unicode)]
        [SuppressUnmanagedCodeSecurity()]
        private extern static ErrorCode LoadProfile(IntPtr obj, byte[] utfxFileName);

        [DllImport("biodaq", EntryPoint = "TDaqCtrlBase_Login", CharSet = CharSet.Unicode)]
        [SuppressUnmanagedCodeSecurity()]
        private extern static ErrorCode Login(IntPtr obj, byte[] utfxEdgeName, byte[] utfxAccount, byte[] utfxPassword, int timeout);

        [DllImport("biodaq", EntryPoint = "TDaqCtrlBase_Logout", CharSet = CharSet.Unicode)]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode Logout(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TDaqCtrlBase_Cleanup")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static void Cleanup(IntPtr obj);

        /// <summary>
        /// Two managed struct layouts bind to the same export and differ only in the out parameter
        /// type. IsUnixPlatform chooses which one the native side fills, and both are copied into
        /// the same DeviceInformation fields, with Description decoded by UTFArrayToString.
        /// </summary>
        public static void getSelectedDevice(IntPtr obj, out DeviceInformation x)
        {
            if (LordaViaApi.IsUnixPlatform())
            {
                DeviceInformationUTF32 d;
                getSelectedDevice(obj, out d);
                x = new DeviceInformation(d.DeviceNumber, LordaViaApi.UTFArrayToString(d.Description), d.DeviceMode, d.ModuleIndex);
            }
            else
            {
                DeviceInformationUTF16 d;
                getSelectedDevice(obj, out d);
                x = new DeviceInformation(d.DeviceNumber, LordaViaApi.UTFArrayToString(d.Description), d.DeviceMode, d.ModuleIndex);
            }
        }

        [DllImport("biodaq", EntryPoint = "TDaqCtrlBase_getSelectedDevice")]
        [SuppressUnmanagedCodeSecurity()]
        private extern static void getSelectedDevice(IntPtr obj, out DeviceInformationUTF16 x);
        [DllImport("biodaq", EntryPoint = "TDaqCtrlBase_getSelectedDevice")]
        [SuppressUnmanagedCodeSecurity()]
        private extern static void getSelectedDevice(IntPtr obj, out DeviceInformationUTF32 x);

        /// <summary>
        /// x is passed by ref but only read here; a platform-specific copy is built from it, and
        /// that copy is what the native call receives.
        /// </summary>
        public static ErrorCode setSelectedDevice(IntPtr obj, ref DeviceInformation x)
        {
            if (LordaViaApi.IsUnixPlatform())
            {
                var d = new DeviceInformationUTF32(x);
                return setSelectedDevice(obj, ref d);
            }
            else
            {
                var d = new DeviceInformationUTF16(x);
                return setSelectedDevice(obj, ref d);
            }
        }

        [DllImport("biodaq", EntryPoint = "TDaqCtrlBase_setSelectedDevice")]
        [SuppressUnmanagedCodeSecurity()]
        private extern static ErrorCode setSelectedDevice(IntPtr obj, ref DeviceInformationUTF16 x);
        [DllImport("biodaq", EntryPoint = "TDaqCtrlBase_setSelectedDevice")]
        [SuppressUnmanagedCodeSecurity()]
        private extern static ErrorCode setSelectedDevice(IntPtr obj, ref DeviceInformationUTF32 x);

        [DllImport("biodaq", EntryPoint = "TDaqCtrlBase_getState")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ControlState getState(IntPtr obj);
        /// <summary>
        /// These return native handles of related objects, not managed objects, and are passed as
        /// obj to the matching wrappers.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TDaqCtrlBase_getDevice")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static IntPtr getDevice(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TDaqCtrlBase_getSupportedDevices")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static IntPtr getSupportedDevices(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TDaqCtrlBase_getSupportedModes")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static IntPtr getSupportedModes(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TDaqCtrlBase_getModule")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static IntPtr getModule(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TDaqCtrlBase_Dispose")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static void Dispose(IntPtr obj);

        /// <summary>
        /// Returns an IntPtr handle for the given Scenario; the calls above take such a handle as
        /// obj.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TDaqCtrlBase_Create")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static IntPtr Create(Scenario stype);
    }
}
