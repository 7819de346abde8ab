/*
 * Base for digital I/O controls: it exposes lazily built device features and per-port wrappers,
 * and keeps one port data set that the wrappers share with the native port array. The data set is
 * created in InitializeControl and dropped in DeinitializeControl. SerializeControl and
 * DeserializeControl persist its direction and inverse-port bytes.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Security.Permissions;

namespace Automation.LordaVia
{
    [
    ToolboxItem(false),
    DesignTimeVisible(false)
    ]
    public class DioCtrlBase : DaqCtrlBase
    {
        private DioFeatures m_features = null;
        private DioPort[]   m_ports    = null;
        private DioPortDataSet m_portDataset = null;

        protected DioCtrlBase()
            : base()
        {
            return;
        }

        protected DioCtrlBase(IContainer  container)
            : base(container)
        {
            return;
        }

        #region external public propertied
        /// <summary>
        /// Gets the device feature class.
        /// </summary>
        [Browsable(false)]
        public DioFeatures  Features 
        {
            get 
            {
                // Built once from the native features; the second argument tells DioFeatures
                // whether this control is an InstantDiCtrl.
                if (m_features == null)
                {
                    m_features = new DioFeatures(
                        TDioCtrlBase.getFeatures(NativeCtrl),
                        this is InstantDiCtrl);
                }
                return m_features; 
            }
        }

        /// <summary>
        /// Gets the count of ports.
        /// </summary>
        [Description("The count of ports.")]
        public int PortCount
        {
            get { return Features.PortCount; }
        }
       
        
        /// <summary>
        /// Gets the DIO port settings.
        /// </summary>
        [Description("DIO port settings")]
        public DioPort[]  Ports
        {
            get 
            {
                // Before initialization there is no port data set, so null is returned instead of
                // wrappers.
                if (!Initialized) {
                    return null;
                }
                if (m_ports == null) {
                    // Example: PortCount 3 gives three DioPort wrappers, each bound to item i of
                    // the native port array and to the shared data set.
                    m_ports = new DioPort[Features.PortCount];
                    IntPtr nativeArray = TDioCtrlBase.getPorts(NativeCtrl);
                    for (int i = 0; i < Features.PortCount; i++) {
                        m_ports[i] = new DioPort(
                            this, m_portDataset, TArray.getItem(nativeArray, i));
                    }
                }
                return m_ports; 
            }
        }

        /// <summary>
        /// Gets the port directions.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("The property is obsolete. Use 'Ports' instead.")]
        public PortDirection[] PortDirection
        {
            // Returns the same array as Ports, which converts to PortDirection[] through array
            // covariance.
            get { return Ports; }
        }
        #endregion

        #region  internal methods & properties

        internal override object xFeature
        {
            get { return Features ;}
        }

        protected override bool InitializeControl()
        {
            if (!base.InitializeControl()) {
                return false;
            }
            IntPtr nativePorts = TDioCtrlBase.getPorts(NativeCtrl);
            m_portDataset = new DioPortDataSet(nativePorts);
            return true;
        }

        protected override void DeinitializeControl()
        {
            // Wrappers and data set are cleared before the base teardown, so Ports rebuilds them
            // after the next initialization.
            m_ports    = null;
            m_portDataset = null;
            base.DeinitializeControl();
        }

        internal override void SerializeControl(SerializationInfo info, StreamingContext context )
        {
            base.SerializeControl(info, context);
            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead) {
                return;
            }
            info.AddValue("portDir", m_portDataset.Direction);
            info.AddValue("diInversePort", m_portDataset.DiInversePort);
        }
        
        internal override void DeserializeControl(SerializationInfo info, StreamingContext context)
        {
            base.DeserializeControl(info, context);
            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead) {
                return;
            }

            // Both reads share one try: a missing portDir skips diInversePort as well, and SaveTo
            // below still runs with whatever the data set holds.
            try {
                m_portDataset.Direction = (byte[])info.GetValue("portDir", typeof(byte[]));
                m_portDataset.DiInversePort = (byte[])info.GetValue("diInversePort", typeof(byte[]));
            } catch (SerializationException) {}
            
            IntPtr nativePorts = TDioCtrlBase.getPorts(NativeCtrl);
            m_portDataset.SaveTo(nativePorts);
        }

        #endregion
    }
}
