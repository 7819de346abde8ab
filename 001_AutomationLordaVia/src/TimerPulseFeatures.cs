using System;
using System.ComponentModel;

namespace Automation.LordaVia
{
    public sealed class TimerPulseFeatures : CntrFeatures
    {
        internal TimerPulseFeatures(TimerPulseCtrl owner)
            : base(owner)
        {
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("The property is obsolete.")]
        public bool TimerEventSupported
        {
            get
            {
                // Always false; it is kept only so older callers still compile.
                return false;
            }
        }
        public MathInterval TimerFrequencyRange
        {
            get
            {
                MathInterval range;
                ErrorCode err = m_owner.Module.Property.Get(PropertyId.CFG_FeatureTmrFrequencyRange, out range);
                // A failed query is not thrown; the interval comes back with Type None, and
                // callers must check Type before reading its bounds.
                if (err != ErrorCode.Success)
                    range.Type = MathIntervalType.None;
                return range;
            }
        }


    }
}
