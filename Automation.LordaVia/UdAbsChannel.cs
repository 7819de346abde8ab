/*
 * Wraps native up-down and absolute counter channel objects as expandable property-grid objects,
 * each tied to an owning CntrCtrlBase and a shared per-channel dataset. Outside design mode, every
 * cached getter reads the native channel, stores the result in the dataset array slot for that
 * channel number, and returns it; in design mode it returns only the stored value. Setters first
 * check the owner's CanEditProperty, then check or clamp the value against the owner's Features,
 * and write the dataset slot before the native object. AbsChannelDataSet keeps parallel
 * per-channel arrays that LoadFrom and SaveTo copy from or to a native channel array, and
 * GetSupportedValues gives editors the allowed choices for list-type properties.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

using Automation.LordaVia;

namespace Automation.LordaVia{
    /// <summary>
    /// Exposes one up-down counter channel: its getters go to the native object through TUdChannel
    /// and keep UdChannelDataSet as a per-channel cache, so the property grid still shows values
    /// while the owner is designing.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class UdChannel : IListableProperty{
        /// <summary>
        /// Supplies the Designing and CanEditProperty flags and the Features limits that every
        /// accessor below consults.
        /// </summary>
        private CntrCtrlBase m_owner;
        /// <summary>
        /// Shared with the other channels of the same owner; this object touches only the slot at
        /// index Channel of each array.
        /// </summary>
        private UdChannelDataSet m_dataset;
        /// <summary>
        /// Native handle handed to every TUdChannel call; this class never creates or frees it.
        /// </summary>
        private IntPtr m_nativeObj;
        internal UdChannel(CntrCtrlBase owner, UdChannelDataSet dataset, IntPtr nativeChannel){
            m_owner = owner;
            m_dataset = dataset;
            m_nativeObj = nativeChannel;
        }

        [Browsable(false)]
        public Int32 Channel { get{ return TUdChannel.getChannel(m_nativeObj);}}

        [DescriptionAttribute("Enable/Disable noise filter.")]
        public Boolean NoiseFiltered {
            get{
                // In design mode the native read is skipped and the getter returns whatever the
                // dataset slot already holds.
                if(!m_owner.Designing){
                    m_dataset.NoiseFiltered[Channel] = TUdChannel.getNoiseFiltered(m_nativeObj)!=0;
                }
                return m_dataset.NoiseFiltered[Channel];
            }
            set{
                // Each setter begins with this privilege check, before any value check, so an
                // unprivileged caller gets ErrorPrivilegeNotHeld even when the value is also
                // unsupported.
                if (!m_owner.CanEditProperty){
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                // Takes effect even when the new value equals the current one, because the
                // device-wide flag is checked before the value is looked at.
                if(!m_owner.Features.NoiseFilterSupported){
                    DaqException.xthrow(ErrorCode.ErrorPropNotSpted);
                }

                // The cache slot is updated before the native set, so later design-time reads see
                // the new value.
                m_dataset.NoiseFiltered[Channel] = value;
                TUdChannel.setNoiseFiltered(m_nativeObj, value);
            }
        }
        
        [DescriptionAttribute("Up-down Counter counting type")]
        [EditorAttribute("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(UITypeEditor))]
        public CountingType CountingType{
            get{
                if(!m_owner.Designing){
                    // The native enum is kept as an Int32 in the dataset and cast back to
                    // CountingType on return.
                    m_dataset.CountingType[Channel] = (int)TUdChannel.getCountingType(m_nativeObj);
                }
                return (CountingType)m_dataset.CountingType[Channel];
            }
            set{
                if (!m_owner.CanEditProperty){
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                // The value is checked against the device's UdCountingTypes list by
                // Utils.CheckValue, and the resulting code is handed to DaqException.xthrow.
                DaqException.xthrow(Utils.CheckValue<CountingType>(m_owner.Features.UdCountingTypes, value));

                m_dataset.CountingType[Channel] = (int)value;
                TUdChannel.setCountingType(m_nativeObj, value);
            }
        }

        [DescriptionAttribute("Up-down Counter initial value.")]
        [EditorAttribute("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(UITypeEditor))]
        public    Int32 InitialValue{
            get{
                if(!m_owner.Designing){
                    m_dataset.InitialValue[Channel] = TUdChannel.getInitialValue(m_nativeObj);
                }
                return m_dataset.InitialValue[Channel];
            }
            set{
                if (!m_owner.CanEditProperty){
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }

                // UdInitialValues must hold at least one element, because its first entry is read
                // directly.
                Int32[] values = m_owner.Features.UdInitialValues;
                // A first entry of -1 turns off the list check so any Int32 is taken; otherwise
                // the value must appear in the list, e.g. with {0, 1000} the value 500 gives
                // IndexOf -1 and ErrorPropValueNotSpted.
                if ((values[0]!=-1) && (Array.IndexOf<Int32>(values, value)==-1)){
                    DaqException.xthrow(ErrorCode.ErrorPropValueNotSpted);
                }

                m_dataset.InitialValue[Channel] = value;
                TUdChannel.setInitialValue(m_nativeObj, value);
            }
        }

        [DescriptionAttribute("Up-down Counter reset times by index signal.")]
        public Int32 ResetTimesByIndex{
            get{
                if(!m_owner.Designing){
                    m_dataset.ResetTimesByIndex[Channel] = TUdChannel.getResetTimesByIndex(m_nativeObj);
                }
                return m_dataset.ResetTimesByIndex[Channel];
            }
            set{
                if (!m_owner.CanEditProperty){
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                // Rejects only values below -1; -1, zero and every positive count pass with no
                // upper bound.
                if(value < -1){
                    DaqException.xthrow(ErrorCode.ErrorPropValueOutOfRange);
                }

                m_dataset.ResetTimesByIndex[Channel] = value;
                TUdChannel.setResetTimesByIndex(m_nativeObj, value);
            }
        }

        [DescriptionAttribute("The pulse width.")]
        public Automation.LordaVia.PulseWidth PulseWidth{
            get{
                if(!m_owner.Designing){
                    // The out argument writes the native pulse width straight into the array
                    // element, so no temporary is needed before returning it.
                    TUdChannel.getPulseWidth(m_nativeObj, out m_dataset.PulseWidth[Channel]);
                }
                return m_dataset.PulseWidth[Channel];
            }
            set{
                if (!m_owner.CanEditProperty){
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                // Out-of-range periods are clamped, not rejected: with a range of Min 2 and Max
                // 10, a HiPeriod of 15 is stored as 10 and a HiPeriod of 1 as 2.
                MathInterval range = m_owner.Features.CcpHiPeriodRange;
                if(value.HiPeriod < range.Min){
                    value.HiPeriod = range.Min;
                }
                else if(value.HiPeriod > range.Max){
                    value.HiPeriod = range.Max;
                }

                // LoPeriod is clamped on its own against a second range, so one period can be
                // clamped while the other passes unchanged.
                range = m_owner.Features.CcpLoPeriodRange;
                if(value.LoPeriod < range.Min){
                    value.LoPeriod = range.Min;
                }
                else if(value.LoPeriod > range.Max){
                    value.LoPeriod = range.Max;
                }
                m_dataset.PulseWidth[Channel] = value;
                // The clamped value, not the caller's original, is both cached and sent to the
                // native object.
                TUdChannel.setPulseWidth(m_nativeObj, ref value);
            }
        }

        [DescriptionAttribute("Gate signal polarity.")]
        [Browsable(false)]
        public SignalPolarity GatePolarity{
            get{
                if(!m_owner.Designing){
                    m_dataset.GatePolarity[Channel] = (int)TUdChannel.getGatePolarity(m_nativeObj);
                }
                return (SignalPolarity)m_dataset.GatePolarity[Channel];
            }
            set{
                if (!m_owner.CanEditProperty){
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                // Accepted polarities come from the PoGatePolarities feature list, not from any
                // list specific to up-down counters.
                DaqException.xthrow(Utils.CheckValue<SignalPolarity>(m_owner.Features.PoGatePolarities, value));

                m_dataset.GatePolarity[Channel] = (int)value;
                TUdChannel.setGatePolarity(m_nativeObj, value);
            }
        }

        [DescriptionAttribute("Enable/Disable gate control.")]
        [Browsable(false)]
        public Boolean Gated{
            get{
                if(!m_owner.Designing){
                    m_dataset.Gated[Channel] = 0!=TUdChannel.getGated(m_nativeObj);
                }
                return m_dataset.Gated[Channel];
            }
            set{
                if (!m_owner.CanEditProperty){
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }                

                // Gate support is checked per channel: a zero entry at this channel's index in
                // PoGateControlOfChannels rejects the set, whether value is true or false.
                if(m_owner.Features.PoGateControlOfChannels[Channel] == 0){
                    DaqException.xthrow(ErrorCode.ErrorPropValueNotSpted);
                }

                m_dataset.Gated[Channel] = value;
                TUdChannel.setGated(m_nativeObj, value);
            }
        }

        [Browsable(false)]
        [DescriptionAttribute("Output signal type.")]
        public OutSignalType OutSignal{
            get{
                if(!m_owner.Designing){
                    m_dataset.OutSignal[Channel] = (int)TUdChannel.getOutSignal(m_nativeObj);
                }
                return (OutSignalType)m_dataset.OutSignal[Channel];
            }
            set{
                if (!m_owner.CanEditProperty){
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                // Checked against PoOutSignals; the absolute channel's OutSignal setter checks
                // AbsOutSignals.
                DaqException.xthrow(Utils.CheckValue<OutSignalType>(m_owner.Features.PoOutSignals, value));

                m_dataset.OutSignal[Channel] = (int)value;
                TUdChannel.setOutSignal(m_nativeObj, value);
            }
        }

        [DescriptionAttribute("Output signal count.")]
        [Browsable(false)]
        public Int32 OutCount{
            get{
                if(!m_owner.Designing){
                    m_dataset.OutCount[Channel] = TUdChannel.getOutCount(m_nativeObj);
                }
                return m_dataset.OutCount[Channel];
            }
            set{
                if (!m_owner.CanEditProperty){
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                MathInterval range = m_owner.Features.PoOutCountRange;
                // Comparison is done as UInt32, so a negative value counts as a very large one: -5
                // becomes 4294967291, which is above a Max of 1000, so the stored count is 1000
                // and not Min.
                if((UInt32)value < range.Min){
                    // The bound is converted through UInt32 back to Int32 before it is cached and
                    // passed to the native set.
                    value = (Int32)(UInt32)range.Min;
                }
                else if((UInt32)value > range.Max){
                    value = (Int32)(UInt32)range.Max;
                }

                m_dataset.OutCount[Channel] = value;
                TUdChannel.setOutCount(m_nativeObj, value);
            }
        }

        /// <summary>
        /// Called by the list editor named in the Editor attributes to fill its choices; the
        /// property name picked by the switch decides which Features list is used.
        /// </summary>
        public virtual System.Object[] GetSupportedValues(ITypeDescriptorContext context){
            Object value = null;
            switch( context.PropertyDescriptor.Name){
            case "CountingType":
                value = m_owner.Features.UdCountingTypes;
                break;
            case "InitialValue":
                // When the first entry is -1 no list is offered, matching the setter, which then
                // takes any value.
                if(m_owner.Features.UdInitialValues[0]!=-1){
                    value = m_owner.Features.UdInitialValues;
                }
                break;
            }
            // Properties not named in the switch, and InitialValue when unrestricted, return null
            // instead of an item list.
            if(value == null){
                return null;
            }

            return Automation.LordaVia.ListablePropertyItem.BuildItems(value);
        }
    }

    /// <summary>
    /// Holds one array per cached absolute-channel property, each sized to the native channel
    /// count, and the AbsChannel accessors index them by channel number.
    /// </summary>
    internal class AbsChannelDataSet{
        public Boolean[] NoiseFiltered;
        public Int32[] CodingType;
        public Int32[] Baudrate;
        public Int32[] ErrorRetType;
        public Int32[] ErrorRetValue;
        public Int32[] LatchSigEdge;
        public Int32[] OutSignal;
        public Int32[] CompareValue0;
        public Boolean[] Compare0Enabled;
        public Int32[] CompareValue1;
        public Boolean[] Compare1Enabled;

        /// <summary>
        /// Every array takes its length from the same native count, so all arrays stay the same
        /// length.
        /// </summary>
        public AbsChannelDataSet(IntPtr nativeChannels){
            Int32 size = TArray.getLength(nativeChannels);
            NoiseFiltered = new Boolean[size];
            CodingType = new Int32[size];
            Baudrate = new Int32[size];
            ErrorRetType = new Int32[size];
            ErrorRetValue = new Int32[size];
            LatchSigEdge = new Int32[size];
            OutSignal = new Int32[size];
            CompareValue0 = new Int32[size];
            CompareValue1 = new Int32[size];
            Compare0Enabled = new Boolean[size];
            Compare1Enabled = new Boolean[size];

            // Filled at once so the dataset holds real device values before any design-time getter
            // reads it.
            LoadFrom(nativeChannels);
        }

        /// <summary>
        /// The native array must be no longer than the arrays made in the constructor, or the index
        /// i runs past their end.
        /// </summary>
        public void LoadFrom(IntPtr nativeChannels){
            Int32 size = TArray.getLength(nativeChannels);
            // Slots are filled by position i, while AbsChannel reads them by Channel number, so
            // the two agree only when each channel's number equals its position.
            for(Int32 i=0; i<size; i++){
                IntPtr channel = TArray.getItem(nativeChannels, i);
                NoiseFiltered[i] = TAbsChannel.getNoiseFiltered(channel)!=0;
                CodingType[i] = (Int32)TAbsChannel.getCodingType(channel);
                Baudrate[i] = (Int32)TAbsChannel.getBaudrate(channel);
                ErrorRetType[i] = (Int32)TAbsChannel.getErrorRetType(channel);
                ErrorRetValue[i] = TAbsChannel.getErrorRetValue(channel);
                LatchSigEdge[i] = (Int32)TAbsChannel.getLatchSigEdge(channel);
                OutSignal[i] = (Int32)TAbsChannel.getOutSignal(channel);
                CompareValue0[i] = TAbsChannel.getCompareValue0(channel);
                Compare0Enabled[i] = TAbsChannel.getCompare0Enabled(channel)!=0;
                CompareValue1[i] = TAbsChannel.getCompareValue1(channel);
                Compare1Enabled[i] = TAbsChannel.getCompare1Enabled(channel)!=0;
            }
        }

        /// <summary>
        /// The reverse of LoadFrom: it pushes every cached value, including ones never changed,
        /// back to each native channel in the same order.
        /// </summary>
        public void SaveTo(IntPtr nativeChannels){
            Int32 size = TArray.getLength(nativeChannels);
            for(Int32 i=0; i<size; i++){
                IntPtr channel = TArray.getItem(nativeChannels, i);
                TAbsChannel.setNoiseFiltered(channel, NoiseFiltered[i]);
                // Stored Int32 values are cast back to their enum types here; no Features check is
                // done, so whatever the cache holds is sent.
                TAbsChannel.setCodingType(channel, (CodingType)CodingType[i]);
                TAbsChannel.setBaudrate(channel, (Baudrate)Baudrate[i]);
                TAbsChannel.setErrorRetType(channel, (ErrorRetType)ErrorRetType[i]);
                TAbsChannel.setErrorRetValue(channel, ErrorRetValue[i]);
                TAbsChannel.setLatchSigEdge(channel, (ActiveSignal)LatchSigEdge[i]);
                TAbsChannel.setOutSignal(channel, (OutSignalType)OutSignal[i]);
                TAbsChannel.setCompareValue0(channel, CompareValue0[i]);
                TAbsChannel.setCompare0Enabled(channel, Compare0Enabled[i]);
                TAbsChannel.setCompareValue1(channel, CompareValue1[i]);
                TAbsChannel.setCompare1Enabled(channel, Compare1Enabled[i]);
            }
        }
    }

    /// <summary>
    /// Same getter and setter pattern as UdChannel, but over TAbsChannel and AbsChannelDataSet,
    /// with most list-type values checked against the Abs feature lists.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class AbsChannel : IListableProperty{
        private CntrCtrlBase m_owner;
        private AbsChannelDataSet m_dataset;
        private IntPtr m_nativeObj;
        internal AbsChannel(CntrCtrlBase owner, AbsChannelDataSet dataset, IntPtr nativeChannel){
            m_owner = owner;
            m_dataset = dataset;
            m_nativeObj = nativeChannel;
        }

        [Browsable(false)]
        public Int32 Channel { get { return TAbsChannel.getChannel(m_nativeObj);}}

        [DescriptionAttribute("Enable/Disable noise filter.")]
        public Boolean NoiseFiltered{
            get{
                if(!m_owner.Designing){
                    // The getter needs the native object to be valid when not designing, since it
                    // reads it every time.
                    m_dataset.NoiseFiltered[Channel] = TAbsChannel.getNoiseFiltered(m_nativeObj)!=0;
                }
                return m_dataset.NoiseFiltered[Channel];
            }
            set{
                if (!m_owner.CanEditProperty){
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                if(!m_owner.Features.NoiseFilterSupported){
                    DaqException.xthrow(ErrorCode.ErrorPropNotSpted);
                }

                m_dataset.NoiseFiltered[Channel] = value;
                TAbsChannel.setNoiseFiltered(m_nativeObj, value);
            }
        }

        [DescriptionAttribute("Absolute Counter coding type")]
        [EditorAttribute("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(UITypeEditor))]
        public CodingType CodingType{
            get{
                if(!m_owner.Designing){
                    m_dataset.CodingType[Channel] = (int)TAbsChannel.getCodingType(m_nativeObj);
                }
                return (CodingType)m_dataset.CodingType[Channel];
            }
            set{
                if (!m_owner.CanEditProperty){
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                // AbsCodingTypes also feeds the CodingType choices in GetSupportedValues, so the
                // editor list and the setter check use one source.
                DaqException.xthrow(Utils.CheckValue<CodingType>(m_owner.Features.AbsCodingTypes, value));

                m_dataset.CodingType[Channel] = (int)value;
                TAbsChannel.setCodingType(m_nativeObj, value);
            }
        }
        
        [DescriptionAttribute("Absolute Counter baud rate.")]
        [EditorAttribute("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(UITypeEditor))]
        public    Baudrate Baudrate{
            get{
                if(!m_owner.Designing){
                    m_dataset.Baudrate[Channel] = (int)TAbsChannel.getBaudrate(m_nativeObj);
                }
                return (Baudrate)m_dataset.Baudrate[Channel];
            }
            set{
                if (!m_owner.CanEditProperty){
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                // Baud rates are checked against AbsBaudrates, the same list shown to the editor
                // for this property.
                DaqException.xthrow(Utils.CheckValue<Baudrate>(m_owner.Features.AbsBaudrates, value));

                m_dataset.Baudrate[Channel] = (int)value;
                TAbsChannel.setBaudrate(m_nativeObj, value);
            }
        }
        
        [DescriptionAttribute("Absolute Counter return type on error.")]
        [EditorAttribute("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(UITypeEditor))]
        public ErrorRetType ErrorRetType{
            get{
                if(!m_owner.Designing){
                    m_dataset.ErrorRetType[Channel] = (int)TAbsChannel.getErrorRetType(m_nativeObj);
                }
                return (ErrorRetType)m_dataset.ErrorRetType[Channel];
            }
            set{
                if (!m_owner.CanEditProperty){
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                DaqException.xthrow(Utils.CheckValue<ErrorRetType>(m_owner.Features.AbsErrorRetTypes, value));

                m_dataset.ErrorRetType[Channel] = (int)value;
                TAbsChannel.setErrorRetType(m_nativeObj, value);
            }
        }

        [DescriptionAttribute("Absolute Counter return value on error.")]
        public    Int32 ErrorRetValue{
            get{
                if(!m_owner.Designing){
                    m_dataset.ErrorRetValue[Channel] = TAbsChannel.getErrorRetValue(m_nativeObj);
                }
                return m_dataset.ErrorRetValue[Channel];
            }
            set{
                if (!m_owner.CanEditProperty){
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }

                // No range or list check follows the privilege check, so any Int32 is cached and
                // sent.
                m_dataset.ErrorRetValue[Channel] = value;
                TAbsChannel.setErrorRetValue(m_nativeObj, value);
            }
        }

        [DescriptionAttribute("Absolute Counter latch signal edge.")]
        [EditorAttribute("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(UITypeEditor))]
        public ActiveSignal LatchSigEdge{
            get{
                if(!m_owner.Designing){
                    m_dataset.LatchSigEdge[Channel] = (int)TAbsChannel.getLatchSigEdge(m_nativeObj);
                }
                return (ActiveSignal)m_dataset.LatchSigEdge[Channel];
            }
            set{
                if (!m_owner.CanEditProperty){
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                DaqException.xthrow(Utils.CheckValue<ActiveSignal>(m_owner.Features.AbsLatchSignalEdges, value));

                m_dataset.LatchSigEdge[Channel] = (int)value;
                TAbsChannel.setLatchSigEdge(m_nativeObj, value);
            }
        }

        
        [DescriptionAttribute("Absolute Counter output signal type.")]
        [EditorAttribute("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(UITypeEditor))]
        public OutSignalType OutSignal{
            get{
                if(!m_owner.Designing){
                    m_dataset.OutSignal[Channel] = (int)TAbsChannel.getOutSignal(m_nativeObj);
                }
                return (OutSignalType)m_dataset.OutSignal[Channel];
            }
            set{
                if (!m_owner.CanEditProperty){
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                DaqException.xthrow(Utils.CheckValue<OutSignalType>(m_owner.Features.AbsOutSignals, value));

                m_dataset.OutSignal[Channel] = (int)value;
                TAbsChannel.setOutSignal(m_nativeObj, value);
            }
        }
        
        [DescriptionAttribute("Absolute Counter compare value 0.")]
        public    Int32 CompareValue0{
            get{
                if(!m_owner.Designing){
                    m_dataset.CompareValue0[Channel] = TAbsChannel.getCompareValue0(m_nativeObj);
                }
                return m_dataset.CompareValue0[Channel];
            }
            set{
                if (!m_owner.CanEditProperty){
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }

                // Compare values are taken without any range check and stored apart from their
                // enabled flags; setting one does not change the other.
                m_dataset.CompareValue0[Channel] = value;
                TAbsChannel.setCompareValue0(m_nativeObj, value);
            }
        }
        
        [DescriptionAttribute("Absolute Counter compare 0 enabled.")]
        public    Boolean Compare0Enabled{
            get{
                if(!m_owner.Designing){
                    m_dataset.Compare0Enabled[Channel] = TAbsChannel.getCompare0Enabled(m_nativeObj)!=0;
                }
                return m_dataset.Compare0Enabled[Channel];
            }
            set{
                if (!m_owner.CanEditProperty){
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }

                m_dataset.Compare0Enabled[Channel] = value;
                // Setting the flag does not touch CompareValue0; the two are cached and sent on
                // their own.
                TAbsChannel.setCompare0Enabled(m_nativeObj, value);
            }
        }
        
        [DescriptionAttribute("Absolute Counter compare value 1.")]
        public    Int32 CompareValue1{
            get{
                if(!m_owner.Designing){
                    m_dataset.CompareValue1[Channel] = TAbsChannel.getCompareValue1(m_nativeObj);
                }
                return m_dataset.CompareValue1[Channel];
            }
            set{
                if (!m_owner.CanEditProperty){
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }

                m_dataset.CompareValue1[Channel] = value;
                TAbsChannel.setCompareValue1(m_nativeObj, value);
            }
        }
        
        [DescriptionAttribute("Absolute Counter compare 1 enabled.")]
        public    Boolean Compare1Enabled{
            get{
                if(!m_owner.Designing){
                    m_dataset.Compare1Enabled[Channel] = TAbsChannel.getCompare1Enabled(m_nativeObj)!=0;
                }
                return m_dataset.Compare1Enabled[Channel];
            }
            set{
                if (!m_owner.CanEditProperty){
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }

                m_dataset.Compare1Enabled[Channel] = value;
                TAbsChannel.setCompare1Enabled(m_nativeObj, value);
            }
        }
        
        [DescriptionAttribute("Absolute Counter latched value.")]
        public    Int32 LatchedValue{
            get{
                // Always read live from the native object, even in design mode, and never cached,
                // which is why AbsChannelDataSet has no slot for it.
                return TAbsChannel.getLatchedValue(m_nativeObj);
            }
        }

        /// <summary>
        /// Five of the listed properties map to a Features list; every other name leaves value
        /// null.
        /// </summary>
        public virtual System.Object[] GetSupportedValues(ITypeDescriptorContext context){
            Object value = null;
            switch( context.PropertyDescriptor.Name){
            case "CodingType":
                value = m_owner.Features.AbsCodingTypes;
                break;
            case "Baudrate":
                value = m_owner.Features.AbsBaudrates;
                break;
            case "ErrorRetType":
                value = m_owner.Features.AbsErrorRetTypes;
                break;
            case "LatchSigEdge":
                value = m_owner.Features.AbsLatchSignalEdges;
                break;
            case "OutSignal":
                value = m_owner.Features.AbsOutSignals;
                break;
            }
            // A null result tells the caller there is no fixed list for this property; otherwise
            // BuildItems turns the feature array into editor items.
            if(value == null){
                return null;
            }

            return Automation.LordaVia.ListablePropertyItem.BuildItems(value);
        }
    }
}
