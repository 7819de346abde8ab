using Automation.LordaVia;
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;

namespace Automation.LordaVia {
    /// <summary>
    /// This is the base class for all LordaVia4 device control. It provides basic
    /// device control method.
    /// </summary>
    public class DeviceCtrl : IDisposable {
        /// <summary>
        /// Set only by the constructors that create the native device and by forceDispose. While
        /// false, the public Dispose() returns without releasing anything.
        /// </summary>
        private bool m_disposable = false;
        /// <summary>
        /// Makes release idempotent, so the handle is passed to TDeviceCtrl.Dispose at most once.
        /// </summary>
        private bool m_disposed = false;
        private IntPtr m_nativeDev = IntPtr.Zero;
        //
        public DeviceCtrl(IntPtr nativeDevice) {
            // Wraps a pointer obtained elsewhere. m_disposable stays false, so Dispose() alone
            // does not release it.
            m_nativeDev = nativeDevice;
            // The delegate is kept in a field so it lives as long as this object. Native code
            // holds only a function pointer to it, and a collected delegate would leave that
            // pointer dangling. Every event id is registered with this same instance.
            m_nativeDelegate = new DeviceEventDelegate(OnNativeDeviceEvent);
        }
        /// <summary>
        /// This constructor to choose a device to control by giving a device number. 
        /// </summary>
        /// <param name="deviceNumber">The number of device to be selected</param>
        /// <param name="description">A null-terminated string which is a device description string </param>
        /// <param name="mode">Device working mode</param>
        public DeviceCtrl(int deviceNumber, string description, AccessMode mode) {
            m_disposable = true;
            // This instance owns the device it creates, so Dispose() releases it.
            m_nativeDev = TDeviceCtrl.Create(deviceNumber, description, mode);
            m_nativeDelegate = new DeviceEventDelegate(OnNativeDeviceEvent);
        }
        /// <summary>
        /// This constructor to choose a device to control by giving a device number. 
        /// </summary>
        /// <param name="deviceNumber">The number of device to be selected</param>
        /// <param name="description">A null-terminated string which is a device description string </param>
        /// <param name="mode">Device working mode</param>
        public DeviceCtrl(int deviceNumber, string description, AccessMode mode,
            string srvName, string account, string password, int timeout) {
            m_disposable = true;
            // Same ownership as the constructor above. srvName, account, password and timeout are
            // only forwarded to the native create.
            m_nativeDev = TDeviceCtrl.CreateEx(deviceNumber, description, mode, srvName, account, password, timeout);
            m_nativeDelegate = new DeviceEventDelegate(OnNativeDeviceEvent);
        }
        /// <summary>
        /// Destructor for this device control.
        /// </summary>
        ~DeviceCtrl() {
            // The disposing flag is never read, so finalization performs the same native release
            // as an explicit Dispose.
            Dispose(false);
        }
        /// <summary>
        /// Reads IntPtr.Zero once the object has been disposed.
        /// </summary>
        protected IntPtr NativeCtrl {
            get { return m_nativeDev; }
        }
        /// <summary>
        /// Release all unmanaged resources that are associated with this device instance
        /// as well as managed resources.
        /// </summary>
        internal void forceDispose() {
            // Turns ownership on first, because Dispose() would otherwise return early for a
            // wrapper built from an existing pointer.
            m_disposable = true;
            Dispose();
        }

        /// <summary>
        /// SuppressFinalize is reached only after a real release, so a non-owning wrapper still
        /// goes through the finalizer.
        /// </summary>
        public void Dispose() {
            if (!m_disposable)
                return;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing) {
            if (!m_disposed) {
                TDeviceCtrl.Dispose(m_nativeDev);
                // Clearing the handle means calls made after disposal pass IntPtr.Zero to the
                // driver instead of a released pointer.
                m_nativeDev = IntPtr.Zero;
                m_disposed = true;
            }
        }

        /// <summary>
        /// Is a synonym for the Init.
        /// Configure the object to allow transfers and events.
        /// </summary>
        /// <returns></returns>
        public ErrorCode Refresh() { return TDeviceCtrl.Refresh(NativeCtrl); }

        /// <summary>
        /// Read one or more values from a device's registers in a contiguous region.
        /// </summary>
        /// <param name="space">Address space segment</param>
        /// <param name="offset">Offset address of a device to start accessing from</param>
        /// <param name="length">Size of the region for accessing,measured by bytes</param>
        /// <param name="data">The buffer to store device data</param>
        /// <returns>It returns ErrorCode.Success if the function execution completed without error; 
        /// otherwise, it returns a warning or error code</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ErrorCode ReadRegister(int space, int offset, int length, byte[] data) {
            return TDeviceCtrl.ReadRegister(NativeCtrl, space, offset, length, data);
        }

        /// <summary>
        /// Write one or more values to a device's registers in a contiguous region
        /// </summary>
        /// <param name="space">Address space segment</param>
        /// <param name="offset">Offset address of a device to start accessing from</param>
        /// <param name="length">Size of the region for accessing,measured by bytes</param>
        /// <param name="data">The buffer to store device data</param>
        /// <returns></returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ErrorCode WriteRegister(int space, int offset, int length, byte[] data) {
            return TDeviceCtrl.WriteRegister(NativeCtrl, space, offset, length, data);
        }

        /// <summary>
        /// Reads one or more values located in the device's private region
        /// </summary>
        /// <param name="signature">The target signature in device private region</param>
        /// <param name="length">Size of the region for accessing,measured by bytes</param>
        /// <param name="data">The buffer to store device data</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ErrorCode ReadPrivateRegion(int signature, int length, byte[] data) {
            return TDeviceCtrl.ReadPrivateRegion(NativeCtrl, signature, length, data);
        }

        /// <summary>
        /// Write one or more values to the device's Private-Region
        /// </summary>
        /// <param name="signature">The target signature in device private region</param>
        /// <param name="length">Size of the region for accessing,measured by bytes</param>
        /// <param name="data">The buffer to store device data</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ErrorCode WritePrivateRegion(int signature, int length, byte[] data) {
            return TDeviceCtrl.WritePrivateRegion(NativeCtrl, signature, length, data);
        }

        /// <summary>
        /// Time-stamp counter of a device to estimate associated absolute time with 
        /// the same precision as the time-stamp counter uses.
        /// </summary>
        /// <returns>ErrorCode</returns>
        public ErrorCode SynchronizeTimebase() { return TDeviceCtrl.SynchronizeTimebase(NativeCtrl); }
        /// <summary>
        /// Convert a relative timestamp to a corresponding absolute timestamp in seconds,
        /// taking into account synchronization between the host and the device
        /// made by the Device.SynchronizeTimebase() function.
        /// </summary>
        /// <param name="relativeTime">relative time is a float presented in second unit</param>
        /// <returns></returns>
        public double CalculateAbsoluteTime(double relativeTime) {
            return TDeviceCtrl.CalculateAbsoluteTime(NativeCtrl, relativeTime);
        }

        /// <summary>
        /// This event will occur when a *PCI* device is removed.
        /// Not support *USB*, *Ethernet* and *Bluetooth* devices.
        /// </summary>
        [Category("Device Events")]
        public event EventHandler<DeviceEventArgs> Removed {
            add { addEventHandler(EventId.EvtDeviceRemoved, ref m_removed, value); }
            remove { removeEventHandler(EventId.EvtDeviceRemoved, ref m_removed, value); }
        }

        /// <summary>
        /// This event will occur when a *USB* or *Ethernet* device is reconnected
        /// to PC, or when the *Bluetooth* device be establish connection.
        /// Not support *PCI* devices.
        /// </summary>
        [Category("Device Events")]
        public event EventHandler<DeviceEventArgs> Reconnected {
            add { addEventHandler(EventId.EvtDeviceReconnected, ref m_reconnected, value); }
            remove { removeEventHandler(EventId.EvtDeviceReconnected, ref m_reconnected, value); }
        }

        [Category("Device Events")]
        public event EventHandler<DeviceEventArgs> PropertyChanged {
            add { addEventHandler(EventId.EvtPropertyChanged, ref m_propertyChanged, value); }
            remove { removeEventHandler(EventId.EvtPropertyChanged, ref m_propertyChanged, value); }
        }

        /// <summary>
        /// Gets the assigned device number for the device selected.
        /// </summary>
        [Browsable(false)]
        public int DeviceNumber {
            get { return TDeviceCtrl.getDeviceNumber(NativeCtrl); }
        }
        /// <summary>
        /// Gets the device description string for selected, such as "USB-4704,BID#0".
        /// </summary>
        [Browsable(false)]
        public string Description {
            get {
                // DEVICE_DESC_MAX_LEN is both the builder size and the length given to the driver.
                // The status code of the call is ignored.
                StringBuilder sb = new StringBuilder(LordaViaApi.DEVICE_DESC_MAX_LEN);
                TDeviceCtrl.getDescription(NativeCtrl, LordaViaApi.DEVICE_DESC_MAX_LEN, sb);
                return sb.ToString();
            }
            // value.Length is sent as the length, so a null value throws before the driver is
            // called. Unlike the getter, the setter's status code goes to DaqException.xthrow.
            [EditorBrowsable(EditorBrowsableState.Never)]
            set { DaqException.xthrow(TDeviceCtrl.setDescription(NativeCtrl, value.Length, value)); }
        }
        /// <summary>
        /// Gets the access mode for the device selected
        /// </summary>
        [Browsable(false)]
        public AccessMode AccessMode {
            get { return TDeviceCtrl.getAccessMode(NativeCtrl); }
        }
        /// <summary>
        /// Gets the Product id of the device selected.
        /// </summary>
        [Browsable(false)]
        public ProductId ProductId {
            get { return TDeviceCtrl.getProductId(NativeCtrl); }
        }
        /// <summary>
        /// Gets the Board Id of the device selected. 
        /// </summary>
        [Browsable(false)]
        public int BoardId {
            get { return TDeviceCtrl.getBoardId(NativeCtrl); }
            [EditorBrowsable(EditorBrowsableState.Never)]
            set {
                DaqException.xthrow(TDeviceCtrl.setBoardId(NativeCtrl, value));
            }
        }
        /// <summary>
        /// Gets the version of firmware on device selected.
        /// </summary>
        [Browsable(false)]
        public string BoardVersion {
            get {
                StringBuilder sb = new StringBuilder(64);
                TDeviceCtrl.getBoardVersion(NativeCtrl, 64, sb);
                return sb.ToString();
            }
        }
        /// <summary>
        /// Gets the driver version string for the device selected
        /// </summary>
        [Browsable(false)]
        public string DriverVersion {
            get {
                StringBuilder sb = new StringBuilder(64);
                TDeviceCtrl.getDriverVersion(NativeCtrl, 64, sb);
                return sb.ToString();
            }
        }
        /// <summary>
        /// Gets the Automation.LordaVia.dll version string
        /// </summary>
        [Browsable(false)]
        public string DllVersion {
            get {
                StringBuilder sb = new StringBuilder(64);
                TDeviceCtrl.getDllVersion(NativeCtrl, 64, sb);
                return sb.ToString();
            }
        }
        /// <summary>
        /// Gets the hardware location information for the selected device. 
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string Location {
            get {
                StringBuilder sb = new StringBuilder(64);
                TDeviceCtrl.getLocation(NativeCtrl, 64, sb);
                return sb.ToString();
            }
        }
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int PrivateRegionLength {
            get { return TDeviceCtrl.getPrivateRegionLength(NativeCtrl); }
        }
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int HotResetPreventable {
            get { return TDeviceCtrl.getHotResetPreventable(NativeCtrl); }
        }
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public long[] BaseAddresses {
            get {
                IntPtr p = TDeviceCtrl.getBaseAddresses(NativeCtrl);
                return TArray.ToInt64(p, true);
            }
        }
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int[] Interrupts {
            get {
                IntPtr p = TDeviceCtrl.getInterrupts(NativeCtrl);
                return TArray.ToInt32(p, true);
            }
        }
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TerminalBoard[] SupportedTerminalBoard {
            get {
                IntPtr p = TDeviceCtrl.getSupportedTerminalBoard(NativeCtrl);
                return TArray.ToTerminalBoard(p, true);
            }
        }
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public EventId[] SupportedEvents {
            get {
                IntPtr p = TDeviceCtrl.getSupportedEvents(NativeCtrl);
                return TArray.ToEventId(p, true);
            }
        }
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int SupportedScenarios {
            get { return TDeviceCtrl.getSupportedScenarios(NativeCtrl); }
        }
        /// <summary>
        /// Gets or sets the terminal board.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TerminalBoard TerminalBoard {
            get { return TDeviceCtrl.getTerminalBoard(NativeCtrl); }
            set {
                // The value is checked against the supported list before anything is written, so
                // an unsupported board never reaches the native setter.
                DaqException.xthrow(Utils.CheckValue<TerminalBoard>(SupportedTerminalBoard, value));
                DaqException.xthrow(TDeviceCtrl.setTerminalBoard(NativeCtrl, value));
            }
        }
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool LocateEnabled {
            // The driver takes an int flag, so true becomes 1 and false becomes 0. There is no
            // getter.
            set { DaqException.xthrow(TDeviceCtrl.setLocateEnabled(NativeCtrl, value ? 1 : 0)); }
        }

        /// <summary>
        /// Get all relative information of installed devices.
        /// </summary>
        [Browsable(false)]
        public static List<DeviceTreeNode> InstalledDevices {
            get {
                IntPtr p = TDeviceCtrl.getInstalledDevices();
                DeviceTreeNode[] result = TArray.ToDeviceTreeNode(p, true);
                // Returns null, not an empty list, when the conversion yields no array, so callers
                // need a null check.
                if (result == null)
                    return null;
                return new List<DeviceTreeNode>(result);
            }
        }

        /// <summary>
        /// Setup device's hardware specific.
        /// </summary>
        /// <param name="name">Hardware specific name</param>
        /// <param name="value">Hardware specific value</param>
        /// <returns>Returns Success if succeeded; Otherwise an error code</returns>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public unsafe ErrorCode setHwSpecific(string name, int value) {
            // Passes the address of the by-value parameter together with its size, which is 4
            // bytes for int. The pointer is valid only for the duration of the call.
            return TDeviceCtrl.setHwSpecific(NativeCtrl, name, sizeof(int), &value);
        }
        /// <summary>
        /// Setup device's hardware specific.
        /// </summary>
        /// <param name="name">Hardware specific name</param>
        /// <param name="value">Hardware specific value</param>
        /// <returns>Returns Success if succeeded; Otherwise an error code</returns>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public unsafe ErrorCode setHwSpecific(string name, double value) {
            // Same as the int overload, with an 8-byte double.
            return TDeviceCtrl.setHwSpecific(NativeCtrl, name, sizeof(double), &value);
        }
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public unsafe ErrorCode getHwSpecific(string name, out int value) {
            // Reads back what setHwSpecific(string, int) wrote: 4 bytes into the out parameter.
            int size = sizeof(int);
            fixed (int* p = &value) {
                return TDeviceCtrl.getHwSpecific(NativeCtrl, name, ref size, p);
            }
        }
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public unsafe ErrorCode getHwSpecific(string name, out double value) {
            // Same as the int overload, with an 8-byte double.
            int size = sizeof(double);
            fixed (double* p = &value) {
                return TDeviceCtrl.getHwSpecific(NativeCtrl, name, ref size, p);
            }
        }
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ProductId[] SupportedFusionTypes {
            get {
                IntPtr p = TDeviceCtrl.getSupportedFusionTypes(NativeCtrl);
                return TArray.ToProductId(p, true);
            }
        }

        /// <summary>
        /// Gets the programmable signals.
        /// </summary>
        /// <value>The programmable signals.</value>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SignalDrop[] ProgrammableSignals {
            get {
                IntPtr p = TDeviceCtrl.getProgrammableSignals(NativeCtrl);
                return TArray.ToSignalDrop(p, true);
            }
        }

        /// <summary>
        /// Gets the programmable signals direction.
        /// </summary>
        /// <value>The programmable signals direction.</value>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SignalDirection[] ProgrammableSignalsDirection {
            get {
                // The direction buffer is sized from the signal list so both arrays line up index
                // by index. With no signals this returns null and makes no second native call. The
                // status code of the direction query is not checked.
                SignalDrop[] ss = ProgrammableSignals;
                if (ss == null)
                    return null;
                SignalDirection[] d = new SignalDirection[ss.Length];
                TDeviceCtrl.getProgrammableSignalsDirection(NativeCtrl, d.Length, d);
                return d;
            }
            set {
                // An empty array makes no native call. A null array throws NullReferenceException
                // on Length.
                if (value.Length > 0)
                    DaqException.xthrow(TDeviceCtrl.setProgrammableSignalsDirection(
                        NativeCtrl, value.Length, value));
            }
        }
        /// <summary>
        /// Gets or sets the time in seconds for signal noise filter
        /// By default, the noise filter is disabled. It will be enabled if 
        /// the supplied block time value is greater than zero. To disable
        /// the noise filter in device, you can simply set the block time
        /// to 0.
        /// </summary>
        /// <value>The time</value>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double SignalNoiseFilterBlockTime {
            get { return TDeviceCtrl.getSignalNoiseFilterBlockTime(NativeCtrl); }
            set {
                DaqException.xthrow(TDeviceCtrl.setSignalNoiseFilterBlockTime(NativeCtrl, value));
            }
        }

        /// <summary>
        /// Gets the associated signal endpoints
        /// </summary>
        /// <value>The endpoints</value>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SignalDrop[] RtSignalEndpoint {
            get {
                IntPtr p = TDeviceCtrl.getRtSignalEndpoints(NativeCtrl);
                return TArray.ToSignalDrop(p, true);
            }
        }

        /// <summary>
        /// Gets the supported sources for the rt endpoint.
        /// </summary>
        /// <returns>The supported sources</returns>
        /// <param name="rep">The given endpoint</param>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SignalDrop[] getRtEndpointXSupportedSources(SignalDrop rep) {
            IntPtr p = TDeviceCtrl.getRtEndpointXSupportedSources(NativeCtrl, rep);
            return TArray.ToSignalDrop(p, true);
        }
        /// <summary>
        /// Gets the source.
        /// </summary>
        /// <returns>The source.</returns>
        /// <param name="rep">The endpoint.</param>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SignalDrop getRtEndpointXSource(SignalDrop rep) {
            return TDeviceCtrl.getRtEndpointXSource(NativeCtrl, rep);
        }
        /// <summary>
        /// Sets the rt endpoint's source.
        /// </summary>
        /// <returns>A value in ErrorCode</returns>
        /// <param name="rep">The endpoint.</param>
        /// <param name="source">The targeted source.</param>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ErrorCode setRtEndpointXSource(SignalDrop rep, SignalDrop source) {
            return TDeviceCtrl.setRtEndpointXSource(NativeCtrl, rep, source);
        }

        #region DeviceEvents
        /// <summary>
        /// These private events serve as the handler lists passed by ref to addEventHandler and
        /// removeEventHandler.
        /// </summary>
        private event EventHandler<DeviceEventArgs> m_removed;
        private event EventHandler<DeviceEventArgs> m_reconnected;
        private event EventHandler<DeviceEventArgs> m_propertyChanged;
        private DeviceEventDelegate m_nativeDelegate;

        /// <summary>
        /// Registers with the driver only when the first handler for this id arrives, which is
        /// judged by the list being null before Combine. Later handlers only join the managed list,
        /// so each id has at most one native registration, and all of them are routed through
        /// m_nativeDelegate.
        /// </summary>
        private void addEventHandler(EventId id, ref EventHandler<DeviceEventArgs> handlers, EventHandler<DeviceEventArgs> x) {
            Boolean f = (handlers == null);
            handlers = (EventHandler<DeviceEventArgs>)Delegate.Combine(handlers, x);
            if (f)
                TDeviceCtrl.addEventHandler(NativeCtrl, id, m_nativeDelegate, IntPtr.Zero);
        }
        /// <summary>
        /// Removing from an empty list does nothing. The native registration is dropped only when
        /// the last handler goes and the list becomes null. Removing a handler that was never added
        /// leaves the list and the registration as they were.
        /// </summary>
        private void removeEventHandler(EventId id, ref EventHandler<DeviceEventArgs> handlers, EventHandler<DeviceEventArgs> x) {
            if (handlers != null) {
                handlers = (EventHandler<DeviceEventArgs>)Delegate.Remove(handlers, x);
                if (handlers == null)
                    TDeviceCtrl.removeEventHandler(NativeCtrl, id, m_nativeDelegate, IntPtr.Zero);
            }
        }

        /// <summary>
        /// Runs on whatever thread the driver calls back on. The handler list is copied to a local
        /// before the null test, so an unsubscribe between the test and the call cannot invoke
        /// null. Ids other than the three events are ignored, and handlers receive this wrapper as
        /// sender rather than the native pointer.
        /// </summary>
        private void OnNativeDeviceEvent(IntPtr sender, ref TDeviceEventArgs args, IntPtr userParam) {
            EventHandler<DeviceEventArgs> h;
            switch (args.Id) {
                default: return;
                case EventId.EvtDeviceRemoved: h = m_removed; break;
                case EventId.EvtDeviceReconnected: h = m_reconnected; break;
                case EventId.EvtPropertyChanged: h = m_propertyChanged; break;
            }
            if (h != null)
                h(this, new DeviceEventArgs(args.Id));
        }
        #endregion
    }

    /// <summary>
    /// This class presents device event argument.
    /// </summary>
    public class DeviceEventArgs : EventArgs {
        private EventId m_id;
        public DeviceEventArgs(EventId id) {
            m_id = id;
        }
        /// <summary>
        /// Gets the DeviceEventId object associated with the event.
        /// </summary>
        public EventId Id {
            get { return m_id; }
        }
    }
}
