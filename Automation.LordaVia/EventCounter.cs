/*
 * Wraps a native event-counter control created for each instance and exposes its count and
 * per-channel settings. The native channel list backs two objects: an EcChannelDataSet and the
 * EcChannel wrappers. The dataset is created in InitializeControl, read by SerializeControl, and
 * filled by DeserializeControl, which writes it back with SaveTo. Channels builds the wrappers on
 * demand around the same dataset. DeinitializeControl disables the native control and drops both
 * objects, so they are rebuilt after the next initialization. The over-compare members remain as
 * inert stubs that report no support.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel.Design;
using System.Runtime.Serialization;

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

        /// <summary>
        /// Last count read successfully. Value returns it when a read fails.
        /// </summary>
        protected int m_value = 0;

        /// <summary>
        /// Channel wrappers are created on first access to Channels; the shared dataset holds the
        /// settings that are saved and restored. Both are null outside the initialized state.
        /// </summary>
        private EcChannel[] m_channels = null;
        private EcChannelDataSet m_chanDataset = null;

        #endregion

        #region Constructor
        public EventCounterCtrl()
        {
            // Each instance owns its own native event-counter control.
            NativeCtrl = TDaqCtrlBase.Create(Scenario.SceEventCounter);
        }

        public EventCounterCtrl(IContainer container)
            : base(container)
        {
            NativeCtrl = TDaqCtrlBase.Create(Scenario.SceEventCounter);
        }
        #endregion

        #region Features
        [Browsable(false)]
        public new EventCounterFeatures Features
        {
            get
            {
                // Built once over the same native features object as the base class's Features.
                if (m_features == null)
                {
                    m_features = new EventCounterFeatures(TCntrCtrlBase.getFeatures(NativeCtrl));
                }
                return m_features;
            }
        }
        #endregion

        #region Properties

        [Obsolete("The property is obsolete.")]
        [Description("The over compare value.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int OverCompareValue
        {
            // The getter always returns 0 and the setter keeps no value. The setter only throws
            // when the control is uninitialized or has no channel.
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
            get
            {
                // The native Read fills a one-element array with the count. On failure the cached
                // value is returned, which is 0 before the first success.
                int[] count = new int[1];
                if (TEventCounterCtrl.Read(NativeCtrl, 1, count) == ErrorCode.Success)
                {
                    m_value = count[0];
                }

                return m_value;
            }
        }

        [Description("Event counting channel settings.")]
        public EcChannel[] Channels
        {
            get
            {
                // Returns null while uninitialized instead of building wrappers without a dataset.
                if (!Initialized)
                {
                    return null;
                }
                if (m_channels == null)
                {
                    // Builds one wrapper per channel up to ChannelCountMax, each pairing item i of
                    // the native channel list with the shared dataset. The array is kept until
                    // DeinitializeControl clears it.
                    m_channels = new EcChannel[Features.ChannelCountMax];
                    IntPtr pChannels = TEventCounterCtrl.getChannels(NativeCtrl);
                    for (int i = 0; i < Features.ChannelCountMax; ++i)
                    {
                        m_channels[i] = new EcChannel(this, m_chanDataset, TArray.getItem(pChannels, i));
                    }
                }
                return m_channels;
            }
        }
        #endregion

        #region Designer events

        [Obsolete("The event is obsolete.")]
        [Category("Counter Events")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event EventHandler<CntrEventArgs> OverCompare
        {
            // Handlers are discarded, so subscribing has no effect.
            add { }
            remove { }
        }
        #endregion

        #region Overridden members
        protected override CounterCapability WantedCapability()
        {
            return CounterCapability.InstantEventCount;
        }

        /// <summary>
        /// The dataset is built only after base initialization succeeds. On failure it stays null
        /// and false is returned.
        /// </summary>
        protected override bool InitializeControl()
        {
            if (!base.InitializeControl())
            {
                return false;
            }

            IntPtr pChannels = TEventCounterCtrl.getChannels(NativeCtrl);
            m_chanDataset = new EcChannelDataSet(pChannels);
            return true;
        }

        protected override void DeinitializeControl()
        {
            // Native counting is switched off before the wrappers and dataset are dropped and the
            // base class handles the rest of the teardown.
            TCntrCtrlBase.setEnabled(NativeCtrl, false);
            m_channels = null;
            m_chanDataset = null;
            base.DeinitializeControl();
        }

        /// <summary>
        /// Beyond the base class, this control stores the settings of its channels.
        /// </summary>
        internal override void SerializeControl(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.SerializeControl(info, context);

            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
            {
                return;
            }

            // Each setting is taken from the shared dataset and stored under its own key, covering
            // every channel.
            info.AddValue("chansNoiseFiltered", m_chanDataset.NoiseFiltered);
            info.AddValue("chansClockSource", m_chanDataset.ClockSource);
            info.AddValue("chansClockPolarity", m_chanDataset.ClockPolarity);
            info.AddValue("chansGatePolarity", m_chanDataset.GatePolarity);
            info.AddValue("chansGated", m_chanDataset.Gated);
        }

        internal override void DeserializeControl(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.DeserializeControl(info, context);

            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
            {
                return;
            }

            // Missing keys, as in data saved without channel settings, are ignored and the
            // current settings are kept; the dataset is still written to the device.
            try
            {
                m_chanDataset.NoiseFiltered = (bool[])info.GetValue("chansNoiseFiltered", typeof(bool[]));
                m_chanDataset.ClockSource = (int[])info.GetValue("chansClockSource", typeof(int[]));
                m_chanDataset.ClockPolarity = (int[])info.GetValue("chansClockPolarity", typeof(int[]));
                m_chanDataset.GatePolarity = (int[])info.GetValue("chansGatePolarity", typeof(int[]));
                m_chanDataset.Gated = (bool[])info.GetValue("chansGated", typeof(bool[]));
            }
            catch (SerializationException)
            { }
            m_chanDataset.SaveTo(TEventCounterCtrl.getChannels(NativeCtrl));

            // Restarts counting after loading only if the control is Enabled: assigning true again
            // makes the Enabled setter start the counter with the loaded settings.
            if (Enabled)
            {
                Enabled = true;
            }
        }
        #endregion
    }
    #endregion

    #region Class EventCounterFeatures

    /// <summary>
    /// Adds only an obsolete flag to CntrFeatures. It is built on a native features pointer rather
    /// than on an owning control.
    /// </summary>
    public sealed class EventCounterFeatures : CntrFeatures
    {
        internal EventCounterFeatures(IntPtr nativeFeatures)
            : base(nativeFeatures)
        {
        }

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
