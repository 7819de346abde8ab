using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Automation.LordaVia
{
    #region DeviceCtrlBase
    /// <summary>
    /// Hidden from the designer surface and toolbox, so it is only used through derived controls.
    /// </summary>
    [DesignTimeVisible(false)]
    [ToolboxItem(false)]
    public class DeviceCtrlBase : Component
    {
        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                // DeinitializeControl runs only on an explicit Dispose. InitializeComponent always
                // creates components, so this branch is reached whenever disposing is true.
                DeinitializeControl();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion
        #region members
        /// <summary>
        /// A device number of -1 with no description means "no device selected". InitializeDevice
        /// rejects this state with ErrorDeviceNotExist.
        /// </summary>
        private DeviceInformation m_selectedDevice = new DeviceInformation(-1);
        private LordaViaDevice m_device = null;
        private LordaViaModule m_module = null;

        /// <summary>
        /// Shared placeholder modules built on a zero handle. They keep Module non-null while no
        /// device is open, so callers can look up the module type's supported functions. DaqAny and
        /// any other type map to null.
        /// </summary>
        private static class DummyModules
        {
            public static LordaViaModule Get(ModuleType modType)
            {
                switch (modType)
                {
                    case ModuleType.DaqAi: return aiDummy;
                    case ModuleType.DaqAo: return aoDummy;
                    case ModuleType.DaqDio: return dioDummy;
                    case ModuleType.DaqCounter: return cntrDummy;
                    default: return null;
                }
            }
            private static readonly LordaViaAiDummy aiDummy = new LordaViaAiDummy();
            private static readonly LordaViaAoDummy aoDummy = new LordaViaAoDummy();
            private static readonly LordaViaDioDummy dioDummy = new LordaViaDioDummy();
            private static readonly LordaViaCntrDummy cntrDummy = new LordaViaCntrDummy();

            private class LordaViaAiDummy : LordaViaAi { public LordaViaAiDummy()
                : base(System.IntPtr.Zero) { } }
            private class LordaViaAoDummy : LordaViaAo { public LordaViaAoDummy()
                : base(System.IntPtr.Zero) { } }
            private class LordaViaDioDummy : LordaViaDio { public LordaViaDioDummy()
                : base(System.IntPtr.Zero) { } }
            private class LordaViaCntrDummy : LordaViaCntr { public LordaViaCntrDummy()
                : base(System.IntPtr.Zero) { } }
        }
        #endregion
        #region constructors and deconstructor
        /// <summary>
        /// SptedType is virtual, so the override in the derived class already chooses the
        /// placeholder module here.
        /// </summary>
        public DeviceCtrlBase()
        {
            InitializeComponent();

            // Creates a member variable only for the convenience of supported driver function search.
            m_module = DummyModules.Get(SptedType());
        }

        /// <summary>
        /// Construct DeviceCtrl from container, and automatically add to the container
        /// </summary>
        /// <param name="container">parent container</param>
        public DeviceCtrlBase(IContainer container)
        {
            // The component joins the container before its own components are created, so the
            // container also owns its disposal.
            container.Add(this);
            InitializeComponent();

            // Creates a member variable only for the convenience of supported driver function search.
            m_module = DummyModules.Get(SptedType());
        }
        #endregion

        #region protected events
        // Trampoline to native events monitor.
        private EventHandler<DeviceEventArgs> m_removedHandler;
        /// <summary>
        /// This shares its backing delegate with the public Removed event but does not register the
        /// native event. InitializeControl registers it later, once a device is open, if any
        /// handler is present.
        /// </summary>
        protected event EventHandler<DeviceEventArgs> m_removed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_removedHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_removedHandler -= value; }
        }
        // Trampoline to native events monitor.
        private EventHandler<DeviceEventArgs> m_reconnectedHandler;
        protected event EventHandler<DeviceEventArgs> m_reconnected
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_reconnectedHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_reconnectedHandler -= value; }
        }
        // Trampoline to native events monitor.
        private EventHandler<DeviceEventArgs> m_propertyChangedHandler;
        protected event EventHandler<DeviceEventArgs> m_propertyChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_propertyChangedHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_propertyChangedHandler -= value; }
        }
        #endregion

        #region Design-Time Properties
        /// <summary>
        /// Gets or sets default device
        /// </summary>
        [DisplayName("(SelectedDevice)")]
        [RefreshProperties(RefreshProperties.All)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DeviceInformation SelectedDevice
        {
            get { return m_selectedDevice; }
            set
            {
                // DeinitializeControl also resets m_selectedDevice to "none", so the new value
                // must be assigned after it, not before.
                if (Initialized) DeinitializeControl();

                m_selectedDevice = value;

                // On failure the control is torn down again and the selection is reset to "none"
                // before throwing. A failed assignment never leaves a half-open device behind.
                if (!InitializeControl())
                {
                    DeinitializeControl();
                    throw new System.Exception("The device is not available");
                }
            }
        }
        #endregion

        #region Run-Time Properties
        /// <summary>
        /// Gets a value indicating whether the device has been initialized.
        /// </summary>
        [Browsable(false)]
        public bool Initialized
        {
            // Opening succeeded only when m_device was assigned, so a null device means "not
            // initialized", whatever the current selection is.
            get { return !(m_device == null); }
        }

        [Browsable(false)]
        public virtual bool CanEditProperty
        {
            // A device opened in read mode never permits configuration writes. Property setters
            // check this flag before calling into the driver.
            get { return Initialized && ((m_selectedDevice.DeviceMode != AccessMode.ModeRead)); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public LordaViaDevice Device { get { return m_device; } }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public LordaViaModule Module { get { return m_module; } }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public List<DeviceTreeNode> SupportedDevices
        {
            get { return EnumerateDeviceTree(); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public AccessMode[] SupportedModes
        {
            get { return SptedModes(); }
        }
        #endregion
        
        #region methods

        /// <summary>
        /// Deinitialize the component and releases all some resources.
        /// </summary>
        public void Cleanup()
        {
            DeinitializeControl();
        }

        /// <summary>
        /// Get or update configuration and status of a device.
        /// </summary>
        /// <returns>An error code indicating the result of the function invoke.</returns>
        /// <remarks>Only valid in read mode.</remarks>
        public ErrorCode UpdateProperties()
        {
            // Reassigning the current selection closes and reopens the device, which refreshes the
            // cached configuration. In write modes nothing happens, and Success is still returned.
            if (Initialized && m_selectedDevice.DeviceMode == AccessMode.ModeRead)
                SelectedDevice = m_selectedDevice;

            return ErrorCode.Success;
        }

        /// <summary>
        /// Specifies an event handler that is called by a PreConfig method after device description changed.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="args">An object of type ConfigEventArgs.</param>
        public virtual void OnPreConfig(object sender, ConfigEventArgs args)
        {
            return;
        }
        /// <summary>
        /// Specifies an event handler that is called by a PostConfig method after device description changed.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="args">An object of type ConfigEventArgs.</param>
        public virtual void OnPostConfig(object sender, ConfigEventArgs args)
        {
            return;
        }

        #region native event members
        /// <summary>
        /// Occurs when the device is removed.
        /// </summary>
        [Category("Device Events")]
        public event EventHandler<DeviceEventArgs> Removed
        {
            // The add accessor registers with the native monitor on every add. When no device is
            // open, RegisterNativeEvent returns ErrorDeviceNotOpened. The handler is still kept
            // and gets registered later by InitializeControl.
            add { m_removedHandler += value; RegisterNativeEvent(EventId.EvtDeviceRemoved, OnNativeDeviceEvent); }
            remove { m_removedHandler -= value; UnregisterNativeEvent(EventId.EvtDeviceRemoved, OnNativeDeviceEvent); }
        }
        /// <summary>
        /// Occurs when the device is reconnected.
        /// </summary>
        [Category("Device Events")]
        public event EventHandler<DeviceEventArgs> Reconnected
        {
            add { m_reconnectedHandler += value; RegisterNativeEvent(EventId.EvtDeviceReconnected, OnNativeDeviceEvent); }
            remove { m_reconnectedHandler -= value; UnregisterNativeEvent(EventId.EvtDeviceReconnected, OnNativeDeviceEvent); }
        }
        /// <summary>
        /// Occurs when a configuration property has changed.
        /// </summary>
        [Category("Device Events")]
        public event EventHandler<DeviceEventArgs> PropertyChanged
        {
            add { m_propertyChangedHandler += value; RegisterNativeEvent(EventId.EvtPropertyChanged, OnNativeDeviceEvent); }
            remove { m_propertyChangedHandler -= value; UnregisterNativeEvent(EventId.EvtPropertyChanged, OnNativeDeviceEvent); }
        }
        #endregion

        #region 
        #region device register read/write
        /// <summary>
        /// Read the value(s) of hardware register.
        /// </summary>
        /// <param name="startAddress">The start address to be read.</param>
        /// <param name="length">The length of the data buffer.</param>
        /// <param name="data">A byte array buffer to receive the value(s) of hardware register.</param>
        /// <returns>An error code indicating the result of the function invoke.</returns>
        public ErrorCode ReadRegister(int startAddress, int length, byte[] data)
        {
            return Device.ReadRegister(startAddress, length, data);
        }
        /// <summary>
        /// Write the value(s) to hardware register.
        /// </summary>
        /// <param name="startAddress">The start address to be written.</param>
        /// <param name="length">The length of the data buffer.</param>
        /// <param name="data">A byte array buffer whose data will be written to hardware register in specified address.</param>
        /// <returns>An error code indicating the result of the function invoke.</returns>
        public ErrorCode WriteRegister(int startAddress, int length, byte[] data)
        {
            return Device.WriteRegister(startAddress, length, data);
        }
        #endregion
        #region device private region access
        /// <summary>
        /// Read the data from the private region. 
        /// </summary>
        /// <param name="signature">The specified signature to be read.</param>
        /// <param name="length">The length in bytes of the data buffer.</param>
        /// <param name="data">A byte array buffer to receive data.</param>
        /// <returns>An error code indicating the result of the function invoke.</returns>
        public ErrorCode ReadPrivateRegion(int signature, int length, byte[] data)
        {
            return Device.ReadPrivateRegion(signature, length, data);
        }
        /// <summary>
        /// Write the data to the private region. 
        /// </summary>
        /// <param name="signature">The specified signature to be written.</param>
        /// <param name="length">The length in bytes of the data buffer.</param>
        /// <param name="data">A byte array buffer whose data will be written.</param>
        /// <returns>An error code indicating the result of the function invoke.</returns>
        public ErrorCode WritePrivateRegion(int signature, int length, byte[] data)
        {
            return Device.WritePrivateRegion(signature, length, data);
        }
        #endregion
        #region common read-only properties from CFG_Device
        /// <summary>
        /// Get the product ID number of the device, and which used for identify the product module.
        /// </summary>
        [Browsable(false)]
        public ProductId ProductId
        {
            // The driver reports the product ID as a plain int, which is cast to the ProductId
            // enum without checking it.
            get { int val; Device.Property.Get(PropertyId.CFG_DeviceProductID, out val); return (ProductId)val; }
        }
        /// <summary>
        /// Get the board ID number of the device.
        /// </summary>
        [Browsable(false)]
        public int BoardId
        {
            get { int val; Device.Property.Get(PropertyId.CFG_DeviceBoardID, out val); return val; }
        }
        /// <summary>
        /// Get the board version of the device.
        /// </summary>
        [Browsable(false)]
        public string BoardVersion
        {
            get
            {
                // A fixed 64-character buffer. The driver text is cut at the first NUL character.
                char[] ret = new char[64];
                Device.Property.Get(PropertyId.CFG_DeviceBoardVersion, 64, ret);
                return new string(ret, 0, System.Array.IndexOf(ret, '\0'));
            }
        }
        /// <summary>
        /// Get the version of the device driver.
        /// </summary>
        [Browsable(false)]
        public string DriverVersion
        {
            get
            {
                char[] ret = new char[64];
                Device.Property.Get(PropertyId.CFG_DeviceDriverVersion, 64, ret);
                return new string(ret, 0, System.Array.IndexOf(ret, '\0'));
            }
        }
        /// <summary>
        /// Get the version of the driver dll.
        /// </summary>
        [Browsable(false)]
        public string DllVersion
        {
            get
            {
                char[] ret = new char[64];
                Device.Property.Get(PropertyId.CFG_DeviceDllVersion, 64, ret);
                return new string(ret, 0, System.Array.IndexOf(ret, '\0'));
            }
        }
        /// <summary>
        /// Get the location of the device.
        /// </summary>
        [Browsable(false)]        
        public string Location
        {
            get
            {
                char[] ret = new char[64];
                Device.Property.Get(PropertyId.CFG_DeviceLocation, 64, ret);
                return new string(ret, 0, System.Array.IndexOf(ret, '\0'));
            }
        }
        /// <summary>
        /// Get the length in bytes of the device private region.
        /// </summary>
        [Browsable(false)]
        public int PrivateRegionLength
        {
            get { int length = 0; Device.Property.Get(PropertyId.CFG_DevicePrivateRegionLength, out length); return length; }
        }
        /// <summary>
        /// Get the value that indicates whether induced hot-resets of the device can be prevented.
        /// </summary>
        [Browsable(false)]
        public int HotResetPreventable
        {
            get { int preventable = 0; Device.Property.Get(PropertyId.CFG_DeviceHotResetPreventable, out preventable); return preventable; }
        }
        /// <summary>
        /// Get the device base addresses configuration.
        /// </summary>
        [Browsable(false)]
        public int[] BaseAddresses
        {
            get
            {
                // GetLength reports bytes. Dividing by 4 gives the number of 32-bit entries, so 12
                // bytes gives 3 addresses. Null is returned instead of an empty array when nothing
                // is reported.
                int count = (Device.Property.GetLength(PropertyId.CFG_DeviceBaseAddresses) / sizeof(int));
                if (count > 0)
                {
                    int[] bas = new int[count];
                    Device.Property.Get(PropertyId.CFG_DeviceBaseAddresses, count, bas);
                    return bas;
                }
                else
                    return null;
            }
        }
        /// <summary>
        /// Get the device interrupts configuration.
        /// </summary>
        [Browsable(false)]
        public int[] Interrupts
        {
            get
            {
                int count = (Device.Property.GetLength(PropertyId.CFG_DeviceInterrupts) / sizeof(int));
                if (count > 0)
                {
                    int[] interrupts = new int[count];
                    Device.Property.Get(PropertyId.CFG_DeviceInterrupts, count, interrupts);
                    return interrupts;
                }
                else
                    return null;
            }
        }
        /// <summary>
        /// Get the value(s) of accepted terminal board.
        /// </summary>
        [Browsable(false)]
        public TerminalBoard[] SupportedTerminalBoard
        {
            get
            {
                // The byte length is divided by 4 to get int entries, as for BaseAddresses. Each
                // raw int is then cast to the TerminalBoard enum.
                int length = (Device.Property.GetLength(PropertyId.CFG_DeviceSupportedTerminalBoardTypes) / sizeof(int));
                if (length > 0)
                {
                    int[] types = new int[length];
                    Device.Property.Get(PropertyId.CFG_DeviceSupportedTerminalBoardTypes, length, types);

                    System.Converter<int, TerminalBoard> cvtr = (int x) => { return (TerminalBoard)x; };
                    return System.Array.ConvertAll(types, cvtr);
                }
                else
                    return null;
            }
        }
        /// <summary>
        /// Get the value(s) of controller's supported events.
        /// </summary>
        [Browsable(false)]
        public EventId[] SupportedEvents
        {
            get
            {
                int length = (Device.Property.GetLength(PropertyId.CFG_DeviceSupportedEvents) / sizeof(int));
                if (length > 0)
                {
                    int[] events = new int[length];
                    Device.Property.Get(PropertyId.CFG_DeviceSupportedEvents, length, events);

                    System.Converter<int, EventId> cvtr = (int x) => { return (EventId)x; };
                    return System.Array.ConvertAll(events, cvtr);
                }
                else
                    return null;
            }
        }
        #endregion
        #region common properties from CFG_Device
        /// <summary>
        /// Gets or sets the value that indicates a terminal board belongs to the device.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TerminalBoard TerminalBoard
        {
            get { int val; Device.Property.Get(PropertyId.CFG_DeviceTerminalBoardType, out val); return (TerminalBoard)val; }
            set
            {
                // Both checks run before the driver is touched. Read-only access is rejected
                // first, then any board outside the supported list.
                if (!CanEditProperty) throw new System.Exception(ErrorCode.ErrorPrivilegeNotHeld.ToString());
                if (System.Array.IndexOf(SupportedTerminalBoard, value) == -1)
                    throw new System.Exception(ErrorCode.ErrorPropValueNotSpted.ToString());
                Device.Property.Set(PropertyId.CFG_DeviceTerminalBoardType, (int)value);
            }
        }
        /// <summary>
        /// Gets or sets a value that indicates whether the module is initialized at loading time.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool LoadingTimeInit
        {
            get { int val; Device.Property.Get(PropertyId.CFG_DeviceLoadingTimeInit, out val); return (val != 0); }
            set
            {
                if (!CanEditProperty) throw new System.Exception(ErrorCode.ErrorPrivilegeNotHeld.ToString());
                // The driver stores the flag as an int, 1 or 0. The getter treats any non-zero
                // value as true.
                Device.Property.Set(PropertyId.CFG_DeviceLoadingTimeInit, value ? 1 : 0);
            }
        }
        #endregion
        #endregion

        #region IControlStreamSerialize Members
        /// <summary>
        /// Gets peristable content streamer -- DeviceStateStreamer.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public DeviceStateStreamer _StateStream
        {
            get { return new DeviceStateStreamer(this); }
            set
            {
                // A null streamer is ignored. Any failure while restoring is swallowed, so loading
                // a stale or mismatched state never throws out of the designer.
                DeviceStateStreamer streamer = value;
                if (streamer != null)
                {
                    try
                    {
                        DeserializeControl(streamer.Info, streamer.Context);
                    }
                    catch
                    {
                    }
                }
            }
        }
        #endregion

        #region protected methods
        protected virtual ModuleType SptedType()
        {
            return ModuleType.DaqAny;
        }
        protected virtual AccessMode [] SptedModes()
        {
            return new AccessMode[] { AccessMode.ModeRead, AccessMode.ModeWrite, AccessMode.ModeWriteWithReset };
        }
        protected virtual bool IsSuitable(LordaViaModule module)
        {
            return true;
        }

        /// <summary>
        /// Initialize the device, associated properties, events.
        /// </summary>
        /// <returns>True for success, or false for failure.</returns>
        protected virtual bool InitializeControl()
        {
            if (InitializeDevice() != ErrorCode.Success) return false;

            if (m_removedHandler != null)
                RegisterNativeEvent(EventId.EvtDeviceRemoved, OnNativeDeviceEvent);
            if (m_reconnectedHandler != null)
                RegisterNativeEvent(EventId.EvtDeviceReconnected, OnNativeDeviceEvent);
            if (m_propertyChangedHandler != null)
                RegisterNativeEvent(EventId.EvtPropertyChanged, OnNativeDeviceEvent);
            return true;
        }
        /// <summary>
        /// Deinitialize the device, associated properties, events.
        /// </summary>
        protected virtual void DeinitializeControl()
        {
            if (m_removedHandler != null)
                UnregisterNativeEvent(EventId.EvtDeviceRemoved, OnNativeDeviceEvent);
            if (m_reconnectedHandler != null)
                UnregisterNativeEvent(EventId.EvtDeviceReconnected, OnNativeDeviceEvent);
            if (m_propertyChangedHandler != null)
                UnregisterNativeEvent(EventId.EvtPropertyChanged, OnNativeDeviceEvent);
            DeinitializeDevice();
        }

        /// <summary>
        /// Occurs when the component is serialized.
        /// </summary>
        /// <param name="info">The destination for this serialization.</param>
        /// <param name="context">The source and destination of a given serialized stream, and provides an additional caller-defined context.</param>
        internal virtual void SerializeControl(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("DeviceNumber", m_selectedDevice.DeviceNumber);
            info.AddValue("Description", m_selectedDevice.Description);
            info.AddValue("DeviceMode", (int)m_selectedDevice.DeviceMode);
            info.AddValue("ModuleIndex", m_selectedDevice.ModuleIndex);
            int productId = -1;
            // A ProductID of -1 is recorded when no device is open. On load this value is compared
            // with the real product ID.
            if (Initialized) m_device.Property.Get(PropertyId.CFG_DeviceProductID, out productId);
            info.AddValue("ProductID", productId);
        }
        /// <summary>
        /// Occurs when the component is deserialized.
        /// </summary>
        /// <param name="info">The source for this serialization.</param>
        /// <param name="context">The source and destination of a given serialized stream, and provides an additional caller-defined context.</param>
        internal virtual void DeserializeControl(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            int productId;
            // The saved device is opened first, and only then is its live product ID compared. A
            // missing ProductID entry or a mismatch drops the selection again.
            SelectedDevice = new DeviceInformation(info.GetInt32("DeviceNumber"),
                info.GetString("Description"), (AccessMode)info.GetInt32("DeviceMode"), info.GetInt32("ModuleIndex"));
            bool matchOldDeviceInfo = false;
            try
            {
                productId = info.GetInt32("ProductID");
                int realProductId = -1;
                m_device.Property.Get(PropertyId.CFG_DeviceProductID, out realProductId);
                matchOldDeviceInfo = (productId == realProductId);
            }
            catch { }
            if (!matchOldDeviceInfo) SelectedDevice = new DeviceInformation(-1);
        }

        /// <summary>
        /// Raise the OnRemoved event.
        /// </summary>
        /// <param name="e">A DeviceEventArgs that contains event data.</param>
        protected virtual void OnRemoved(DeviceEventArgs e)
        {
            // The delegate is copied to a local so that a concurrent unsubscribe between the null
            // check and the call cannot null it out.
            EventHandler<DeviceEventArgs> exeEvent = m_removedHandler;
            if (exeEvent != null) exeEvent(this, e);
        }
        /// <summary>
        /// Raise the OnReconnected event.
        /// </summary>
        /// <param name="e">A DeviceEventArgs that contains event data.</param>
        protected virtual void OnReconnected(DeviceEventArgs e)
        {
            EventHandler<DeviceEventArgs> exeEvent = m_reconnectedHandler;
            if (exeEvent != null) exeEvent(this, e);
        }
        /// <summary>
        /// Raise the OnPropertyChanged event.
        /// </summary>
        /// <param name="e">A DeviceEventArgs that contains event data.</param>
        protected virtual void OnPropertyChanged(DeviceEventArgs e)
        {
            EventHandler<DeviceEventArgs> exeEvent = m_propertyChangedHandler;
            if (exeEvent != null) exeEvent(this, e);
        }

        /// <summary>
        /// Enumerate all the available(represented) devices in the system.
        /// </summary>
        /// <returns>A list of structure object(s) for accessing device information and supported modules.</returns>
        protected virtual List<DeviceTreeNode> EnumerateDeviceTree()
        {
            List<DeviceTreeNode> avlbNodes = new List<DeviceTreeNode>();
            // The callback returns true so the enumeration goes on through every device. A device
            // is listed only if at least one of its modules passes IsSuitable.
            LordaViaEnumerator.EnumerateDevices(SptedType(), (LordaViaEnumerator.EnumDeviceArgs devArgs) =>
            {
                DeviceTreeNode devTreeNode;
                devTreeNode.DeviceNumber = devArgs.DeviceNumber;
                devTreeNode.Description = devArgs.Description;
                devTreeNode.ModulesIndex = null;

                LordaViaModule module;
                // Module indices are probed from 0 upward until GetModule fails. The stored
                // indices are the ones InitializeDevice later passes back to GetModule.
                for (int i = 0; (ErrorCode.Success == devArgs.Device.GetModule(SptedType(), i, out module)); ++i)
                {
                    if (IsSuitable(module))
                    {
                        if (devTreeNode.ModulesIndex == null) devTreeNode.ModulesIndex = new List<int>();
                        devTreeNode.ModulesIndex.Add(i);
                    }
                }
                if (devTreeNode.ModulesIndex != null && devTreeNode.ModulesIndex.Count > 0) avlbNodes.Add(devTreeNode);
                return true;
            });
            return avlbNodes;
        }
        #endregion

        #region private methods
        /// <summary>
        /// Native events arrive by id. Ids other than the three device-level ones are ignored here.
        /// </summary>
        private void OnNativeDeviceEvent(EventId id)
        {
            switch (id)
            {
                case EventId.EvtDeviceRemoved: OnRemoved(new DeviceEventArgs(id)); break;
                case EventId.EvtDeviceReconnected: OnReconnected(new DeviceEventArgs(id)); break;
                case EventId.EvtPropertyChanged: OnPropertyChanged(new DeviceEventArgs(id)); break;
            }
        }

        private NativeEventMonitor GetNativeEventMonitor()
        {
            return NativeEventMonitor.GetMonitor(m_selectedDevice.DeviceNumber, m_selectedDevice.DeviceMode);
        }
        protected ErrorCode RegisterNativeEvent(EventId id, NativeEventHandler handler)
        {
            if (!Initialized) return ErrorCode.ErrorDeviceNotOpened;

            WaitHandle eventHandle = GetNativeEventHandle(id);
            if (eventHandle == null) return ErrorCode.ErrorEventNotSpted;

            GetNativeEventMonitor().RegisterEvent(id, eventHandle, handler);
            return ErrorCode.Success;
        }
        protected void UnregisterNativeEvent(EventId id, NativeEventHandler handler)
        {
            if (Initialized) GetNativeEventMonitor().UnregisterEvent(id, handler);
        }
        protected WaitHandle GetNativeEventHandle(EventId id)
        {
            WaitHandle eventHandle;
            // Ids from EvtDeviceRemoved through EvtPropertyChanged belong to the device, and all
            // others to the module. This depends on the declared order of EventId. A null handle
            // means the event is not supported.
            if (EventId.EvtDeviceRemoved <= id && id <= EventId.EvtPropertyChanged)
                m_device.Event.GetHandle(id, out eventHandle);
            else
                m_module.Event.GetHandle(id, out eventHandle);
            return eventHandle;
        }

        private ErrorCode InitializeDevice()
        {
            // A device can be selected by description or by number, so at least one of them is
            // required.
            if (m_selectedDevice.Description == null && m_selectedDevice.DeviceNumber < 0)
                return ErrorCode.ErrorDeviceNotExist;

            // The base type DaqAny cannot be opened. Only derived controls that override SptedType
            // with a concrete module type get a device.
            if (m_selectedDevice.ModuleIndex < 0 || SptedType() == ModuleType.DaqAny)
                return ErrorCode.ErrorFuncNotSpted;

            LordaViaDevice device; LordaViaModule module;
            // In the designer the device is always opened read-only, whatever mode was selected,
            // so design-time work never holds write access.
            AccessMode devMode = DesignMode ? AccessMode.ModeRead : m_selectedDevice.DeviceMode;
            ErrorCode err;
            if (m_selectedDevice.Description != null)
            {
                err = LordaViaDevice.Open(m_selectedDevice.Description, devMode, out device);
                if (err != ErrorCode.Success) return err;
                int devNum = -1;
                device.Property.Get(PropertyId.CFG_Number, out devNum);
                // Opening by description fills in the device number. This keeps both fields in
                // step for serialization and for the event monitor lookup.
                m_selectedDevice.DeviceNumber = devNum;
            }
            else
            {// Device selected by DeviceNumber.
                err = LordaViaDevice.Open(m_selectedDevice.DeviceNumber, devMode, out device);
                if (err != ErrorCode.Success) return err;
                int byteLen = device.Property.GetLength(PropertyId.CFG_Description);
                if (byteLen > 0)
                {
                    // The length is in bytes and the text is UTF-16, so 40 bytes gives a
                    // 20-character buffer.
                    char[] descBuffer = new char[byteLen / sizeof(char)];
                    device.Property.Get(PropertyId.CFG_Description, byteLen, descBuffer);
                    m_selectedDevice.Description = new string(
                        descBuffer, 0, System.Array.IndexOf(descBuffer, '\0'));
                }
            }
            // at here we've already opened the selected device.
            err = device.GetModule(SptedType(), m_selectedDevice.ModuleIndex, out module);
            // Until this point m_device is untouched. An unusable module closes the just-opened
            // device, so a failure leaks no handle and keeps Initialized false.
            if (err != ErrorCode.Success || !IsSuitable(module))
            {
                device.Close();
                return ErrorCode.ErrorFuncNotSpted;
            }
            m_device = device;
            m_module = module;

            return ErrorCode.Success;
        }
        private void DeinitializeDevice()
        {
            if (m_device != null)
            {
                m_device.Close();
                m_device = null;
                // The placeholder is restored so Module stays non-null after closing.
                m_module = DummyModules.Get(SptedType());
            }
            // The selection is cleared even when no device was open.
            m_selectedDevice = new DeviceInformation(-1);
        }
        #endregion
        #endregion
    }
    #endregion

    #region LordaViaModule
    public abstract class LordaViaModule
    {
        protected IntPtr m_moduleHandle = IntPtr.Zero;
        protected LordaViaProperty m_property = null;
        protected LordaViaEvent m_event = null;

        protected LordaViaModule(IntPtr moduleHandle)
        {
            m_moduleHandle = moduleHandle;
        }

        public IntPtr Handle { get { return m_moduleHandle; } protected set { m_moduleHandle = value; } }
        public LordaViaProperty Property
        {
            get
            {
                // Created lazily on first use. The same instance is then reused for the module's
                // lifetime.
                if (m_property == null) m_property = new LordaViaModuleProperty(this);
                return m_property;
            }
        }
        public LordaViaEvent Event
        {
            get
            {
                if (m_event == null) m_event = new LordaViaModuleEvent(this);
                return m_event;
            }
        }

        // Used for giving a default instantiation.
        private class LordaViaModuleProperty : LordaViaProperty { public LordaViaModuleProperty(LordaViaModule module) : base(module) { } }
        private class LordaViaModuleEvent : LordaViaEvent { public LordaViaModuleEvent(LordaViaModule module) : base(module) { } }
    }

    public abstract class LordaViaProperty
    {
        protected LordaViaModule m_parent;
        public int NotifyPropertyChanged = 0;

        // Internal initialization
        internal LordaViaProperty(LordaViaModule parent)
        {
            m_parent = parent;
        }

        public unsafe ErrorCode Set(PropertyId id, int data)
        {
            // NotifyPropertyChanged is passed on every write. It tells the driver whether to
            // signal EvtPropertyChanged for this change.
            return LordaViaApi.AdxPropertyWrite(m_parent.Handle, id, sizeof(int), &data, NotifyPropertyChanged);
        }
        public unsafe ErrorCode Set(PropertyId id, double data)
        {
            return LordaViaApi.AdxPropertyWrite(m_parent.Handle, id, sizeof(double), &data, NotifyPropertyChanged);
        }
        public unsafe ErrorCode Set(PropertyId id, MathInterval data)
        {
            return LordaViaApi.AdxPropertyWrite(m_parent.Handle, id, System.Runtime.InteropServices.Marshal.SizeOf(typeof(MathInterval)), &data, NotifyPropertyChanged);
        }

        public unsafe ErrorCode Get(PropertyId id, out int data)
        {
            int value = 0;
            ErrorCode err = LordaViaApi.AdxPropertyRead(m_parent.Handle, id, sizeof(int), &value, null, null);
            data = value;
            return err;
        }
        // count is the number of int elements to read.
        public unsafe ErrorCode Get(PropertyId id, int count, int[] data)
        {
            fixed (int* ptr = data)
            {
                return LordaViaApi.AdxPropertyRead(m_parent.Handle, id, count * sizeof(int), ptr, null, null);
            }
        }
        // For text, byteLength is the buffer size in bytes (UTF-16, 2 bytes per char), as given by GetLength.
        public unsafe ErrorCode Get(PropertyId id, int byteLength, char[] data)
        {
            fixed (char* ptr = data)
            {
                return LordaViaApi.AdxPropertyRead(m_parent.Handle, id, byteLength, ptr, null, null);
            }
        }

        public unsafe int GetLength(PropertyId id)
        {
            int length = 0;
            // Passing a null buffer with size 0 only queries the byte length. The error code is
            // ignored, so an unknown property reads as 0.
            LordaViaApi.AdxPropertyRead(m_parent.Handle, id, 0, null, &length, null);
            return length;
        }
        public unsafe PropertyAttribute GetAttribute(PropertyId id)
        {
            int attr = 0;
            LordaViaApi.AdxPropertyRead(m_parent.Handle, id, 0, null, null, &attr);
            return (PropertyAttribute)attr;
        }
    }

    public abstract class LordaViaEvent
    {
        protected LordaViaModule m_parent;

        // Internal initialization
        internal LordaViaEvent(LordaViaModule parent)
        {
            m_parent = parent;
        }

        public ErrorCode GetHandle(EventId id, out WaitHandle eventHandle)
        {
            eventHandle = null;
            IntPtr waitHandle;
            ErrorCode err = LordaViaApi.AdxEventGetHandle(m_parent.Handle, id, out waitHandle);
            if (err == ErrorCode.Success)
            {
                // The AutoResetEvent is just a managed wrapper whose handle is replaced by the
                // driver's. ownsHandle is false, so disposing the wrapper never closes the native
                // handle.
                eventHandle = new AutoResetEvent(default(Boolean));
                eventHandle.SafeWaitHandle = new Microsoft.Win32.SafeHandles.SafeWaitHandle(waitHandle, false);
            }
            return err;
        }
        public unsafe int GetStatus(EventId id)
        {
            int status = 0;
            LordaViaApi.AdxEventGetLastStatus(m_parent.Handle, id, &status, null);
            return status;
        }
        public unsafe int GetStatus(EventId id, out int statusRParam)
        {
            int status = 0;
            statusRParam = 0;
            // The out parameter is pinned so the native call can write straight into it.
            fixed (int* rParam = &statusRParam)
            {
                LordaViaApi.AdxEventGetLastStatus(m_parent.Handle, id, &status, rParam);
            }
            return status;
        }
        public void ClearFlag(EventId id, int flagLParam, int flagRParam)
        {
            LordaViaApi.AdxEventClearFlag(m_parent.Handle, id, flagLParam, flagRParam);
        }
    }
    #endregion

    /// <summary>
    /// Summary for LordaViaAi, which provides common AI functionalities.
    /// </summary>
    public abstract class LordaViaAi : LordaViaModule
    {
        internal LordaViaAi(IntPtr aiHandle)
            : base(aiHandle)
        {
        }

        #region Buffered sampling
        /// <summary>
        /// Prepare resources for buffered AI operation.
        /// </summary>
        /// <param name="dataCount">Requests number of samples that to be sampled.</param>
        /// <param name="dataRaw">Buffer to retrieve the memory resources that allocated.</param>
        /// <returns>An error code indicating the result of operation.</returns>
        public ErrorCode BfdAiPrepare([In] int dataCount, [Out] out IntPtr dataRaw)
        {
            return LordaViaApi.AdxBufferedAiPrepare(base.Handle, dataCount, out dataRaw);
        }
        /// <summary>
        /// Execute buffered AI operation one time, and will block until the operation is complete.
        /// </summary>
        /// <param name="asynchronous">A flag to indicate whether the operation is asynchronous.</param>
        /// <returns>An error code indicating the result of operation.</returns>
        public ErrorCode BfdAiRunOnce([In] Boolean asynchronous)
        {
            // true is sent as 1 and false as 0.
            return LordaViaApi.AdxBufferedAiRunOnce(base.Handle, Convert.ToInt32(asynchronous));
        }
        /// <summary>
        /// Asynchronously execute buffered AI operation continuously, and will not block.
        /// </summary>
        /// <returns>An error code indicating the result of operation.</returns>
        public ErrorCode BfdAiRun()
        {
            return LordaViaApi.AdxBufferedAiRun(base.Handle);
        }
        /// <summary>
        /// Convert buffered samples from raw data to scaled data.
        /// </summary>
        /// <param name="dataRaw">Source raw data as to be converted and destination will be replaced.</param>
        /// <param name="dataScaled">Destination buffer to receive the converted data.</param>
        /// <param name="dataCount">Number of samples as to be converted.</param>
        /// <param name="chOffset">Converted start offset of channel and return actual start channel.</param>
        /// <returns>An error code indicating the result of operation.</returns>
        public ErrorCode BfdAiScaleData([In] IntPtr dataRaw, [Out] Double[] dataScaled, [In] Int32 dataCount, [In, Out] ref Int32 chOffset)
        {
            unsafe
            {
                // The managed array is pinned only for the duration of the native call. The driver
                // must not keep the pointer afterward.
                fixed (Double* dtSc = dataScaled)
                {
                    return LordaViaApi.AdxBufferedAiScaleData(base.Handle, (void*)dataRaw, dtSc, dataCount, ref chOffset);
                }
            }
        }
        /// <summary>
        /// Convert buffered samples from raw data to scaled data.
        /// </summary>
        /// <param name="dataRaw">Pointer to source raw data as to be converted and destination will be replaced.</param>
        /// <param name="dataScaled">Pointer to destination buffer to receive the converted data.</param>
        /// <param name="dataCount">Number of samples as to be converted.</param>
        /// <param name="chOffset">Converted start offset of channel and return actual start channel.</param>
        /// <returns>An error code indicating the result of operation.</returns>
        public unsafe ErrorCode BfdAiScaleData(void* dataRaw, Double* dataScaled, [In] Int32 dataCount, ref Int32 chOffset)
        {
            return LordaViaApi.AdxBufferedAiScaleData(base.Handle, dataRaw, dataScaled, dataCount, ref chOffset);
        }
        /// <summary>
        /// Stop buffered AI operation as soon as possible.
        /// </summary>
        /// <returns>An error code indicating the result of operation.</returns>
        public ErrorCode BfdAiStop()
        {
            return LordaViaApi.AdxBufferedAiStop(base.Handle);
        }
        /// <summary>
        /// Release the allocated resources by calling BfdAiPrepare method.
        /// </summary>
        /// <returns>An error code indicating the result of operation.</returns>
        public ErrorCode BfdAiRelease()
        {
            return LordaViaApi.AdxBufferedAiRelease(base.Handle);
        }
        #endregion
    }

    /// <summary>
    /// Summary for LordaViaAo, which provides common AO functionalities.
    /// </summary>
    public abstract class LordaViaAo : LordaViaModule
    {
        internal LordaViaAo(IntPtr aoHandle)
            :base(aoHandle)
        {
        }

        #region Asynchronous writing
        public unsafe ErrorCode Write([In] Int32 channel, [In] Double dataScaled)
        {
            // Exactly one of the two data pointers is non-null. A null raw pointer selects the
            // scaled-value path.
            return LordaViaApi.AdxAoWriteSamples(base.Handle, channel, 1, (void *)null, &dataScaled);
        }
        public unsafe ErrorCode Write([In] Int32 channel, [In] Int16 dataRaw)
        {
            // A null scaled pointer selects the raw path. The 16-bit and 32-bit overloads differ
            // only in the width of the pointed-to sample.
            return LordaViaApi.AdxAoWriteSamples(base.Handle, channel, 1, &dataRaw, (double *)null);
        }
        public unsafe ErrorCode Write([In] Int32 channel, [In] Int32 dataRaw)
        {
            return LordaViaApi.AdxAoWriteSamples(base.Handle, channel, 1, &dataRaw, (double *)null);
        }
        #endregion

        #region Buffered writing
        /// <summary>
        /// Prepare resources for buffered AO operation.
        /// </summary>
        /// <param name="dataCount">Requests number of samples that to be sampled.</param>
        /// <param name="dataRaw">Buffer to retrieve the memory resources that allocated.</param>
        /// <returns>An error code indicating the result of operation.</returns>
        public ErrorCode BfdAoPrepare([In] int dataCount, [Out] out IntPtr dataRaw)
        {
            return LordaViaApi.AdxBufferedAoPrepare(base.Handle, dataCount, out dataRaw);
        }
        /// <summary>
        /// Execute buffered AO operation one time, and will block until the operation is complete.
        /// </summary>
        /// <param name="asynchronous">A flag to indicate whether the operation is asynchronous.</param>
        /// <returns>An error code indicating the result of operation.</returns>
        public ErrorCode BfdAoRunOnce([In] Boolean asynchronous)
        {
            return LordaViaApi.AdxBufferedAoRunOnce(base.Handle, Convert.ToInt32(asynchronous));
        }
        /// <summary>
        /// Asynchronously execute buffered AO operation continuously, and will not block.
        /// </summary>
        /// <returns>An error code indicating the result of operation.</returns>
        public ErrorCode BfdAoRun()
        {
            return LordaViaApi.AdxBufferedAoRun(base.Handle);
        }
        /// <summary>
        /// Convert buffered samples from scaled data to raw data.
        /// </summary>
        /// <param name="dataScaled">As input is source data buffer, as output is destination buffer to receive the converted data.</param>
        /// <param name="dataRaw">Source raw data as to be converted.</param>
        /// <param name="dataCount">Number of samples as to be converted.</param>
        /// <param name="chOffset">Converted start offset of channel and return actual start channel.</param>
        /// <returns>An error code indicating the result of operation.</returns>
        public ErrorCode BfdAoScaleData([In] Double[] dataScaled, [In] IntPtr dataRaw, [In] Int32 dataCount, [In, Out] ref Int32 chOffset)
        {
            unsafe
            {
                // The scaled array is pinned only while the native conversion runs.
                fixed (Double* dtSc = dataScaled)
                {
                    return LordaViaApi.AdxBufferedAoScaleData(base.Handle, dtSc, (void*)dataRaw, dataCount, ref chOffset);
                }
            }
        }
        /// <summary>
        /// Convert buffered samples from scaled data to raw data.
        /// </summary>
        /// <param name="dataScaled">As input is source buffer, as output is destination buffer to receive the converted data.</param>
        /// <param name="dataRaw">Pointer to source raw data as to be converted.</param>
        /// <param name="dataCount">Number of samples as to be converted.</param>
        /// <param name="chOffset">Converted start offset of channel and return actual start channel.</param>
        /// <returns>An error code indicating the result of operation.</returns>
        public unsafe ErrorCode BfdAoScaleData(Double* dataScaled, void* dataRaw, [In] Int32 dataCount, ref Int32 chOffset)
        {
            return LordaViaApi.AdxBufferedAoScaleData(base.Handle, dataScaled, dataRaw, dataCount, ref chOffset);
        }
        /// <summary>
        /// Stop buffered AO operation.
        /// </summary>
        /// <param name="action">The stopping action, in which 0 is stop-by-force and 1 is stop-by-clean.</param>
        /// <returns>An error code indicating the result of operation.</returns>
        public ErrorCode BfdAoStop([In] Int32 action)
        {
            return LordaViaApi.AdxBufferedAoStop(base.Handle, action);
        }
        /// <summary>
        /// Release the allocated resources by calling BfdAoPrepare method.
        /// </summary>
        /// <returns>An error code indicating the result of operation.</returns>
        public ErrorCode BfdAoRelease()
        {
            return LordaViaApi.AdxBufferedAoRelease(base.Handle);
        }
        #endregion
    }
}
