/*
 * One-shot counter control bound to a single channel. It writes the channel's delay count to the
 * device, starts a one-shot output, and raises OneShot when the device signals that channel's
 * event. InitializeCounter and StartCounter override the CntrCtrlBase hooks. The native event id
 * is the Neo9852OneShot id plus the channel number; it is registered when the first OneShot
 * handler is added or at initialization, and dropped when the last handler goes or at
 * deinitialization. m_running makes any restart reset the counter first. OneShotFeatures reads the
 * device's allowed delay-count range.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using System.Security.Permissions;

using Automation.LordaVia;

namespace Automation.LordaVia
{
    [Designer("Automation.LordaVia.Design.OneShotDesigner, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0")]
    [DefaultEvent("OneShot")]
    [ToolboxBitmap(typeof(OneShotCtrl), "Icon.OneShotCtrl.bmp")]
    [ToolboxItem(true)]
    [DesignTimeVisible(true)]
    [DefaultProperty("SelectedDevice")]
    public class OneShotCtrl : CntrCtrlBase
    {
        #region members
        protected OneShotFeatures m_features;

        protected bool m_running;       // used to pervent restart a running output counter.

        protected int m_delayCount;
        #endregion

        #region Construction
        public OneShotCtrl()
        {
            m_features = new OneShotFeatures(this);
        }

        public OneShotCtrl(System.ComponentModel.IContainer container)
            : base(container)
        {
            m_features = new OneShotFeatures(this);
        }
        #endregion

        #region Properties
        [Browsable(false)]
        public OneShotFeatures Features
        {
            get { return m_features; }
        }

        #region Functional properties
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("The delay count.")]
        public int DelayCount
        {
            get { return m_delayCount; }
            set
            {
                // Setting requires an initialized control with a channel. A changed value restarts
                // the counter at once, writing the new delay count and, if Enabled, starting a new
                // shot; assigning the same value does nothing.
                if (!Initialized || Channel < 0)
                {
                    throw new Exception(ErrorCode.ErrorFuncNotInited.ToString());
                }
                if (m_delayCount != value)
                {
                    m_delayCount = value;
                    StartCounter(true);
                }
            }
        }

        #endregion
        #endregion

        #region methods
        public override bool Running
        {
            get { return m_running; }
        }

        #endregion

        #region Events
        [Category("Counter Events")]
        public event EventHandler<CntrEventArgs> OneShot
        {
            add
            {
                // Only the first subscriber triggers native registration; later subscribers just
                // join the multicast delegate.
                bool notBinding = (m_oneShot == null);
                m_oneShot += value;
                if (notBinding)
                {
                    if (Channel >= 0)
                    {
                        // The id is offset by the channel; for example, channel 2 uses
                        // Neo9852OneShot + 2. A new delegate instance is created each time, but it
                        // still matches earlier ones on removal because delegates with the same
                        // target and method compare equal.
                        ErrorCode errorCode = RegisterNativeEvent((EventId)((int)EventId.Neo9852OneShot + Channel), new NativeEventHandler(OnNativeEvents));
                        if (errorCode == ErrorCode.Success)
                        {
                            // The counter starts only when registration succeeded. With a negative
                            // channel the handler is kept, but nothing is registered here.
                            StartCounter(true);
                        }
                    }

                }
            }
            remove
            {
                m_oneShot -= value;
                // The native event is unregistered only once the last handler has been removed.
                if ((m_oneShot == null) && (Channel >= 0))
                {
                    UnregisterNativeEvent((EventId)((int)EventId.Neo9852OneShot + Channel), new NativeEventHandler(OnNativeEvents));
                }                
            }
        }

        protected event EventHandler<CntrEventArgs> m_oneShot;
        #endregion

        #region protected methods
        protected override CounterCapability WantedCapability()
        {
            return CounterCapability.OneShot;
        }

        protected override CntrFeatures GetFeatures()
        {
            return m_features;
        }

        internal override void SerializeControl(SerializationInfo info, StreamingContext context)
        {
            base.SerializeControl(info, context);

            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeNone)
            {
                return;
            }

            info.AddValue("delayCount", m_delayCount);
        }

        internal override void DeserializeControl(SerializationInfo info, StreamingContext context)
        {
            base.DeserializeControl(info, context);

            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeNone)
            {
                return;
            }

            // load delay count
            try
            {
                // A missing delayCount entry throws SerializationException, which is ignored, so
                // the current value stays.
                m_delayCount= info.GetInt32("delayCount");
            }
            catch (SerializationException)
            { /*allow to ignore*/ }

            // After restoring, an enabled control restarts so the loaded delay count reaches the
            // device.
            if (Enabled)
            {
                StartCounter(true);
            }
        }

        protected override ErrorCode InitializeCounter(bool init)
        {
            if (Channel < 0 || Channel >= Features.ChannelCountMax)
            {
                return ErrorCode.ErrorParamOutOfRange;
            }

            if (init)
            {
                // Initialization takes the delay count from the device, replacing any earlier
                // value, and registers the native event when handlers are already attached.
                GetPropValueNth(PropertyId.CFG_OsDelayCountOfCounters, Channel, ref m_delayCount);
                
                if (m_oneShot != null)
                {
                    RegisterNativeEvent((EventId)((int)EventId.Neo9852OneShot + Channel), new NativeEventHandler(OnNativeEvents));
                }
            }
            else
            {
                if (m_oneShot != null)
                {
                    UnregisterNativeEvent((EventId)((int)EventId.Neo9852OneShot + Channel), new NativeEventHandler(OnNativeEvents));
                }
            }

            return ErrorCode.Success;
        }

        protected override ErrorCode StartCounter(bool start)
        {
            if (Channel < 0 || Channel >= (int)Features.ChannelCountMax)
            {
                return ErrorCode.ErrorParamOutOfRange;
            }

            // A counter that is still running is reset before its settings are written, so a
            // restart never overlaps a shot in progress.
            if (m_running)
            {
                ((LordaViaCntr)Module).Reset(Channel, 1);
                m_running = false;
            }

            ErrorCode errorCode;
            errorCode = SetPropValueNth(PropertyId.CFG_OsDelayCountOfCounters, Channel, m_delayCount);
            // Unless the write was refused for lack of privilege, the value is read back so
            // m_delayCount holds what the device stored. The write's own error code is not
            // returned; only the start result is.
            if (errorCode != ErrorCode.ErrorPrivilegeNotHeld)
            {
                GetPropValueNth(PropertyId.CFG_OsDelayCountOfCounters, Channel, ref m_delayCount);
            }

            errorCode = ErrorCode.Success;
            // When start is false or the control is disabled, only the delay count is written and
            // Success is returned.
            if (start && Enabled)
            {
                errorCode = ((LordaViaCntr)Module).OneShotStart(Channel, 1);
                m_running = (errorCode == ErrorCode.Success);
            }
            return errorCode;
        }

        private void OnNativeEvents(EventId id)
        {
            // The channel is recovered from the event id; for example, Neo9852OneShot + 3 gives 3.
            // Events for other channels are ignored.
            Int32 index = ((int)id - (int)EventId.Neo9852OneShot);
            if (index != Channel)
            {
                return;
            }
            EventHandler<CntrEventArgs> handler = m_oneShot;
            if (handler != null)
            {
                handler(this, new CntrEventArgs(Channel));
                // The device flag is cleared only after subscribers have run, and only when at
                // least one subscriber exists.
                Module.Event.ClearFlag(id, 0, 0);
            }
        }
        #endregion
    }

    /// <summary>
    /// Get the general feature of device
    /// </summary>
    public sealed class OneShotFeatures : CntrFeatures
    {
        // The constructor
        internal OneShotFeatures(OneShotCtrl owner)
            : base(owner)
        {
        }

        #region Properties
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [Obsolete("The property is obsolete.")]
        public Boolean OneShotEventSupported
        {
            get { return false; }
        }

        #region Functional properties

        /// <summary>
        /// Indicate the range of the delay count
        /// </summary>
        public MathInterval DelayCountRange
        {
            get
            {
                MathInterval mathIntvl;
                // When the read fails, the returned interval has its Type field set to 10.
                if (m_owner.Module.Property.Get(PropertyId.CFG_FeatureOsDelayCountRange, out mathIntvl) != ErrorCode.Success)
                {
                    mathIntvl.Type = 10;
                }
                return mathIntvl;
            }
        }
        #endregion
        #endregion
    }
}
