/*
 * Analog-input control that keeps a local copy of per-channel settings (signal connection type,
 * value range, burnout return type and burnout return value) and keeps it in step with the
 * module's properties. InitializeControl reads each setting into an array sized to
 * ChannelCountMax, and DeinitializeControl drops them all. The explicit interface methods, which
 * the AnalogInputChannel wrappers call with their index, read and edit those arrays. Edits are
 * then pushed through UpdateHardware, which sends the whole array. Serialization saves the arrays
 * and writes the restored ones straight back to the module.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Automation.LordaVia {
    #region AiCtrlBase
    [ToolboxItem(false), DesignTimeVisible(false)]
    public class AiCtrlBase :
        DeviceCtrlBase,
        IAnalogInputChannel,
        IAnalogChannel {
        /// <summary>
        /// Both constructors bind a feature set to this control, so Features is never null.
        /// </summary>
        public AiCtrlBase() {
            m_features = new AiFeatures(this);
        }

        public AiCtrlBase(IContainer container) : base(container) {
            m_features = new AiFeatures(this);
        }

        [DescriptionAttribute("The count of channels.")]
        public int ChannelCount {
            get {
                if (Initialized == false) {
                    return 0;
                }

                int count = 0;

                // At run time, for devices in ModeNoCare, or when every channel is differential
                // (or the type is 0), the module reports the count. Only in design mode with
                // mixable channel types is it worked out locally from the cached signal types.
                if (!DesignMode
                    || ((SelectedDevice.DeviceMode == AccessMode.ModeNoCare)
                    || (0 == m_features.ChannelType)
                    || (AiChannelType.AllDifferential == m_features.ChannelType))) {
                    Module.Property.Get(PropertyId.CFG_ChannelCount, out count);
                } else {
                    count = m_features.ChannelCountMax;
                    //0 denote AiSignalConnetion.SingleEnded,1 denote AiSignalConnetion.Differential;
                    for (int ch = 0; ch < m_features.ChannelCountMax; ch += 2) {
                        if (m_chanSigType[ch] == (int)AiSignalType.Differential) {
                            count--;
                        }
                    }
                }

                return count;
            }
        }

        [DescriptionAttribute("Analog input channel settings.")]
        public AnalogInputChannel[] Channels {
            get {
                if (Initialized == false) {
                    return null;
                }

                // The wrappers are built once per initialization, one per physical channel up to
                // ChannelCountMax. This can be more than ChannelCount when pairs are differential.
                // DeinitializeControl clears them so a fresh set is built after re-initializing.
                if (null == m_channels) {
                    m_channels = new AnalogInputChannel[m_features.ChannelCountMax];
                    for (int i = 0; i < m_features.ChannelCountMax; ++i) {
                        m_channels[i] = new AnalogInputChannel(this, i);
                    }
                }

                return m_channels;
            }
        }

        [BrowsableAttribute(false)]
        public AiFeatures Features {
            get { return m_features; }
        }

        #region methods
        protected override ModuleType SptedType() {
            return ModuleType.DaqAi;
        }

        protected override bool IsSuitable(LordaViaModule module) {
            return (module is LordaViaAi);
        }

        protected override bool InitializeControl() {
            // The base must initialize first, since Module and m_features come from it.
            if (base.InitializeControl() == false) {
                return false;
            }

            // Get the initial value of channel type
            if (m_features.ChannelCountMax == 0) {
                return false;
            }

            int count = m_features.ChannelCountMax;
            m_chanSigType = new int[count];
            Module.Property.Get(PropertyId.CFG_ConnectionTypeOfChannels, count, m_chanSigType);

            m_chanVrgType = new int[count];
            Module.Property.Get(PropertyId.CFG_VrgTypeOfChannels, count, m_chanVrgType);

            // The burnout arrays exist only when burnout detection is supported. Elsewhere a null
            // array stands for "not supported": getters return defaults and setters throw.
            if (m_features.BurnoutDetectSupported) {
                m_chanBurnoutRetType = new int[count];
                Module.Property.Get(PropertyId.CFG_BurnDetectedReturnTypeOfChannels, count, m_chanBurnoutRetType);

                m_chanBurnoutRetValue = new double[count];
                Module.Property.Get(PropertyId.CFG_BurnoutReturnValueOfChannels, count, m_chanBurnoutRetValue);
            }

            return true;
        }

        /// <summary>
        /// The local arrays are cleared before the base deinitializes, so nothing uses them once
        /// the module is released.
        /// </summary>
        protected override void DeinitializeControl() {
            m_chanSigType = null;
            m_chanVrgType = null;
            m_chanBurnoutRetType = null;
            m_chanBurnoutRetValue = null;
            m_channels = null;

            base.DeinitializeControl();
        }

        internal override void SerializeControl(SerializationInfo info, StreamingContext context) {
            base.SerializeControl(info, context);

            // Nothing is saved beyond the base state when the control has no initialized module or
            // the device is in ModeNoCare. Deserialize skips in the same cases.
            if ((Initialized == false)
                || (SelectedDevice.DeviceMode == AccessMode.ModeNoCare)) {
                return;
            }

            info.AddValue("chanSigType", m_chanSigType);
            info.AddValue("chanVrgType", m_chanVrgType);

            if (m_features.BurnoutDetectSupported) {
                info.AddValue("chanBurnoutRetType", m_chanBurnoutRetType);
                info.AddValue("chanBurnoutRetValue", m_chanBurnoutRetValue);
            }
        }

        internal override void DeserializeControl(SerializationInfo info, StreamingContext context) {
            base.DeserializeControl(info, context);

            if ((Initialized == false)
                || (SelectedDevice.DeviceMode == AccessMode.ModeNoCare)) {
                return;
            }

            // Each restored array replaces the cached one and is written to the module at once.
            // The saved length must match the module's channel count.
            m_chanSigType = (int[])info.GetValue("chanSigType", typeof(int[]));
            UpdateHardware(PropertyId.CFG_ConnectionTypeOfChannels);

            m_chanVrgType = (int[])info.GetValue("chanVrgType", typeof(int[]));
            UpdateHardware(PropertyId.CFG_VrgTypeOfChannels);

            // GetValue throws SerializationException when a name is missing, as with data saved
            // for a device without burnout support. Those values are then skipped. If only the
            // value is missing, the already loaded return type has still been written.
            try {
                m_chanBurnoutRetType = (int[])info.GetValue("chanBurnoutRetType", typeof(int[]));
                UpdateHardware(PropertyId.CFG_BurnDetectedReturnTypeOfChannels);

                m_chanBurnoutRetValue = (double[])info.GetValue("chanBurnoutRetValue", typeof(double[]));
                UpdateHardware(PropertyId.CFG_BurnoutReturnValueOfChannels);
            } catch (SerializationException) {
                ; // Though BurnoutRetType/BurnoutRetValue persisted, still can't get them.
            }
        }

        #region IAnalogChannel explicit implementation
        ValueRange[] IAnalogChannel.getSptedValueRanges() {
            return m_features.ValueRanges;
        }

        /// <summary>
        /// The index is not range checked; a channel outside the array throws
        /// IndexOutOfRangeException.
        /// </summary>
        ValueRange IAnalogChannel.getValueRange(int ch) {
            return (ValueRange)m_chanVrgType[ch];
        }

        void IAnalogChannel.setValueRange(int ch, ValueRange value) {
            // Checks run in order: edit permission, then not running, then the range must be one
            // the device supports.
            if (!this.CanEditProperty) {
                throw new Exception(ErrorCode.ErrorPrivilegeNotHeld.ToString());
            } else if (IsStateRunning()) {
                throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
            } else if (!IsValidValueRange(value)) {
                throw new Exception(ErrorCode.ErrorPropValueNotSpted.ToString());
            }

            // When the device has one range for all channels, every entry is set. A single-ended
            // channel changes alone. A differential channel also updates its pair partner.
            if (m_features.OverallValueRange) {
                for (int i = 0; i < m_features.ChannelCountMax; i++) {
                    m_chanVrgType[i] = (int)value;
                }
            } else if (m_chanSigType[ch] == (int)AiSignalType.SingleEnded) {
                m_chanVrgType[ch] = (int)value;
            }
            else {//set the value range of both channels of the differential pair
                int otherChannel = GetOtherChanOfPair(ch);
                m_chanVrgType[otherChannel] = m_chanVrgType[ch] = (int)value;
            }

            // If the write fails, the cache is reread so it again matches the module.
            if (ErrorCode.Success != UpdateHardware(PropertyId.CFG_VrgTypeOfChannels)) {
                Module.Property.Get(PropertyId.CFG_VrgTypeOfChannels, m_chanVrgType.Length, m_chanVrgType);
            }
        }

        AiSignalType[] IAnalogInputChannel.getSptedSignalTypes() {
            AiChannelType type = m_features.ChannelType;
            // Fixed channel types allow one signal type; any other channel type allows both.
            switch (type) {
                case AiChannelType.AllSingleEnded:
                    return new AiSignalType[1] { AiSignalType.SingleEnded };
                case AiChannelType.AllDifferential:
                    return new AiSignalType[1] { AiSignalType.Differential };
                default:
                    return new AiSignalType[2] { AiSignalType.SingleEnded, 
                                                 AiSignalType.Differential };
            }
        }

        AiSignalType IAnalogInputChannel.getSignalType(int ch) {
            return (AiSignalType)m_chanSigType[ch];
        }

        void IAnalogInputChannel.setSignalType(int ch, AiSignalType type) {
            // The range setter's permission and running checks also apply here, but the requested
            // type is not checked against the supported list.
            if (!this.CanEditProperty) {
                throw new Exception(ErrorCode.ErrorPrivilegeNotHeld.ToString());
            } else if (IsStateRunning()) {
                throw new Exception(ErrorCode.ErrorFuncBusy.ToString());
            }

            AiChannelType cht = m_features.ChannelType;
            switch (cht) {
            // AllSeDiffAdj switches every channel together.
            case AiChannelType.AllSeDiffAdj:
                for (int i = 0; i < m_features.ChannelCountMax; i++) {
                    m_chanSigType[i] = (int)type;
                }
                break;
            case AiChannelType.MixedSeDiffAdj:
                // Clearing the low bit gives the pair's even channel; for example, channel 5 gives
                // pair 4 and 5. The odd channel copies the even channel's range, so both halves
                // end up with the same range.
                int pairChannel = ch & (~1);
                m_chanSigType[pairChannel+1] = m_chanSigType[pairChannel] = ((int)type);
                m_chanVrgType[pairChannel+1] = m_chanVrgType[pairChannel];
                break;
            default:
                // Other channel types cannot change: asking for the current type returns quietly,
                // and any other type throws.
                if (m_chanSigType[ch] != (int)type) {    // try to set a channel signal type
                    throw new NotSupportedException();
                }
                return;
            }

            // Both arrays are reread on failure, because the range array was changed as well.
            if (ErrorCode.Success != UpdateHardware(PropertyId.CFG_ConnectionTypeOfChannels)) {
                Module.Property.Get(PropertyId.CFG_ConnectionTypeOfChannels, m_chanSigType.Length, m_chanSigType);

                Module.Property.Get(PropertyId.CFG_VrgTypeOfChannels, m_chanVrgType.Length, m_chanVrgType);
            }
        }

        BurnoutRetType[] IAnalogInputChannel.getSptedBurnoutRetTypes() {
            return m_features.BurnoutReturnTypes;
        }

        BurnoutRetType IAnalogInputChannel.getBurnoutRetType(int ch) {
            if (null != m_chanBurnoutRetType) {
                return (BurnoutRetType)m_chanBurnoutRetType[ch];
            }

            // Current is returned when burnout detection is unsupported.
            return BurnoutRetType.Current;
        }

        void IAnalogInputChannel.setBurnoutRetType(int ch, BurnoutRetType type) {
            if (!this.CanEditProperty) {
                throw new Exception(ErrorCode.ErrorPrivilegeNotHeld.ToString());
            } else if (null == m_chanBurnoutRetType) {	//also the value of 'features.BurnoutDetectSupported'
                throw new Exception(ErrorCode.ErrorFuncNotSpted.ToString());
            } else if (!IsValidBurnoutRetType(type)) {
                throw new Exception(ErrorCode.ErrorPropValueNotSpted.ToString());
            }

            m_chanBurnoutRetType[ch] = (int)type;
            // The write result is not checked, so the cache keeps the new value even if the module
            // rejects it.
            UpdateHardware(PropertyId.CFG_BurnDetectedReturnTypeOfChannels);
        }

        double IAnalogInputChannel.getBurnoutRetValue(int ch) {
            if (null != m_chanBurnoutRetValue) {
                return m_chanBurnoutRetValue[ch];
            }

            // 0.0 is returned when burnout detection is unsupported.
            return 0.0;
        }

        void IAnalogInputChannel.setBurnoutRetValue(int ch, double value) {
            if (!this.CanEditProperty) {
                throw new Exception("Property value cannot be edited at present!");
            } else if (null == m_chanBurnoutRetValue) {
                throw new Exception(ErrorCode.ErrorFuncNotSpted.ToString());
            }

            m_chanBurnoutRetValue[ch] = value;
            UpdateHardware(PropertyId.CFG_BurnoutReturnValueOfChannels);
        }
        #endregion

        /// <summary>
        /// Each helper does a linear search of the matching feature list.
        /// </summary>
        protected bool IsValidValueRange(ValueRange range) {
            return (Array.IndexOf(m_features.ValueRanges, range) != -1);
        }

        protected bool IsValidBurnoutRetType(BurnoutRetType type) {
            return (Array.IndexOf(m_features.BurnoutReturnTypes, type) != -1);
        }

        protected bool IsValidCjcChannel(int cjcCh) {
            return (Array.IndexOf(m_features.CjcChannels, cjcCh) != -1);
        }

        protected ErrorCode UpdateHardware(PropertyId id) {
            // In design mode nothing is written and Success is returned, so edits only change the
            // cached arrays.
            if (DesignMode) {
                return ErrorCode.Success;
            }

            // Each case sends the whole array for that property. The burnout cases assume their
            // arrays exist, which callers ensure by checking support first. Any other id returns
            // ErrorPropNotSpted.
            switch (id) {
                case PropertyId.CFG_VrgTypeOfChannels:
                    return Module.Property.Set(id, m_chanVrgType.Length, m_chanVrgType);

                case PropertyId.CFG_ConnectionTypeOfChannels:
                    return Module.Property.Set(id, m_chanSigType.Length, m_chanSigType);

                case PropertyId.CFG_BurnDetectedReturnTypeOfChannels:
                    return Module.Property.Set(id, m_chanBurnoutRetType.Length, m_chanBurnoutRetType);

                case PropertyId.CFG_BurnoutReturnValueOfChannels:
                    return Module.Property.Set(id, m_chanBurnoutRetValue.Length, m_chanBurnoutRetValue);
            }

            return ErrorCode.ErrorPropNotSpted;
        }

        protected bool IsStateRunning() {
            // This has a side effect: a control marked Running becomes Stopped once the module
            // reports the buffered-AI-stopped event, so later checks see it as stopped.
            if (m_ctlState == ControlState.Running
                    && Module.Event.GetStatus(EventId.EvtBufferedAiStopped) != 0) {
                m_ctlState = ControlState.Stopped;
            }

            return (m_ctlState == ControlState.Running);
        }

        protected bool IsStateReady() {
            // Stopped counts as ready, so a stopped acquisition can be started again.
            return (m_ctlState == ControlState.Ready) || (m_ctlState == ControlState.Stopped);
        }

        protected bool IsStateIdle() {
            return (m_ctlState == ControlState.Idle);
        }

        protected int GetOtherChanOfPair(int ch) {
            // The partner is the other channel with the same acquisition order value. For example,
            // with order [0,0,1,1] and ch 1, the value 0 is taken, entry 1 becomes -1 so it is
            // skipped, and channel 0 is found.
            int[] acqOrder = new int[m_features.ChannelCountMax];
            ErrorCode ret = Module.Property.Get(PropertyId.CFG_OrderOfChannels, acqOrder.Length, acqOrder);
            if (ErrorCode.Success == ret) {
                int tmp = acqOrder[ch];
                acqOrder[ch] = -1;

                for (int i = 0; i < acqOrder.Length; i++) {
                    if (acqOrder[i] == tmp) {
                        ch = i;
                        break;
                    }
                }
            }//end of if

            // If the order can't be read or has no match, the input channel comes back. The caller
            // then only updates that one channel.
            return ch;
        }
        #endregion

        /// <summary>
        /// m_features is created in the constructors. The cached arrays are valid only between
        /// InitializeControl and DeinitializeControl, and every one has ChannelCountMax entries.
        /// </summary>
        AiFeatures m_features;
        protected ControlState m_ctlState;

        AnalogInputChannel[] m_channels = null;
        int[] m_chanSigType = null;
        int[] m_chanVrgType = null;
        int[] m_chanBurnoutRetType = null;
        double[] m_chanBurnoutRetValue = null;
    }
    #endregion
}
