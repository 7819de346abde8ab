using System;
using System.ComponentModel;

namespace Automation.LordaVia
{
    public sealed class PwModulatorFeatures : CntrFeatures
    {
        internal PwModulatorFeatures(PwModulatorCtrl owner)
            : base(owner)
        {
        }
        public MathInterval HiPeriodRange
        {
            get
            {
                MathInterval period;
                // A failed query never throws: the interval comes back with Type None, so callers
                // must check Type before trusting Min and Max.
                ErrorCode err = m_owner.Module.Property.Get(PropertyId.CFG_FeaturePoHiPeriodRange, out period);
                if (err != ErrorCode.Success)
                    period.Type = MathIntervalType.None;
                return period;
            }
        }
        public MathInterval LoPeriodRange
        {
            get
            {
                MathInterval period;
                ErrorCode err = m_owner.Module.Property.Get(PropertyId.CFG_FeaturePoLoPeriodRange, out period);
                if (err != ErrorCode.Success)
                    period.Type = MathIntervalType.None;
                return period;
            }
        }
    }
}
