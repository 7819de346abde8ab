/*
 * Binds a designer component to a native control handle (NativeCtrl) and to the device chosen
 * through SelectedDevice. Setting SelectedDevice deinitializes any current session and asks the
 * native control to select the new device. Cleanup, Logout and disposal all go through
 * DeinitializeControl, which resets the selection. Design-time state is written by
 * SerializeControl and restored when a stream is assigned to _StateStream; that path first logs
 * into the saved edge, then reselects the device, then checks the product id. The three obsolete
 * device events forward through one shared handler that is attached to the lazily created
 * DeviceCtrl only while they have subscribers.
 */
using System;
using Automation.LordaVia;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Security;
using System.Runtime.Serialization;
using System.Drawing.Design;
using System.Reflection;

namespace Automation.LordaVia
{
    /// <summary> 
    /// <para>DaqCtrlBase, the base-class of all BioDAQ toolkit designer components.</para> 
    /// </summary> 
    /// <remarks>
    /// <para>
    ///    You could use DaqCtrlBase to implement many kind of 
    ///    BioDAQ designer component such as analog input and output,
    ///    counter and waveform generator. Set the properties of DaqCtrlBase
    ///    determines the behavior of data acquisition process.
    /// </para>
    /// </remarks>
    /// 
    [DesignTimeVisible(false)]
    [ToolboxItem(false)]
    public partial class DaqCtrlBase : Component
    {
        /// <summary>
        /// Starts with device number -1. DeinitializeControl and a failed design-time restore put
        /// the selection back to this same value.
        /// </summary>
        DeviceInformation m_selectedDevice = new DeviceInformation(-1);
        /// <summary>
        /// Starts as zero until a derived class assigns it through NativeCtrl. Module checks for
        /// zero, but the other members pass the handle to the native layer without checking.
        /// </summary>
        IntPtr m_nativeCtrl = IntPtr.Zero;
        /// <summary>
        /// Empty means no edge login. Login sets it only on success, and Logout always clears it.
        /// </summary>
        string m_loginedEthdaqEdge = "";


        protected DaqCtrlBase()
        {            
            InitializeComponent();
        }

        protected DaqCtrlBase (IContainer container)
        {
            // Adding the component to the container lets the container dispose it. A null
            // container throws before InitializeComponent runs.
            container.Add(this);
            InitializeComponent();
        }


        /// <summary>
        /// <para>Container of the components owned by this control.</para>
        /// </summary>
        private IContainer components; 
        private DeviceCtrl m_deviceCtrl;
        private bool m_disposed;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }


        /// Finalizes this object instance. Called from the objects' destructor
        /// method automatically upon garbage collect. @note To free resources
        /// explicitly, call the @ref Dispose() method.
        ~DaqCtrlBase()
        {
            // Passes false so that components and m_deviceCtrl are left alone and only the native
            // teardown in Dispose runs.
            Dispose(false);
        }


        /// Releases the resources associated by this object.
        protected override  void Dispose(bool disposing)
        {
            // The flag makes a second Dispose skip teardown, but base.Dispose still runs on every
            // call.
            if (!m_disposed)
            {
                if (disposing)
                {
                    // Dispose all managed members
                    if (components != null)
                    {
                        components.Dispose();
                        components = null;
                    }

                    // Dispose of the device if instanced.
                    if (m_deviceCtrl != null)
                    {
                        m_deviceCtrl.forceDispose();
                    }
                }
                
                // Teardown: Dispose all unmanaged members.
                DeinitializeControl();
                // DeinitializeControl has already run with NativeCtrl, so the native control is
                // cleaned up before its handle is disposed. Because DeinitializeControl is
                // virtual, the overrides of derived classes also run here, including during
                // finalization.
                TDaqCtrlBase.Dispose( NativeCtrl );

                // All resources associated to this instance have been freed.
                m_disposed = true;
            }

            // Dispose of the Component base class
            base.Dispose(disposing);
        }


        /// <summary>
        ///  <para>Gets the state stream object of the data acquisition session, used at design time.</para>
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        public DeviceStateStreamer _StateStream
        {
            get
            {
                // Each read builds a new streamer around this instance; nothing is cached.
                return new DeviceStateStreamer(this);
            }
            set
            {
                // Assigning null is ignored, so the current selection and login are kept.
                if (value == null)
                {
                    return;
                }
                try
                {
                    // Any exception thrown while restoring is swallowed. The control keeps
                    // whatever state the restore had reached when it failed.
                    DeserializeControl(value.Info, value.Context);
                }
                catch { }

            }
        }


        #region private members used by derived-classes
        internal Boolean Designing
        {
            get
            {
                // Makes the protected DesignMode flag readable by other types in the assembly,
                // such as DiCosintPort.
                return this.DesignMode;
            }
        }

            
        /// <summary>
        /// <para>Gets or sets the selected device.</para>
        /// </summary>  
        [DisplayName("(SelectedDevice)")]
        [RefreshProperties(RefreshProperties.All)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DeviceInformation SelectedDevice
        {
            get { return m_selectedDevice; }
            set
            {
                if( Initialized )
                {
                    // DeinitializeControl resets m_selectedDevice to -1, which the next line then
                    // overwrites with the requested device.
                    DeinitializeControl();
                }

                m_selectedDevice = value;
                // On failure the selection is reset to -1 before the exception is thrown. After a
                // failed set, SelectedDevice therefore reads back -1, not the value that was
                // assigned.
                if (!InitializeControl())
                {
                    DeinitializeControl();
                    DaqException.xthrow(ErrorCode.ErrorDeviceNotExist , "The device is not available");
                }


            }
        }


        [Description("The logined remote edge. Change edge by DAQNavi Wizard.")]
        public string EthdaqEdge
        {
            get
            {
                // Read-only; only Login and Logout change it.
                return m_loginedEthdaqEdge;
            }
        }


        
        /// <summary>
        /// <para>Gets a value that indicates whether the control is initialized.</para> 
        /// </summary> 
        [Browsable(false)]
        public Boolean Initialized
        {
            get
            {
                // Every state except Uninited counts as initialized, including Idle, Running and
                // Stopped.
                return ( State == ControlState.Uninited ) == false;
            }
        }

      
        /// <summary>
        /// <para>Gets a value that indicates whether the control can edit the property value..</para> 
        /// </summary> 
        [Browsable(false)]
        public virtual Boolean CanEditProperty
        {
            get
            {
                // Editing needs an initialized control whose selected device is not in ModeRead.
                return Initialized && (m_selectedDevice.DeviceMode != AccessMode.ModeRead);
            }
        }
        

        /// <summary> 
        ///  <para>
        ///   Gets the state machine of the DaqCtrlBase object.
        ///   Such as Idle, Ready, Running, Uninited ,Paused ... 
        ///  </para>
        /// </summary> 
        /// <remarks>
        /// Reference to help manual, "IOInterface\ LordaVia API Advanced Functions\
        ///  Control State Machine.htm" 
        /// </remarks>
        [Browsable(false)]
        public ControlState State
        {
           get
           {
               // Asks the native control on every read, so consecutive reads can differ while a
               // session runs.
               return TDaqCtrlBase.getState(NativeCtrl);
           }
        }

        [Browsable(false)]
        public DeviceCtrl Device
        {
            get
            {
                if( m_deviceCtrl == null )
                {
                    // The wrapper is created on first use and then kept for the life of this
                    // object. DeinitializeControl and SelectedDevice do not replace it.
                    m_deviceCtrl = new DeviceCtrl( TDaqCtrlBase.getDevice(NativeCtrl) );
                }
                return m_deviceCtrl;
            }
        }


        [Browsable(false)]
        public IntPtr Module
        {
            get
            {
                // Without a native handle the module is reported as zero instead of being queried.
                if( NativeCtrl != IntPtr.Zero )
                {
                    return TDaqCtrlBase.getModule( NativeCtrl );
                }
                return IntPtr.Zero;
            }
        }


        [Browsable(false)]
        public List<DeviceTreeNode> SupportedDevices
        {
            get
            {
                IntPtr ptr = TDaqCtrlBase.getSupportedDevices(NativeCtrl);
                DeviceTreeNode[] nodes = TArray.ToDeviceTreeNode(ptr, true);
                if (nodes == null)
                {
                    // A null conversion result is returned as null, not as an empty list, so
                    // callers must check for it.
                    return null;
                }
                return new List<DeviceTreeNode>(nodes);
            }
        }



        /// <summary>
        /// <para>The SupportedModes array which device supports.</para>
        /// </summary>
        [Browsable(false)]
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public AccessMode[] SupportedModes
        {
            get
            {
                IntPtr ptr = TDaqCtrlBase.getSupportedModes(NativeCtrl);
                return TArray.ToAccessMode(ptr, true);
            }
        }


        [Browsable(false)]
        public ErrorCode LoadProfile(String fileName)
        {
            return TDaqCtrlBase.LoadProfile( NativeCtrl, fileName );
        }


        [Browsable(false)]
        public ErrorCode Login(String edgeName)
        {
            // Uses an empty account and password and a timeout of 3000.
            return Login(edgeName, "", "", 3000);
        }
        
        
        [Browsable(false)]
        public ErrorCode Login(String edgeName, String account, String password, Int32 timeout )
        {
            // Logging into the edge that is already logged in returns Success without a native
            // call. Because the field starts empty, Login("") on a fresh control also succeeds
            // immediately.
            if ( edgeName == m_loginedEthdaqEdge )
            {
                return ErrorCode.Success;
            }

            // Logout deinitializes the control first, so switching edges drops the selected device
            // even if the new login then fails.
            Logout();
            ErrorCode ret = TDaqCtrlBase.Login(NativeCtrl, edgeName, account, password, timeout);
            if( ret == ErrorCode.Success )
            {
                m_loginedEthdaqEdge = edgeName;
            }
            return ret;
        }

        [Browsable(false)]
        public ErrorCode Logout()
        {
            // The session is cleaned up and the edge name cleared before the native logout,
            // whatever the native call returns.
            Cleanup();
            m_loginedEthdaqEdge = "";
            return TDaqCtrlBase.Logout(NativeCtrl);
        }


        public void Cleanup()
        {
            DeinitializeControl();
        }


        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ErrorCode UpdateProperties()
        {
            // Goes through Device, so the first call creates the DeviceCtrl wrapper.
            return this.Device.Refresh();
        }


        #region ///Device Events

        /// <summary>
        /// <para>Occurs immediately after this device is removed. This device is no more available.</para>
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        [Browsable(false)]
        [Category("Device Events")]
        [Obsolete("The event is obsolete, use device ctrl's event instead.")]
        public event System.EventHandler<DeviceEventArgs> Removed
        {
            add
            {
                bool wasEmpty = m_devRemoved == null;
                m_devRemoved += value;

                // Only the first subscriber hooks OnDeviceEvent onto the device. Later subscribers
                // join the private delegate only, so the device never holds more than one copy of
                // the handler.
                if (wasEmpty)
                {
                    Device.Removed += new EventHandler<DeviceEventArgs>(OnDeviceEvent);
                }
            }

            remove
            {
                m_devRemoved -= value;
                // Detaching uses a new delegate instance. This works because delegates compare
                // equal by target and method.
                if (m_devRemoved == null)
                {
                    Device.Removed -= new EventHandler<DeviceEventArgs>(OnDeviceEvent);
                }
            }
        }


        /// <summary>
        /// <para>Occurs immediately after the removed device is reconnected.</para>
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        [Browsable(false)]
        [Category("Device Events")]
        [Obsolete("The event is obsolete, use device ctrl's event instead.")]
        public event System.EventHandler<DeviceEventArgs> Reconnected
        {
            add
            {
                bool wasEmpty = m_devRecnnted == null;
                m_devRecnnted += value;


                // Same first-subscriber pattern as Removed, here for reconnection.
                if (wasEmpty)
                {
                    Device.Reconnected += new EventHandler<DeviceEventArgs>(OnDeviceEvent);
                }
            }

            remove
            {
                m_devRecnnted -= value;
                if (m_devRecnnted == null)
                {
                    Device.Reconnected -= new EventHandler<DeviceEventArgs>(OnDeviceEvent);
                }
            }
        }


        /// <summary>
        /// <para>Occurs immediately after this Device is property changed.</para>
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        [Browsable(false)]
        [Category("Device Events")]
        [Obsolete("The event is obsolete, use device ctrl's event instead.")]
        public event System.EventHandler<DeviceEventArgs> PropertyChanged
        {
            add
            {
                bool wasEmpty = m_devPropChged == null;
                m_devPropChged += value;


                // Same first-subscriber pattern as Removed, here for property changes.
                if (wasEmpty)
                {
                    Device.PropertyChanged += new EventHandler<DeviceEventArgs>(OnDeviceEvent);
                }
            }

            remove
            {
                m_devPropChged -= value;
                if (m_devPropChged == null)
                {
                    Device.PropertyChanged -= new EventHandler<DeviceEventArgs>(OnDeviceEvent);
                }
            }
        }

        
        private event System.EventHandler<DeviceEventArgs> m_devRemoved;
        private event System.EventHandler<DeviceEventArgs> m_devRecnnted;
        private event System.EventHandler<DeviceEventArgs> m_devPropChged;
        

        void OnDeviceEvent(object sender, DeviceEventArgs args)
        {

            System.EventHandler<DeviceEventArgs> invoked;

            // One handler serves all three forwarded events and chooses the subscriber list by
            // event id. Any other id is ignored.
            switch (args.Id)
            {
                case EventId.EvtDeviceRemoved:
                    invoked = m_devRemoved;
                    break;
                case EventId.EvtDeviceReconnected:
                    invoked = m_devRecnnted;
                    break;
                case EventId.EvtPropertyChanged:
                    invoked = m_devPropChged;
                    break;
                default:
                    return;
            }

            // Subscribers receive this control as the sender, not the DeviceCtrl that raised the
            // event.
            invoked(this, args);
        }

#endregion


        protected IntPtr NativeCtrl
        {
            get {return m_nativeCtrl;}
            // Only derived classes can assign the handle. The base class never creates it itself.
            set {m_nativeCtrl = value;}
        }



       // Event handler methods 
        public virtual void OnPreConfig(Object sender,
                                     ConfigEventArgs args)
        {
        }

        public virtual void OnPostConfig(Object sender,
                                      ConfigEventArgs args)
        {
        }
    
      

        
        // The features object of the control, read by name in ReadFeature; each kind of control
        // overrides it with its own features.
        internal virtual object xFeature
        {
            get { return null; }
        }

        // Used for internal operation
        internal virtual object ReadFeature(string name)
        {
            // Reads the named public property from the object a derived class returns through
            // xFeature. A name with no matching property yields null.
            PropertyInfo prop = xFeature.GetType().GetProperty(name);
            return (prop == null) ? null : prop.GetValue(xFeature, null);
        }

        protected virtual Boolean InitializeControl()
        {
            DeviceInformation dev = m_selectedDevice;
            if (this.DesignMode)
            {
                // In the designer the device is always requested read-only.
                dev.DeviceMode = AccessMode.ModeRead;
            }
            ErrorCode err = TDaqCtrlBase.setSelectedDevice(NativeCtrl, ref dev);
            if (err == ErrorCode.Success)
            {
                // After a successful select, only DeviceNumber and Description are copied back
                // from the native control. The mode and module index keep their requested values.
                TDaqCtrlBase.getSelectedDevice(NativeCtrl, out dev);
                m_selectedDevice.DeviceNumber = dev.DeviceNumber;
                m_selectedDevice.Description = dev.Description;
            }

            return (err == ErrorCode.Success);
        }



        protected virtual void DeinitializeControl()
        {
            // Native cleanup comes first; then the selection returns to device -1.
            TDaqCtrlBase.Cleanup(NativeCtrl);

            m_selectedDevice = new DeviceInformation(-1);
        }


       


        internal virtual void SerializeControl(SerializationInfo info, StreamingContext context)
        {
            // The key names and types here must match what DeserializeControl reads. DeviceMode is
            // stored as Int32 and cast back on restore.
            info.AddValue("DeviceNumber", m_selectedDevice.DeviceNumber);
            info.AddValue("Description", m_selectedDevice.Description);
            info.AddValue("DeviceMode", (Int32)m_selectedDevice.DeviceMode);
            info.AddValue("ModuleIndex", m_selectedDevice.ModuleIndex);

            // Reading ProductId creates the DeviceCtrl wrapper if it does not exist yet.
            info.AddValue("ProductID", this.Device.ProductId);

            info.AddValue("EthdaqEdge", this.EthdaqEdge);
        }


        internal virtual void DeserializeControl(SerializationInfo info, StreamingContext context)
        {
            // Try to login to edge server first
            try
            {
                // A missing key makes GetString throw. The empty catch below then skips the edge
                // step and goes on to restore the device.
                String loginedEthdaqEdge = info.GetString("EthdaqEdge");


                if (loginedEthdaqEdge != null && loginedEthdaqEdge != "")
                {
                    // If the saved edge cannot be reached, the selection is cleared and the saved
                    // device is not restored at all.
                    ErrorCode err = Login(loginedEthdaqEdge);
                    if (err != ErrorCode.Success)
                    {
                        // Edge server does not exit.
                        SelectedDevice = new DeviceInformation( -1 );
                        return;
                    }
                }
                else
                {
                    // With no saved edge, any current login is dropped. This also deinitializes
                    // the control before the device is restored.
                    Logout();
                }
            }
            catch { }


            // Restore selected device at design time.
            SelectedDevice = new DeviceInformation( info.GetInt32("DeviceNumber"),
                                                    info.GetString("Description"),
                                                    (AccessMode)info.GetInt32("DeviceMode"),
                                                    info.GetInt32("ModuleIndex")
                                                  );

            // The device restore just above is outside a try, so its failure propagates to the
            // _StateStream setter, which swallows it. Here a product id that differs from the
            // saved one clears the selection again. For example, a saved ProductID that differs
            // from what Device.ProductId now reports leaves device -1 selected.
            try
            {
                // Safe check whether device type exists, compared with VS last version in RTM
                if (info.GetInt32("ProductID") != (Int32)Device.ProductId)
                {
                    SelectedDevice = new DeviceInformation(-1);
                }
            }
            catch { }

        }


        // Validate the session state?
        internal bool IsRunning()
        {
            return State == ControlState.Running;
        }

        internal bool IsReady()
        {
            ControlState state = State;
            // Ready and Stopped both count as ready; Running and Idle do not.
            return state == ControlState.Ready || state == ControlState.Stopped;
        }

        internal bool IsIdle()
        {
            return State == ControlState.Idle;
        }
  

        #endregion


    }
}
