/*
 * Declares the raw P/Invoke bindings into the native biodaq library for querying a counter feature
 * object's capabilities. Every method takes the native object handle as its first argument and
 * forwards straight to the export named in its EntryPoint, with no managed checks in between.
 * Results come back in three shapes: plain Int32 or Byte values, IntPtr pointers to further native
 * data that callers must wrap themselves, and MathInterval structs filled through an out
 * parameter. The methods keep no state and need no call order among themselves; the only rule is
 * that the handle stays valid for each call.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Automation.LordaVia {
    /// <summary>
    /// Static and internal, so it holds only extern declarations. SuppressUnmanagedCodeSecurity on
    /// each one skips the security stack walk the runtime would otherwise make on every transition
    /// into native code.
    /// </summary>
    internal static class TCntrFeatures {
        /// <summary>
        /// The EntryPoint string must match the native export exactly, while the C# method name may
        /// differ. Renaming a method is harmless, but a wrong string fails only at the first call,
        /// with EntryPointNotFoundException.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getChannelCountMax"), SuppressUnmanagedCodeSecurity]
        public static extern Int32 getChannelCountMax(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getResolution"), SuppressUnmanagedCodeSecurity]
        public static extern Int32 getResolution(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getDataSize"), SuppressUnmanagedCodeSecurity]
        public static extern Int32 getDataSize(IntPtr obj);
        /// <summary>
        /// Returns a raw native pointer, not a managed value. The marshaler never frees IntPtr
        /// results, so the memory stays owned by the native side and must be read through whatever
        /// wrapper the caller builds.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getCapabilities"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getCapabilities(IntPtr obj);
        /// <summary>
        /// Declared as Byte rather than bool, so the default 4-byte BOOL conversion is not applied.
        /// The raw byte reaches the caller unchanged, and the caller decides how to read it.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getNoiseFilterSupported"), SuppressUnmanagedCodeSecurity]
        public static extern Byte getNoiseFilterSupported(IntPtr obj);
        /// <summary>
        /// No element count comes back with this pointer, so the extent of what it addresses has to
        /// be learned some other way. The same holds for every IntPtr-returning getter in this
        /// class.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getNoiseFilterOfChannels"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getNoiseFilterOfChannels(IntPtr obj);
        /// <summary>
        /// The native function writes a MathInterval into the caller's variable. The managed
        /// MathInterval layout has to match the native struct field for field, or both range ends
        /// come back wrong.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getNoiseFilterBlockTimeRange"), SuppressUnmanagedCodeSecurity]
        public static extern void getNoiseFilterBlockTimeRange(IntPtr obj, out MathInterval x);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getMeasurementTimeoutRange"), SuppressUnmanagedCodeSecurity]
        public static extern void getMeasurementTimeoutRange(IntPtr obj, out MathInterval x);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getEcClockSources"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getEcClockSources(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getEcClockPolarities"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getEcClockPolarities(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getEcGatePolarities"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getEcGatePolarities(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getEcGateControlOfChannels"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getEcGateControlOfChannels(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getFmMethods"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getFmMethods(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getOsClockSources"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getOsClockSources(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getOsClockPolarities"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getOsClockPolarities(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getOsGateSources"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getOsGateSources(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getOsGatePolarities"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getOsGatePolarities(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getOsOutSignals"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getOsOutSignals(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getOsDelayCountRange"), SuppressUnmanagedCodeSecurity]
        public static extern void getOsDelayCountRange(IntPtr obj, out MathInterval x);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getTmrGateControlOfChannels"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getTmrGateControlOfChannels(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getTmrGatePolarities"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getTmrGatePolarities(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getTmrOutSignals"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getTmrOutSignals(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getTmrFrequencyRange"), SuppressUnmanagedCodeSecurity]
        public static extern void getTmrFrequencyRange(IntPtr obj, out MathInterval x);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getPiCascadeGroup"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getPiCascadeGroup(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getPoGateControlOfChannels"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getPoGateControlOfChannels(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getPoGatePolarities"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getPoGatePolarities(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getPoOutSignals"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getPoOutSignals(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getPoHiPeriodRange"), SuppressUnmanagedCodeSecurity]
        public static extern void getPoHiPeriodRange(IntPtr obj, out MathInterval x);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getPoLoPeriodRange"), SuppressUnmanagedCodeSecurity]
        public static extern void getPoLoPeriodRange(IntPtr obj, out MathInterval x);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getPoOutCountRange"), SuppressUnmanagedCodeSecurity]
        public static extern void getPoOutCountRange(IntPtr obj, out MathInterval x);
        /// <summary>
        /// Returns only a count. The Po trigger sources, actions and delay range below take no
        /// trigger index, unlike getTriggerSources and its siblings further down.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getPoTriggerCount"), SuppressUnmanagedCodeSecurity]
        public static extern Int32 getPoTriggerCount(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getPoTriggerSources"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getPoTriggerSources(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getPoTriggerActions"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getPoTriggerActions(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getPoTriggerDelayRange"), SuppressUnmanagedCodeSecurity]
        public static extern void getPoTriggerDelayRange(IntPtr obj, out MathInterval x);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getUdCountingTypes"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getUdCountingTypes(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getUdInitialValues"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getUdInitialValues(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getUdSnapEventSources"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getUdSnapEventSources(IntPtr obj);
        /// <summary>
        /// Despite its plural name, this fills a MathInterval like the range getters rather than
        /// returning a pointer like the other Ud getters.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getUdValueResetTimes"), SuppressUnmanagedCodeSecurity]
        public static extern void getUdValueResetTimes(IntPtr obj, out MathInterval x);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getCcpGateControlOfChannels"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getCcpGateControlOfChannels(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getCcpGatePolarities"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getCcpGatePolarities(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getCcpOutSignals"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getCcpOutSignals(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getCcpHiPeriodRange"), SuppressUnmanagedCodeSecurity]
        public static extern void getCcpHiPeriodRange(IntPtr obj, out MathInterval x);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getCcpLoPeriodRange"), SuppressUnmanagedCodeSecurity]
        public static extern void getCcpLoPeriodRange(IntPtr obj, out MathInterval x);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getCcpOutCountRange"), SuppressUnmanagedCodeSecurity]
        public static extern void getCcpOutCountRange(IntPtr obj, out MathInterval x);
        /// <summary>
        /// A second Byte flag, read the same way as getNoiseFilterSupported, with no bool
        /// conversion.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getCcpDataCtrlCodeSupported"), SuppressUnmanagedCodeSecurity]
        public static extern Byte getCcpDataCtrlCodeSupported(IntPtr obj);
        /// <summary>
        /// Gives the number of triggers. The trigger argument of the next three calls is forwarded
        /// unchanged to native code, so any range check has to be made by the caller against this
        /// count.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getTriggerCount"), SuppressUnmanagedCodeSecurity]
        public static extern Int32 getTriggerCount(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getTriggerSources"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getTriggerSources(IntPtr obj, int trigger);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getTriggerActions"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getTriggerActions(IntPtr obj, int trigger);
        /// <summary>
        /// Takes both the trigger index and an out MathInterval, so reading the delay range of
        /// every trigger takes one call per index.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getTriggerDelayRange"), SuppressUnmanagedCodeSecurity]
        public static extern void getTriggerDelayRange(IntPtr obj, int trigger, out MathInterval value);
        /// <summary>
        /// There are four per-mode sample clock source getters but only one getSampleClockRange,
        /// which takes no mode argument. The same range query therefore applies whichever source
        /// list was read.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getEcSampleClockSources"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getEcSampleClockSources(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getPiSampleClockSources"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getPiSampleClockSources(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getPoSampleClockSources"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getPoSampleClockSources(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getUdSampleClockSources"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getUdSampleClockSources(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getSampleClockRange"), SuppressUnmanagedCodeSecurity]
        public static extern void getSampleClockRange(IntPtr obj, out MathInterval value);
        /// <summary>
        /// The Abs getters return only pointers and take no index, so every value has to be read
        /// through the returned native data.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getAbsCodingTypes"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getAbsCodingTypes(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getAbsBaudrates"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getAbsBaudrates(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getAbsErrorRetTypes"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getAbsErrorRetTypes(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getAbsOutSignals"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getAbsOutSignals(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCntrFeatures_getAbsLatchSignalEdges"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getAbsLatchSignalEdges(IntPtr obj);
    }
}
