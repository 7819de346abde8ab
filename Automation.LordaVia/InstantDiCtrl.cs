using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;

namespace Automation.LordaVia
{
    /// <summary>
    /// A generic instantaneous digital input control.
    /// </summary>
    [Designer("Automation.LordaVia.Design.InstantDiDesigner, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0")]
    [DefaultProperty("SelectedDevice")]
    [ToolboxItem(true)]
    [DesignTimeVisible(true)]
    [ToolboxBitmap(typeof(InstantDiCtrl), "Icon.InstantDiCtrl.bmp")]
    public class InstantDiCtrl : DioCtrlBase
    {
        private double m_nosFltBlockTime;
        private NosFltChannel[] m_nosFltChans = null;
        private NosFltChannelDataSet m_nosFltChanDataset = null;
        private DiintChannel[] m_intChans = null;
        private DiintChannelDataSet m_intChanDataset = null;
        private DiCosintPort[] m_cosPorts = null;
        private DiCosintPortDataSet m_cosPortDataset = null;
        private DiPmintPort[] m_pmPorts = null;
        private DiPmintPortDataSet m_pmPortDataset = null;
        private event EventHandler<DiSnapEventArgs> m_interrupt;
        private event EventHandler<DiSnapEventArgs> m_changeOfState;
        private event EventHandler<DiSnapEventArgs> m_patternMatch;
        /// <summary>
        /// Kept in a field for the life of the control so the delegate handed to native code is not
        /// collected while native code may still call it.
        /// </summary>
        private DiSnapEventDelegate m_nativeDelegate;

        /// <summary>
        /// Initializes a new instance of the <see cref="InstantDiCtrl"/> class.
        /// </summary>
        public InstantDiCtrl()
        {
            // Both constructors create the same native scenario and delegate; a change to one must
            // be made in the other as well.
            NativeCtrl = TDaqCtrlBase.Create(Scenario.SceInstantDi);
            m_nativeDelegate = new DiSnapEventDelegate(OnNativeEvent);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstantDiCtrl"/> class.
        /// </summary>
        /// <param name="container">An <see cref="IContainer"/> that represents the container for the <see cref="InstantDiCtrl"/>.</param>
        public InstantDiCtrl(IContainer container)
            : base(container)
        {
            NativeCtrl = TDaqCtrlBase.Create(Scenario.SceInstantDi);
            m_nativeDelegate = new DiSnapEventDelegate(OnNativeEvent);
        }

        /// <summary>
        /// Provides the noise filter settings
        /// </summary>
        [Browsable(false)]
        [Description("The noise filter settings.")]
        public NosFltChannel[] NoiseFilter
        {
            get
            {
                // Null rather than an empty array when the control is not initialized or the
                // device lacks a noise filter, so callers must test for null.
                if (!Initialized || !Features.DiNoiseFilterSupported)
                {
                    return null;
                }

                // Channel wrappers are built once on first access and reused; DeinitializeControl
                // clears the cache so a new device rebuilds it.
                if (m_nosFltChans == null)
                {
                    IntPtr declPtr = TInstantDiCtrl.getNoiseFilter(NativeCtrl);
                    int count = TArray.getLength(declPtr);
                    m_nosFltChans = new NosFltChannel[count];
                    for (int i = 0; i < count; i++)
                    {
                        // Each wrapper shares the one dataset built in InitializeControl, so the
                        // dataset must exist before the first access to this property.
                        m_nosFltChans[i] = new NosFltChannel(this,
                            m_nosFltChanDataset, TArray.getItem(declPtr, i));
                    }
                }

                return m_nosFltChans;
            }
        }

        /// <summary>
        /// Gets or sets time of noise filter(ms).
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public double NoiseFilterBlockTime
        {
            get
            {
                // At design time the cached value is returned without calling native code; at run
                // time the device value replaces the cache on each read.
                if (!Designing)
                {
                    // update noise filter block time
                    m_nosFltBlockTime = TInstantDiCtrl.getNoiseFilterBlockTime(NativeCtrl);
                }

                return m_nosFltBlockTime;
            }
            set
            {
                // The edit-rights check runs before the feature check, so a caller without rights
                // gets the privilege error even on an unsupported device.
                if (!CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }

                if (!Features.DiNoiseFilterSupported)
                {
                    DaqException.xthrow(ErrorCode.ErrorPropValueNotSpted);
                }

                // The cache is updated before the native call, so if the native setter fails the
                // cache may hold a value the device did not take.
                m_nosFltBlockTime = value;
                TInstantDiCtrl.setNoiseFilterBlockTime(NativeCtrl, value);
            }
        }

        /// <summary>
        /// Provides access to the settings for digital input interrupt.
        /// </summary>
        [Category("Interrupt")]
        [Description("Digital input interrupt settings.")]
        public DiintChannel[] DiintChannels
        {
            get
            {
                // Same lazy pattern as NoiseFilter: null when not initialized or unsupported,
                // otherwise one wrapper per native item, built once.
                if (!Initialized || !Features.DiintSupported)
                {
                    return null;
                }

                if (m_intChans == null)
                {
                    IntPtr declPtr = TInstantDiCtrl.getDiintChannels(NativeCtrl);
                    int count = TArray.getLength(declPtr);
                    m_intChans = new DiintChannel[count];
                    for (int i = 0; i < count; ++i)
                    {
                        // Unlike the noise filter wrappers, these receive their index so they can
                        // address their slot in the shared dataset.
                        m_intChans[i] = new DiintChannel(this,
                            m_intChanDataset, i, TArray.getItem(declPtr, i));
                    }
                }

                return m_intChans;
            }
        }

        /// <summary>
        /// Provides settings of change of state interrupt
        /// </summary>
        [Category("Interrupt")]
        [Description("Change of state interrupt settings.")]
        public DiCosintPort[] DiCosintPorts
        {
            get
            {
                if (!Initialized || !Features.DiCosintSupported)
                {
                    return null;
                }

                if (m_cosPorts == null)
                {
                    IntPtr declPtr = TInstantDiCtrl.getDiCosintPorts(NativeCtrl);
                    int count = TArray.getLength(declPtr);
                    m_cosPorts = new DiCosintPort[count];
                    for (int i = 0; i < count; ++i)
                    {
                        m_cosPorts[i] = new DiCosintPort(this,
                            m_cosPortDataset, i, TArray.getItem(declPtr, i));
                    }
                }

                return m_cosPorts;
            }
        }

        /// <summary>
        /// Provides settings of pattern match interrupt
        /// </summary>
        [Description("Pattern match interrupt settings.")]
        [Category("Interrupt")]
        public DiPmintPort[] DiPmintPorts
        {
            get
            {
                if (!Initialized || !Features.DiPmintSupported)
                {
                    return null;
                }

                if (m_pmPorts == null)
                {
                    IntPtr declPtr = TInstantDiCtrl.getDiPmintPorts(NativeCtrl);
                    int count = TArray.getLength(declPtr);
                    m_pmPorts = new DiPmintPort[count];
                    for (int i = 0; i < count; ++i)
                    {
                        m_pmPorts[i] = new DiPmintPort(this,
                            m_pmPortDataset, i, TArray.getItem(declPtr, i));
                    }
                }

                return m_pmPorts;
            }
        }

        /// <summary>
        /// Reads from the specified port.
        /// </summary>
        /// <param name="port">The port number.</param>
        /// <param name="data">The data read from the port.</param>
        public ErrorCode Read(int port, out byte data)
        {
            // A one-element buffer lets the single-port read reuse the multi-port native call with
            // a count of 1.
            byte[] dataBuf = { 0 };
            ErrorCode errorCode = TInstantDiCtrl.ReadAny(NativeCtrl, port, 1, dataBuf);
            data = dataBuf[0];
            return errorCode;
        }

        /// <summary>
        /// Reads from the specified port.
        /// </summary>
        /// <param name="portStart">The start port number.</param>
        /// <param name="portCount">The count of the total ports to read.</param>
        /// <param name="data">The data buffer receiving the port data.</param>
        public ErrorCode Read(int portStart, int portCount, byte[] data)
        {
            // The buffer must hold at least portCount bytes; its size is not checked here.
            return TInstantDiCtrl.ReadAny(NativeCtrl, portStart, portCount, data);
        }

        /// <summary>
        /// Get the data of specified bit in per port.
        /// </summary>
        /// <param name="port">
        /// Indicates which port (within the selected ones) to take for input.
        /// </param>
        /// <param name="bit">
        /// A byte that specifies the bit number(s) to be returned, and the bit numbers should be between 0 and 7.
        /// </param>
        /// <param name="data">
        /// A byte variable that is used to store the results for the specified bit.
        /// </param>
        public ErrorCode ReadBit(int port, int bit, out byte data)
        {
            return TInstantDiCtrl.ReadBit(NativeCtrl, port, bit, out data);
        }

        /// <summary>
        /// Start the interrupt action, it's not allowed to modify the channel properties' settings after start.
        /// </summary>
        public ErrorCode SnapStart()
        {
            return TInstantDiCtrl.SnapStart(NativeCtrl);
        }

        /// <summary>
        /// Stop the interrupt action.
        /// </summary>
        public ErrorCode SnapStop()
        {
            return TInstantDiCtrl.SnapStop(NativeCtrl);
        }

        /// <summary>
        /// Occurs for the digital interrupt event.
        /// </summary>
        [Category("Instant DI Events")]
        public event EventHandler<DiSnapEventArgs> Interrupt
        {
            add { addEventHandler(EventId.EvtDiInterrupt, ref m_interrupt, value); }
            remove { removeEventHandler(EventId.EvtDiInterrupt, ref m_interrupt, value); }
        }

        /// <summary>
        /// Occurs for the change of state interrupt event.
        /// </summary>
        [Category("Instant DI Events")]
        public event EventHandler<DiSnapEventArgs> ChangeOfState
        {
            add { addEventHandler(EventId.EvtDiStatusChange, ref m_changeOfState, value); }
            remove { removeEventHandler(EventId.EvtDiStatusChange, ref m_changeOfState, value); }
        }

        /// <summary>
        /// Occurs for the pattern match interrupt event.
        /// </summary>
        [Category("Instant DI Events")]
        public event EventHandler<DiSnapEventArgs> PatternMatch
        {
            add { addEventHandler(EventId.EvtDiPatternMatch, ref m_patternMatch, value); }
            remove { removeEventHandler(EventId.EvtDiPatternMatch, ref m_patternMatch, value); }
        }

        /// <summary>
        /// Initializes control
        /// </summary>
        protected override bool InitializeControl()
        {
            if (!base.InitializeControl())
            {
                return false;
            }

            if (Features.DiintSupported)
            {
                IntPtr declPtr = TInstantDiCtrl.getDiintChannels(NativeCtrl);
                m_intChanDataset = new DiintChannelDataSet(declPtr);
            }

            if (Features.DiCosintSupported)
            {
                IntPtr declPtr = TInstantDiCtrl.getDiCosintPorts(NativeCtrl);
                m_cosPortDataset = new DiCosintPortDataSet(declPtr);
            }

            if (Features.DiPmintSupported)
            {
                IntPtr declPtr = TInstantDiCtrl.getDiPmintPorts(NativeCtrl);
                m_pmPortDataset = new DiPmintPortDataSet(declPtr);
            }

            if (Features.DiNoiseFilterSupported)
            {
                m_nosFltBlockTime = TInstantDiCtrl.getNoiseFilterBlockTime(NativeCtrl);
                IntPtr declPtr = TInstantDiCtrl.getNoiseFilter(NativeCtrl);
                m_nosFltChanDataset = new NosFltChannelDataSet(declPtr);
            }

            return true;
        }

        /// <summary>
        /// Deinitialize control
        /// </summary>
        protected override void DeinitializeControl()
        {
            // Interrupt capture is stopped before the caches are dropped so no native event
            // arrives for a control that is being torn down.
            SnapStop();

            m_intChans = null;
            m_intChanDataset = null;
            m_cosPorts = null;
            m_cosPortDataset = null;
            m_pmPorts = null;
            m_pmPortDataset = null;
            m_nosFltChans = null;
            m_nosFltChanDataset = null;

            // Base deinitialization runs last, after the derived state that depends on the native
            // control is released.
            base.DeinitializeControl();
        }

        /// <summary>
        /// Serializes control settings
        /// </summary>
        internal override void SerializeControl(
            SerializationInfo info, StreamingContext context)
        {
            base.SerializeControl(info, context);

            // Nothing beyond the base settings is saved when not initialized or when the device is
            // opened read-only; the same condition guards loading.
            if (!Initialized || Initialized && SelectedDevice.DeviceMode == AccessMode.ModeRead)
            {
                return;
            }

            // Each group is written only if its wrapper array was built, i.e. the property was
            // read at least once; otherwise its keys are absent from the stream.
            if (m_intChans != null)
            {
                info.AddValue("trigEdge", m_intChanDataset.TrigEdge);
                info.AddValue("intGate", m_intChanDataset.Gated);
                info.AddValue("intEn", m_intChanDataset.Enabled);
            }

            if (m_cosPorts != null)
            {
                info.AddValue("changeOfState", m_cosPortDataset.Mask);
            }

            if (m_pmPorts != null)
            {
                info.AddValue("patternMatch", m_pmPortDataset.Mask);
                info.AddValue("patternMatchValue", m_pmPortDataset.Pattern);
            }
        }

        /// <summary>
        /// Deserializes control settings
        /// </summary>
        internal override void DeserializeControl(
            SerializationInfo info, StreamingContext context)
        {
            base.DeserializeControl(info, context);

            if (!Initialized || Initialized && SelectedDevice.DeviceMode == AccessMode.ModeRead)
            {
                return;
            }

            // Each group is loaded in its own try so a missing key skips only that group; GetValue
            // throws SerializationException for absent keys.
            try
            {
                m_intChanDataset.TrigEdge = (byte[])info.GetValue("trigEdge", typeof(byte[]));
                m_intChanDataset.Gated = (byte[])info.GetValue("intGate", typeof(byte[]));
                m_intChanDataset.Enabled = (bool[])info.GetValue("intEn", typeof(bool[]));

                // Values are placed in the dataset first and then written to the native channel
                // array in one SaveTo call.
                IntPtr declPtr = TInstantDiCtrl.getDiintChannels(NativeCtrl);
                m_intChanDataset.SaveTo(declPtr);
            }
            catch (SerializationException)
            {
            }

            try
            {
                m_cosPortDataset.Mask = (byte[])info.GetValue("changeOfState", typeof(byte[]));

                IntPtr declPtr1 = TInstantDiCtrl.getDiCosintPorts(NativeCtrl);
                m_cosPortDataset.SaveTo(declPtr1);
            }
            catch (SerializationException)
            {
            }

            try
            {
                m_pmPortDataset.Mask = (byte[])info.GetValue("patternMatch", typeof(byte[]));
                m_pmPortDataset.Pattern = (byte[])info.GetValue("patternMatchValue", typeof(byte[]));

                IntPtr declPtr2 = TInstantDiCtrl.getDiPmintPorts(NativeCtrl);
                m_pmPortDataset.SaveTo(declPtr2);
            }
            catch (SerializationException)
            {
            }
        }

        /// <summary>
        /// The native callback is registered only when the first managed handler is added, so one
        /// native registration serves every subscriber of that event.
        /// </summary>
        private void addEventHandler(EventId id, ref EventHandler<DiSnapEventArgs> handlers, EventHandler<DiSnapEventArgs> x)
        {
            bool isFirst = handlers == null;
            handlers += x;
            if (isFirst)
            {
                TDaqCtrlBase.addEventHandler(NativeCtrl, id, m_nativeDelegate, IntPtr.Zero);
            }
        }

        private void removeEventHandler(EventId id, ref EventHandler<DiSnapEventArgs> handlers, EventHandler<DiSnapEventArgs> x)
        {
            // Removing from an empty list is ignored; the native callback is unregistered only
            // when the last handler is removed.
            if (handlers != null)
            {
                handlers -= x;
                if (handlers == null)
                {
                    TDaqCtrlBase.removeEventHandler(NativeCtrl, id, m_nativeDelegate, IntPtr.Zero);
                }
            }
        }

        private void OnNativeEvent(IntPtr sender, ref TDiSnapEventArgs args, IntPtr userParam)
        {
            EventHandler<DiSnapEventArgs> handlers = null;
            // The native id is offset by the source number, so subtracting SrcNum gives the base
            // event; for example, base id plus 2 from source 2 maps back to the base id.
            switch (args.Id - args.SrcNum)
            {
                case EventId.EvtDiInterrupt:
                    handlers = m_interrupt;
                    break;

                case EventId.EvtDiStatusChange:
                    handlers = m_changeOfState;
                    break;

                case EventId.EvtDiPatternMatch:
                    handlers = m_patternMatch;
                    break;

                // Ids that do not map to one of the three events are dropped.
                default:
                    return;
            }

            // The handler list is read into a local once, so a concurrent unsubscribe cannot make
            // it null between the test and the call.
            if (handlers != null)
            {
                // Port data is copied into a new managed array so handlers never hold the native
                // buffer after the callback returns.
                byte[] data = new byte[args.Length];
                Array.Copy(args.PortData, data, args.Length);
                handlers(this, new DiSnapEventArgs(args.Id, args.SrcNum, args.Length, data));
            }
        }
    }

    /// <summary>
    /// Provides data for the DI snap event.
    /// </summary>
    public class DiSnapEventArgs : EventArgs
    {
        private EventId m_id;
        private int m_srcNum;
        private int m_length;
        private byte[] m_portData;

        /// <summary>
        /// Initializes a new instance of the <see cref="DiSnapEventArgs"/> class.
        /// </summary>
        /// <param name="id">The event ID.</param>
        /// <param name="srcNum">The source of events.</param>
        /// <param name="portData">The event data.</param>
        public DiSnapEventArgs(EventId id, int srcNum, byte[] portData)
        {
            m_id = id;
            m_srcNum = srcNum;
            // This overload takes its length from the array; the other overload trusts the length
            // passed in.
            m_length = portData.Length;
            m_portData = portData;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DiSnapEventArgs"/> class.
        /// </summary>
        /// <param name="id">The event ID.</param>
        /// <param name="srcNum">The source of events.</param>
        /// <param name="length">The array length in portData parameter.</param>
        /// <param name="portData">The event data.</param>
        public DiSnapEventArgs(EventId id, int srcNum, int length, byte[] portData)
        {
            m_id = id;
            m_srcNum = srcNum;
            m_length = length;
            m_portData = portData;
        }

        /// <summary>
        /// Gets the source of events.
        /// </summary>
        public int SrcNum
        {
            get { return m_srcNum; }
            set { m_srcNum = value; }
        }

        /// <summary>
        /// Gets the event data.
        /// </summary>
        public byte[] PortData
        {
            get { return m_portData; }
            set { m_portData = value; }
        }

        /// <summary>
        /// Gets the array length in portData parameter.
        /// </summary>
        public int Length
        {
            get { return m_length; }
            set { m_length = value; }
        }

        /// <summary>
        /// Gets the event ID.
        /// </summary>
        public EventId Id
        {
            get { return m_id; }
            set { m_id = value; }
        }
    }
}
