/*
 * Exposes one one-shot counter channel as a property-grid object whose settings mirror a native
 * channel handle and a per-device cache. Each getter refreshes its slot in the OsChannelDataSet
 * from the native object unless the owner is in design mode, then returns the cached slot, so at
 * design time the cache alone answers. Each setter first requires the owner to allow editing,
 * checks the value against the owner's feature description, then writes the cache and then the
 * native channel. Cache slots are addressed by the channel number the native object reports.
 */
using System;
using System.ComponentModel;

namespace Automation.LordaVia
{
    //
    //One-shot channel of counter device
    //
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class OsChannel
    {
        /// <summary>
        /// Supplies the design-mode flag, the edit permission and the feature limits that the
        /// accessors consult.
        /// </summary>
        private CntrCtrlBase m_owner;
        /// <summary>
        /// Cache shared with the other channels of the same device; this instance reads and writes
        /// only the slot at its own channel number.
        /// </summary>
        private OsChannelDataSet m_dataset;
        private IntPtr m_nativeObj;

        /// <summary>
        /// Built only inside the assembly, where the owner, the shared cache and the native channel
        /// handle are paired up.
        /// </summary>
        internal OsChannel(CntrCtrlBase owner, OsChannelDataSet dataset, IntPtr nativeChannel)
        {
            m_owner = owner;
            m_dataset = dataset;
            m_nativeObj = nativeChannel;
        }
        
        [Browsable(false)]
        public int Channel
        {
            // Read from the native object on each access and used as the cache index, so it must
            // stay below the length the dataset arrays were sized with.
            get{return TOsChannel.getChannel(m_nativeObj);}
        }

        [Description("Enable/Disable noise filter.")]
        public bool NoiseFiltered 
        {
            get
            {
                // Outside design mode the native value overwrites the cache; a native zero becomes
                // false and any other number becomes true.
                if(!m_owner.Designing)
                {
                    m_dataset.NoiseFiltered[this.Channel] = (TOsChannel.getNoiseFiltered(m_nativeObj) == 0) ? false : true;
                }
                return m_dataset.NoiseFiltered[this.Channel];
            }
            set
            {
                // The permission check runs before the feature check, so an owner that refuses
                // edits reports that error even on a device without a noise filter.
                if (!m_owner.CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                if (!m_owner.Features.NoiseFilterSupported)
                {
                    DaqException.xthrow(ErrorCode.ErrorPropNotSpted);
                }

                // Cache and native object receive the same value, so a design-time read returns
                // what was last set.
                m_dataset.NoiseFiltered[this.Channel] = value;
                TOsChannel.setNoiseFiltered(m_nativeObj, value);
            }
        }

        [Description("The delay count.")]
        public int DelayCount 
        {
            get
            {
                if (!m_owner.Designing)
                {
                    m_dataset.DelayCount[this.Channel] = TOsChannel.getDelayCount(m_nativeObj);
                }
                return m_dataset.DelayCount[this.Channel];
            }
            set
            {
                if (!m_owner.CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }

                // Out-of-range values are clamped rather than rejected: with a range of 10 to
                // 1000, 5 becomes 10 and 5000 becomes 1000. The comparison is done on uint, so a
                // negative value such as -1 reads as 4294967295 and is clamped to Max.
                MathInterval range = m_owner.Features.OsDelayCountRange;
                if ((uint)value < range.Min)
                {
                    value = (int)(uint)range.Min;
                }
                else if ((uint)value > range.Max)
                {
                    value = (int)(uint)range.Max;
                }

                m_dataset.DelayCount[this.Channel] = value;
                TOsChannel.setDelayCount(m_nativeObj, value);
            }
        }

        [Browsable(false)]
        [Description("Clock signal source.")]
        public SignalDrop ClockSource
        {
            get
            {
                if (!m_owner.Designing)
                {
                    // The native enum is kept as int in the cache and cast back to SignalDrop on
                    // return.
                    m_dataset.ClockSource[this.Channel] = (int)TOsChannel.getClockSource(m_nativeObj);
                }
                return (SignalDrop)m_dataset.ClockSource[this.Channel];
            }
            set
            {
                if (!m_owner.CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                // Allowed clock sources are looked up for this channel number, unlike the polarity
                // and output-signal lists, which hold for the whole device.
                ErrorCode errorCode = Utils.CheckValue(
                    m_owner.Features.OsClockSources[this.Channel], value);
                // The check result goes to DaqException.xthrow before anything is stored in the
                // cache or the native object.
                DaqException.xthrow(errorCode);

                m_dataset.ClockSource[this.Channel] = (int)value;
                TOsChannel.setClockSource(m_nativeObj, value);
            }
        }

        [Browsable(false)]
        [Description("Clock signal polarity.")]
        public SignalPolarity ClockPolarity
        {
            get
            {
                if (!m_owner.Designing)
                {
                    m_dataset.ClockPolarity[this.Channel] = (int)TOsChannel.getClockPolarity(m_nativeObj);
                }
                return (SignalPolarity)m_dataset.ClockPolarity[this.Channel];
            }
            set
            {
                if (!m_owner.CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                // Polarity is checked against one device-wide list rather than a per-channel one.
                DaqException.xthrow(Utils.CheckValue(
                    m_owner.Features.OsClockPolarities, value));

                m_dataset.ClockPolarity[this.Channel] = (int)value;
                TOsChannel.setClockPolarity(m_nativeObj, value);
            }
        }

        [Browsable(false)] 
        [Description("Gate signal source.")]
        public SignalDrop GateSource
        {
            get
            {
                if (!m_owner.Designing)
                {
                    m_dataset.GateSource[this.Channel] = (int)TOsChannel.getGateSource(m_nativeObj);
                }
                return (SignalDrop)m_dataset.GateSource[this.Channel];
            }
            set
            {
                if (!m_owner.CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                // Gate sources, like clock sources, are checked against the list for this channel
                // number.
                DaqException.xthrow(Utils.CheckValue(
                    m_owner.Features.OsGateSources[this.Channel], value));

                m_dataset.GateSource[this.Channel] = (int)value;
                TOsChannel.setGateSource(m_nativeObj, value);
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
                    m_dataset.GatePolarity[this.Channel] = (int)TOsChannel.getGatePolarity(m_nativeObj);
                }
                return (SignalPolarity)m_dataset.GatePolarity[this.Channel];
            }
            set
            {
                if (!m_owner.CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                DaqException.xthrow(Utils.CheckValue(
                    m_owner.Features.OsGatePolarities, value));

                m_dataset.GatePolarity[this.Channel] = (int)value;
                TOsChannel.setGatePolarity(m_nativeObj, value);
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
                    m_dataset.OutSignal[this.Channel] = (int)TOsChannel.getOutSignal(m_nativeObj);
                }
                return (OutSignalType)m_dataset.OutSignal[this.Channel];
            }
            set
            {
                if (!m_owner.CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                // Output signal types come from one device-wide list, checked before the cache and
                // native object are written.
                DaqException.xthrow(Utils.CheckValue(
                    m_owner.Features.OsOutSignals, value));

                m_dataset.OutSignal[this.Channel] = (int)value;
                TOsChannel.setOutSignal(m_nativeObj, value);
            }
        }    
    }    
}
