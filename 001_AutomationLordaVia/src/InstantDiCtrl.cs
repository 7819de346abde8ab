using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Collections.Generic;

namespace Automation.LordaVia
{
    /// <summary>
    /// A most full-featured class contains all events
    /// </summary>
    [Designer("Automation.LordaVia.Design.InstantDiDesigner, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0")]
    [DesignTimeVisible(true)]
    [ToolboxItem(true)]
    [DefaultProperty("SelectedDevice")]
    [ToolboxBitmap(typeof(InstantDiCtrl), "Icon.InstantDiCtrl.bmp")]
    public class InstantDiCtrl : DiCtrlBase,
        IDiintChannel, IDiCosintPort, IDiPmintPort
    {
        private byte[] m_trigEdge;
        private byte[] m_intGate;
        private bool[] m_intEn;
        private DiintChannel[] m_intCh;

		protected byte[] m_cosintEn;
		private DiCosintPort[] m_cosPort;

		protected byte[] m_pmintEn;
        private byte[] m_pmValue;
        private DiPmintPort[] m_pmPort;

        private Dictionary<EventId, DiSnapEvent> m_snapEvents = new Dictionary<EventId, DiSnapEvent>();
        private byte[] m_snappedData;

        /// <summary>To represent an active event arguments for DI interrupt.</summary>
        /// <param name="e">Input argument.</param>
        private delegate void DiSnapEventHandler(DiSnapEventArgs e);

        protected bool m_canFire=false;
        protected event EventHandler<DiSnapEventArgs> m_diintOfChan;
        protected event EventHandler<DiSnapEventArgs> m_cosintOfPort;
        protected event EventHandler<DiSnapEventArgs> m_pmintOfPort;

        /// <summary>To represent an event handler for DI interrupt.</summary>
		[Category("Instance DI Events")]
        public event EventHandler<DiSnapEventArgs> Interrupt
        {
            add { m_diintOfChan += value; }
            remove { m_diintOfChan -= value; }
        }
        /// <summary>To represent an event handler for change of state interrupt.</summary>
		[Category("Instance DI Events")]
        public event EventHandler<DiSnapEventArgs> ChangeOfState
        {
            add { m_cosintOfPort += value; }
            remove { m_cosintOfPort -= value; }
        }
        /// <summary>To represent an event handler for pattern match interrupt.</summary>
		[Category("Instance DI Events")]
        public event EventHandler<DiSnapEventArgs> PatternMatch
        {
            add { m_pmintOfPort += value; }
            remove { m_pmintOfPort -= value; }
        }
        /// <summary>Get an instance of InstantDiCtrl</summary>
        public InstantDiCtrl() : base()
        {
        }

        /// <summary>Get an instance of InstantDiCtrl with specified container</summary>
        /// <param name="container">specified container</param>
        public InstantDiCtrl(IContainer container)
            : base(container)
        {
        }

        /// <summary>Provides access to the digital input interrupt properties of specific channels.</summary>
		[Category("Interrupt")]
		[Description("Digital input interrupt settings.")]
        public DiintChannel[] DiintChannels
        {
            get
            {
                // Returns null when the device is not initialized or has no channel interrupts.
                // Callers must check for null before using the array.
                if (!Initialized || !m_features.DiintSupported)
                {
                    return null;
                }
                // The wrappers are built once and cached until DeinitializeControl. Only channels
                // whose DiintOfChannels entry is nonzero are included, so an array index is not
                // the same as a channel number.
                if ((null == m_intCh) && m_features.DiintSupported)
                {
                    List<DiintChannel> chList = new List<DiintChannel>();
                    byte[] intSupported = m_features.DiintOfChannels;
                    for (int ch = 0; ch < m_features.ChannelCountMax; ch++)
                    {
                        if (intSupported[ch] != 0)
                        {
                            chList.Add(new DiintChannel(this, ch));
                        }
                    }
                    m_intCh = chList.ToArray();
                }
                return m_intCh;
            }
        }

        /// <summary>Provides access to the channel change of state interrupt properties of specific ports.</summary>
		[Category("Interrupt")]
		[Description("Change of state interrupt settings.")]
		public DiCosintPort[] DiCosintPorts
        {
            get 
            {
                if (!Initialized || !m_features.DiCosintSupported)
				{
					return null;
				}
                // Built once, like DiintChannels. Only ports flagged in DiCosintOfPorts are
                // included.
                if (null == m_cosPort && m_features.DiCosintSupported)
                {
                    List<DiCosintPort> portList = new List<DiCosintPort>();
                    byte[] cosintSupported = m_features.DiCosintOfPorts;
                    for (int port = 0; port < m_features.PortCount; port++)
                    {
                        if (cosintSupported[port] != 0)
                        {
                            portList.Add(new DiCosintPort(this, port));
                        }
                    }
                    m_cosPort = portList.ToArray();
                }
                return m_cosPort;
            }
        }

        /// <summary>Provides access to the channel pattern match interrupt properties of specific ports.</summary>
		[Category("Interrupt")]
		[Description("Pattern match interrupt settings.")]
		public DiPmintPort[] DiPmintPorts
        {
            get 
            {
                if (!Initialized || !m_features.DiPmintSupported)
				{
					return null;
				}
                // Built once, like DiintChannels. Only ports flagged in DiPmintOfPorts are
                // included.
                if (null == m_pmPort && m_features.DiPmintSupported)
                {
                    List<DiPmintPort> portList = new List<DiPmintPort>();
                    byte[] pmintSupported = m_features.DiPmintOfPorts;
                    for (int port = 0; port < m_features.PortCount; port++)
                    {
                        if (pmintSupported[port] != 0)
                        {
                            portList.Add(new DiPmintPort(this, port));
                        }
                    }
                    m_pmPort = portList.ToArray();
                }
                return m_pmPort;
            }
        }

        private struct DiSnapEvent
        {
            public EventId EventId;
            public int EventSrc;
            public IntPtr DataPtr;
            public DiSnapEventHandler Handler;
        }

        /// <summary>
        /// Read bits from the specified port, this method is used to get digital input state.
        /// </summary>
        /// <param name="port">The beginning port number(start from zero)</param>
        /// <param name="data">A variable to get data from device.</param>
        /// <returns>Returns ErrorCode.Success if this method succeeded; some error codes or warning codes if failed.</returns>
        public ErrorCode Read(int port, out byte data)
        {
            return ((LordaViaDio)Module).DiRead(port, out data);
        }

        /// <summary>
        /// Read multi-port from the specified port, this method is used to get digital input state.
        /// </summary>
        /// <param name="portStart">Beginning number of port(start from zero).</param>
        /// <param name="portCount">The count of port you want to read.</param>
        /// <param name="data">A buffer for storing data.</param>
        /// <returns>Returns ErrorCode.Success if this method succeeded; some error codes or warning codes if failed.</returns>
        public ErrorCode Read(int portStart,int portCount, byte[] data)
        {
            return ((LordaViaDio)Module).DiRead(portStart,portCount, data);
        }

        /// <summary>
        /// Read bits from the specified port, this method is used to get digital input state.
        /// </summary>
        /// <param name="port">The beginning port number(start from zero)</param>
        /// <param name="bit">Bit number(start from zero).</param>
        /// <param name="data">A variable to get data from device.</param>
        /// <returns>Returns ErrorCode.Success if this method succeeded; some error codes or warning codes if failed.</returns>
        public ErrorCode ReadBit(int port, int bit, out byte data)
        {
            return ((LordaViaDio)Module).DiReadBit(port, bit, out data);
        }
		
	/// <summary>
        /// Start to use the specified snap event to get DI data.
        /// </summary>
        /// <returns>Returns ErrorCode.Success if this method succeeded; some error codes or warning codes if failed.</returns>
        public ErrorCode SnapStart()
        {
	    if (!m_features.DiintSupported && !m_features.DiCosintSupported
                && !m_features.DiPmintSupported)
            {
                return ErrorCode.ErrorFuncNotSpted;
            }
            // Events are held back until every snap is registered; m_canFire is set to true at the
            // end, whatever errors occurred.
            m_canFire = false;
            // A new buffer is allocated on every call. Events already registered keep copying into
            // whichever array m_snappedData holds at that moment.
            m_snappedData = new byte[m_features.PortCount];
            ErrorCode err = ErrorCode.Success;

            if (m_features.DiintSupported)
            {
                for (int ch = 0; ch < m_features.ChannelCountMax; ch++)
                {
                    if (!m_intEn[ch])
                    {
                        continue;
                    }
                    // Event ids for channel interrupts are consecutive from DiintOfChannel0, so
                    // channel n uses DiintOfChannel0 + n.
                    ErrorCode ret = EnableDiSnap(EventId.DiintOfChannel0 + ch, ch, OnDiint);
                    if (ret != ErrorCode.Success)
                    {
                        err = ret;
                    }
                }
            }

            if (m_features.DiCosintSupported)
            {
                for (int port = 0; port < m_features.PortCount; port++)
                {
                    // For change of state the port is checked against m_cosintEn, the per-channel
                    // enable array, through IsPortParamValid.
                    if (!IsPortParamValid(port, m_cosintEn))
                    {
                        continue;
                    }
                    ErrorCode ret = EnableDiSnap(EventId.CosintOfPort0 + port, port, OnDiCosint);
                    if (ret != ErrorCode.Success)
                    {
                        err = ret;
                    }
                }
            }

            if (m_features.DiPmintSupported)
            {
                for (int port = 0; port < m_features.PortCount; port++)
                {
                    if (!IsPortParamValid(port, m_pmintEn))
                    {
                        continue;
                    }
                    ErrorCode ret = EnableDiSnap(EventId.PmintOfPort0 + port, port, OnDiPmint);
                    if (ret != ErrorCode.Success)
                    {
                        err = ret;
                    }
                }
            }

            m_canFire = true;
            return err;
        }

        /// <summary>
        /// Stop all snap event started previously by the method SnapStart, after this method call ,the events won't be fired.
        /// </summary>
        /// <returns>Returns ErrorCode.Success if this method succeeded; some error codes or warning codes if failed.</returns>
        public ErrorCode SnapStop()
        {
            ErrorCode err = ErrorCode.Success;
            m_canFire = false;
            foreach (KeyValuePair<EventId, DiSnapEvent> iter in m_snapEvents)
            {
                DiSnapEvent e = iter.Value;
                this.UnregisterNativeEvent(e.EventId, this.OnNativeEvents);
                ErrorCode ret = ((LordaViaDio)Module).DiSnapStop(e.EventId);
                if (ret != ErrorCode.Success)
                {
                    err = ret;
                }
            }
            // The dictionary is always cleared, even after a failed stop, so a later SnapStart
            // registers everything again.
            m_snapEvents.Clear();
            return err;
        }

        /// <summary>
        /// Initialize memberships of the control when the control is added to Controls collection of a Form at runtime.
        /// </summary>
        protected override bool InitializeControl()
        {
            // Loads the current hardware settings into local caches. Channel arrays have length
            // ChannelCountMax, and the pattern value array has length PortCount.
            if (!base.InitializeControl())
            {
                return false;
            }

            int port = m_features.PortCount;
            int ch = m_features.ChannelCountMax;

            m_trigEdge = new byte[ch];
			Module.Property.Get(PropertyId.CFG_DiintTriggerEdgeOfChannels, ch, m_trigEdge);
            // Interrupt enable is never read from the hardware. It starts false for every channel
            // and only changes through setIntEnabled or deserialization.
            m_intEn = new bool[ch];
            for (int i = 0; i < ch; i++)
            {
                m_intEn[i] = false;
            }
            m_intGate = new byte[ch];
			Module.Property.Get(PropertyId.CFG_DiintGateEnabledChannels, ch, m_intGate);

            m_cosintEn = new byte[ch];
			Module.Property.Get(PropertyId.CFG_DiCosintEnabledChannels, ch, m_cosintEn);

			m_pmintEn = new byte[ch];
			Module.Property.Get(PropertyId.CFG_DiPmintEnabledChannels, ch, m_pmintEn);

            m_pmValue = new byte[port];
			Module.Property.Get(PropertyId.CFG_DiPmintValueOfPorts, port, m_pmValue);

            return true;
        }

        /// <summary>
        /// Deinitialize memberships of the control when the control is removed from Controls collection of a Form at runtime.
        /// </summary>
        protected override void DeinitializeControl()
        {
            // Snaps are stopped before the caches are set to null, because event callbacks and
            // SnapStart read those arrays.
            SnapStop();

            // The lazily built channel and port wrappers are dropped so that the next
            // initialization builds them again from the new feature set.
            m_intCh = null;
            m_cosPort = null;
            m_pmPort = null;

            m_trigEdge = null;
            m_intEn = null;
            m_intGate = null;
            m_cosintEn = null;
            m_pmintEn = null;
            m_pmValue = null;
            base.DeinitializeControl();
        }

		internal override void SerializeControl(SerializationInfo info, StreamingContext context)
		{
			base.SerializeControl(info, context);
			// Nothing beyond the base data is written when the device is not open, because the
			// caches were never filled in that state.
			if (!Initialized || DeviceMode.NoOpen == this.SelectedDevice.DeviceMode)
			{
				return;
			}

			info.AddValue("trigEdge", m_trigEdge);
			info.AddValue("intEn", m_intEn);
			info.AddValue("intGate", m_intGate);
			info.AddValue("changeOfState", m_cosintEn);
			info.AddValue("patternMatch", m_pmintEn);
			info.AddValue("patternMatchValue", m_pmValue);
		}

		internal override void DeserializeControl(SerializationInfo info, StreamingContext context)
		{
			base.DeserializeControl(info, context);
			if (!Initialized || DeviceMode.NoOpen == this.SelectedDevice.DeviceMode)
			{
				return;
			}

			// Each value is written to the hardware right after it is read. If a later key is
			// missing, a SerializationException stops the loop and the values that come after keep
			// their current settings. m_intEn has no hardware property, so it is only stored.
			try
			{
				m_trigEdge = (byte[])info.GetValue("trigEdge", typeof (byte[]));
				UpdateHardware(PropertyId.CFG_DiintTriggerEdgeOfChannels);

				m_intEn = (bool[])info.GetValue("intEn", typeof (bool[]));
				m_intGate = (byte[])info.GetValue("intGate", typeof (byte[]));
				UpdateHardware(PropertyId.CFG_DiintGateEnabledChannels);

				m_cosintEn = (byte[])info.GetValue("changeOfState", typeof (byte[]));
				UpdateHardware(PropertyId.CFG_DiCosintEnabledChannels);

				m_pmintEn = (byte[])info.GetValue("patternMatch", typeof (byte[]));
				UpdateHardware(PropertyId.CFG_DiPmintEnabledChannels);

				m_pmValue = (byte[])info.GetValue("patternMatchValue", typeof (byte[]));
				UpdateHardware(PropertyId.CFG_DiPmintValueOfPorts);
			}
			catch (SerializationException)
			{
			}
		}

        ActiveSignal[] IDiintChannel.getSptedTrigEdge()
        {
            return m_features.DiintTriggerEdges;
        }


        ActiveSignal IDiintChannel.getIntTrigEdge(int ch)
        {
            return (ActiveSignal)m_trigEdge[ch];
        }

        void IDiintChannel.setIntTrigEdge(int ch, ActiveSignal value)
        {
			// Verifies the specified property can be edited or not at design time or when the device is in idle status.
            if (!CanEditProperty)
            {
                throw new Exception("Property value cannot be edited at present!");
            }
            m_trigEdge[ch] = (byte)value;
            UpdateHardware(PropertyId.CFG_DiintTriggerEdgeOfChannels);
        }
        bool IDiintChannel.IsDiIntSpted(int ch)
        {
            if (m_features.DiintOfChannels[ch] != 0)
            {
                return true;
            }
            return false;
        }
        bool IDiintChannel.getIntEnabled(int ch)
        {
            return m_intEn[ch];
        }
        void IDiintChannel.setIntEnabled(int ch, bool value)
        {
			// Verifies the specified property can be edited or not at design time or when the device is in idle status.
            if (!CanEditProperty)
            {
                throw new Exception("Property value cannot be edited at present!");
            }
            m_intEn[ch] = value;
        }
        bool IDiintChannel.IsIntGateSpted(int ch)
        {
            if (null == m_features.DiintGateOfChannels)
            {
                return false;
            }
            if (m_features.DiintGateOfChannels[ch] != 0)
            {
                return true;
            }
            return false;
        }
        bool IDiintChannel.getGated(int ch)
        {
            if (m_intGate[ch] != 0)
            {
                return true;
            }
            return false;
        }
        void IDiintChannel.setGated(int ch, bool value)
        {
			// Verifies the specified property can be edited or not at design time or when the device is in idle status.
			if (!CanEditProperty)
			{
				throw new Exception("Property value cannot be edited at present!");
            }
			// Gating can only be set on channels whose DiintGateOfChannels entry is nonzero. A
			// null feature array means no channel supports gating.
			if ((null == m_features.DiintGateOfChannels) || m_features.DiintGateOfChannels[ch] == 0)
			{
				throw new Exception(ErrorCode.ErrorFuncNotSpted.ToString());
			}

            m_intGate[ch] = (byte)(value ? 1 : 0);
            UpdateHardware(PropertyId.CFG_DiintGateEnabledChannels);
        }

        bool IDiCosintPort.IsCosintSpted(int port)
        {
            byte[] cosintSpted = m_features.DiCosintOfPorts;
            // Bounds-checked, so a port number past the feature array returns false instead of
            // throwing.
            if (null != cosintSpted && port < cosintSpted.Length && cosintSpted[port] != 0)
            {
                return true;
            }
            return false;
        }
        byte IDiCosintPort.getMask(int port)
        {
            int mask = 0;
            // m_cosintEn holds one byte per channel, eight per port. Port p covers entries p*8
            // through p*8+7, and an enabled entry at offset c sets bit c; for example entries 1
            // and 3 give 0x0A. A port out of range gives 0.
            if (port < m_cosintEn.Length / 8)
            {
                for (int ch = 0; ch < 8; ch++)
                {
                    if (m_cosintEn[port * 8 + ch] != 0)
                    {
                        mask |= (1 << ch);
                    }
                }
            }
            return (byte)mask;
        }
        void IDiCosintPort.setMask(int port, byte value)
        {
			// Verifies the specified property can be edited or not at design time or when the device is in idle status.
			if (!CanEditProperty)
			{
				throw new Exception("Property value cannot be edited at present!");
			}
			if (port >= m_cosintEn.Length / 8)
			{
				throw new Exception(ErrorCode.ErrorParamOutOfRange.ToString());
			}

            for (int ch = 0; ch < 8; ch++)
            {
                // Splits the mask back into per-channel bytes of 0 or 1; for example 0x05 enables
                // channels port*8 and port*8+2.
                m_cosintEn[port * 8 + ch] = (byte)((value >> ch) & 0x1);
            }

            UpdateHardware(PropertyId.CFG_DiCosintEnabledChannels);
        }

        bool IDiPmintPort.IsPatternMatchSpted(int port)
        {
            byte[] pmintSpted = m_features.DiPmintOfPorts;
            if (null != pmintSpted && port < pmintSpted.Length && pmintSpted[port] != 0)
            {
                return true;
            }
            return false;
        }
        byte IDiPmintPort.getMask(int port)
        {
            int mask = 0;
            if (port < m_pmintEn.Length / 8)
            {
                for (int ch = 0; ch < 8; ch++)
                {
                    if (m_pmintEn[port * 8 + ch] != 0)
                    {
                        mask |= (1 << ch);
                    }
                }
            }
            return (byte)mask;
        }
        void IDiPmintPort.setMask(int port, byte value)
        {
			// Verifies the specified property can be edited or not at design time or when the device is in idle status.
			if (!CanEditProperty)
			{
				throw new Exception("Property value cannot be edited at present!");
			}
			// The range check uses m_cosintEn.Length, while the write below goes to m_pmintEn.
			// Both arrays are allocated with ChannelCountMax entries.
			if (port >= m_cosintEn.Length / 8)
			{
				throw new Exception(ErrorCode.ErrorParamOutOfRange.ToString());
			}

			for (int ch = 0; ch < 8; ch++)
            {
                m_pmintEn[port * 8 + ch] = (byte)((value >> ch) & 0x1);
            }

            UpdateHardware(PropertyId.CFG_DiPmintEnabledChannels);
        }
        byte IDiPmintPort.getPattern(int port)
        {
            return m_pmValue[port];
        }
        void IDiPmintPort.setPattern(int port, byte value)
        {
			// Verifies the specified property can be edited or not at design time or when the device is in idle status.
			if (!CanEditProperty)
			{
				throw new Exception("Property value cannot be edited at present!");
			}

			m_pmValue[port] = value;
            UpdateHardware(PropertyId.CFG_DiPmintValueOfPorts);
        }

        protected virtual void OnDiint(DiSnapEventArgs e)
        {
            EventHandler<DiSnapEventArgs> handler = this.m_diintOfChan;
            if (handler != null)
            {
                // m_canFire is false while SnapStart is registering events, so an interrupt that
                // arrives during setup still clears its flag but is not forwarded to subscribers.
                if (m_canFire)
                {
                    handler(this, e);
                }

                // SrcNum carries the channel number that EnableDiSnap stored as EventSrc, so
                // adding it to DiintOfChannel0 gives back the same event id, e.g. channel 3 maps
                // to DiintOfChannel0 + 3.
                int ch = e.SrcNum;
                this.Module.Event.ClearFlag(EventId.DiintOfChannel0 + ch, 0, 0);
            }
        }

        protected virtual void OnDiCosint(DiSnapEventArgs e)
        {
            EventHandler<DiSnapEventArgs> handler = this.m_cosintOfPort;
            if (handler != null)
            {
                if (m_canFire)
                {
                    handler(this, e);
                }

                int port = e.SrcNum;
                this.Module.Event.ClearFlag(EventId.CosintOfPort0 + port, 0, 0);
            }
        }

        protected virtual void OnDiPmint(DiSnapEventArgs e)
        {
            EventHandler<DiSnapEventArgs> handler = this.m_pmintOfPort;
            if (handler != null)
            {
                if (m_canFire)
                {
                    handler(this, e);
                }
				int port = e.SrcNum;
                this.Module.Event.ClearFlag(EventId.PmintOfPort0 + port, 0, 0);
            }
        }

        private ErrorCode EnableDiSnap(EventId eventId, int eventSrc, DiSnapEventHandler handler)
        {
            DiSnapEvent snapEvent;
            if (m_snapEvents.TryGetValue(eventId, out snapEvent))
            {
                // This event has been added.
                return ErrorCode.Success;
            }

            // The native handler is registered before DiSnapStart is called. If registration
            // fails, no snap is started and the error code is returned.
            ErrorCode ret = this.RegisterNativeEvent(eventId, this.OnNativeEvents);
            if (ret == ErrorCode.Success)
            {
                ret = ((LordaViaDio)Module).DiSnapStart(eventId, 0, m_features.PortCount, out snapEvent.DataPtr);
                if (ret == ErrorCode.Success)
                {
                    snapEvent.EventId = eventId;
                    snapEvent.EventSrc = eventSrc;
                    snapEvent.Handler = handler;
                    // The event is added to m_snapEvents only when both calls succeed, so SnapStop
                    // only stops snaps that actually started.
                    m_snapEvents.Add(eventId, snapEvent);

                    // Clears any flag that is already pending, so the first event seen comes after
                    // the snap was started.
                    Module.Event.ClearFlag(eventId, 0, 0);
                }
            }
            return ret;
        }

        private void OnNativeEvents(EventId id)
        {
            // It may be error in multi-threading environment!
            DiSnapEvent e;
            if (!m_snapEvents.TryGetValue(id, out e))
            {
                return;
            }

            unsafe
            {
                // The driver buffer is copied into the shared m_snappedData array. Every event
                // receives this same array, so its contents are overwritten by the next event.
                fixed (byte* dataPtr = &m_snappedData[0])
                {
                    OsApi.CopyMemory(dataPtr, (void*)e.DataPtr, m_snappedData.Length);
                }
            }
            e.Handler(new DiSnapEventArgs(e.EventSrc, m_snappedData));
        }

		/// <summary>Update property to hardware.</summary>
		/// <param name="id">Property ID</param>
		/// <returns>Returns ErrorCode.Success if this method succeeded; some error codes or warning codes if failed.</returns>
		protected ErrorCode UpdateHardware(PropertyId id)
		{
			// At design time only the local caches change. The values reach the hardware later,
			// through deserialization at run time.
			if (DesignMode)
			{// Skip update at design time.
				return ErrorCode.Success;
			}

			switch (id)
			{
				case PropertyId.CFG_DiintTriggerEdgeOfChannels:
					// Per-channel properties send ChannelCountMax bytes, and the pattern value
					// sends PortCount bytes. These lengths match the arrays allocated in
					// InitializeControl.
					return Module.Property.Set(id, m_features.ChannelCountMax, m_trigEdge);
				case PropertyId.CFG_DiintGateEnabledChannels:
					return Module.Property.Set(id, m_features.ChannelCountMax, m_intGate);
				case PropertyId.CFG_DiCosintEnabledChannels:
					return Module.Property.Set(id, m_features.ChannelCountMax, m_cosintEn);
				case PropertyId.CFG_DiPmintEnabledChannels:
					return Module.Property.Set(id, m_features.ChannelCountMax, m_pmintEn);
				case PropertyId.CFG_DiPmintValueOfPorts:
					return Module.Property.Set(id, m_features.PortCount, m_pmValue);
				default:
					return ErrorCode.ErrorPropNotSpted;
			}
		}
	}
	/// <summary>
	/// Describes the digital input changed event arguments.
	/// </summary>
	public class DiSnapEventArgs : EventArgs
	{
		private int m_srcNum;
		private byte[] m_portData;

		/// <summary>
		/// The Constructor of DiSnapEventArgs
		/// </summary>
		/// <param name="srcNum">The channel/port number which generated this event.</param>
		/// <param name="portData">The port value that the event represent.</param>
		public DiSnapEventArgs(int srcNum, byte[] portData)
		{
			m_srcNum = srcNum;
			m_portData = portData;
		}
		/// <summary>
		/// The channel/port number which generated this event.
		/// </summary>
		public int SrcNum
		{
			get { return m_srcNum; }
			set { m_srcNum = value; }
		}
		/// <summary>
		/// The port value that the event represent.
		/// </summary>
		public byte[] PortData
		{
			// This is the shared buffer of the control, not a copy. Handlers that need to keep the
			// data should copy it before the next event arrives.
			get { return m_portData; }
			set { m_portData = value; }
		}
		/// <summary>
		/// An initialized DiSnapEventArgs instance.
		/// </summary>
		public static readonly DiSnapEventArgs Empty = new DiSnapEventArgs(0, null);
	}
}
