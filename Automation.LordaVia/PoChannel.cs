/*
 * Exposes the settings of one pulse-output counter channel as properties that read and write a
 * native channel handle, keeping a copy of each value in a dataset indexed by channel number. Each
 * getter asks the native layer for the current value unless the owner reports Designing, stores it
 * in the dataset slot, then returns that slot. Each setter first requires the owner's
 * CanEditProperty. It then checks the value against the owner's Features, either by a
 * supported-value list, a per-channel flag or a range clamp. Finally it writes the dataset slot
 * and calls the native setter. Channel is read from the native handle on every use, and its value
 * picks the dataset slot each time.
 */
using System;
using System.ComponentModel;

namespace Automation.LordaVia
{
    //
    // Pulse-output chanel of counter device.
    //
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class PoChannel
    {
        /// <summary>
        /// Supplies the Designing and CanEditProperty flags and the Features tables that every
        /// accessor consults.
        /// </summary>
        private CntrCtrlBase m_owner;
        /// <summary>
        /// Holds the cached values; each member is indexed by the channel number, so that number
        /// must be a valid index in every member.
        /// </summary>
        private PoChannelDataSet m_dataset;
        /// <summary>
        /// Native channel handle passed to every TPoChannel call; it is stored as given and never
        /// released in this class.
        /// </summary>
        private IntPtr m_nativeObj;

        /// <summary>
        /// Internal, so instances are created only inside this assembly; the three arguments are
        /// kept as given, with no null check.
        /// </summary>
        internal PoChannel(CntrCtrlBase owner, PoChannelDataSet dataset, IntPtr nativeChannel)
        {
            m_owner = owner;
            m_dataset = dataset;
            m_nativeObj = nativeChannel;
        }
        
        [Browsable(false)]
        public int Channel
        {
            // Not cached: each read of Channel is a native call, and the accessors below make it
            // again for every dataset index they use.
            get{return TPoChannel.getChannel(m_nativeObj);}
        }

        [Description("Enable/Disable noise filter.")]
        public bool NoiseFiltered
        {
            get
            {
                if(!m_owner.Designing)
                {
                    // The native getter returns an integer; any non-zero value is read as true.
                    m_dataset.NoiseFiltered[this.Channel] = (TPoChannel.getNoiseFiltered(m_nativeObj) == 0) ? false : true;
                }
                return m_dataset.NoiseFiltered[this.Channel];
            }
            set
            {
                if (!m_owner.CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                // This is tested after the privilege check, so support is judged only for callers
                // allowed to edit; a device without the filter rejects false as well as true.
                if (!m_owner.Features.NoiseFilterSupported) 
                { 
                    DaqException.xthrow(ErrorCode.ErrorPropNotSpted); 
                }
                    
                m_dataset.NoiseFiltered[this.Channel] = value;
                TPoChannel.setNoiseFiltered(m_nativeObj, value);
            }
        }

        [Description("The pulse width.")]
        public PulseWidth PulseWidth
        {
            get
            {
                if (!m_owner.Designing)
                {
                    // The native call writes straight into the cached slot, so the cache and the
                    // return value always match the device outside design mode.
                    TPoChannel.getPulseWidth(m_nativeObj, out m_dataset.PulseWidth[this.Channel]);
                }
                return m_dataset.PulseWidth[this.Channel];
            }
            set
            {
                if (!m_owner.CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }

                // The high and low periods are clamped on their own, each to its own device range;
                // they are not checked against each other.
                MathInterval hiPeriodRange = m_owner.Features.PoHiPeriodRange;
                // Example: if PoHiPeriodRange is 0.5 to 10 and the caller passes HiPeriod 20 with
                // a LoPeriod of 2 inside its range, HiPeriod becomes 10 and LoPeriod stays 2.
                if (value.HiPeriod < hiPeriodRange.Min)
                {
                    value.HiPeriod = hiPeriodRange.Min;
                }
                else if (value.HiPeriod > hiPeriodRange.Max)
                {
                    value.HiPeriod = hiPeriodRange.Max;
                }

                MathInterval loPeriodRange = m_owner.Features.PoLoPeriodRange;
                if (value.LoPeriod < loPeriodRange.Min)
                {
                    value.LoPeriod = loPeriodRange.Min;
                }
                else if (value.LoPeriod > loPeriodRange.Max)
                {
                    value.LoPeriod = loPeriodRange.Max;
                }

                // The clamped copy is what gets cached and sent, so the caller's struct is left as
                // it was.
                m_dataset.PulseWidth[this.Channel] = value;
                // The clamped value is passed by ref to the native setter only after the cache
                // write, so if the native call fails the cache still holds the clamped value.
                TPoChannel.setPulseWidth(m_nativeObj, ref value);
            }
        }

        [Browsable(false)] 
        [Description("Gate signal polarity.")]
        public SignalPolarity GatePolarity
        {
            get
            {
                if (!m_owner.Designing)
                {
                    m_dataset.GatePolarity[this.Channel] = (int)TPoChannel.getGatePolarity(m_nativeObj);
                }
                return (SignalPolarity)m_dataset.GatePolarity[this.Channel];
            }
            set
            {
                if (!m_owner.CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                // Gate polarities are checked against one device-wide list, not a per-channel one;
                // xthrow receives CheckValue's result, so the writes below run only if it does not
                // throw.
                DaqException.xthrow(Utils.CheckValue(
                    m_owner.Features.PoGatePolarities, value));

                m_dataset.GatePolarity[this.Channel] = (int)value;
                TPoChannel.setGatePolarity(m_nativeObj, value);
            }
        }

        [Browsable(false)]
        [Description("Enable/Disable gate control.")]
        public bool Gated
        {
            get
            {
                if (!m_owner.Designing)
                {
                    m_dataset.Gated[this.Channel] = (TPoChannel.getGated(m_nativeObj) == 0) ? false : true;
                }
                return m_dataset.Gated[this.Channel];
            }
            set
            {
                if (!m_owner.CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }

                // Unlike NoiseFiltered, which reports ErrorPropNotSpted when the feature is
                // missing, a zero gate-control entry for this channel reports
                // ErrorPropValueNotSpted, and it does so for false as well as true.
                if (m_owner.Features.PoGateControlOfChannels[this.Channel] == 0)
                {
                    DaqException.xthrow(ErrorCode.ErrorPropValueNotSpted);
                }

                m_dataset.Gated[this.Channel] = value;
                TPoChannel.setGated(m_nativeObj, value);
            }
        }

        [Browsable(false)]
        [Description("Output signal type.")]
        public OutSignalType OutSignal
        {
            get
            {
                if (!m_owner.Designing)
                {
                    m_dataset.OutSignal[this.Channel] = (int)TPoChannel.getOutSignal(m_nativeObj);
                }
                return (OutSignalType)m_dataset.OutSignal[this.Channel];
            }
            set
            {
                if (!m_owner.CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                // Output signal types are checked against one list shared by all channels.
                DaqException.xthrow(Utils.CheckValue(
                    m_owner.Features.PoOutSignals, value));

                m_dataset.OutSignal[this.Channel] = (int)value;
                TPoChannel.setOutSignal(m_nativeObj, value);
            }
        }   

        [Browsable(false)]
        [Description("Output signal count.")]
        public int OutCount
        {
            get
            {
                if (!m_owner.Designing)
                {
                    m_dataset.OutCount[this.Channel] = TPoChannel.getOutCount(m_nativeObj);
                }
                return m_dataset.OutCount[this.Channel];
            }
            set
            {
                if (!m_owner.CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }

                MathInterval range = m_owner.Features.PoOutCountRange;
                // Unsigned comparison, as with the one-shot delay count: a negative count is seen
                // as very large and clamped to the maximum.
                if ((uint)value < range.Min)
                {
                    // The bounds go through uint to int, so the stored count is a whole number.
                    // Example: with a range of 1 to 65535, 0 is raised to 1 and 70000 is lowered
                    // to 65535.
                    value = (int)(uint)range.Min;
                }
                else if ((uint)value > range.Max)
                {
                    value = (int)(uint)range.Max;
                }

                // The cache is written before the native call, so a failing native set still
                // leaves the new count cached.
                m_dataset.OutCount[this.Channel] = value;
                TPoChannel.setOutCount(m_nativeObj, value);
            }
        }

        [Browsable(false)]
        [Description("Trigger source")]
        public SignalDrop TriggerSource
        {
            get
            {
                if (!m_owner.Designing)
                {
                    // The trigger settings are cached under the Trg-prefixed dataset members
                    // (TrgSource, TrgEdge, TrgAction, TrgDelay), not under names that match the
                    // properties.
                    m_dataset.TrgSource[this.Channel] = (int)TPoChannel.getTriggerSource(m_nativeObj);
                }
                return (SignalDrop)m_dataset.TrgSource[this.Channel];
            }
            set
            {
                if (!m_owner.CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                // Trigger sources are listed per channel; the channel number indexes the feature
                // array.
                SignalDrop[] validValues = m_owner.Features.PoTriggerSources[this.Channel];
                // If the channel number has no entry in PoTriggerSources, indexing fails on the
                // line above, before anything is written.
                DaqException.xthrow(Utils.CheckValue(validValues, value));

                m_dataset.TrgSource[this.Channel] = (int)value;
                TPoChannel.setTriggerSource(m_nativeObj, value);
            }
        }

        [Browsable(false)]
        [Description("Trigger edge")]
        public ActiveSignal TriggerEdge
        {
            get
            {
                if (!m_owner.Designing)
                {
                    m_dataset.TrgEdge[this.Channel] = (int)TPoChannel.getTriggerEdge(m_nativeObj);
                }
                return (ActiveSignal)m_dataset.TrgEdge[this.Channel];
            }
            set
            {
                if (!m_owner.CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }

                // Trigger edge is written with no check against supported values, unlike the other
                // enum settings.
                m_dataset.TrgEdge[this.Channel] = (int)value;
                TPoChannel.setTriggerEdge(m_nativeObj, value);
            }
        }

        [Browsable(false)]
        [Description("Trigger action")]
        public TriggerAction TriggerAction
        {
            get
            {
                if (!m_owner.Designing)
                {
                    m_dataset.TrgAction[this.Channel] = (int)TPoChannel.getTriggerAction(m_nativeObj);
                }
                return (TriggerAction)m_dataset.TrgAction[this.Channel];
            }
            set
            {
                if (!m_owner.CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                // Trigger actions are checked against one device-wide list, like polarities and
                // output signals.
                DaqException.xthrow(Utils.CheckValue(
                    m_owner.Features.PoTriggerActions, value));

                m_dataset.TrgAction[this.Channel] = (int)value;
                TPoChannel.setTriggerAction(m_nativeObj, value);
            }
        }

        [Browsable(false)]
        [Description("Trigger delay count")]
        public double TriggerDelayCount
        {
            get
            {
                if (!m_owner.Designing)
                {
                    m_dataset.TrgDelay[this.Channel] = TPoChannel.getTriggerDelayCount(m_nativeObj);
                }
                return m_dataset.TrgDelay[this.Channel];
            }
            set
            {
                if (!m_owner.CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }

                // The trigger delay is clamped to the device range, not rejected.
                MathInterval range = m_owner.Features.PoTriggerDelayRange;
                // The comparison is done on doubles, so unlike OutCount a negative value is raised
                // to the minimum. Example: with a range of 0 to 1000, -3 becomes 0 and 1500
                // becomes 1000.
                if (value < range.Min)
                {
                    value = range.Min;
                }
                else if (value > range.Max)
                {
                    value = range.Max;
                }

                m_dataset.TrgDelay[this.Channel] = value;
                TPoChannel.setTriggerDelayCount(m_nativeObj, value);    
            }
        }
    }
}
