using System;
using System.Runtime.Serialization;

using System.ComponentModel;
using System.Drawing;
using System.Data;

namespace Automation.LordaVia
{
    /// <summary>
    /// Defines a series of methods, events, and properties for control to perform pulse width measurement.
    /// It is the core class for pulse width measurement.
    /// </summary>
    [DefaultProperty("SelectedDevice")]
    [ToolboxBitmap(typeof(PwMeterCtrl), "Icon.PwMeterCtrl.bmp")]
    [ToolboxItem(true)]
    [DesignTimeVisible(true)]
    [Designer("Automation.LordaVia.Design.PwMeterDesigner, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0")]
    public class PwMeterCtrl : CntrCtrlBase
    {
        #region PrivateVariables

        /// <summary>
        /// Channel wrappers are created on first access to Channels and dropped when the control is
        /// deinitialized.
        /// </summary>
        private PiChannel[] m_channels;
        private PiChannelDataSet m_chanDataset;

        /// <summary>
        /// Managed subscribers. The native callback is registered only while this list is
        /// non-empty.
        /// </summary>
        private event EventHandler<CntrEventArgs> m_overflow;
        /// <summary>
        /// Kept in a field so the delegate handed to native code stays alive while it is
        /// registered.
        /// </summary>
        private CntrEventDelegate m_nativeDelegate;

        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="PwMeterCtrl"/> class.
        /// </summary>
        public PwMeterCtrl()
        {
            NativeCtrl = TDaqCtrlBase.Create(Scenario.ScePwMeter);
            m_nativeDelegate = new CntrEventDelegate(OnNativeEvent);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PwMeterCtrl"/> class.
        /// </summary>
        /// <param name="container">
        /// Represents the container control of <see cref="PwMeterCtrl"/>.
        /// </param>
        public PwMeterCtrl(System.ComponentModel.IContainer container)
            : base(container)
        {
            NativeCtrl = TDaqCtrlBase.Create(Scenario.ScePwMeter);
            m_nativeDelegate = new CntrEventDelegate(OnNativeEvent);
        }
        #endregion

        /// <summary>
        /// Gets or sets the current pulse width measurement value. This property along with the base class property <see cref="PwMeterCtrl.SelectedDevice"/>
        /// provides simple method to perform pulse width measurement read operation.
        /// </summary>
        [Obsolete("The property is obsolete, use method 'Read' instead.")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PulseWidth Value
        {
            get
            {
                PulseWidth value;
                Read(out value);
                return value;
            }
        }

        /// <summary>
        /// Gets pulse width measurement channel settings.
        /// </summary>
        [Description("Pulse width measurement channel settings.")]
        public PiChannel[] Channels
        {
            get
            {
                // Returns null before the control is initialized, because no native channel table
                // exists yet.
                if (Initialized == false)
                {
                    return null;
                }
                else
                {
                    if (m_channels == null)
                    {
                        // Sized by ChannelCountMax. Every channel shares the same dataset, which
                        // is used when settings are saved or restored.
                        m_channels = new PiChannel[this.Features.ChannelCountMax];
                        IntPtr ptrChans = TPwMeterCtrl.getChannels(NativeCtrl);
                        for (int i = 0; i < this.Features.ChannelCountMax; ++i)
                        {
                            m_channels[i] = new PiChannel(this, m_chanDataset, TArray.getItem(ptrChans, i));
                        }
                    }
                    return m_channels;
                }
            }
        }

        /// <summary>
        /// Reads the pulse width counting number from counter hardware register and returns the measured pulse width size. The only input
        /// parameter of this method along with the base class property <see cref="PwMeterCtrl.SelectedDevice"/>which represents device information, 
        /// provide a comprehensive method to perform a single step counter data read operation.
        /// </summary>
        /// <param name="data">An output parameter to receive the pulse width measurement data.</param>
        /// <returns>
        /// Returns an <see cref="ErrorCode">status code</see> reflecting the result of the method.
        /// </returns>
        public ErrorCode Read(out PulseWidth data)
        {
            unsafe
            {
                // Pins the out struct so the native call can write straight into it.
                fixed (PulseWidth* ptrData = &data)
                {
                    // Count 1: one measurement is read into data.
                    return TPwMeterCtrl.Read(NativeCtrl, 1, ptrData);
                }
            }
        }

        /// <summary>
        /// Reads the pulse width counting number from counter hardware register and returns the measured pulse width size. The only input
        /// parameter of this method along with the base class property <see cref="PwMeterCtrl.SelectedDevice"/>which represents device information, 
        /// provide a comprehensive method to perform a single step counter data read operation.
        /// </summary>
        /// <param name="count">number of the data to be received in the buffer.</param>
        ///<param name="buffer">An output parameter to receive the pulse width measurement data.</param>
        /// <returns>
        /// Returns an <see cref="ErrorCode">status code</see> reflecting the result of the method.
        /// </returns>
        public ErrorCode Read(int count, PulseWidth[] buffer)
        {
            unsafe
            {
                // buffer must hold at least count elements, because native code writes count
                // entries into the pinned array.
                fixed (PulseWidth* ptrData = buffer)
                {
                    return TPwMeterCtrl.Read(NativeCtrl, count, ptrData);
                }
            }
        }
        #region  Events
        /// <summary>
        /// Occurs when counter overflow.
        /// </summary>
        [Category("Counter Events")]
        public event EventHandler<CntrEventArgs> Overflow
        {
            add
            {
                // The native handler is attached only when the first managed handler is added.
                addEventHandler(EventId.EvtCtrPwmInOverflow, ref m_overflow, value);
            }
            remove
            {
                // The native handler is detached once the last managed handler is removed.
                removeEventHandler(EventId.EvtCtrPwmInOverflow, ref m_overflow, value);
            }
        }
        #endregion

        /// <summary>
        /// Gets counter capability which is used to determine whether counter is available, the control require for the device.
        /// </summary>
        /// <returns>
        /// Returns the counter capablilty that control require.
        /// </returns>
        protected override CounterCapability WantedCapability()
        {
            return CounterCapability.InstantPwmIn;
        }

        /// <summary>
        /// Initializes pulse width control.
        /// </summary>
        /// <returns>
        /// return true if initializes pulse width control successfully.
        /// </returns>
        protected override bool InitializeControl()
        {
            if (!base.InitializeControl())
            {
                return false;
            }
            else
            {
                // The dataset captures the channel settings right after the base initialization
                // succeeds.
                IntPtr ptrChans = TPwMeterCtrl.getChannels(NativeCtrl);
                m_chanDataset = new PiChannelDataSet(ptrChans);
                return true;
            }
        }

        /// <summary>
        /// Deinitializes pulse width control.
        /// </summary>
        protected override void DeinitializeControl()
        {
            // Counting is stopped before the cached channels and dataset are dropped, and before
            // the base class deinitializes.
            TCntrCtrlBase.setEnabled(NativeCtrl, false);
            m_channels = null;

            m_chanDataset = null;
            base.DeinitializeControl();
        }

        internal override void SerializeControl(SerializationInfo info, StreamingContext context)
        {
            base.SerializeControl(info, context);
            // Nothing beyond the base settings is saved when the control is uninitialized or the
            // device is opened read-only.
            if (Initialized == false || SelectedDevice.DeviceMode == AccessMode.ModeRead)
            {
                return;
            }
            info.AddValue("chansNoiseFiltered", m_chanDataset.NoiseFiltered);
            info.AddValue("timeup", m_chanDataset.Timeup);
        }

        internal override void DeserializeControl(SerializationInfo info, StreamingContext context)
        {
            base.DeserializeControl(info, context);

            if (Initialized == false || SelectedDevice.DeviceMode == AccessMode.ModeRead)
            {
                return;
            }
            try
            {
                // Missing entries raise SerializationException, which is ignored so the current
                // values are kept. The dataset is still written to the device afterwards.
                m_chanDataset.NoiseFiltered = (bool[])info.GetValue("chansNoiseFiltered", typeof(bool[]));
                m_chanDataset.Timeup = (Double[])info.GetValue("timeup", typeof(Double[]));
            }
            catch (SerializationException) { }

            IntPtr ptrChans = TPwMeterCtrl.getChannels(NativeCtrl);
            // The restored settings are pushed to the native channels before the control is
            // enabled again.
            m_chanDataset.SaveTo(ptrChans);
            if (Enabled == true)
            {
                // Setting Enabled again to its current value makes the setter run once more after
                // the channel settings have been applied.
                Enabled = true;
            }
        }

        private void addEventHandler(EventId id, ref EventHandler<CntrEventArgs> handlers, EventHandler<CntrEventArgs> x)
        {
            // Records whether the list was empty before the handler is added, so the native hookup
            // happens only once.
            bool first = (handlers == null);
            handlers += x;
            if(first == true)
            {
                TDaqCtrlBase.addEventHandler(NativeCtrl, id, m_nativeDelegate, IntPtr.Zero);
            }
        }

        private void removeEventHandler(EventId id, ref EventHandler<CntrEventArgs> handlers, EventHandler<CntrEventArgs> x)
        {
            // Removing a handler when none are subscribed does nothing.
            if(handlers != null)
            {
                handlers -= x;
                if(handlers == null)
                {
                    TDaqCtrlBase.removeEventHandler(NativeCtrl, id, m_nativeDelegate, IntPtr.Zero);
                }
            }
        }

        private void OnNativeEvent(IntPtr sender, ref TCntrEventArgs args, IntPtr userParam)
        {
            // Copies the field to a local first, so a handler removed on another thread cannot
            // leave a null to be invoked.
            EventHandler<CntrEventArgs> events;
            events = m_overflow;
            if(events != null)
            {
                events(this, new CntrEventArgs(args.Id, args.Channel));
            }
        }
    }
}
