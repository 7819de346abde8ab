/*
 * Exposes the TAiFeatures_ query entry points of the native biodaq library as static extern
 * methods. Each one takes the native object handle as its first argument and forwards straight to
 * the same-named export. Nothing is cached or converted on the managed side. Scalar answers come
 * back as int, double or enum, several answers as raw bytes, lists as opaque IntPtr values, and
 * ranges through an out MathInterval that the native code fills. Per-trigger queries take one more
 * integer after the handle to select the trigger, and no query in this class returns an ErrorCode.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Automation.LordaVia
{
    /// <summary>
    /// Every member is extern, so the class holds no state of its own, and whatever handle obj
    /// carries goes to native code without any managed-side check.
    /// </summary>
    static class TAiFeatures
    {
        /// <summary>
        /// DllImport gives no CallingConvention, so the platform default (Winapi) applies here and
        /// to every other entry point in these classes. SuppressUnmanagedCodeSecurity skips the
        /// per-call security stack walk on runtimes that perform one.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getResolution")]
        [SuppressUnmanagedCodeSecurity]
        public static extern int getResolution(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getDataSize")]
        [SuppressUnmanagedCodeSecurity]
        public static extern int getDataSize(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getDataMask")]
        [SuppressUnmanagedCodeSecurity]
        public static extern int getDataMask(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getChannelCountMax")]
        [SuppressUnmanagedCodeSecurity]
        public static extern int getChannelCountMax(IntPtr obj);
        /// <summary>
        /// The native integer result is reinterpreted as AiChannelType without validation, so a
        /// value the enum does not name still comes back typed as AiChannelType.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getChannelType")]
        [SuppressUnmanagedCodeSecurity]
        public static extern AiChannelType getChannelType(IntPtr obj);
        /// <summary>
        /// Returned as a raw byte rather than bool, so the caller decides how to interpret it. The
        /// same holds for every other byte-returning query below.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getOverallValueRange")]
        [SuppressUnmanagedCodeSecurity]
        public static extern byte getOverallValueRange(IntPtr obj);
        /// <summary>
        /// The IntPtr is handed back untouched. This class neither reads the memory it points at
        /// nor frees it, so its layout and lifetime are settled between the caller and the native
        /// library.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getValueRanges")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getValueRanges(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getBurnoutReturnTypes")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getBurnoutReturnTypes(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getOverallConnection")]
        [SuppressUnmanagedCodeSecurity]
        public static extern byte getOverallConnection(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getConnectionTypes")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getConnectionTypes(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getCouplingTypes")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getCouplingTypes(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getIepeTypes")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getIepeTypes(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getImpedanceTypes")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getImpedanceTypes(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getFilterTypes")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getFilterTypes(IntPtr obj);
        /// <summary>
        /// The native function writes the interval into the caller's variable through the out
        /// parameter, so the managed MathInterval layout has to match what the native side writes.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getFilterCutoffFreqRange")]
        [SuppressUnmanagedCodeSecurity]
        public static extern void getFilterCutoffFreqRange(IntPtr obj, out MathInterval x);
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getFilterCutoffFreq1Range")]
        [SuppressUnmanagedCodeSecurity]
        public static extern void getFilterCutoffFreq1Range(IntPtr obj, out MathInterval x);
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getThermoSupported")]
        [SuppressUnmanagedCodeSecurity]
        public static extern byte getThermoSupported(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getCjcChannels")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getCjcChannels(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getBufferedAiSupported")]
        [SuppressUnmanagedCodeSecurity]
        public static extern byte getBufferedAiSupported(IntPtr obj);
        /// <summary>
        /// The result is cast to SamplingMethod as is, with no check that the value is one the enum
        /// names.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getSamplingMethod")]
        [SuppressUnmanagedCodeSecurity]
        public static extern SamplingMethod getSamplingMethod(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getChannelStartBase")]
        [SuppressUnmanagedCodeSecurity]
        public static extern int getChannelStartBase(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getChannelCountBase")]
        [SuppressUnmanagedCodeSecurity]
        public static extern int getChannelCountBase(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getConvertClockSources")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getConvertClockSources(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getConvertClockRange")]
        [SuppressUnmanagedCodeSecurity]
        public static extern void getConvertClockRange(IntPtr obj, out MathInterval value);
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getBurstScanSupported")]
        [SuppressUnmanagedCodeSecurity]
        public static extern byte getBurstScanSupported(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getScanClockSources")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getScanClockSources(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getScanClockRange")]
        [SuppressUnmanagedCodeSecurity]
        public static extern void getScanClockRange(IntPtr obj, out MathInterval x);
        /// <summary>
        /// Returns a plain int directly, with no separate error result to tell a failure apart from
        /// a real count.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getScanCountMax")]
        [SuppressUnmanagedCodeSecurity]
        public static extern int getScanCountMax(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getTriggerCount")]
        [SuppressUnmanagedCodeSecurity]
        public static extern int getTriggerCount(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getRetriggerable")]
        [SuppressUnmanagedCodeSecurity]
        public static extern byte getRetriggerable(IntPtr obj);
        /// <summary>
        /// The second argument is named reserved and is forwarded exactly as the caller passes it.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getTriggerFilterTypes")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getTriggerFilterTypes(IntPtr obj, int reserved);
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getTriggerFilterCutoffFreqRange")]
        [SuppressUnmanagedCodeSecurity]
        public static extern void getTriggerFilterCutoffFreqRange(IntPtr obj, int reserved, out MathInterval x);
        /// <summary>
        /// The trigger argument selects which trigger is queried and is forwarded without a range
        /// check. The returned IntPtr is not read or freed here.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getTriggerActions")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getTriggerActions(IntPtr obj, int trigger);
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getTriggerDelayRange")]
        [SuppressUnmanagedCodeSecurity]
        public static extern void getTriggerDelayRange(IntPtr obj, int trigger, out MathInterval x);
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getTriggerSources")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getTriggerSources(IntPtr obj, int trigger);
        /// <summary>
        /// Returns ValueRange by value straight from native code, with no conversion on the managed
        /// side.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getTriggerSourceVrg")]
        [SuppressUnmanagedCodeSecurity]
        public static extern ValueRange getTriggerSourceVrg(IntPtr obj, int trigger);
        /// <summary>
        /// This query returns a double, while the step query below returns an int, though both take
        /// the same trigger selector.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getTriggerHysteresisIndexMax")]
        [SuppressUnmanagedCodeSecurity]
        public static extern double getTriggerHysteresisIndexMax(IntPtr obj, int trigger);
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getTriggerHysteresisIndexStep")]
        [SuppressUnmanagedCodeSecurity]
        public static extern int getTriggerHysteresisIndexStep(IntPtr obj, int trigger);
        /// <summary>
        /// Returns a double directly and, like every query in this class, has no ErrorCode result.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TAiFeatures_getTimestampResolution")]
        [SuppressUnmanagedCodeSecurity]
        public static extern double getTimestampResolution(IntPtr obj);
    }
}
