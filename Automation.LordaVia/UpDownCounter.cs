/*
 * Drives a native up-down counter. The constructors create the native control for the SceUdCounter
 * scenario and keep one callback delegate. InitializeControl builds a channel dataset over the
 * native channel array, and Channels lazily wraps each native channel in a UdChannel that shares
 * that dataset. Reads, snap control, value reset and compare-table calls forward to
 * TUdCounterCtrl, and the obsolete overloads use ChannelStart as the channel. The UdCntrEvent
 * accessors register the native callback when the first handler arrives and remove it when the
 * last one leaves; OnNativeEvent turns each callback into UdCntrEventArgs, and serialization
 * round-trips per-channel setting arrays.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Automation.LordaVia;
using System.Runtime.Serialization;

namespace Automation.LordaVia {
    /// <summary>
    /// Summary description for UdCounter.
    /// </summary>
    [DesignTimeVisible(true)]
    [ToolboxItem(true)]
    [DefaultProperty("SelectedDevice")]
    [Designer("Automation.LordaVia.Design.UdCounterDesigner, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0")]
    [DefaultEvent(nameof(UdCntrEvent))]
    [ToolboxBitmap(typeof(UdCounterCtrl), "Icon.UdCounterCtrl.bmp")]
    public class UdCounterCtrl : CntrCtrlBase
    {

        #region private fields
        /// <summary>
        /// Built lazily by Channels and set back to null in DeinitializeControl so the next
        /// initialization builds fresh wrappers.
        /// </summary>
        private UdChannel[] m_channels = null;
        /// <summary>
        /// Created in InitializeControl over the native channel array and shared by every UdChannel
        /// and by the serialization methods.
        /// </summary>
        private UdChannelDataSet m_chanDataset = null;
        /// <summary>
        /// Backing list for the public UdCntrEvent accessors; it is null whenever no handler is
        /// subscribed, and the add and remove helpers rely on that to decide when to talk to the
        /// native side.
        /// </summary>
        private event EventHandler<UdCntrEventArgs> m_udCntrEvent;
        /// <summary>
        /// Holds the one delegate instance passed to both the native add and remove calls. Keeping
        /// it in a field keeps it referenced for as long as the control lives, which a callback
        /// handed to native code needs.
        /// </summary>
        private UdCntrEventDelegate m_nativeDelegate;
        #endregion private fields

        #region Constructors
        public UdCounterCtrl()
            : base()
        {
            NativeCtrl = (TDaqCtrlBase.Create(Scenario.SceUdCounter));
            m_nativeDelegate = OnNativeEvent;
        }
        public UdCounterCtrl(IContainer container)
            : base(container)
        {
            NativeCtrl = TDaqCtrlBase.Create(Scenario.SceUdCounter);
            m_nativeDelegate = OnNativeEvent;
        }
        #endregion Constructors

        #region Properties
        [Obsolete("The property is obsolete. Use method 'Read' instead.")]
        [Description("The current value of the counter.")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Value
        {
            get
            {
                // The ErrorCode from Read is discarded, so a failed read still returns whatever
                // buffer[0] holds.
                Read(out int value);
                return value;
            }
        }

        /// <summary>
        /// Gets or sets how the counter will count.
        /// </summary>
        [Obsolete("The property is obsolete, use UdChannel's property 'CountingType' instead.")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CountingType CountingType
        {
            get
            {
                // With no start channel the getter returns CountingNone and does not touch
                // Channels; InitialValue and ResetTimesByIndex below return 0 in the same case.
                if (ChannelStart < 0)
                    return CountingType.CountingNone;
                return Channels[ChannelStart].CountingType;
            }
            set
            {
                // Setting raises ErrorFuncNotInited through DaqException.xthrow when the control
                // is uninitialized, since Channels is null until then.
                if (!Initialized || Channel < 0)
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncNotInited);
                }
                Channels[ChannelStart].CountingType = value;
            }
        }

        /// <summary>
        /// Gets or sets the initial value of the counter.
        /// </summary>
        [Obsolete("The property is obsolete, use UdChannel's property 'InitialValue' instead.")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int InitialValue
        {
            get
            {
                if (ChannelStart < 0)
                    return 0;
                return Channels[ChannelStart].InitialValue;
            }
            set
            {
                if (!Initialized || Channel < 0)
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncNotInited);
                }
                Channels[ChannelStart].InitialValue = value;
            }
        }

        /// <summary>
        /// Gets or sets the reset times by index of the counter.
        /// </summary>
        [Obsolete("The property is obsolete, use UdChannel's property 'ResetTimesByIndex' instead.")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int ResetTimesByIndex
        {
            get
            {
                if (ChannelStart < 0)
                    return 0;
                return Channels[ChannelStart].ResetTimesByIndex;
            }
            set
            {
                if (!Initialized || Channel < 0)
                {
                    DaqException.xthrow(ErrorCode.ErrorFuncNotInited);
                }
                Channels[ChannelStart].ResetTimesByIndex = value;
            }
        }

        [Description("Up-down counter channel settings.")]
        public UdChannel[] Channels
        {
            get
            {
                if (!Initialized)
                    return null;
                // For example, with ChannelCountMax of 2, this makes two UdChannel objects for
                // native items 0 and 1. Later calls return the same array until
                // DeinitializeControl clears it.
                if (m_channels == null)
                {
                    m_channels = new UdChannel[Features.ChannelCountMax];
                    IntPtr pChannels = TUdCounterCtrl.getChannels(NativeCtrl);
                    for (int i = 0; i < Features.ChannelCountMax; ++i)
                    {
                        m_channels[i] = new UdChannel(this, m_chanDataset,
                            TArray.getItem(pChannels, i));
                    }
                }
                return m_channels;
            }
        }

        /// <summary>
        /// Enable/Disable Continuous Compare Data Control Code.
        /// </summary>
        [Description("Enable/Disable Continuous Compare Data Control Code.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool CcpDatCtrlCodeEnabled
        {
            // Not cached: each get and set goes straight to the native control. Any non-zero
            // native result reads as true.
            get => TUdCounterCtrl.getCcpDatCtrlCodeEnabled(NativeCtrl) != 0;
            set => TUdCounterCtrl.setCcpDatCtrlCodeEnabled(NativeCtrl, value);
        }
        #endregion Properties

        #region Methods
        public ErrorCode Read(out int data)
        {
            // Reads one value through the array overload. data is copied from buffer[0] whatever
            // code comes back, so the code has to be checked first.
            int[] buffer = new int[1];
            ErrorCode errorCode = Read(1, buffer);
            data = buffer[0];
            return errorCode;
        }

        public ErrorCode Read(int count, int[] buffer)
        {
            // count and buffer are passed to the native Read as given, with no length check here.
            return TUdCounterCtrl.Read(NativeCtrl, count, buffer);
        }

        /// <summary>
        /// Enables SnapStart input signal. Enables snap feature.
        /// </summary>
        [Obsolete("This form method is obsolete, use the other one which has an argument 'EventId' instead.")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ErrorCode SnapStart(int srcId)
        {
            // The integer is cast straight to EventId without range checking; SnapStop does the
            // same.
            return SnapStart((EventId)srcId);
        }

        /// <summary>
        /// Enables SnapStart input signal. Enables snap feature.
        /// </summary>
        public ErrorCode SnapStart(EventId srcId)
        {
            return TUdCounterCtrl.SnapStart(NativeCtrl, srcId);
        }

        /// <summary>
        /// Disables SnapStart input signal. Disables snap feature.
        /// </summary>
        [Obsolete("This form method is obsolete, use the other one which has an argument 'EventId' instead.")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ErrorCode SnapStop(int srcId)
        {
            return SnapStop((EventId)srcId);
        }

        /// <summary>
        /// Disables SnapStart input signal. Disables snap feature.
        /// </summary>
        public ErrorCode SnapStop(EventId srcId)
        {
            return TUdCounterCtrl.SnapStop(NativeCtrl, srcId);
        }

        /// <summary>
        /// Appends a compare table to the specified channel.
        /// </summary>
        public ErrorCode CompareAppendTable(int channel, int count, int[] table)
        {
            // Channel, count and table go unchanged to the native call; unlike the obsolete
            // overloads, no ChannelStart is used.
            return TUdCounterCtrl.CompareAppendTable(NativeCtrl, channel, count, table);
        }

        /// <summary>
        /// Sets the compare table of the associated channel.
        /// </summary>
        [Obsolete("This form method is obsolete, use the other one which has an argument 'channel' instead.")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ErrorCode CompareSetTable(int count, int[] table)
        {
            // Uses ChannelStart as the channel, so it targets whichever channel the control
            // currently starts at.
            return TUdCounterCtrl.CompareSetTable(NativeCtrl, ChannelStart, count, table);
        }

        /// <summary>
        /// Sets the compare table of the specified channel.
        /// </summary>
        public ErrorCode CompareSetTable(int channel, int count, int[] table)
        {
            return TUdCounterCtrl.CompareSetTable(NativeCtrl, channel, count, table);
        }

        /// <summary>
        /// Sets an interval compare table for the associated channel.
        /// </summary>
        [Obsolete("This form method is obsolete, use the other one which has an argument 'channel' instead.")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ErrorCode CompareSetInterval(int start, int increment, int count)
        {
            // Same as the channel overload below, with ChannelStart as the channel.
            return TUdCounterCtrl.CompareSetInterval(NativeCtrl, ChannelStart, start, increment, count);
        }

        /// <summary>
        /// Appends an interval compare table to the specified channel.
        /// </summary>
        public ErrorCode CompareAppendInterval(int channel, int start, int increment, int count)
        {
            return TUdCounterCtrl.CompareAppendInterval(NativeCtrl, channel, start, increment, count);
        }

        /// <summary>
        /// Sets an interval compare table for the specified channel.
        /// </summary>
        public ErrorCode CompareSetInterval(int channel, int start, int increment, int count)
        {
            return TUdCounterCtrl.CompareSetInterval(NativeCtrl, channel, start, increment, count);
        }

        /// <summary>
        /// Clears the compare table of the associated channel.
        /// </summary>
        [Obsolete("This form method is obsolete, use the other one which has an argument 'channel' instead.")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ErrorCode CompareClear()
        {
            // Uses ChannelStart as the channel.
            return TUdCounterCtrl.CompareClear(NativeCtrl, ChannelStart);
        }

        /// <summary>
        /// Clears the compare table of the specified channel.
        /// </summary>
        public ErrorCode CompareClear(int channel)
        {
            return TUdCounterCtrl.CompareClear(NativeCtrl, channel);
        }

        /// <summary>
        /// Resets the value of the counter.
        /// </summary>
        public ErrorCode ValueReset()
        {
            return TUdCounterCtrl.ValueReset(NativeCtrl);
        }

        #endregion Methods

        #region Events

        /// <summary>
        /// Adds or removes event-handlers for the UdCntrEvent of the device.
        /// This Event comes when count value of Up-down counter meets the Compare-match. 
        /// </summary>
        [Category("Counter Events")]
        public event EventHandler<UdCntrEventArgs> UdCntrEvent
        {
            // Both accessors pass EvtUdCounter and the backing list by reference, so the helpers
            // can change the list and decide on native registration in one place.
            add { addEventHandler(EventId.EvtUdCounter, ref m_udCntrEvent, value); }
            remove { removeEventHandler(EventId.EvtUdCounter, ref m_udCntrEvent, value); }
        }

        #endregion Events

        #region Protected Methods
        protected override CounterCapability WantedCapability()
        {
            return CounterCapability.UpDownCount;
        }

        protected override bool InitializeControl()
        {
            // The channel dataset is created only after base initialization succeeds; on failure
            // the method returns false without touching m_chanDataset.
            if (!base.InitializeControl())
                return false;

            IntPtr pChans = TUdCounterCtrl.getChannels(NativeCtrl);
            m_chanDataset = new UdChannelDataSet(pChans);
            return true;
        }

        protected override void DeinitializeControl()
        {
            // The native counter is disabled before the channel caches are dropped and the base
            // teardown runs.
            TCntrCtrlBase.setEnabled(NativeCtrl, false);
            m_channels = null;
            m_chanDataset = null;
            base.DeinitializeControl();
        }

        internal override void SerializeControl(SerializationInfo info, StreamingContext context)
        {
            base.SerializeControl(info, context);
            // Nothing per-channel is written when the control is uninitialized or its device is
            // opened read-only. DeserializeControl skips under the same condition, so the key sets stay
            // paired.
            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
                return;

            // Each key stores a whole array indexed by channel. DeserializeControl reads the same
            // nine names, including the spelling chansGatesPolarity.
            info.AddValue("chansNoiseFiltered", m_chanDataset.NoiseFiltered);
            info.AddValue("chansCountingType", m_chanDataset.CountingType);
            info.AddValue("chansInitialValue", m_chanDataset.InitialValue);
            info.AddValue("chansResetTimesByIndex", m_chanDataset.ResetTimesByIndex);
            info.AddValue("chansPulseWidth", m_chanDataset.PulseWidth);
            info.AddValue("chansGatesPolarity", m_chanDataset.GatePolarity);
            info.AddValue("chansGated", m_chanDataset.Gated);
            info.AddValue("chansOutSignal", m_chanDataset.OutSignal);
            info.AddValue("chansOutCount", m_chanDataset.OutCount);
        }

        internal override void DeserializeControl(SerializationInfo info, StreamingContext context)
        {
            base.DeserializeControl(info, context);
            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
                return;

            try
            {
                // SerializeControl does not write these single-channel keys. A missing key throws
                // SerializationException, which is swallowed, and any assignments made before it
                // in this block stay in place.
                m_chanDataset.CountingType[ChannelStart] = info.GetInt32("countType");
                m_chanDataset.InitialValue[ChannelStart] = info.GetInt32("initValue");
                m_chanDataset.ResetTimesByIndex[ChannelStart] = info.GetInt32("idxRstTimes");
            }
            catch (SerializationException)
            { }

            try
            {
                // Each array replaces the dataset's array, overriding values set from the
                // single-channel keys above. If a key is missing, the arrays before it are already
                // assigned and the ones after it keep their current values.
                m_chanDataset.NoiseFiltered = (bool[])info.GetValue("chansNoiseFiltered", typeof(bool[]));
                m_chanDataset.CountingType = (int[])info.GetValue("chansCountingType", typeof(int[]));
                m_chanDataset.InitialValue = (int[])info.GetValue("chansInitialValue", typeof(int[]));
                m_chanDataset.ResetTimesByIndex = (int[])info.GetValue("chansResetTimesByIndex", typeof(int[]));
                m_chanDataset.PulseWidth = (PulseWidth[])info.GetValue("chansPulseWidth", typeof(PulseWidth[]));
                m_chanDataset.GatePolarity = (int[])info.GetValue("chansGatesPolarity", typeof(int[]));
                m_chanDataset.Gated = (bool[])info.GetValue("chansGated", typeof(bool[]));
                m_chanDataset.OutSignal = (int[])info.GetValue("chansOutSignal", typeof(int[]));
                m_chanDataset.OutCount = (int[])info.GetValue("chansOutCount", typeof(int[]));
            }
            catch (SerializationException)
            { }

            IntPtr pChans = TUdCounterCtrl.getChannels(NativeCtrl);
            // The loaded settings are written to the native channels. Enabled is then assigned
            // back to itself when it is true, so its setter runs again with the new settings in
            // place.
            m_chanDataset.SaveTo(pChans);
            if (Enabled)
                Enabled = true;
        }
        #endregion Protected Methods

        #region Private Methods

        private void addEventHandler(EventId id, ref EventHandler<UdCntrEventArgs> handlers, EventHandler<UdCntrEventArgs> value)
        {
            // The native callback is registered only when the list goes from empty to non-empty.
            // The first subscriber triggers the native add; a second subscriber is only appended.
            bool register = handlers == null;
            handlers += value;

            if (register)
            {
                TDaqCtrlBase.addEventHandler(NativeCtrl, id,
                    m_nativeDelegate, IntPtr.Zero);
            }
        }

        private void removeEventHandler(EventId id, ref EventHandler<UdCntrEventArgs> handlers, EventHandler<UdCntrEventArgs> value)
        {
            // Removing from an empty list does nothing.
            if (handlers != null)
            {
                handlers -= value;
                // The native callback is removed only when the last handler leaves. Removing a
                // handler that was never added leaves the list non-null, so the registration
                // stays.
                if (handlers == null)
                {
                    TDaqCtrlBase.removeEventHandler(NativeCtrl, id,
                        m_nativeDelegate, IntPtr.Zero);
                }
            }
        }

        private void OnNativeEvent(IntPtr sender, ref TUdCntrEventArgs args, IntPtr userParam)
        {
            // The null-conditional invoke covers a callback that arrives after the last handler
            // was removed. The native id, length and data are passed into a new UdCntrEventArgs
            // for each callback.
            m_udCntrEvent?.Invoke(this,
                new UdCntrEventArgs(args.Id, args.Length, args.Data));
        }
        #endregion Private Methods
    }

    /// <summary>
    /// UdCounter Event Argments.
    /// </summary>
    public class UdCntrEventArgs : EventArgs
    {
        public EventId Id;
        public int Length;
        /// <summary>
        /// MatchedCount reads Data[0] and MatchedValue reads Data[1], so Data needs at least two
        /// elements for both. Neither accessor checks Length.
        /// </summary>
        public int[] Data;

        /// <summary>
        /// The number of count value of Up-down counter that meets the Compare-match.
        /// </summary>
        public int MatchedCount => Data[0];

        /// <summary>
        /// The count value of Up-down counter what meets the Compare-match.
        /// </summary>
        public int MatchedValue => Data[1];

        /// <summary>
        /// The values are stored as given; the data array is kept by reference and lengh is not
        /// compared with its length.
        /// </summary>
        public UdCntrEventArgs(EventId id, int lengh, int[] data)
        {
            this.Id = id;
            this.Length = lengh;
            this.Data = data;
        }
    }
}
