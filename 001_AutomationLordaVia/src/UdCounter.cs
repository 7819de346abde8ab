/*
 * Drives one up/down counter channel of a device and raises UdCntrEvent for its native events. The
 * control keeps the counting type, initial value and reset-times index in fields. Changing any of
 * them, loading saved settings while Enabled, or subscribing the first handler calls StartCounter.
 * StartCounter stops a running channel, writes the three fields to the device, reads back what the
 * device kept, and starts counting again when Enabled. Native events are tracked in
 * m_activeEvents: the channel's default events are registered while handlers exist, and snapshot
 * sources are added by SnapStart and dropped by SnapStop. UdCounterFeatures supplies the device
 * lists that the setters and SnapStart check against.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Automation.LordaVia
{
    #region Events

    /// <summary>
    /// Payload for UdCntrEvent: the id of the source event, a length and an int buffer.
    /// </summary>
    public class UdCntrEventArgs : EventArgs
    {
        #region Constructor

        public UdCntrEventArgs(int srcId, int lengh, int[] data)
        {
            this.SrcId = srcId;
            this.Length = lengh;
            this.Data = data;
        }

        #endregion

        /// <summary>
        /// Instance with SrcId -1, zero length and no data. The new modifier hides EventArgs.Empty,
        /// which is typed as plain EventArgs.
        /// </summary>
        static public readonly new UdCntrEventArgs Empty = new UdCntrEventArgs(-1, 0, null);
        #region Attributes

        public int SrcId;
        public int Length;
        public int[] Data;

        #endregion
    }

    #endregion

    #region Class UdCounterCtrl

    [ToolboxBitmap(typeof(UdCounterCtrl), "Icon.UdCounterCtrl.bmp")]
    [DefaultProperty("SelectedDevice")]
    [ToolboxItem(true)]
    [System.ComponentModel.Designer("Automation.LordaVia.Design.UdCounterDesigner, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0")]
    [DesignTimeVisible(true)]
    [DefaultEvent("UdCntrEvent")]
    public partial class UdCounterCtrl : CntrCtrlBase
    {
        #region Attributes

        #region Protected Fields

        protected UdCounterFeatures m_features;
        protected event EventHandler<UdCntrEventArgs> m_udCntrEvent;

        /// <summary>
        /// Set only by StartCounter: true after a successful start, false after the channel is
        /// reset.
        /// </summary>
        protected bool m_running;
        /// <summary>
        /// Last value read successfully. Value returns it when a read fails.
        /// </summary>
        protected int m_value;

        /// <summary>
        /// Cached settings stored as the device's integers. StartCounter writes them and then
        /// refreshes them from the device.
        /// </summary>
        protected int m_cntType;
        protected int m_initValue;
        protected int m_idxRstTimes;

        /// <summary>
        /// Maps each registered native event to a pointer. IntPtr.Zero means the event is
        /// registered with no snapshot running; otherwise the pointer holds the address of this
        /// channel's slot in the snapshot buffer.
        /// </summary>
        protected Dictionary<EventId, IntPtr> m_activeEvents = new Dictionary<EventId, IntPtr>();
        protected UdCntrEventArgs m_eventArgs = new UdCntrEventArgs(-1, 0, new int[8]);

        #endregion

        #endregion

        #region Constructor

        public UdCounterCtrl()
        {
            m_features = new UdCounterFeatures(this);
        }

        public UdCounterCtrl(IContainer container)
            : base(container)
        {
            m_features = new UdCounterFeatures(this);
        }

        #endregion

        #region Features for counter

        [Browsable(false)]
        public UdCounterFeatures Features
        {
            get { return m_features; }
        }

        #endregion

        #region Properties

        [ReadOnly(true)]
        [Description("The current value of the counter.")]
        [Browsable(false)]
        public int Value
        {
            // Reads the count through the module cast to LordaViaCntr. A failed read leaves
            // m_value unchanged, so the previous good value is returned, which is 0 before any
            // read succeeds.
            get
            {
                int count;
                LordaViaCntr module = (LordaViaCntr)Module;
                if (module.UpDownCountRead(Channel, out count) == ErrorCode.Success)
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

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SignalCountingType CountingType
        {
            get { return (SignalCountingType)m_cntType; }
            set
            {
                // Settings can only be changed on an initialized control bound to a channel.
                // Otherwise an Exception carrying the error code's name is thrown.
                if (!Initialized || Channel < 0)
                {
                    throw new Exception(ErrorCode.ErrorFuncNotInited.ToString());
                }
                // The value must appear in the device's list of supported counting types.
                if (Array.IndexOf<SignalCountingType>(m_features.CountingTypes, value) == -1)
                {
                    throw new Exception(ErrorCode.ErrorPropValueNotSpted.ToString());
                }

                // Assigning the current value does nothing. A real change restarts the counter so
                // the device receives the new setting.
                if (m_cntType != (int)value)
                {
                    m_cntType = (int)value;
                    StartCounter(true);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int InitialValue
        {
            get { return m_initValue; }
            set
            {
                if (!Initialized || Channel < 0)
                {
                    throw new Exception(ErrorCode.ErrorFuncNotInited.ToString());
                }
                int[] initValues = m_features.InitialValues;
                // A first entry of -1 in the supported list means any initial value is accepted;
                // otherwise the value must be one of the listed entries. For example, with the
                // list {-1} the value 500 passes, and with {0, 100} it is rejected.
                if (initValues[0] != -1 && Array.IndexOf<int>(initValues, value) == -1)
                {
                    throw new Exception(ErrorCode.ErrorPropValueNotSpted.ToString());
                }

                if (m_initValue != value)
                {
                    m_initValue = value;
                    StartCounter(true);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int ResetTimesByIndex
        {
            get { return m_idxRstTimes; }
            set
            {
                if (!Initialized || Channel < 0)
                {
                    throw new Exception(ErrorCode.ErrorFuncNotInited.ToString());
                }

                // No supported-value check is made for this index. Any change restarts the
                // counter.
                if (m_idxRstTimes != value)
                {
                    m_idxRstTimes = value;
                    StartCounter(true);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Starts a snapshot for this channel on the given source, which must be listed in
        /// SnapEventSources. The first time a source is seen, its native event is registered and
        /// its flag cleared. The snap is then started only if no pointer is recorded for the source
        /// yet, so a repeated call returns Success without starting it again.
        /// </summary>
        public ErrorCode SnapStart(int srcId)
        {
            if (!Initialized || Channel < 0)
            {
                return ErrorCode.ErrorFuncNotInited;
            }

            if (!IsValidSnapSrc(srcId))
            {
                return ErrorCode.ErrorParamNotSpted;
            }

            EventId evtId = (EventId)srcId;
            if (!m_activeEvents.ContainsKey(evtId))
            {
                ErrorCode errorCode = RegisterNativeEvent(evtId, OnNativeEvents);
                if (errorCode != ErrorCode.Success)
                {
                    return errorCode;
                }

                // Recorded first with IntPtr.Zero, so the event stays tracked even if starting the
                // snap below fails. SnapStop or removal of the last handler can then unregister
                // it.
                m_activeEvents.Add(evtId, IntPtr.Zero);

                Module.Event.ClearFlag(evtId, 0, 0);
            }

            if (m_activeEvents[evtId] == IntPtr.Zero)
            {
                LordaViaCntr module = (LordaViaCntr)Module;
                IntPtr check;
                IntPtr value;
                ErrorCode errorCode = module.CounterSnapStart(evtId, Channel, 1, out check, out value);
                if (errorCode != ErrorCode.Success)
                {
                    return errorCode;
                }
                // Stores the pointer offset to this channel's 4-byte slot. For example, with
                // Channel 2 the stored address is check plus 8.
                m_activeEvents[evtId] = new IntPtr(check.ToInt64() + (Channel * 4));
            }

            return ErrorCode.Success;
        }

        /// <summary>
        /// Stops the snapshot and clears its pointer. The channel's own counter event (CntrEventCh0
        /// + Channel) stays registered for the default events; any other source is unregistered and
        /// removed. A valid source that is not tracked returns Success without a native call.
        /// </summary>
        public ErrorCode SnapStop(int srcId)
        {
            if (!Initialized || Channel < 0)
            {
                return ErrorCode.ErrorFuncNotInited;
            }

            if (!IsValidSnapSrc(srcId))
            {
                return ErrorCode.ErrorParamNotSpted;
            }

            EventId evtId = (EventId)srcId;
            if (m_activeEvents.ContainsKey(evtId))
            {
                LordaViaCntr module = (LordaViaCntr)Module;
                module.CounterSnapStop(evtId);
                m_activeEvents[evtId] = IntPtr.Zero;

                if (srcId != (int)EventId.CntrEventCh0 + Channel)
                {
                    UnregisterNativeEvent(evtId, OnNativeEvents);
                    m_activeEvents.Remove(evtId);
                }
            }

            return ErrorCode.Success;
        }

        /// <summary>
        /// Passes the table to the module for this channel. Count and table are not checked here.
        /// </summary>
        public ErrorCode CompareSetTable(int count, int[] table)
        {
            if (!Initialized || Channel < 0)
            {
                return ErrorCode.ErrorFuncNotInited;
            }

            return ((LordaViaCntr)Module).CounterCompareSetTable(Channel, count, table);
        }

        public ErrorCode CompareSetInterval(int start, int increment, int count)
        {
            if (!Initialized || Channel < 0)
            {
                return ErrorCode.ErrorFuncNotInited;
            }

            return ((LordaViaCntr)Module).CounterCompareSetInterval(Channel, start, increment, count);
        }

        public ErrorCode CompareClear()
        {
            if (!Initialized || Channel < 0)
            {
                return ErrorCode.ErrorFuncNotInited;
            }

            return ((LordaViaCntr)Module).CounterCompareClear(Channel);
        }

        /// <summary>
        /// Delegates to the module after the usual initialization check and returns the module's
        /// error code.
        /// </summary>
        public ErrorCode ValueReset()
        {
            if (!Initialized || Channel < 0)
            {
                return ErrorCode.ErrorFuncNotInited;
            }

            return ((LordaViaCntr)Module).UpDownCountValueReset(Channel, 1);
        }

        #endregion

        #region Designer events

        [Category("Counter Events")]
        public event EventHandler<UdCntrEventArgs> UdCntrEvent
        {
            add
            {
                // Native events are only set up while someone listens. The first handler added
                // registers the default events and restarts the counter, provided a channel is
                // selected.
                bool firstAdd = m_udCntrEvent == null;

                m_udCntrEvent += value;
                if (firstAdd && Channel >= 0)
                {
                    RegisterDefaultEvents();
                    StartCounter(true);
                }
            }
            remove
            {
                m_udCntrEvent -= value;

                // When the last handler is removed, every tracked event is unregistered, snapshot
                // sources included, and the map is emptied.
                if (Channel >= 0 && m_udCntrEvent == null)
                {
                    foreach (EventId evtId in m_activeEvents.Keys)
                    {
                        UnregisterNativeEvent(evtId, OnNativeEvents);
                    }
                    m_activeEvents.Clear();
                }
            }
        }

        #endregion

        #region Overridden members

        protected override CounterCapability WantedCapability()
        {
            return CounterCapability.UpDownCount;
        }

        protected override CntrFeatures GetFeatures()
        {
            return m_features;
        }

        /// <summary>
        /// Saves the three counter settings after the base state. Nothing is added when the control
        /// is uninitialized or the device is opened in read mode.
        /// </summary>
        internal override void SerializeControl(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.SerializeControl(info, context);

            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
            {
                return;
            }

            info.AddValue("countType", m_cntType);
            info.AddValue("initValue", m_initValue);
            info.AddValue("idxRstTimes", m_idxRstTimes);
        }

        internal override void DeserializeControl(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.DeserializeControl(info, context);

            if (!Initialized || SelectedDevice.DeviceMode == AccessMode.ModeRead)
            {
                return;
            }

            // A missing key raises SerializationException, which is ignored. Fields read before
            // the missing key keep their loaded values.
            try
            {
                m_cntType = info.GetInt32("countType");
                m_initValue = info.GetInt32("initValue");
                m_idxRstTimes = info.GetInt32("idxRstTimes");
            }
            catch (System.Runtime.Serialization.SerializationException)
            {
                // swalow this exception
            }

            // The loaded settings are written to the device and counting restarts only when
            // Enabled; otherwise the settings stay in the fields.
            if (Enabled)
            {
                StartCounter(true);
            }
        }

        /// <summary>
        /// With init true, loads the channel's current device settings into the fields and
        /// registers the default events if handlers are attached. With false, unregisters every
        /// tracked event. The channel must lie in [0, ChannelCountMax), so with ChannelCountMax 8,
        /// channel 8 yields ErrorParamOutOfRange.
        /// </summary>
        protected override ErrorCode InitializeCounter(bool init)
        {
            if (Channel < 0 || Channel >= Features.ChannelCountMax)
            {
                return ErrorCode.ErrorParamOutOfRange;
            }

            if (init)
            {
                base.GetPropValueNth(PropertyId.CFG_UdCountingTypeOfCounters, Channel, ref m_cntType);
                base.GetPropValueNth(PropertyId.CFG_UdInitialValueOfCounters, Channel, ref m_initValue);
                base.GetPropValueNth(PropertyId.CFG_UdCountValueResetTimesByIndexs, Channel, ref m_idxRstTimes);

                if (m_udCntrEvent != null)
                {
                    RegisterDefaultEvents();
                }
            }
            else
            {
                // unregister all native events
                foreach (EventId evtId in m_activeEvents.Keys)
                {
                    UnregisterNativeEvent(evtId, OnNativeEvents);
                }
                m_activeEvents.Clear();
            }

            return ErrorCode.Success;
        }

        protected override ErrorCode StartCounter(bool start)
        {
            if (Channel < 0 || Channel >= Features.ChannelCountMax)
            {
                return ErrorCode.ErrorParamOutOfRange;
            }

            // A running channel is reset first, so the new settings are applied to a stopped
            // counter.
            if (m_running)
            {
                ((LordaViaCntr)Module).Reset(Channel, 1);
                m_running = false;
            }

            // Only the counting-type write's result is kept, and it decides whether the values are
            // read back below.
            ErrorCode errorCode = SetPropValueNth(PropertyId.CFG_UdCountingTypeOfCounters, Channel, m_cntType);
            SetPropValueNth(PropertyId.CFG_UdInitialValueOfCounters, Channel, m_initValue);
            SetPropValueNth(PropertyId.CFG_UdCountValueResetTimesByIndexs, Channel, m_idxRstTimes);

            // Unless the write was refused for lack of privilege, the fields are refreshed from
            // the device so they hold the values it kept.
            if (errorCode != ErrorCode.ErrorPrivilegeNotHeld)
            {
                base.GetPropValueNth(PropertyId.CFG_UdCountingTypeOfCounters, Channel, ref m_cntType);
                base.GetPropValueNth(PropertyId.CFG_UdInitialValueOfCounters, Channel, ref m_initValue);
                base.GetPropValueNth(PropertyId.CFG_UdCountValueResetTimesByIndexs, Channel, ref m_idxRstTimes);
            }

            // The write results are discarded here. When no start is requested or the control is
            // disabled, Success is returned.
            errorCode = ErrorCode.Success;
            if (start && Enabled)
            {
                LordaViaCntr module = (LordaViaCntr)Module;

                errorCode = module.UpDownCountStart(Channel, 1, true);
                m_running = (errorCode == ErrorCode.Success);
            }

            return errorCode;
        }

        #endregion

        #region Register events

        /// <summary>
        /// Registers the channel's counter, terminal-count and over-compare events; each id is the
        /// channel 0 id plus Channel, for example CntrEventCh0 + 3 for channel 3. Only the counter
        /// event is checked against the map first. Each successful registration is recorded with
        /// IntPtr.Zero.
        /// </summary>
        private void RegisterDefaultEvents()
        {
            ErrorCode result;

            EventId evtId = (EventId)((int)EventId.CntrEventCh0 + Channel);
            if (!m_activeEvents.ContainsKey(evtId))
            {
                result = RegisterNativeEvent(evtId, OnNativeEvents);
                if (result == ErrorCode.Success)
                {
                    m_activeEvents.Add(evtId, IntPtr.Zero);
                }
            }

            evtId = (EventId)((int)EventId.CntrTerminalCountEvent0 + Channel);
            result = RegisterNativeEvent(evtId, OnNativeEvents);
            if (result == ErrorCode.Success)
            {
                m_activeEvents.Add(evtId, IntPtr.Zero);
            }

            evtId = (EventId)((int)EventId.CntrOverCompareValueEvent0 + Channel);
            result = RegisterNativeEvent(evtId, OnNativeEvents);
            if (result == ErrorCode.Success)
            {
                m_activeEvents.Add(evtId, IntPtr.Zero);
            }
        }

        #endregion

        #region Private helpers
        /// <summary>
        /// Also false when the device reports no snapshot sources.
        /// </summary>
        private bool IsValidSnapSrc(int srcId)
        {
            return (Array.IndexOf<int>(m_features.SnapEventSources, srcId) != -1);
        }

        #endregion
    }
    #endregion

    #region Class UdCounterFeatures

    /// <summary>
    /// Up/down counter capabilities read from the owner's module property store. Each array is null
    /// when the device reports an empty list.
    /// </summary>
    public sealed class UdCounterFeatures : CntrFeatures
    {
        internal UdCounterFeatures(UdCounterCtrl owner)
            : base(owner)
        {
        }

        public SignalCountingType[] CountingTypes
        {
            get
            {
                // Byte length divided by 4 gives the number of int entries.
                int count = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureUdCountingTypes) / 4;
                if (count != 0)
                {
                    int[] flags = new int[count];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureUdCountingTypes, count, flags);
                    Converter<int, SignalCountingType> arrayConverter = (int x) => (SignalCountingType)x;
                    return Array.ConvertAll<int, SignalCountingType>(flags, arrayConverter);
                }
                return null;
            }
        }

        /// <summary>
        /// Supported initial values. The InitialValue setter treats a first entry of -1 as
        /// accepting any value.
        /// </summary>
        public int[] InitialValues
        {
            get
            {
                int count = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureUdInitialValues) / 4;
                if (count != 0)
                {
                    int[] scales = new int[count];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureUdInitialValues, count, scales);
                    return scales;
                }
                return null;
            }
        }

        public int[] SnapEventSources
        {
            get
            {
                int count = m_owner.Module.Property.GetLength(PropertyId.CFG_FeatureSnapEventSources) / 4;
                if (count != 0)
                {
                    int[] flags = new int[count];
                    m_owner.Module.Property.Get(PropertyId.CFG_FeatureSnapEventSources, count, flags);
                    return flags;
                }
                return null;
            }
        }
    }

    #endregion
}
