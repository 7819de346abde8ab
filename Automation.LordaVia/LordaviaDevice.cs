using System;
using System.Collections.Generic;
using System.Text;

namespace Automation.LordaVia
{
    /// <summary>
    /// Devices are shared: each device number and access mode pair has one cached object, with a
    /// count of how many Opens are still open.
    /// </summary>
    public class LordaViaDevice : LordaViaModule, IDisposable
    {

        #region --Public Static Methods--

        /// <summary>
        /// To initialize instance of 'LordaviaDevice', and fill as parameter device object for first use
        /// </summary>
        /// <param name="deviceNumber"> The device number </param>
        /// <param name="mode"> The device mode </param>
        /// <param name="device"> The 'LordaviaDevice' object to initialize </param>
        /// <returns> An instance of ErrorCode </returns>
        public static ErrorCode Open(int deviceNumber, AccessMode mode, out LordaViaDevice device)
        {
            ErrorCode ret = ErrorCode.Success;

            // ModeWriteWithReset is folded into ModeWrite in the key, so opening with either mode
            // gets the same cached device.
            int deviceKey = GetDeviceKey(deviceNumber, mode);

            // The cache and the reference counts are only changed under this lock. Dispose takes
            // the same lock, which keeps open and close from racing.
            lock (s_cachedDevices)
            {
                device = null;
                if (s_cachedDevices.TryGetValue(deviceKey, out device))
                {
                    // A cached hit adds one to the count and does not open the device again, so
                    // every Open needs its own Close.
                    device.m_refCount++;
                }
                else
                {
                    IntPtr devHandle = IntPtr.Zero;
                    // The native handle is opened only on the first Open for this key.
                    ret = LordaViaApi.AdxDeviceOpen(deviceNumber, mode, out devHandle);
                    if (ret == ErrorCode.Success)
                    {
                        device = new LordaViaDevice(devHandle, deviceNumber, mode);
                        device.m_refCount = 1;

                        // The device is cached only after a successful open, so a failure leaves
                        // nothing behind and device stays null.
                        s_cachedDevices[deviceKey] = device;
                    }
                }
            }       
            return ret;
        }

        /// <summary>
        /// To initialize instance of 'LordaviaDevice', and fill as parameter device object for first use
        /// </summary>
        /// <param name="deviceDescription"> The device description </param>
        /// <param name="mode"> The device mode </param>
        /// <param name="device"> The 'LordaviaDevice' object to initialize </param>
        /// <returns> An instance of ErrorCode </returns>
        public static ErrorCode Open(string deviceDescription, AccessMode mode, out LordaViaDevice device)
        {
            device = null;
            // A null or empty description is turned away before any device lookup is done.
            if (deviceDescription == null || deviceDescription.Length == 0)
                return ErrorCode.ErrorBufferIsNull;  // validate the string

            char[] removeChars = { '\0' };
            // Trailing and leading null characters are removed so that text taken from a native
            // buffer still matches the description the driver reports.
            string adjustedDescription = deviceDescription.Trim(removeChars);

            StringBuilder descBuffer = new StringBuilder(256);
            int deviceNumber = -1;
            int index = 0;
            int subDeviceCount = 0;

            ErrorCode ret;
            while (true)
            {
                // The loop walks the device list by index. A device number of -1 marks the end of
                // the list, and the call's error code is not checked for that. The wrapper appends
                // the description, so the buffer is emptied first.
                descBuffer.Length = 0;
                ret = LordaViaApi.AdxDeviceGetLinkageInfo(-1, index, out deviceNumber, descBuffer, out subDeviceCount);
                if(deviceNumber == -1)
                {
                    return ErrorCode.ErrorDeviceNotExist;
                }
                // Only an exact, case-sensitive match is opened. If that open fails, the search
                // goes on to later devices with the same description.
                if (ret == ErrorCode.Success && descBuffer.ToString() == adjustedDescription)
                {
                    ret = Open(deviceNumber, mode, out device);
                    if (ret == ErrorCode.Success)
                        return ret;// open success
                }

                index++;
            }
        }
        #endregion

        #region --Public Methods and Properities--

        /// <summary>
        /// To initialize instance of 'LordaviaAi'
        /// </summary>
        /// <param name="index"> the 'LordaviaAi' instance index </param>
        /// <param name="ai"> An LordaviaAi object to initialize</param>
        /// <returns> An instance of ErrorCode </returns>
        public ErrorCode GetModule(int index, out LordaViaAi ai)
        {
            LordaViaModule module;
            ErrorCode ret = GetModule(ModuleType.DaqAi, index, out module);

            // If the module has a different type, the cast gives null even when the returned code
            // is Success.
            ai = module as LordaViaAi;

            return ret;
        }

        /// <summary>
        /// To initialize instance of 'LordaviaAo'
        /// </summary>
        /// <param name="index"> the 'LordaviaAo' instance index </param>
        /// <param name="ao"> An LordaviaAo object to initialize</param>
        /// <returns> An instance of ErrorCode </returns>
        public ErrorCode GetModule(int index, out LordaViaAo ao)
        {
            LordaViaModule module;
            ErrorCode ret = GetModule(ModuleType.DaqAo, index, out module);

            ao = module as LordaViaAo;

            return ret;
        }

        /// <summary>
        /// To initialize instance of 'LordaviaDio'
        /// </summary>
        /// <param name="index"> the 'LordaviaDio' instance index </param>
        /// <param name="dio"> An LordaviaDio object to initialize</param>
        /// <returns> An instance of ErrorCode </returns>
        public ErrorCode GetModule(int index, out LordaViaDio dio)
        {
            LordaViaModule module;
            ErrorCode ret = GetModule(ModuleType.DaqDio, index, out module);

            dio = module as LordaViaDio;

            return ret;
        }

        /// <summary>
        /// To initialize instance of 'LordaviaCntr'
        /// </summary>
        /// <param name="index"> the 'LordaviaCntr' instance index </param>
        /// <param name="cntr"> An LordaviaCntr object to initialize</param>
        /// <returns> An instance of ErrorCode </returns>
        public ErrorCode GetModule(int index, out LordaViaCntr cntr)
        {
            LordaViaModule module;
            ErrorCode ret = GetModule(ModuleType.DaqCounter, index, out module);

            cntr = module as LordaViaCntr;

            return ret;
        }

        /// <summary>
        /// To initialize instance of 'LordaviaModule' 
        /// </summary>
        /// <param name="type"> The module type </param>
        /// <param name="index"> the module instance index </param>
        /// <param name="module"> The module object to initialize </param>
        /// <returns> An instance of ErrorCode </returns>
        public ErrorCode GetModule(ModuleType type, int index, out LordaViaModule module)
        {
            module = null;
            // A closed device has a zero handle, so it is turned away here before any native call.
            if (this.Handle == IntPtr.Zero)
                return ErrorCode.ErrorHandleNotValid;

            ErrorCode ret = ErrorCode.Success;
            lock (m_cachedModules)
            {
                // Module objects are cached per type and index, so later calls return the same
                // object.
                if (m_cachedModules.TryGetValue(GetModuleKey(type, index), out module))
                {
                    return ret;
                }
            
                IntPtr moduleHandle;
                ret = LordaViaApi.AdxDeviceGetModuleHandle(this.Handle, type, index, out moduleHandle);
                if(ret == ErrorCode.Success)
                {
                    switch(type)
                    {
                        case ModuleType.DaqAi:      module = new LordaViaAiModule   (moduleHandle);    break;
                        case ModuleType.DaqAo:      module = new LordaViaAoModule   (moduleHandle);    break;
                        case ModuleType.DaqDio:     module = new LordaViaDioModule  (moduleHandle);    break;
                        case ModuleType.DaqCounter: module = new LordaViaCntrModule (moduleHandle);    break;
                        // An unknown type leaves module null, and that null is still cached and
                        // returned with Success.
                        default:    break;
                    }

                    // Failed lookups are not cached, so the next call asks the driver again.
                    m_cachedModules[GetModuleKey(type, index)] = module;
                }
                
            }
            return ret;
            
        }

        /// <summary>
        /// Refresh specific device's properities
        /// </summary>
        /// <returns> An instance of ErrorCode </returns>
        public ErrorCode RefreshProperties()
        {
            return LordaViaApi.AdxDeviceRefreshProperties(this.Handle);
        }

        /// <summary>
        /// Show device configuration as modal dialog
        /// </summary>
        /// <param name="parentWnd"> Parent window handle </param>
        /// <param name="dataSource"> The device configuration data source </param>
        /// <returns> An instance of ErrorCode </returns>
        public ErrorCode ShowModalDialog(IntPtr parentWnd, int dataSource)
        {
            IntPtr unuse;
            // Only the modal display is used here, so the output window handle is thrown away.
            return LordaViaApi.AdxDeviceShowConfigDialogBox(this.Handle, parentWnd, IntPtr.Zero,
                (Config_DataSource)dataSource, Config_ShowFashion.Config_ShowFashionModal, out unuse);
        }
       
        /// <summary>
        /// Show device configuration as popup dialog
        /// </summary>
        /// <param name="parentWnd"> Parent window handle </param>
        /// <param name="dataSource"> The device configuration data source </param>
        /// <param name="dlgWnd"> The dialog window handle </param>
        /// <returns> An instance of ErrorCode </returns>
        public ErrorCode ShowPopupDialog(IntPtr parentWnd, int dataSource, out IntPtr dlgWnd)
        {
            return LordaViaApi.AdxDeviceShowConfigDialogBox(this.Handle, parentWnd, IntPtr.Zero, 
                (Config_DataSource)dataSource, Config_ShowFashion.Config_ShowFashionModaless, out dlgWnd);
        }

        /// <summary>
        /// Show embed device configuration window
        /// </summary>
        /// <param name="parentWnd"> Parent window handle </param>
        /// <param name="wndRect"> The dialog window handle </param>
        /// <param name="dataSource"> The device configuration data source </param>
        /// <param name="dlgWnd"> The output dialog handle </param>
        /// <returns> An instance of ErrorCode </returns>
        public ErrorCode ShowEmbedDialog(IntPtr parentWnd, IntPtr wndRect, int dataSource, out IntPtr dlgWnd)
        {
            // The embed dialog uses the same modeless display as the popup dialog; the only
            // difference is the wndRect handle.
            return LordaViaApi.AdxDeviceShowConfigDialogBox(this.Handle, parentWnd, wndRect,
                (Config_DataSource)dataSource, Config_ShowFashion.Config_ShowFashionModaless, out dlgWnd);
        }

        /// <summary>
        /// Read device register
        /// </summary>
        /// <param name="startAddress"> The start port </param>
        /// <param name="length"> Number of ports to read </param>
        /// <param name="data"> The array to accept date from device </param>
        /// <returns> An instance of ErrorCode </returns>
        public unsafe ErrorCode ReadRegister(int startAddress, int length, byte[] data)
        {
            // The array is pinned only while the native call runs. The length is passed as given
            // and is not checked against data.Length.
            fixed (byte* dataPtr = data)
            {
                return LordaViaApi.AdxDeviceReadPorts(this.Handle, startAddress, length, dataPtr);
            }
        }

        /// <summary>
        /// Write device register
        /// </summary>
        /// <param name="startAddress"> The start port </param>
        /// <param name="length"> Number of ports to write </param>
        /// <param name="data"> The data to send </param>
        /// <returns> An instance of ErrorCode </returns>
        public unsafe ErrorCode WriteRegister(int startAddress, int length, byte[] data)
        {
            // The array is pinned only while the native call runs, and length is not checked
            // against data.Length.
            fixed(byte* dataPtr = data)
            {
                return LordaViaApi.AdxDeviceWritePorts(this.Handle, startAddress, length, dataPtr);
            }
        }

        /// <summary>
        /// Read device private-region
        /// </summary>
        /// <param name="signature"> The start signature </param>
        /// <param name="length"> Private-region length to read </param>
        /// <param name="data"> The array to accept date from device </param>
        /// <returns> An instance of ErrorCode </returns>
        public unsafe ErrorCode ReadPrivateRegion(int signature, int length, byte[] data)
        {
            // The array stays pinned for the native read only, and length is passed without a
            // check.
            fixed (byte* dataPtr = data)
            {
                return LordaViaApi.AdxDevicePrivateRegionRead(this.Handle, signature, length, dataPtr);
            }
        }

        /// <summary>
        /// Write device private-region
        /// </summary>
        /// <param name="signature"> The start signature </param>
        /// <param name="length"> Private-region length to write </param>
        /// <param name="data"> The data to send </param>
        /// <returns> An instance of ErrorCode </returns>
        public unsafe ErrorCode WritePrivateRegion(int signature, int length, byte[] data)
        {
            // The array stays pinned for the native write only, and length is passed without a
            // check.
            fixed (byte* dataPtr = data)
            {
                return LordaViaApi.AdxDevicePrivateRegionWrite(this.Handle, signature, length, dataPtr);
            }
        }

        /// <summary>
        /// Reset all module ports
        /// </summary>
        /// <param name="state"> Reset state DI or DO </param>
        /// <returns> An instance of ErrorCode </returns>
        public ErrorCode Reset(int state)
        {
            return LordaViaApi.AdxDeviceReset(this.Handle, state);
        }

        /// <summary>
        /// Close this device and release all cached object that is attached to the device 
        /// </summary>
        public void Close()
        {
            // Close takes away one reference only; the native handle is closed when the last Open
            // is matched.
            Dispose();
        }

        public void Dispose()
        {
            // GC.SuppressFinalize is not called, so the finalizer still runs later; by then
            // m_disposed stops a second close.
            Dispose(true);
        }

        /// <summary>
        /// The device number
        /// </summary>
        public int DeviceNumber
        {
            get { return m_deviceNumber; }
        }

        /// <summary>
        /// The device mode
        /// </summary>
        public AccessMode Mode
        {
            get { return m_deviceMode; }
        }
        #endregion

        #region --Protected Fields--

        protected int m_deviceNumber = -1;             // The device number       
        protected AccessMode m_deviceMode;             // The device mode

        #endregion

        #region --Private Fields--

        // To cache devices's module objects
        private readonly Dictionary<int, LordaViaModule> m_cachedModules = new Dictionary<int, LordaViaModule>();

        private int m_refCount;
        private bool m_disposed;

        #endregion

        #region --Non Public Constructors--
        protected LordaViaDevice(IntPtr deviceHandle, int deviceNumber, AccessMode mode)
            : base(deviceHandle)
        {
            m_deviceNumber = deviceNumber;
            m_deviceMode = mode;
        }
        #endregion

        #region Dispose
        
        ~LordaViaDevice()
        { 
            // When the finalizer runs, the count is forced to zero so the handle is closed
            // whatever count is left.
            Dispose(false); 
        }

        private void Dispose(bool explicitDisposing)
        {
            lock (s_cachedDevices)
            {
                // Each explicit Dispose takes one reference away. A count of zero or less closes
                // the device.
                if (explicitDisposing)
                    m_refCount--;
                else// impilictly 
                    m_refCount = 0;

                if (!m_disposed && m_refCount <= 0)
                {
                    // The handle is closed and the object is taken out of the cache in one step
                    // under the lock, so the next Open starts fresh.
                    LordaViaApi.AdxDeviceClose(this.Handle);
                    s_cachedDevices.Remove(GetDeviceKey(m_deviceNumber, m_deviceMode));
                    // After this, GetModule returns ErrorHandleNotValid for this object.
                    this.Handle = IntPtr.Zero;
                    m_disposed = true;
                }
            }
        }

        private static int GetModuleKey(ModuleType type, int index)
        {
            // The type is in the low 16 bits and the index above them. For example, type 2 with
            // index 1 gives 0x10002. This assumes the type fits in 16 bits.
            return ((int)type | (index << 16));
        }

        private static int GetDeviceKey(int deviceNumber, AccessMode mode)
        {
            if (mode == AccessMode.ModeWriteWithReset)
                mode = AccessMode.ModeWrite;//Ignore the flag 'ModeWriteWithReset'
            // The device number is in the low 16 bits and the mode above them. A device number of
            // 0x10000 or more would overlap the mode bits.
            return deviceNumber | ((int)mode << 16);
        }
        #endregion

        #region --Private Static Fields--
        private static readonly Dictionary<int, LordaViaDevice> s_cachedDevices = new Dictionary<int, LordaViaDevice>();

        /// <summary>
        /// These private subclasses let the device build module objects through base constructors
        /// that outside code cannot call.
        /// </summary>
        private class LordaViaAiModule : LordaViaAi  { public LordaViaAiModule(IntPtr aiHandle) : base(aiHandle) { } } 
        private class LordaViaAoModule : LordaViaAo { public LordaViaAoModule(IntPtr aoHandle) : base(aoHandle) { } }
        private class LordaViaDioModule : LordaViaDio { public LordaViaDioModule(IntPtr dioHandle) : base(dioHandle) { } }
        private class LordaViaCntrModule : LordaViaCntr { public LordaViaCntrModule(IntPtr cntrHandle) : base(cntrHandle) { } }

        #endregion

    }
}
