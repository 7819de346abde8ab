/*
 * Wraps a native analog-output feature handle and reports its capabilities as read-only
 * properties, each forwarding to a TAoFeatures call with that handle. Integer flags become bool by
 * testing for nonzero. Ranges come back through out parameters into a MathInterval. List-valued
 * features arrive as a native pointer that TArray turns into a managed array. Trigger features
 * take a trigger index, 0 for the first trigger and 1 for the second, and both Supported flags are
 * derived from TriggerCount.
 */
using System;

namespace Automation.LordaVia
{
    /// <summary>
    /// Read-only view of analog output capabilities. Every property queries the native object on
    /// each access, so nothing is cached.
    /// </summary>
    public sealed class AoFeatures
    {
        /// <summary>
        /// Set once in the constructor and never reassigned; every getter passes it unchanged to
        /// the native side, and nothing here releases it.
        /// </summary>
        private IntPtr m_nativeObj;

        /// <summary>
        /// Only code in this assembly can create an instance, and the pointer is stored as given,
        /// with no check for IntPtr.Zero.
        /// </summary>
        internal AoFeatures(IntPtr nativeFeatures)
        {
            m_nativeObj = nativeFeatures;
        }

        public int Resolution
        {
            get { return TAoFeatures.getResolution(m_nativeObj); }
        }

        public int DataSize
        {
            get { return TAoFeatures.getDataSize(m_nativeObj); }
        }

        public int DataMask
        {
            get { return TAoFeatures.getDataMask(m_nativeObj); }
        }

        public int ChannelCountMax
        {
            get { return TAoFeatures.getChannelCountMax(m_nativeObj); }
        }

        /// <summary>
        /// Converts the native array through TArray; the true argument is passed on to that
        /// conversion.
        /// </summary>
        public ValueRange[] ValueRanges
        {
            get
            {
                IntPtr ptrTarget = TAoFeatures.getValueRanges(m_nativeObj);
                return TArray.ToValueRange(ptrTarget, true);
            }
        }

        public bool ExternalRefAntiPolar
        {
            // The native getter returns an integer, so any nonzero value, such as 1 or -1, reads
            // as true and only 0 reads as false.
            get { return TAoFeatures.getExternalRefAntiPolar(m_nativeObj) != 0; }
        }

        /// <summary>
        /// The native call fills the struct through an out parameter.
        /// </summary>
        public MathInterval ExternalRefRange
        {
            get
            {
                MathInterval interval;
                TAoFeatures.getExternalRefRange(m_nativeObj, out interval);
                return interval;
            }
        }

        public bool BufferedAoSupported
        {
            get { return TAoFeatures.getBufferedAoSupported(m_nativeObj) != 0; }
        }

        public SamplingMethod SamplingMethod
        {
            get { return TAoFeatures.getSamplingMethod(m_nativeObj); }
        }

        public int ChannelStartBase
        {
            get { return TAoFeatures.getChannelStartBase(m_nativeObj); }
        }

        public int ChannelCountBase
        {
            get { return TAoFeatures.getChannelCountBase(m_nativeObj); }
        }

        /// <summary>
        /// Each read builds a new array from the native list, so two reads give separate arrays.
        /// </summary>
        public SignalDrop[] ConvertClockSources
        {
            get
            {
                IntPtr ptrTarget = TAoFeatures.getConvertClockSources(m_nativeObj);
                return TArray.ToSignalDrop(ptrTarget, true);
            }
        }

        public MathInterval ConvertClockRange
        {
            get
            {
                MathInterval interval;
                TAoFeatures.getConvertClockRange(m_nativeObj, out interval);
                return interval;
            }
        }

        /// <summary>
        /// Drives both Supported flags: a count of 0 makes both false, 1 makes only
        /// TriggerSupported true, and 2 or more makes both true.
        /// </summary>
        public Int32 TriggerCount
        {
            get { return TAoFeatures.getTriggerCount(m_nativeObj); }
        }

        /// <summary>
        /// Hidden from designers and IntelliSense but still public and callable; unlike the trigger
        /// getters it takes no trigger index.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool Retriggerable
        {
            get { return TAoFeatures.getRetriggerable(m_nativeObj) != 0; }
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool TriggerSupported
        {
            // Derived from TriggerCount; any nonzero count means trigger 0 exists.
            get { return TriggerCount != 0; }
        }

        public TriggerAction[] TriggerActions
        {
            get
            {
                // Index 0 selects the first trigger. The Trigger1 properties below pass 1 for the
                // second trigger.
                IntPtr ptrTarget = TAoFeatures.getTriggerActions(m_nativeObj, 0);
                return TArray.ToTriggerAction(ptrTarget, true);
            }
        }

        public MathInterval TriggerDelayRange
        {
            get
            {
                MathInterval interval;
                // Index 0 selects the first trigger's delay range, matching the index used by
                // TriggerActions and TriggerSources.
                TAoFeatures.getTriggerDelayRange(m_nativeObj, 0, out interval);
                return interval;
            }
        }

        public SignalDrop[] TriggerSources
        {
            get
            {
                IntPtr ptrTarget = TAoFeatures.getTriggerSources(m_nativeObj, 0);
                return TArray.ToSignalDrop(ptrTarget, true);
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.ComponentModel.Browsable(false)]
        public bool Trigger1Supported
        {
            // The second trigger exists only when at least two triggers are reported.
            get { return TriggerCount > 1; }
        }

        public TriggerAction[] Trigger1Actions
        {
            get
            {
                // The Trigger1 getters pass index 1 without consulting Trigger1Supported, so what
                // they return when only one trigger exists is decided by the native side.
                IntPtr ptrTarget = TAoFeatures.getTriggerActions(m_nativeObj, 1);
                return TArray.ToTriggerAction(ptrTarget, true);
            }
        }

        public MathInterval Trigger1DelayRange
        {
            get
            {
                MathInterval interval;
                // Same out-parameter pattern as TriggerDelayRange, but for the second trigger.
                TAoFeatures.getTriggerDelayRange(m_nativeObj, 1, out interval);
                return interval;
            }
        }

        public SignalDrop[] Trigger1Sources
        {
            get
            {
                // Converted with the same TArray call and flag as TriggerSources, differing only
                // in the trigger index.
                IntPtr ptrTarget = TAoFeatures.getTriggerSources(m_nativeObj, 1);
                return TArray.ToSignalDrop(ptrTarget, true);
            }
        }
    }
}
