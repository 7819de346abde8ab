/*
 * Wraps a native one-shot counter scenario as a designer component. The constructors create the
 * native control and one callback delegate; InitializeControl builds a channel dataset from the
 * native channel array, and Channels then lazily wraps each native channel item around that shared
 * dataset. Subscribing to OneShot registers the native callback on the first handler and
 * unregisters it when the last is removed. The callback forwards the event id and channel. Saving
 * stores the dataset arrays, and loading writes them back to the native channels; both are skipped
 * when the control is uninitialized or the device is opened in read mode.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;

namespace Automation.LordaVia
{
    /// <summary>
    /// A control to act the one-shot event.
    /// </summary>
    [Designer("Automation.LordaVia.Design.OneShotDesigner, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0")]
    [DefaultProperty("SelectedDevice")]
    [ToolboxItem(true)]
    [DesignTimeVisibleAttribute(true)]
    [ToolboxBitmap(typeof(OneShotCtrl), "Icon.OneShotCtrl.bmp")]
    [DefaultEvent("OneShot")]
    public class OneShotCtrl : CntrCtrlBase
    {
        /// <summary>
        /// Cached wrappers are built on the first Channels read after initialization. They are
        /// cleared on deinitialize so they are rebuilt against the new dataset.
        /// </summary>
        private OsChannel[] m_channels = null;
        private OsChannelDataSet m_chanDataset = null;
        private event EventHandler<CntrEventArgs> m_oneShot = null;
        /// <summary>
        /// This delegate is held in a field so the same instance is passed to both native add and
        /// remove. The reference also keeps it from being garbage collected while it is registered.
        /// </summary>
        private CntrEventDelegate m_nativeDelegate;

        /// <summary>
        /// Initializes a new instance of the <see cref="OneShotCtrl"/> class.
        /// </summary>
        public OneShotCtrl()
            : base()
        {
            NativeCtrl = TDaqCtrlBase.Create(Scenario.SceOneShot);
            m_nativeDelegate = new CntrEventDelegate(OnNativeEvent);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OneShotCtrl"/> class.
        /// </summary>
        /// <param name="container">An <see cref="IContainer"/> that represents the container for the OneShotCtrl.</param>
        public OneShotCtrl(IContainer container)
            : base(container)
        {
            NativeCtrl = TDaqCtrlBase.Create(Scenario.SceOneShot);
            m_nativeDelegate = new CntrEventDelegate(OnNativeEvent);
        }

        /// <summary>
        /// Gets or sets value of delay count
        /// </summary>
        [Obsolete("The property is obsolete, use OsChannel's property 'DelayCount' instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int DelayCount
        {
            get
            {
                // A negative ChannelStart returns 0 instead of indexing the channel array.
                if (ChannelStart < 0)
                {
                    return 0;
                }

                return Channels[ChannelStart].DelayCount;
            }
            set
            {
                if (!Initialized || Channel < 0)
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncNotInited);
                }

                Channels[ChannelStart].DelayCount = value;
            }
        }

        /// <summary>
        /// Oneshot channel settings
        /// </summary>
        [Description("Oneshot channel settings.")]
        public OsChannel[] Channels
        {
            get
            {
                if (!Initialized)
                {
                    return null;
                }

                if (m_channels == null)
                {
                    // The array is sized by Features.ChannelCountMax, not by a length read from
                    // the native array. Every wrapper shares m_chanDataset, which
                    // InitializeControl sets before Initialized can be true.
                    m_channels = new OsChannel[Features.ChannelCountMax];
                    IntPtr declPtr = TOneShotCtrl.getChannels(NativeCtrl);
                    for (int i = 0; i < Features.ChannelCountMax; ++i)
                    {
                        m_channels[i] = new OsChannel(this,
                            m_chanDataset, TArray.getItem(declPtr, i));
                    }
                }

                return m_channels;
            }
        }

        /// <summary>
        /// Occurs for the one-shot event.
        /// </summary>
        [Category("Counter Events")]
        public event EventHandler<CntrEventArgs> OneShot
        {
            // The shared helper registers the native callback only when this handler list goes
            // from empty to one entry.
            add { addEventHandler(EventId.EvtCtrOneShot, ref m_oneShot, value); }
            remove { removeEventHandler(EventId.EvtCtrOneShot, ref m_oneShot, value); }
        }

        /// <summary>
        /// Gets the minimum capability wanted for this control.
        /// </summary>
        protected override CounterCapability WantedCapability()
        {
            return CounterCapability.OneShot;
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

            // The dataset is a snapshot of the native channel settings; both serialization and
            // each OsChannel use it.
            IntPtr declPtr = TOneShotCtrl.getChannels(NativeCtrl);
            m_chanDataset = new OsChannelDataSet(declPtr);

            return true;
        }

        /// <summary>
        /// Deinitialize control
        /// </summary>
        protected override void DeinitializeControl()
        {
            // The counter is disabled before the cached wrappers and dataset are dropped.
            TCntrCtrlBase.setEnabled(NativeCtrl, false);

            m_channels = null;
            m_chanDataset = null;

            base.DeinitializeControl();
        }

        /// <summary>
        /// Serializes control settings
        /// </summary>
        internal override void SerializeControl(
            SerializationInfo info, StreamingContext context)
        {
            base.SerializeControl(info, context);

            // Deserialization uses the same guard, so a read-mode device neither saves nor loads
            // channel settings.
            if (!Initialized || Initialized && SelectedDevice.DeviceMode == AccessMode.ModeRead)
            {
                return;
            }

            info.AddValue("chansNoiseFiltered", m_chanDataset.NoiseFiltered);
            info.AddValue("chansDelayCount", m_chanDataset.DelayCount);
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

            // complatiable with old settings file
            try
            {
                // The legacy key "delayCount" holds one int for the channel at ChannelStart. If
                // the key is absent, GetInt32 throws SerializationException, which is ignored.
                // When the array keys below are present, they overwrite this value.
                m_chanDataset.DelayCount[ChannelStart] = info.GetInt32("delayCount");
            }
            catch (SerializationException)
            {
            }

            try
            {
                // If "chansNoiseFiltered" is missing, the exception also skips the DelayCount
                // read, so both arrays keep their previous values.
                m_chanDataset.NoiseFiltered = (bool[])info.GetValue("chansNoiseFiltered", typeof(bool[]));
                m_chanDataset.DelayCount = (int[])info.GetValue("chansDelayCount", typeof(int[]));
            }
            catch (SerializationException)
            {
            }

            // This runs even when both reads failed, writing whatever the dataset holds to the
            // native channels.
            IntPtr declPtr = TOneShotCtrl.getChannels(NativeCtrl);
            m_chanDataset.SaveTo(declPtr);

            // When Enabled is already true, assigning true again runs its setter once more after
            // the new channel settings are written.
            if (Enabled)
            {
                Enabled = true;
            }
        }

        private void addEventHandler(EventId id, ref EventHandler<CntrEventArgs> handlers, EventHandler<CntrEventArgs> x)
        {
            // Emptiness is checked before adding, so native registration happens once per change
            // from no handlers to one.
            bool isFirst = handlers == null;
            handlers += x;
            if (isFirst)
            {
                TDaqCtrlBase.addEventHandler(NativeCtrl, id, m_nativeDelegate, IntPtr.Zero);
            }
        }

        private void removeEventHandler(EventId id, ref EventHandler<CntrEventArgs> handlers, EventHandler<CntrEventArgs> x)
        {
            if (handlers != null)
            {
                handlers -= x;
                // Removing the last handler makes the field null, which triggers native
                // unregistration. A remove on an already empty list does nothing.
                if (handlers == null)
                {
                    TDaqCtrlBase.removeEventHandler(NativeCtrl, id, m_nativeDelegate, IntPtr.Zero);
                }
            }
        }

        private void OnNativeEvent(IntPtr sender, ref TCntrEventArgs args, IntPtr userParam)
        {
            // The handler list is read once into a local, so a concurrent remove cannot null it
            // between the check and the call.
            EventHandler<CntrEventArgs> handlers = m_oneShot;
            if (handlers != null)
            {
                handlers(this, new CntrEventArgs(args.Id, args.Channel));
            }
        }
    }
}
