namespace Automation.LordaVia
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents a special counter that only can perform a single function, to measurement the PW value of
    /// a specified signal. And while counter is running, it can generate an overflow event
    /// when the PW count increases to the maximum value, which the counter can hold.
    /// </summary>
    [ToolboxItem(true)]
    [DesignTimeVisible(true)]
    [ToolboxBitmap(typeof(PwMeterCtrl), "Icon.PwMeterCtrl.bmp")]
    [Designer("Automation.LordaVia.Design.PwMeterDesigner, Automation.LordaVia.Design,"
        +" Version="+AssemblyRef.DaqVersion+", Culture=neutral, "
        +AssemblyRef.PublicKeyToken)]
    [DefaultProperty("SelectedDevice")]
    public class PwMeterCtrl : CntrCtrlBase
    {
        #region Fields
        protected PwMeterFeatures m_features;

        protected bool m_running = false;
        protected PulseWidth m_value = new PulseWidth(0, 0);
        #endregion

        #region Constructor and Destructor
        /// <summary>
        /// Initializes a new instance of the <see cref="PwMeterCtrl"/> class.
        /// </summary>
        public PwMeterCtrl()
        {
            m_features = new PwMeterFeatures(this);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="PwMeterCtrl"/> class.
        /// </summary>
        /// <param name="container">An object that implements the IContainer interface.</param>
        public PwMeterCtrl(IContainer container)
            : base(container)
        {
            m_features = new PwMeterFeatures(this);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Overrides <see cref="CntrCtrlBase.Features">CounterCtrlBase.Features</see>.
        /// </summary>
        [Browsable(false)]
        public PwMeterFeatures Features
        {
            get { return m_features; }
        }
        /// <summary>
        /// Gets current counter value.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        [Description("The current value of the counter.")]
        public PulseWidth Value
        {
            get 
            {
                PulseWidth value = new PulseWidth();
                // On a failed read the previous successful reading is returned, so Value is never
                // reset by a transient error.
                if ((((LordaViaCntr)Module).PwmInRead(Channel, out value.xHiPeriod, out value.xLoPeriod)) == ErrorCode.Success)
                {
                    m_value = value;
                }
                return m_value;
            }
        }
        /// <summary>
        /// Overrides <see cref="CntrCtrlBase.Running">CounterCtrlBase.Running</see>.
        /// </summary>
        public override bool Running
        {
            get { return m_running; }
        }
        #endregion

        #region Eventss
        /// <summary>
        /// Occurs when a PwMeter counter overflow happened.
        /// </summary>
        [Category("Counter Events")]
        public event EventHandler<CntrEventArgs> Overflow
        {
            add
            {
                // Only the first subscriber registers the native overflow event and starts the
                // counter; later subscribers just join the delegate chain.
                bool isFirstSubscriber = (m_overflow == null);
                m_overflow += value;
                // A negative Channel means no channel is selected yet; registration is then
                // deferred to InitializeCounter.
                if (isFirstSubscriber && Channel >= 0)
                {
                    ErrorCode errorCode = RegisterNativeEvent(EventId.PwmOverflowEvent0 + Channel, new NativeEventHandler(OnNativeEvents));
                    if (errorCode == ErrorCode.Success)
                    {
                        // The counter is started only after registration succeeds, so overflow
                        // notifications are not lost.
                        StartCounter(true);
                    }
                }
            }
            remove
            {
                m_overflow -= value;
                // The native event is unregistered only when the last subscriber leaves.
                if (Channel >= 0 && m_overflow == null)
                {
                    UnregisterNativeEvent(EventId.PwmOverflowEvent0 + Channel, new NativeEventHandler
                        (OnNativeEvents));
                }
            }
        }
        protected event EventHandler<CntrEventArgs> m_overflow;
        #endregion	

        #region Protected overrided
        /// <summary>
        /// Overrides <see cref="CntrCtrlBase.WantedCapability">CounterCtrlBase.WantedCapability</see>.
        /// </summary>
        protected override CounterCapability WantedCapability()
        {
            return CounterCapability.InstantPwmIn;
        }
        /// <summary>
        /// Overrides <see cref="CntrCtrlBase.GetFeatures">CounterCtrlBase.GetFeatures</see>.
        /// </summary>
        protected override CntrFeatures GetFeatures()
        {
            return m_features;
        }
        /// <summary>
        /// Serializes a specified region.
        /// </summary>
        internal override void SerializeControl(SerializationInfo info, StreamingContext context)
        {
            base.SerializeControl(info, context);
            if (Initialized)
            {
                switch (SelectedDevice.DeviceMode)
                {
                    case AccessWorkMode.LordaViaDemand:        
                        break;
                }            
            }
        }
        /// <summary>
        /// Deserializes a specified region.
        /// </summary>
        internal override void DeserializeControl(SerializationInfo info, StreamingContext context)
        {
            base.DeserializeControl(info, context);
            // A restored control restarts counting only when it is initialized, its device mode is
            // not the default, and it is enabled.
            if (Initialized && SelectedDevice.DeviceMode != default(AccessWorkMode))
            {
                if (Enabled)
                {
                    StartCounter(true);
                }
            }
        }

        /// <summary>
        /// Overrides <see cref="CntrCtrlBase.InitializeCounter">CounterCtrlBase.InitializeCounter</see>.
        /// </summary>
        protected override ErrorCode InitializeCounter(bool init)
        {
            // Channel must lie in 0 to ChannelCountMax minus 1; otherwise nothing is registered
            // and an error is returned.
            if (Channel < 0 || Channel >= Features.ChannelCountMax)
            {
                return ErrorCode.ErrorParamOutOfRange;
            }
            if (init)
            {
                // Registration here covers handlers subscribed before a valid channel was set.
                if (m_overflow != null)
                {
                    RegisterNativeEvent(EventId.PwmOverflowEvent0 + Channel, new
                        NativeEventHandler(OnNativeEvents));
                }
            }
            else if (m_overflow != null)
            {
                UnregisterNativeEvent(EventId.PwmOverflowEvent0 + Channel, new
                    NativeEventHandler(OnNativeEvents));
            }
            return ErrorCode.Success;
        }

        /// <summary>
        /// Overrides <see cref="CntrCtrlBase.StartCounter">CtrCtrlBase.StartCounter</see>.
        /// </summary>
        protected override ErrorCode StartCounter(bool start)
        {
            if (Channel < 0 || Channel >= Features.ChannelCountMax)
            {
                return ErrorCode.ErrorParamOutOfRange;
            }
            // A running counter is reset before any restart or stop, so PwmInStart always begins
            // from a stopped channel.
            if (m_running)
            {
                LordaViaCntr module = (LordaViaCntr)Module;
                module.Reset(Channel, 1);
                m_running = false;
            }
            ErrorCode errorCode = ErrorCode.Success;
            // Starting needs both a start request and Enabled; otherwise the call only stops the
            // counter and returns Success.
            if (start && Enabled)
            {
                errorCode = ((LordaViaCntr)Module).PwmInStart(Channel, 1);
                // m_running tracks only a successful start, so Running stays false if PwmInStart
                // fails.
                m_running = (errorCode == ErrorCode.Success);
            }
            return errorCode;
        }
        #endregion

        #region Event processing function
        private void OnNativeEvents(EventId id)
        {
            // Event ids are offset from PwmOverflowEvent0 by channel, so only this control's
            // channel is handled.
            if ((int)id - (int)EventId.PwmOverflowEvent0 == Channel)
            {
                // Copying the delegate first keeps a concurrent unsubscribe from nulling it
                // between the check and the call.
                EventHandler<CntrEventArgs> handler = m_overflow;
                if (handler != null)
                {
                    handler(this, new CntrEventArgs(Channel));
                    // The flag is cleared only after handlers have run, and only when there is a
                    // handler.
                    Module.Event.ClearFlag(id, 0, 0);
                }
            }
        }
        #endregion

    }
    /// <summary>
    /// Contains a set of readonly properties that a PWM In counter module supports.
    /// </summary>
    /// <remarks>
    /// For a particular DAQ module, some features are fixed and can't be changed, for example the
    /// cascade group; and other features can be configurable, such as the valid channel range.
    /// </remarks>
    public sealed class PwMeterFeatures : CntrFeatures
    {
        #region Constructor and Destructor
        /// <summary>
        /// Initializes a new instance of the <see cref="PwMeterFeatures"/> class.
        /// </summary>
        internal PwMeterFeatures(PwMeterCtrl owner)
            : base(owner)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the set of cascade groups that the device supported.
        /// </summary>
        /// <remarks>If a device supported a group, the counter channels in the group 
        /// may be cascaded into a long pulse-width counter.</remarks>
        public CounterCascadeGroup[] CascadeGroup
        {
            get
            {
                // The byte length is divided by 4 to get the number of int-sized group entries.
                int length = m_owner.Module.Property.GetLength(PropertyId.CFG_FeaturePiCascadeGroups) / 4;
                if (length > 0)
                {
                    int[] temp = new int[length];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeaturePiCascadeGroups, length, temp);
                    return Array.ConvertAll<int, CounterCascadeGroup>(temp, delegate(int x)
                    {
                        return (CounterCascadeGroup)x;
                    });
                }
                return null;
            }
        }
        /// <summary>
        /// Determines whether or not the counter supports overflow event.
        /// </summary>
        [Obsolete("The property is obsolete.")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool OverflowEventSupported
        {
            get
            {
                return false;
            }
        }
        #endregion
    }
}
