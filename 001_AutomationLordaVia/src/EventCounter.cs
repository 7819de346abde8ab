using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel.Design;

namespace Automation.LordaVia
{
    //
    // class EventCounterCtrl
    //
    #region Class EventCounterCtrl

    [ToolboxBitmap(typeof(EventCounterCtrl), "Icon.EventCounterCtrl.bmp")]
    [DefaultProperty("SelectedDevice")]
    [ToolboxItem(true)]
    [System.ComponentModel.Designer("Automation.LordaVia.Design.EventCounterDesigner, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0")]
    [DesignTimeVisible(true)]
    public class EventCounterCtrl : CntrCtrlBase
    {
        #region Attributes
        protected EventCounterFeatures m_features;

        protected bool m_running = false;
        protected int m_value = 0;

        #endregion

        #region Constructor
        public EventCounterCtrl()
        {
            m_features = new EventCounterFeatures(this);
        }

        public EventCounterCtrl(IContainer container)
            : base(container)
        {
            m_features = new EventCounterFeatures(this);
        }
        #endregion

        #region Features
        [Browsable(false)]
        public EventCounterFeatures Features
        {
            get { return m_features; }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Kept for compatibility only: always reads 0 and the setter stores nothing, though it
        /// still throws when the control is not initialized.
        /// </summary>
        [Obsolete("The property is obsolete.")]
        [Description("The over compare value.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int OverCompareValue
        {
            get { return 0; }
            set
            {
                if (!Initialized || Channel < 0)
                {
                    throw new Exception(ErrorCode.ErrorFuncNotInited.ToString());
                }
            }
        }

        [ReadOnly(true)]
        [Description("The current value of the counter.")]
        [Browsable(false)]
        public int Value
        {
            // Returns the last successful read if the hardware read fails.
            get
            {
                int count;
                LordaViaCntr module = (LordaViaCntr)Module;
                if (module.EventCountRead(Channel, out count) == ErrorCode.Success)
                {
                    m_value = count;
                }

                return m_value;
            }
        }

        public override bool Running
        {
            get { return this.m_running; }
        }
        #endregion

        #region Designer events

        /// <summary>
        /// Kept for compatibility only; subscribing and unsubscribing do nothing, so the event is
        /// never raised.
        /// </summary>
        [Obsolete("The event is obsolete.")]
        [Category("Counter Events")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event EventHandler<CntrEventArgs> OverCompare
        {
            add { }
            remove { }
        }
        #endregion

        #region Overridden members
        protected override CounterCapability WantedCapability()
        {
            return CounterCapability.InstantEventCount;
        }

        protected override CntrFeatures GetFeatures()
        {
            return m_features;
        }

        /// <summary>
        /// This control stores no settings of its own beyond the base class.
        /// </summary>
        internal override void SerializeControl(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.SerializeControl(info, context);

            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
            {
                return;
            }
        }

        internal override void DeserializeControl(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.DeserializeControl(info, context);

            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
            {
                return;
            }

            // Restarts counting after loading only if the control is Enabled.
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
            return ErrorCode.Success;
        }

        /// <summary>
        /// A running count is reset first, so a restart always begins counting again from the
        /// start.
        /// </summary>
        protected override ErrorCode StartCounter(bool start)
        {
            if (Channel < 0 || Channel >= Features.ChannelCountMax)
            {
                return ErrorCode.ErrorParamOutOfRange;
            }

            if (m_running)
            {
                ((LordaViaCntr)Module).Reset(Channel, 1);
                m_running = false;
            }

            ErrorCode errorCode = ErrorCode.Success;
            if (start && Enabled)
            {
                LordaViaCntr module = (LordaViaCntr)Module;

                errorCode = module.EventCountStart(Channel, 1);
                m_running = (errorCode == ErrorCode.Success);
            }

            return errorCode;
        }
        #endregion
    }
    #endregion

    #region Class EventCounterFeatures

    public sealed class EventCounterFeatures : CntrFeatures
    {
        internal EventCounterFeatures(EventCounterCtrl owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Always false; the over-compare event is no longer supported on this control.
        /// </summary>
        [Obsolete("The property is obsolete.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool OverCompareEventSupported
        {
            get
            {
                return false;
            }
        }
    }

    #endregion
}
