/*
 * Declares the entry points of the native biodaq library that act on a device control object,
 * which is passed to nearly every call as the IntPtr obj. Scalar properties and methods map
 * straight onto exported functions and return either the value or an ErrorCode. Calls that carry
 * text use a private extern taking byte arrays, plus a public overload of the same name that
 * converts between .NET strings and those arrays with LordaViaApi. Create and CreateEx produce an
 * IntPtr handle, and Dispose takes one back. List-valued properties such as base addresses,
 * interrupts or supported events come back as raw IntPtr values for the caller to convert.
 */
#pragma warning disable 1591 // Ignore "Missing XML Comment" warnings for the code

using System;
using System.Text;
using System.Security;
using System.Runtime.InteropServices;

namespace Automation.LordaVia
{
    /// <summary>
    /// Holds only static members and no fields, so the native object behind each handle is the only
    /// state. The class itself never tracks or frees handles.
    /// </summary>
    internal static class TDeviceCtrl
    {
        // Method DeviceCtrl::addEventHandler
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_addEventHandler"), SuppressUnmanagedCodeSecurity]
        public static extern void addEventHandler(IntPtr obj, EventId id, DeviceEventDelegate d, IntPtr userParam);

        // Method DeviceCtrl::removeEventHandler
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_removeEventHandler"), SuppressUnmanagedCodeSecurity]
        public static extern void removeEventHandler(IntPtr obj, EventId id, DeviceEventDelegate d, IntPtr userParam);

        // Method DeviceCtrl::Refresh
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_Refresh"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode Refresh(IntPtr obj);

        // Method DeviceCtrl::ReadRegister
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_ReadRegister"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode ReadRegister(IntPtr obj, int space, int offset, int length, byte[] data);

        // Method DeviceCtrl::WriteRegister
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_WriteRegister"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode WriteRegister(IntPtr obj, int space, int offset, int length, byte[] data);

        // Method DeviceCtrl::ReadPrivateRegion
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_ReadPrivateRegion"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode ReadPrivateRegion(IntPtr obj, int signature, int length, byte[] data);

        // Method DeviceCtrl::WritePrivateRegion
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_WritePrivateRegion"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode WritePrivateRegion(IntPtr obj, int signature, int length, byte[] data);

        // Method DeviceCtrl::SynchronizeTimebase
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_SynchronizeTimebase"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode SynchronizeTimebase(IntPtr obj);

        // Method DeviceCtrl::CalculateAbsoluteTime
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_CalculateAbsoluteTime"), SuppressUnmanagedCodeSecurity]
        public static extern double CalculateAbsoluteTime(IntPtr obj, double relativeTime);

        // Property DeviceCtrl::DeviceNumber
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_getDeviceNumber"), SuppressUnmanagedCodeSecurity]
        public static extern int         getDeviceNumber(IntPtr obj);

        // Property DeviceCtrl::Description
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_getDescription", CharSet = CharSet.Unicode), SuppressUnmanagedCodeSecurity]
        private static extern void        getDescription(IntPtr obj, int length, [Out] byte[] utfx);
        /// <summary>
        /// Strings cross the boundary as platform-width UTF byte arrays built by LordaViaApi, not as
        /// marshalled strings. So CharSet has no effect on the byte[] arguments.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_setDescription", CharSet = CharSet.Unicode), SuppressUnmanagedCodeSecurity]
        private static extern ErrorCode   setDescription(IntPtr obj, int length, byte[] utfx);
        /// <summary>
        /// Fills desc with the device description. This public overload differs from the private
        /// extern only in its third parameter type, so passing the byte array below binds to the
        /// extern; changing that type would turn the call into recursion.
        /// </summary>
        public static void getDescription(IntPtr obj, int length, StringBuilder desc)
        {
            // A null builder skips the native call entirely.
            if(desc != null) {
                // length is used both to request the buffer from UTFArrayAlloc and as the size
                // argument of the native call.
                byte[] utfx = LordaViaApi.UTFArrayAlloc(length);
                getDescription(obj, length, utfx);
                // Append keeps whatever desc already held, so a caller wanting only the
                // description must pass an empty builder.
                desc.Append(LordaViaApi.UTFArrayToString(utfx));
            }
        }
        /// <summary>
        /// Converts value to a UTF byte array and hands it to the native setter with the caller's
        /// length unchanged; length is not derived from value here.
        /// </summary>
        public static ErrorCode setDescription(IntPtr obj, int length, string value)
        {
            byte[] utfx = LordaViaApi.StringToUTFArray(value);
            // Returns the native ErrorCode as is; no exception is raised for a failure code.
            return setDescription(obj, length, utfx);
        }

        // Property DeviceCtrl::AccessMode
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_getAccessMode"), SuppressUnmanagedCodeSecurity]
        public static extern AccessMode  getAccessMode(IntPtr obj);

        // Property DeviceCtrl::ProductId
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_getProductId"), SuppressUnmanagedCodeSecurity]
        public static extern ProductId   getProductId(IntPtr obj);

        // Property DeviceCtrl::BoardId
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_getBoardId"), SuppressUnmanagedCodeSecurity]
        public static extern int         getBoardId(IntPtr obj);
        /// <summary>
        /// Paired with getBoardId: the getter returns the int directly, while the setter reports
        /// success or failure through ErrorCode.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_setBoardId"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode   setBoardId(IntPtr obj, int value);

        // Property DeviceCtrl::BoardVersion
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_getBoardVersion", CharSet = CharSet.Unicode), SuppressUnmanagedCodeSecurity]
        private static extern void getBoardVersion(IntPtr obj, int length, byte[] utfx);
        /// <summary>
        /// Same pattern as getDescription: a null builder is ignored; otherwise a buffer of length
        /// is filled natively, converted and appended.
        /// </summary>
        public static void getBoardVersion(IntPtr obj, int length, StringBuilder ver)
        {
            if(ver != null) {
                byte[] utfx = LordaViaApi.UTFArrayAlloc(length);
                // This byte array parameter has no [Out] attribute, unlike getDescription. Byte
                // arrays are blittable, so the marshaller pins them and native writes still reach
                // utfx.
                getBoardVersion(obj, length, utfx);
                ver.Append(LordaViaApi.UTFArrayToString(utfx));
            }
        }

        // Property DeviceCtrl::DriverVersion
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_getDriverVersion", CharSet = CharSet.Unicode), SuppressUnmanagedCodeSecurity]
        private static extern void getDriverVersion(IntPtr obj, int length, byte[] utfx);
        /// <summary>
        /// Driver version text, read with the same null check, buffer sizing and appending as
        /// getBoardVersion.
        /// </summary>
        public static void getDriverVersion(IntPtr obj, int length, StringBuilder ver)
        {
            if(ver != null) {
                byte[] utfx = LordaViaApi.UTFArrayAlloc(length);
                getDriverVersion(obj, length, utfx);
                ver.Append(LordaViaApi.UTFArrayToString(utfx));
            }
        }

        // Property DeviceCtrl::DllVersion
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_getDllVersion", CharSet = CharSet.Unicode), SuppressUnmanagedCodeSecurity]
        private static extern void getDllVersion(IntPtr obj, int length, byte[] utfx);
        /// <summary>
        /// DLL version text, read the same way; the result is appended to ver, not assigned.
        /// </summary>
        public static void getDllVersion(IntPtr obj, int length, StringBuilder ver)
        {
            if(ver != null) {
                byte[] utfx = LordaViaApi.UTFArrayAlloc(length);
                getDllVersion(obj, length, utfx);
                ver.Append(LordaViaApi.UTFArrayToString(utfx));
            }
        }

        // Property DeviceCtrl::Location
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_getLocation", CharSet = CharSet.Unicode), SuppressUnmanagedCodeSecurity]
        private static extern void getLocation(IntPtr obj, int length, byte[] utfx);
        /// <summary>
        /// Location text, read the same way as the other string getters; the caller's length is the
        /// only size the native side is given.
        /// </summary>
        public static void getLocation(IntPtr obj, int length, StringBuilder loc)
        {
            if(loc != null) {
                byte[] utfx = LordaViaApi.UTFArrayAlloc(length);
                getLocation(obj, length, utfx);
                loc.Append(LordaViaApi.UTFArrayToString(utfx));
            }
        }

        // Property DeviceCtrl::PrivateRegionLength
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_getPrivateRegionLength"), SuppressUnmanagedCodeSecurity]
        public static extern int         getPrivateRegionLength(IntPtr obj);

        // Property DeviceCtrl::HotResetPreventable
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_getHotResetPreventable"), SuppressUnmanagedCodeSecurity]
        public static extern int         getHotResetPreventable(IntPtr obj);

        // Property DeviceCtrl::BaseAddresses
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_getBaseAddresses"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr      getBaseAddresses(IntPtr obj);

        // Property DeviceCtrl::Interrupts
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_getInterrupts"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr      getInterrupts(IntPtr obj);

        // Property DeviceCtrl::SupportedTerminalBoard
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_getSupportedTerminalBoard"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr      getSupportedTerminalBoard(IntPtr obj);

        // Property DeviceCtrl::SupportedEvents
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_getSupportedEvents"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr      getSupportedEvents(IntPtr obj);

        // Property DeviceCtrl::TerminalBoard
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_getTerminalBoard"), SuppressUnmanagedCodeSecurity]
        public static extern TerminalBoard getTerminalBoard(IntPtr obj);
        /// <summary>
        /// Setter for the terminal board. The enum value is passed to native code as is, with no
        /// check here against getSupportedTerminalBoard.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_setTerminalBoard"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode     setTerminalBoard(IntPtr obj, TerminalBoard value);

        // Property DeviceCtrl::LocateEnabled
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_setLocateEnabled"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setLocateEnabled(IntPtr obj, int value);

        // Property DeviceCtrl::SupportedScenarios
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_getSupportedScenarios"), SuppressUnmanagedCodeSecurity]
        public static extern int getSupportedScenarios(IntPtr obj);

        // Property DeviceCtrl::Device
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_getDevice"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr      getDevice(IntPtr obj);

        // Property DeviceCtrl::HwSpecific
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_getHwSpecific", CharSet = CharSet.Unicode), SuppressUnmanagedCodeSecurity]
        private static extern unsafe ErrorCode getHwSpecific(IntPtr obj, byte[] utfxName, ref int size, void* buffer);
        /// <summary>
        /// Unlike the getter, size is passed by value here, so the native setter receives a size
        /// but cannot return one.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_setHwSpecific", CharSet = CharSet.Unicode), SuppressUnmanagedCodeSecurity]
        private static extern unsafe ErrorCode setHwSpecific(IntPtr obj, byte[] utfxName, int size, void* buffer);
        /// <summary>
        /// Reads a named hardware-specific value into a raw buffer supplied by the caller. buffer
        /// is an unmanaged pointer, so the caller must keep the memory fixed or native for the
        /// whole call. size is passed by reference, so the native side can write a new value back
        /// into it.
        /// </summary>
        public static unsafe ErrorCode getHwSpecific(IntPtr obj, string name, ref int size, void* buffer)
        {
            byte[] utfx = LordaViaApi.StringToUTFArray(name);
            // Only the name is converted to a UTF byte array; the buffer contents cross unchanged.
            return getHwSpecific(obj, utfx, ref size, buffer);
        }
        /// <summary>
        /// Writes a named hardware-specific value from buffer, converting the name the same way as
        /// getHwSpecific.
        /// </summary>
        public static unsafe ErrorCode setHwSpecific(IntPtr obj, string name, int size, void* buffer)
        {
            byte[] utfx = LordaViaApi.StringToUTFArray(name);
            return setHwSpecific(obj, utfx, size, buffer);
        }

        // Property DeviceCtrl::SupportedFusionTypes
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_getSupportedFusionTypes"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getSupportedFusionTypes(IntPtr obj);

        // Property DeviceCtrl::ProgrammableSignals
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_getProgrammableSignals"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getProgrammableSignals(IntPtr obj);

        // The SetDirection DualMode SignalsFeatures about directions
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_getProgrammableSignalsDirection", CharSet = CharSet.Unicode), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode getProgrammableSignalsDirection(IntPtr obj, int length, SignalDirection[] dir);
        /// <summary>
        /// length is passed alongside dir rather than taken from dir.Length, so the caller supplies
        /// the two independently.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_setProgrammableSignalsDirection", CharSet = CharSet.Unicode), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setProgrammableSignalsDirection(IntPtr obj, int length, SignalDirection[] dir);

        // Property DeviceCtrl::SignalNoiseFilterBlockTime
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_getSignalNoiseFilterBlockTime", CharSet = CharSet.Unicode), SuppressUnmanagedCodeSecurity]
        public static extern double getSignalNoiseFilterBlockTime(IntPtr obj);
        /// <summary>
        /// Setter for the noise filter block time; it returns ErrorCode, while the getter returns
        /// the double directly.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_setSignalNoiseFilterBlockTime", CharSet = CharSet.Unicode), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setSignalNoiseFilterBlockTime(IntPtr obj, double blkTime);

        // Property DeviceCtrl::RtSignalEndpoints
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_getRtSignalEndpoints"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getRtSignalEndpoints(IntPtr obj);

        // Property DeviceCtrl::RtEndpointXSupportedSources
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_getRtEndpointXSupportedSources"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getRtEndpointXSupportedSources(IntPtr obj, SignalDrop rep);

        // Property DeviceCtrl::RtEndpointXSource
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_getRtEndpointXSource"), SuppressUnmanagedCodeSecurity]
        public static extern SignalDrop getRtEndpointXSource(IntPtr obj, SignalDrop rep);
        /// <summary>
        /// Routes source to endpoint rep. The same rep can be passed to
        /// getRtEndpointXSupportedSources to obtain its list of sources, but this call does not
        /// consult that list.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_setRtEndpointXSource", CharSet = CharSet.Unicode), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setRtEndpointXSource(IntPtr obj, SignalDrop rep, SignalDrop source);

        // TDeviceCtrl Creator And Destructor
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_Dispose"), SuppressUnmanagedCodeSecurity]
        public static extern void   Dispose(IntPtr obj);
        /// <summary>
        /// Private extern that takes the description already converted; the public overload below
        /// is the one other code calls.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_Create", CharSet = CharSet.Unicode), SuppressUnmanagedCodeSecurity]
        private static extern IntPtr Create(int deviceNumber, byte[] utfxDescription, AccessMode mode);
        /// <summary>
        /// Converts description and opens the device given by deviceNumber with mode, returning the
        /// native handle. No ErrorCode is returned, so any failure can show only in the returned
        /// IntPtr.
        /// </summary>
        public static IntPtr Create(int deviceNumber, string description, AccessMode mode)
        {
            byte[] utfx = LordaViaApi.StringToUTFArray(description);
            return Create(deviceNumber, utfx, mode);
        }

        /// <summary>
        /// Extended creator taking a server name, account, password and timeout, with all strings
        /// already in UTF byte form.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_CreateEx", CharSet = CharSet.Unicode), SuppressUnmanagedCodeSecurity]
        private static extern IntPtr CreateEx(int deviceNumber, byte[] utfxDescription, AccessMode mode,
            byte[] srvName, byte[] account, byte[] password, int timeout);
        /// <summary>
        /// Converts each of the four strings separately, then makes one native call; timeout passes
        /// through unchanged.
        /// </summary>
        public static IntPtr CreateEx(int deviceNumber, string description, AccessMode mode,
            string srvName, string account, string password, int timeout)
        {
            byte[] utfxDescription = LordaViaApi.StringToUTFArray(description);
            byte[] utfxSrvName = LordaViaApi.StringToUTFArray(srvName);
            byte[] utfxAccount = LordaViaApi.StringToUTFArray(account);
            byte[] utfxPassword = LordaViaApi.StringToUTFArray(password);

            // Argument order must match the private extern exactly: the four string arrays share
            // the byte[] type, so a swap would still compile.
            return CreateEx(deviceNumber, utfxDescription, mode, utfxSrvName, utfxAccount, utfxPassword, timeout);
        }

        // Method DeviceCtrl::GetInstalledDevices
        [DllImport("biodaq", EntryPoint = "TDeviceCtrl_getInstalledDevices"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getInstalledDevices();


    }
}
