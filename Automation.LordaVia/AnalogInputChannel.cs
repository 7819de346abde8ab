/*
 * Exposes one analog input channel's settings as properties, each backed by a native channel
 * handle and by a slot in a dataset of per-channel arrays indexed by channel number, which also
 * holds other channels' entries. Getters read the native value at run time and cache it, while in
 * design mode they return only the cached value. Setters check edit permission and usually the
 * owner's feature lists, then write the cache and the native object. Value range and signal type
 * are kept in step across a channel and the partner chosen by GetCoupledChan. GetSupportedValues
 * supplies the choices shown by the list editor.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Automation.LordaVia {
	public class AnalogInputChannel : IListableProperty {
		/// <summary>
		/// Source of the Designing, CanEditProperty and IsRunning checks, and of the Features lists
		/// that the validated setters consult.
		/// </summary>
		private AiCtrlBase               m_owner;
		/// <summary>
		/// Per-channel arrays indexed by channel number; setters here also write the slots of
		/// coupled channels, so one dataset carries more than this channel's entries.
		/// </summary>
		private AiChannelDataSet m_dataset;
		/// <summary>
		/// Native channel handle; every TAiChannel call for this channel goes through it, including
		/// the lookup of the Channel index itself.
		/// </summary>
		private IntPtr            m_nativeObj;

		internal AnalogInputChannel (AiCtrlBase owner, AiChannelDataSet dataset, IntPtr nativeChannel) {
			m_owner = owner;
			m_dataset = dataset;
			m_nativeObj = nativeChannel;
		}

		[Browsable(false)]
		public Int32 Channel {
			get { return TAiChannel.getChannel(m_nativeObj); }
		}
		[Browsable(false)]
		public Int32 LogicalNumber {
			get { return TAiChannel.getLogicalNumber(m_nativeObj); }
		}
		[Description("Range of the value.")]
		[Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, " +
            "PublicKeyToken=463f5928d60183a0", typeof(UITypeEditor))]
		public ValueRange ValueRange {
			get {
				// At run time the native value is copied into the cache before returning; in
				// design mode the value stored by earlier edits is returned as is.
				if (!m_owner.Designing) {
					m_dataset.VrgType[Channel] = (Int32)TAiChannel.getValueRange(m_nativeObj);
				}
				return (ValueRange)m_dataset.VrgType[Channel];
			}
			// Setter order: edit permission, then not running, then the value against
			// Features.ValueRanges; nothing is written before all three pass, and the native
			// object is written last in every mode.
			set {
				if (!m_owner.CanEditProperty) {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
				}
                if (m_owner.IsRunning()) {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                }
                //check
                DaqException.xthrow(Utils.CheckValue(m_owner.Features.ValueRanges, value));
                //update dataset
                if (m_owner.Designing) {
					// Only design mode updates the cache here, because at run time the getter
					// rereads the native value. With an overall range every slot from 0 to
					// ChannelCountMax - 1 takes the value, e.g. 16 writes for a 16-channel device.
					if (m_owner.Features.OverallValueRange) {
						for (Int32 i = 0; i < m_owner.Features.ChannelCountMax; i++) {
							m_dataset.VrgType[i] = (Int32)value;
						}
					} else {
						// Otherwise the channel and its partner share the range; for a channel
						// stored as single-ended GetCoupledChan returns the channel itself, so
						// both lines write the same slot.
						m_dataset.VrgType[Channel] = (Int32)value;
						m_dataset.VrgType[GetCoupledChan(Channel)] = (Int32)value;
					}
				}
                //update critical properties to native
                TAiChannel.setValueRange(m_nativeObj, value);
			}
		}
		[Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(UITypeEditor))]
        [Description("Signal type of the analog input channel.")]
        [Browsable(false)]
        public AiSignalType SignalType {
			// Same caching rule as ValueRange: native value copied in at run time, cache alone in
			// design mode.
			get {
				if (!m_owner.Designing) {
					m_dataset.SignalType[Channel] = (Int32)TAiChannel.getSignalType(m_nativeObj);
				}
				return (AiSignalType)m_dataset.SignalType[Channel];
			}
			// Same check order as ValueRange, validated against Features.ConnectionTypes; the
			// cache and partner channels change only in design mode.
			set {
				if (!m_owner.CanEditProperty) {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
				}
                if (m_owner.IsRunning()) {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy);
                }
                //check
                DaqException.xthrow(Utils.CheckValue(m_owner.Features.ConnectionTypes, value));
                //update dataset
                if (m_owner.Designing) {
					if (m_owner.Features.OverallConnection) {
                        // Overall connection pairs the lower half with the upper half, so only
                        // channels below halfMax are visited; with ChannelCountMax 16, channel 2
                        // is set together with channel 10.
                        Int32 halfMax = m_owner.Features.ChannelCountMax / 2;
						for (Int32 i = 0; i < halfMax; i++) {
							Int32 ch1 = i;
							// The partner comes from the signal type stored before this
							// assignment, so a channel still stored as single-ended is paired with
							// itself.
							Int32 ch2 = GetCoupledChan(ch1);
							m_dataset.SignalType[ch1] = m_dataset.SignalType[ch2] = (Int32)value;
							//copy VrgType when "differential" is setting
							if (value == AiSignalType.Differential) {
								// Switching to differential gives the upper partner the lower
								// channel's range, e.g. VrgType[10] takes VrgType[2].
								m_dataset.VrgType[ch2] = m_dataset.VrgType[ch1];
							}
						}
					} else {
						// Without an overall setting the pair is two neighbouring channels, an
						// even one and the odd one after it.
						Int32 coupled = GetCoupledChan(Channel);
						m_dataset.SignalType[Channel] = m_dataset.SignalType[coupled] = (Int32)value;
						//copy VrgType when "differential" is setting
						if ((value == AiSignalType.Differential) && (Channel != coupled)) {
							// The odd member of the pair takes the even member's range whichever
							// one was edited: channel 3 with partner 2, or channel 2 with partner
							// 3, both give VrgType[3] = VrgType[2].
							m_dataset.VrgType[coupled | 0x1] = m_dataset.VrgType[coupled & ~0x1];
						}
					}
				}
                //update critical properties to native
                TAiChannel.setSignalType(m_nativeObj, value);
            }
		}
		[Browsable(false)]
        [Description("The return type of burnout detect.")]
        [Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, Culture=neutral, " +
            "PublicKeyToken=463f5928d60183a0", typeof(UITypeEditor))]
		public BurnoutRetType BurnoutRetType {
			get {
				// A null array marks the property as unsupported: the getter falls back to Current
				// and the setter reports ErrorPropNotSpted.
				if (m_dataset.BurnoutRetType == null) {
					return BurnoutRetType.Current;
				}
				if (!m_owner.Designing) {
					m_dataset.BurnoutRetType[Channel] = (Int32)TAiChannel.getBurnoutRetType(m_nativeObj);
				}
				return (BurnoutRetType)m_dataset.BurnoutRetType[Channel];
			}
			// Unlike ValueRange and SignalType, this setter has no running check and writes the
			// cache in every mode.
			set {
				if (!m_owner.CanEditProperty) {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
				}
                if (m_dataset.BurnoutRetType == null) {
                    DaqException.xthrow(ErrorCode.ErrorPropNotSpted);
                }
                //check
                DaqException.xthrow(Utils.CheckValue(m_owner.Features.BurnoutReturnTypes, value));
                //update dataset
                m_dataset.BurnoutRetType[Channel] = (Int32)value;
                //update critical properties to native
                TAiChannel.setBurnoutRetType(m_nativeObj, value);
			}
		}
        [Browsable(false)]
        [Description("The return value of burnout detect.")]
        public Double BurnoutRetValue {
            get {
                // Null array means unsupported; reads return 0 and writes report
                // ErrorPropNotSpted.
                if (m_dataset.BurnoutRetValue == null) {
                    return 0;
                }
                if (!m_owner.Designing) {
                    m_dataset.BurnoutRetValue[Channel] = (Int32)TAiChannel.getBurnoutRetValue(m_nativeObj);
                }
                return m_dataset.BurnoutRetValue[Channel];
            }
            set {
                if (!m_owner.CanEditProperty) {
                    // A missing edit permission is reported here as ErrorFuncBusy with a message,
                    // not as ErrorPrivilegeNotHeld.
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy, "Property value cannot be edited at present!");
                }
                if (m_dataset.BurnoutRetValue == null) {
                    DaqException.xthrow(ErrorCode.ErrorPropNotSpted);
                }
                // No feature list is checked; the Double goes to the cache and then to the native
                // object.
                m_dataset.BurnoutRetValue[Channel] = value;
                TAiChannel.setBurnoutRetValue(m_nativeObj, value);
            }
        }
        [Browsable(false)]
        [Description("The return value of short-circuited detect.")]
        public Double BurnShortRetValue {
			get {
				// Same null rule, error codes and unchecked setter as BurnoutRetValue.
				if (m_dataset.BurnShortRetValue == null) {
					return 0;
				}
				if (!m_owner.Designing) {
					m_dataset.BurnShortRetValue[Channel] = (Int32)TAiChannel.getBurnShortRetValue(m_nativeObj);
				}
				return m_dataset.BurnShortRetValue[Channel];
			}
			set {
				if (!m_owner.CanEditProperty) {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy, "Property value cannot be edited at present!");
				}
                if (m_dataset.BurnShortRetValue == null) {
                    DaqException.xthrow(ErrorCode.ErrorPropNotSpted);
                }
                m_dataset.BurnShortRetValue[Channel] = value;
                TAiChannel.setBurnShortRetValue(m_nativeObj, value);
			}
		}
        [Browsable(false)]
        [Description("The type of signal filter.")]
        [Editor("Automation.LordaVia.Design.ListablePropertyEditor, Automation.LordaVia4.Design, Version=4.0.0.0, " +
            "Culture=neutral, PublicKeyToken=463f5928d60183a0", typeof(UITypeEditor))]
        public FilterType FilterType {
			get {
				// Null array: reads give FilterNone and writes report ErrorPropNotSpted; otherwise
				// the value is checked against Features.FilterTypes.
				if (m_dataset.FilterType == null) {
					return FilterType.FilterNone;
				}
				if (!m_owner.Designing) {
					m_dataset.FilterType[Channel] = (Int32)TAiChannel.getFilterType(m_nativeObj);
				}
				return (FilterType)m_dataset.FilterType[Channel];
			}
			set {
				if (!m_owner.CanEditProperty) {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
				}
                if (m_dataset.FilterType == null) {
                    DaqException.xthrow(ErrorCode.ErrorPropNotSpted);
                }
                //check
                DaqException.xthrow(Utils.CheckValue(m_owner.Features.FilterTypes, value));
                //update dataset
                m_dataset.FilterType[Channel] = (Int32)value;
                //update critical properties to native
                TAiChannel.setFilterType(m_nativeObj, value);
			}
		}
        [Description("The cut-off frequency(left cut-off) of signal filter.")]
        [Browsable(false)]
        public Double FilterCutoffFreq {
			get {
				// FilterCutoffFreq and FilterCutoffFreq1 follow the BurnoutRetValue pattern: a
				// null array gives 0 on read and ErrorPropNotSpted on write, and values are not
				// checked against a feature list.
				if(m_dataset.FilterCutoffFreq == null) {
                    return 0;
                }
				if (!m_owner.Designing) {
					m_dataset.FilterCutoffFreq[Channel] = TAiChannel.getFilterCutoffFreq(m_nativeObj);
				}
				return m_dataset.FilterCutoffFreq[Channel];
			}
			set {
				if (!m_owner.CanEditProperty) {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy, "Property value cannot be edited at present!");
				}
                if (m_dataset.FilterCutoffFreq == null) {
                    DaqException.xthrow(ErrorCode.ErrorPropNotSpted);
                }
                m_dataset.FilterCutoffFreq[Channel] = value;
                TAiChannel.setFilterCutoffFreq(m_nativeObj, value);
			}
		}
        [Description("The cut-off frequency 1(right cut-off) of signal filter.")]
        [Browsable(false)]
        public Double FilterCutoffFreq1 {
			get {
				if (m_dataset.FilterCutoffFreq1 == null) {
					return 0;
				}
				if (!m_owner.Designing) {
					m_dataset.FilterCutoffFreq1[Channel] = TAiChannel.getFilterCutoffFreq1(m_nativeObj);
				}
				return m_dataset.FilterCutoffFreq1[Channel];
			}
			set {
				if (!m_owner.CanEditProperty) {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy, "Property value cannot be edited at present!");
				}
                if (m_dataset.FilterCutoffFreq1 == null) {
                    DaqException.xthrow(ErrorCode.ErrorPropNotSpted);
                }
                m_dataset.FilterCutoffFreq1[Channel] = value;
                TAiChannel.setFilterCutoffFreq1(m_nativeObj, value);
			}
		}
		[Description("Coupling type of AI channel.")]
		[Browsable(false)]
		public CouplingType CouplingType {
			get {
				// CouplingType, IepeType and ImpedanceType have no null check, so their dataset
				// arrays have to exist for any device that reaches these properties.
				if (!m_owner.Designing) {
					m_dataset.CouplingType[Channel] = (Int32)TAiChannel.getCouplingType(m_nativeObj);
				}
				return (CouplingType)m_dataset.CouplingType[Channel];
			}
			// Edit permission and the CouplingTypes list are checked, but not the running state;
			// the cache is written in every mode before the native object.
			set {
				if (!m_owner.CanEditProperty) {
					DaqException.xthrow(ErrorCode.ErrorFuncBusy, "Property value cannot be edited at present!");
				}
                //check
                DaqException.xthrow(Utils.CheckValue(m_owner.Features.CouplingTypes, value));
                //update dataset
                m_dataset.CouplingType[Channel] = (Int32)value;
                //update critical properties to native
                TAiChannel.setCouplingType(m_nativeObj, value);
			}
		}
		[Description("IEPE type of AI channel.")]
		[Browsable(false)]
		public IepeType IepeType {
			get {
				if (!m_owner.Designing) {
					m_dataset.IepeType[Channel] = (Int32)TAiChannel.getIepeType(m_nativeObj);
				}
				return (IepeType)m_dataset.IepeType[Channel];
			}
			set {
				if (!m_owner.CanEditProperty) {
					DaqException.xthrow(ErrorCode.ErrorFuncBusy, "Property value cannot be edited at present!");
				}
                //check
                DaqException.xthrow(Utils.CheckValue(m_owner.Features.IepeTypes, value));
                //update dataset
                m_dataset.IepeType[Channel] = (Int32)value;
                //update critical properties to native
                TAiChannel.setIepeType(m_nativeObj, value);
			}
		}
		[Description("Impedance type of AI channel.")]
		[Browsable(false)]
		public ImpedanceType ImpedanceType {
			get {
				if (!m_owner.Designing) {
					m_dataset.ImpedanceType[Channel] = (Int32)TAiChannel.getImpedanceType(m_nativeObj);
				}
				return (ImpedanceType)m_dataset.ImpedanceType[Channel];
			}
			set {
				if (!m_owner.CanEditProperty) {
					DaqException.xthrow(ErrorCode.ErrorFuncBusy, "Property value cannot be edited at present!");
				}
                //check
                DaqException.xthrow(Utils.CheckValue(m_owner.Features.ImpedanceTypes, value));
                //update dataset
                m_dataset.ImpedanceType[Channel] = (Int32)value;
                //update critical properties to native
                TAiChannel.setImpedanceType(m_nativeObj, value);
			}
		}
        [Browsable(false)]
        [Description("The description of the sensor connected to the channel, including sensor type, signal range, etc.")]
        public String SensorDescription {
            get {
                // The description string is cached like the numeric properties, and the setter
                // stores any string after the permission check alone.
                if (!m_owner.Designing) {
                    m_dataset.SensorDescription[Channel] = TAiChannel.getSensorDescription(m_nativeObj);
                }
                return m_dataset.SensorDescription[Channel];
            }
            set {
                if (!m_owner.CanEditProperty) {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy, "Property value cannot be edited at present!");
                }
                m_dataset.SensorDescription[Channel] = value;
                TAiChannel.setSensorDescription(m_nativeObj, value);
            }
        }
        [Browsable(false)]
        [Description("The scaling table of the channel.")]
        public MapFuncPiece[] ScaleTable {
            // The table is not cached in the dataset; each read fetches it from the native object
            // and drops the finality flag that comes with it.
            get {
                bool scaleTableIsFinal;
                return TAiChannel.getScaleTable(m_nativeObj, out scaleTableIsFinal);
            }
            set {
                // The new table goes only to the native object, guarded by edit permission alone.
                if (!m_owner.CanEditProperty) {
                    DaqException.xthrow(ErrorCode.ErrorFuncBusy, "Property value cannot be edited at present!");
                }

                //update critical properties to native object
                TAiChannel.setScaleTable(m_nativeObj, value);
            }
        }
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ScaleTableIsFinal {
            // Fetches the whole table again only to return its finality flag.
            get {
                bool finalTable;
                TAiChannel.getScaleTable(m_nativeObj, out finalTable);
                return finalTable;
            }
        }
        public Object[] GetSupportedValues (ITypeDescriptorContext context) {
			Object value = null;
			String name = null;
			// Maps the property being edited to the name of the owner feature that lists its
			// allowed values; other property names get no list.
			switch (context.PropertyDescriptor.Name) {
			case "SignalType":
				name = "ConnectionTypes";
				break;
			case "ValueRange":
				name = "ValueRanges";
				break;
			case "BurnoutRetType":
				name = "BurnoutReturnTypes";
				break;
			case "FilterType":
				name = "FilterTypes";
				break;
			}
			if (name != null) {
				value = m_owner.ReadFeature(name);
			}
			// No list when the property is unmapped or the owner reports no such feature;
			// otherwise BuildItems turns the feature array into items.
			if (value == null) {
				return null;
			}
			return ListablePropertyItem.BuildItems(value);
		}
		/// <summary>
		/// Returns the partner channel used for differential wiring, or the channel itself when it
		/// has none.
		/// </summary>
		internal Int32 GetCoupledChan(Int32 ch) {
			// Decided first by the cached signal type of ch, so the pairing follows the dataset,
			// not the native object.
			if (m_dataset.SignalType[ch] == (int)AiSignalType.SingleEnded) {
				return ch;
			}
			AiSignalType[] sptChT = m_owner.Features.ConnectionTypes;
			//CustomData and Temperature
			if (sptChT.Length == 1) {
				// A device offering only one connection type never pairs channels.
				return ch;
			}
			// Pairing applies only if single-ended is among the supported connection types;
			// otherwise the channel is its own partner.
			Boolean sptSE = (sptChT[0] == AiSignalType.SingleEnded);
			for (int i = 1; i < sptChT.Length; i++) {
				sptSE |= (sptChT[i] == AiSignalType.SingleEnded);
			}
			//NonSingle
			if (!sptSE) {
				return ch;
			}
			// With an overall setting the halves pair, e.g. with 16 channels 3 gives 11 and 11
			// gives 3; otherwise neighbours pair, so 4 gives 5 and 5 gives 4.
			if (m_owner.Features.OverallConnection) {
				//if support overall type set, always return the coupling channel
                Int32 halfMax = m_owner.Features.ChannelCountMax / 2;
				return (ch < halfMax) ? (ch + halfMax) : (ch - halfMax);
			} else {
				//if not support overall type set, return the odd-numbered coupling channel
				return ((ch & 0x01) != 0) ? (ch - 1) : (ch + 1);
			}
		}
	}

	/// <summary>
	/// Adds only the ExpandableObjectConverter, so a property grid shows the channel's settings as
	/// expandable sub-properties.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class AiChannel : AnalogInputChannel {
		internal AiChannel (AiCtrlBase ctrl, AiChannelDataSet dataset, IntPtr nativeChan)
            : base(ctrl, dataset, nativeChan) {
		}
	}
}
