/*
 * Exposes one pulse-width-measurement channel for property-grid editing, backed by a native
 * channel handle and a per-device PiChannelDataSet cache. Getters refresh the cache slot for this
 * channel from the native object unless the owner is designing, then return the cached value;
 * setters check the owner's edit permission, store into the cache and pass the value to the native
 * channel.
 */
using System;
using System.ComponentModel;

namespace Automation.LordaVia
{
    //
    // Pulse-width-measurement channel of counter device.
    //
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class PiChannel
    {
        private CntrCtrlBase m_owner;
        private PiChannelDataSet m_dataset;
        private IntPtr m_nativeObj;

        internal PiChannel(CntrCtrlBase owner, PiChannelDataSet dataset, IntPtr nativeChannel)
        {
            m_owner = owner;
            m_dataset = dataset;
            m_nativeObj = nativeChannel;
        }
        
        [Browsable(false)]
        public int Channel 
        { 
            get{return TPiChannel.getChannel(m_nativeObj);}
        }

        [Description("Enable/Disable noise filter.")]
        public bool NoiseFiltered
        {
            get
            {
                // In design mode the cache alone answers; otherwise a nonzero native flag reads as
                // true and is written into the cache first.
                if(!m_owner.Designing)
                {
                    m_dataset.NoiseFiltered[this.Channel] = (TPiChannel.getNoiseFiltered(m_nativeObj) == 0) ? false : true;
                }
                return m_dataset.NoiseFiltered[this.Channel];
            }
            set
            {
                if (!m_owner.CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }
                // The noise filter is also refused when the owner's features report no support for
                // it.
                if (!m_owner.Features.NoiseFilterSupported) 
                {
                    DaqException.xthrow(ErrorCode.ErrorPropNotSpted); 
                }

                m_dataset.NoiseFiltered[this.Channel] = value;
                TPiChannel.setNoiseFiltered(m_nativeObj, value);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description("Pulse width measurement time up setting.")]
        public double Timeup
        {
            get
            {
                if (!m_owner.Designing)
                {
                    m_dataset.Timeup[this.Channel] = TPiChannel.getTimeup(m_nativeObj);
                }
                return m_dataset.Timeup[this.Channel];
            }
            set
            {
                // Timeup gets only the permission check; no range is applied before the value
                // reaches the cache and the native object.
                if (!m_owner.CanEditProperty)
                {
                    DaqException.xthrow(ErrorCode.ErrorPrivilegeNotHeld);
                }

                m_dataset.Timeup[this.Channel] = value;
                TPiChannel.setTimeup(m_nativeObj, value);
            }
        }
    }
}
