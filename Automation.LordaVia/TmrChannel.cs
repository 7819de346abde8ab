/*
 * Exposes the settings of one timer/pulse-generator counter channel, using the owner's design-mode
 * and edit-permission flags, its Features tables, and a dataset slot per channel as a cache.
 * Getters refresh the slot from the native handle outside design mode and then return the slot.
 * Setters check permission, then validate or clamp the value, then write the slot before calling
 * the native setter. Channel is read from the native handle on each access, and its value chooses
 * the slot.
 */
using System;
using System.ComponentModel;

namespace Automation.LordaVia
{
    //
    // Timer/pulse-generator channel of counter device.
    // 
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TmrChannel
    {
        /// <summary>
        /// Source of the Designing and CanEditProperty flags and the Features tables used by every
        /// accessor.
        /// </summary>
        private CntrCtrlBase m_owner;
        /// <summary>
        /// Cache whose members are indexed by channel number; that number must be a valid index in
        /// each of them.
        /// </summary>
        private TmrChannelDataSet m_dataset;
        /// <summary>
        /// Native channel handle passed to every TTmrChannel call.
        /// </summary>
        private IntPtr m_nativeObj;

        internal TmrChannel(CntrCtrlBase owner, TmrChannelDataSet dataset, IntPtr nativeChannel)
        {
            m_owner = owner;
            m_dataset = dataset;
            m_nativeObj = nativeChannel;
        }
        
        [Browsable(false)]
        public int Channel 
        {
            // Each read is a native call, made again each time an accessor indexes the dataset.
            get{return TTmrChannel.getChannel(m_nativeObj);}
        }

        [Description("Enable/Disable noise filter.")]
        public bool NoiseFiltered 
        {
            get
            {
                if(!m_owner.Designing)
                {
                    // Any non-zero integer from the native getter is read as true.
                    m_dataset.NoiseFiltered[this.Channel] = (TTmrChannel.getNoiseFiltered(m_nativeObj) == 0) ? false : true;
                }
                return m_dataset.NoiseFiltered[this.Channel];
            }
            set
            {
                if (!m_owner.CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                // A device without noise filter support rejects the set even when the value is
                // false.
                if (!m_owner.Features.NoiseFilterSupported) 
                { 
                    DaqException.xthrow(ErrorCode.ErrorPropNotSpted); 
                }

                m_dataset.NoiseFiltered[this.Channel] = value;
                // The cache is written first, so if the native setter fails the cache still holds
                // the new value.
                TTmrChannel.setNoiseFiltered(m_nativeObj, value);
            }
        }

        [Description("Timer/Pulse frequency.")]
        public double Frequency
        {
            get
            {
                if (!m_owner.Designing)
                {
                    // Outside design mode, reading returns whatever the native layer reports, and
                    // that replaces the value the setter cached.
                    m_dataset.Frequency[this.Channel] = TTmrChannel.getFrequency(m_nativeObj);
                }
                return m_dataset.Frequency[this.Channel];
            }
            set
            {
                if (!m_owner.CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }

                // Frequency is clamped to the device range, not rejected. For example, with a
                // range of 1 to 1000, a value of 5000 is stored as 1000.
                MathInterval range = m_owner.Features.TmrFrequencyRange;
                // The comparison is done on doubles, so a negative value is raised to the minimum
                // rather than wrapping to the maximum.
                if (value < range.Min)
                {
                    value = range.Min;
                }
                else if (value > range.Max)
                {
                    value = range.Max;
                }

                m_dataset.Frequency[this.Channel] = value;
                TTmrChannel.setFrequency(m_nativeObj, value);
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
                    m_dataset.GatePolarity[this.Channel] = (int)TTmrChannel.getGatePolarity(m_nativeObj);
                }
                return (SignalPolarity)m_dataset.GatePolarity[this.Channel];
            }
            set
            {
                if (!m_owner.CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                // Gate polarities come from one device-wide list; the cache and device writes
                // below run only if xthrow does not throw for CheckValue's result.
                DaqException.xthrow(Utils.CheckValue(
                    m_owner.Features.TmrGatePolarities, value));

                m_dataset.GatePolarity[this.Channel] = (int)value;
                TTmrChannel.setGatePolarity(m_nativeObj, value);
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
                    m_dataset.Gated[this.Channel] = (TTmrChannel.getGated(m_nativeObj) == 0) ? false : true;
                }
                return m_dataset.Gated[this.Channel];
            }
            set
            {
                if (!m_owner.CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }

                // Gate control is allowed per channel; a zero entry for this channel rejects any
                // Gated value, even false.
                if (m_owner.Features.TmrGateControlOfChannels[this.Channel] == 0)
                {
                    DaqException.xthrow(ErrorCode.ErrorPropValueNotSpted);
                }

                m_dataset.Gated[this.Channel] = value;
                TTmrChannel.setGated(m_nativeObj, value);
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
                    m_dataset.OutSignal[this.Channel] = (int)TTmrChannel.getOutSignal(m_nativeObj);
                }
                return (OutSignalType)m_dataset.OutSignal[this.Channel];
            }
            set
            {
                if (!m_owner.CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                // Output signal types are checked against one list for all channels, and a
                // rejected value leaves both the cache and the device unchanged.
                DaqException.xthrow(Utils.CheckValue(
                    m_owner.Features.TmrOutSignals, value));

                m_dataset.OutSignal[this.Channel] = (int)value;
                TTmrChannel.setOutSignal(m_nativeObj, value);
            }
        }     
    }    
}
