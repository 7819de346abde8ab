using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Automation.LordaVia {
    /// <summary>
    /// The features class of analog input function
    /// </summary>
    public sealed class AiFeatures {
        /// <summary>
        /// The pointer is handed in by the caller and this class never releases it. It is usable
        /// only while the native object it came from is alive.
        /// </summary>
        private IntPtr m_nativeObj;
        /// <param name="nativeFeatures">Analog input automatic detected features</param>
        internal AiFeatures(IntPtr nativeFeatures) { m_nativeObj = nativeFeatures; }
        /// <summary>
        /// Gets the highest resolution of analog input channels in feature,
        /// the resolution unit is bit.
        /// </summary>
        public int Resolution {
            get { return TAiFeatures.getResolution(m_nativeObj); }
        }
        /// <summary>
        /// Gets the quantity of bytes that a sampling point of all channels 
        /// will occupy in the buffer memory device.
        /// </summary>
        public int DataSize {
            get { return TAiFeatures.getDataSize(m_nativeObj); }
        }

        /// <summary>
        /// Gets the number whose high "Resolution" bit are all 1s in a sampling valid data.
        /// </summary>
        public int DataMask {
            get { return TAiFeatures.getDataMask(m_nativeObj); }
        }
        /// <summary>
        /// Gets the timer ticks-per-second of time stamps in the buffer memory device.
        /// It equals to the timer frequency of the device.
        /// </summary>
        public double TimestampResolution {
            // Dividing a timestamp difference in ticks by this value gives seconds. At 1,000,000
            // ticks per second, 2,500 ticks are 0.0025 s.
            get { return TAiFeatures.getTimestampResolution(m_nativeObj); }
        }
        /// <summary>
        /// Gets the maximum channel count (a channel also called a physical channel) 
        /// that analog input function can be open at the same time in normal mode.
        /// </summary>
        public int ChannelCountMax {
            get { return TAiFeatures.getChannelCountMax(m_nativeObj); }
        }

        /// <summary>
        /// Gets the AI channel type. It is read-only. 
        /// </summary>
        [Obsolete("The property is obsolete. Use 'ConnectionTypes' instead.")]
        public AiChannelType ChannelType {
            // ConnectionTypes is the replacement named in the Obsolete message.
            get { return TAiFeatures.getChannelType(m_nativeObj); }
        }

        /// <summary>
        /// Gets a value indicating whether all channels in analog input function
        /// have the same value range bool value..
        /// </summary>
        /// <value><c>true</c> if overall value range; otherwise, <c>false</c>.</value>
        [Description("Indicates whether or not all channels must be in the same "
            + "value range setting")]
        public bool OverallValueRange {
            // The driver reports an int flag, and any nonzero value means true. The other bool
            // properties here convert the same way.
            get { return (TAiFeatures.getOverallValueRange(m_nativeObj) != 0); }
        }

        /// <summary>
        /// Gets the supported value ranges in the device.
        /// </summary>
        public ValueRange[] ValueRanges {
            get {
                IntPtr p = TAiFeatures.getValueRanges(m_nativeObj);
                return TArray.ToValueRange(p, true);
            }
        }

        /// <summary>
        /// Gets a true or false value indicating whether the device can detect burn-out.
        /// </summary>
        public bool BurnoutDetectSupported {
            // Queries the same list as BurnoutReturnTypes, but only to learn whether it exists: a
            // non-null pointer means burn-out detection is supported. The array is released at
            // once, and the later comparison uses the pointer value alone without dereferencing
            // it.
            get {
                IntPtr p = TAiFeatures.getBurnoutReturnTypes(m_nativeObj);
                if (p != IntPtr.Zero)
                    TArray.Dispose(p);
                return p != IntPtr.Zero;
            }
        }

        /// <summary>
        /// Gets a array of burn-out return type.
        /// </summary>
        public BurnoutRetType[] BurnoutReturnTypes {
            get {
                IntPtr p = TAiFeatures.getBurnoutReturnTypes(m_nativeObj);
                return TArray.ToBurnoutRetType(p, true);
            }
        }

        /// <summary>
        /// Gets the array of supported signal connection types.
        /// </summary>
        public AiSignalType[] ConnectionTypes {
            get {
                IntPtr p = TAiFeatures.getConnectionTypes(m_nativeObj);
                return TArray.ToAiSignalType(p, true);
            }
        }

        /// <summary>
        /// Gets a value indicating whether all channels must be in the same signal connection type.
        /// A true value indicates the overall connection type. In this case, the chlElement within
        /// the AiChannel is overall and read-only.
        /// </summary>
        public bool OverallConnection {
            get { return (TAiFeatures.getOverallConnection(m_nativeObj) != 0); }
        }

        /// <summary>
        ///  Gets the supported array of coupling type.
        /// </summary>
        public CouplingType[] CouplingTypes {
            get {
                IntPtr p = TAiFeatures.getCouplingTypes(m_nativeObj);
                return TArray.ToAiCouplingType(p, true);
            }
        }

        /// <summary>
        /// Gets the supported array of IEPE excitation current types.
        /// </summary>
        public IepeType[] IepeTypes {
            get {
                IntPtr p = TAiFeatures.getIepeTypes(m_nativeObj);
                return TArray.ToAiIepeType(p, true);
            }
        }

        /// <summary>
        ///  Gets the supported array if impedance types.
        /// </summary>
        public ImpedanceType[] ImpedanceTypes {
            get {
                IntPtr p = TAiFeatures.getImpedanceTypes(m_nativeObj);
                return TArray.ToAiImpedanceType(p, true);
            }
        }

        /// <summary>
        /// Gets an array of supported filter types.
        /// </summary>
        public FilterType[] FilterTypes {
            get {
                IntPtr p = TAiFeatures.getFilterTypes(m_nativeObj);
                return TArray.ToFilterType(p, true);
            }
        }

        /// <summary>
        /// Gets a common filter cutoff frequency range for a currently selected filter
        /// </summary>
        public MathInterval FilterCutoffFreqRange {
            get {
                // The native call fills the out struct and its status code is not checked, so the
                // returned interval is whatever the driver wrote. The other range properties
                // follow the same pattern.
                MathInterval mathItval;
                TAiFeatures.getFilterCutoffFreqRange(m_nativeObj, out mathItval);
                return mathItval;
            }
        }

        /// <summary>
        /// Gets a common secondary cutoff frequency range for the currently selected filter.
        /// </summary>
        public MathInterval FilterCutoffFreq1Range {
            get {
                MathInterval mathItval;
                TAiFeatures.getFilterCutoffFreq1Range(m_nativeObj, out mathItval);
                return mathItval;
            }
        }


        /// <summary>
        /// Gets a true or false value indicating whether the device supports thermo sensor.
        /// </summary>
        public bool ThermoSupported {
            get { return (TAiFeatures.getThermoSupported(m_nativeObj) != 0); }
        }

        /// <summary>
        /// Gets the Cjc channel.
        /// </summary>
        public int[] CjcChannels {
            get {
                IntPtr p = TAiFeatures.getCjcChannels(m_nativeObj);
                return TArray.ToInt32(p, true);
            }
        }

        /// <summary>
        /// Gets a true or false value indicating whether buffered analog input is supported.
        /// </summary>
        public bool BufferedAiSupported {
            get { return (TAiFeatures.getBufferedAiSupported(m_nativeObj) != 0); }
        }

        /// <summary>
        /// Gets a sampling method that the device supports
        /// </summary>
        public SamplingMethod SamplingMethod {
            get { return TAiFeatures.getSamplingMethod(m_nativeObj); }
        }

        /// <summary>
        /// Gets the beginning channel for buffered analog input operation allowed.
        /// </summary>
        public int ChannelStartBase {
            get {
                return TAiFeatures.getChannelStartBase(m_nativeObj);
            }
        }

        /// <summary>
        /// Gets the number of channels allowed for buffered analog input operation.
        /// </summary>
        public int ChannelCountBase {
            get {
                return TAiFeatures.getChannelCountBase(m_nativeObj);
            }
        }

        /// <summary>
        /// Gets an array of supported conversion clock sources.
        /// </summary>
        public SignalDrop[] ConvertClockSources {
            get {
                IntPtr p = TAiFeatures.getConvertClockSources(m_nativeObj);
                return TArray.ToSignalDrop(p, true);
            }
        }

        /// <summary>
        /// Gets a maximum and minimum range of clock frequency for conversion clock
        /// </summary>
        public MathInterval ConvertClockRange {
            get {
                MathInterval mathItval;
                TAiFeatures.getConvertClockRange(m_nativeObj, out mathItval);
                return mathItval;
            }
        }


        /// <summary>
        /// Gets a true or false value indicating whether burst scanning is supported by this device.
        /// </summary>
        public bool BurstScanSupported {
            get { return (TAiFeatures.getBurstScanSupported(m_nativeObj) != 0); }
        }

        /// <summary>
        /// Gets an array of supported scanning clock sources.
        /// </summary>
        public SignalDrop[] ScanClockSources {
            get {
                IntPtr p = TAiFeatures.getScanClockSources(m_nativeObj);
                return TArray.ToSignalDrop(p, true);
            }
        }

        /// <summary>
        /// Gets the maximum and minimum range of clock frequency for scanning clock
        /// </summary>
        public MathInterval ScanClockRange {
            get {
                MathInterval mathItval;
                TAiFeatures.getScanClockRange(m_nativeObj, out mathItval);
                return mathItval;
            }
        }

        /// <summary>
        /// Gets the maximum scan count supported by the device. If it is zero, it means there is no limit for the scan count.
        /// </summary>
        public int ScanCountMax {
            get {
                return TAiFeatures.getScanCountMax(m_nativeObj);
            }
        }

        /// <summary>
        /// Gets the trigger count of the device
        /// </summary>
        public int TriggerCount {
            get { return TAiFeatures.getTriggerCount(m_nativeObj); }
        }

        /// <summary>
        /// Gets a true or false value indicating whether the device can be restarted by
        /// a subsequent trigger event when it has been acquired.
        /// </summary>
        public bool Retriggerable {
            get { return (TAiFeatures.getRetriggerable(m_nativeObj) != 0); }
        }

        /// <summary>
        /// Gets an array of supported filter types for trigger 0 filter
        /// </summary>
        public FilterType[] TriggerFilterTypes {
            get {
                // Fixed to trigger 0. This class has no filter properties for the other triggers.
                IntPtr p = TAiFeatures.getTriggerFilterTypes(m_nativeObj, 0);
                return TArray.ToFilterType(p, true);
            }
        }

        /// <summary>
        /// Gets the maximum and minimum filter cutoff frequency range
        /// for the currently selected trigger 0 filter.
        /// </summary>
        public MathInterval TriggerFilterCutoffFreqRange {
            get {
                MathInterval mathItval;
                TAiFeatures.getTriggerFilterCutoffFreqRange(m_nativeObj, 0, out mathItval);
                return mathItval;
            }
        }

        /// <summary>
        /// Gets a true or false value indicating whether the device supports trigger 0
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public bool TriggerSupported {
            // Triggers are numbered from 0, so trigger 0 exists when TriggerCount is at least 1.
            // Trigger1Supported below requires more than 1.
            get { return TriggerCount != 0; }
        }

        /// <summary>
        /// Gets an Array of supported trigger 0 actions.
        /// </summary>
        public TriggerAction[] TriggerActions {
            get {
                return getTriggerActions(0);
            }
        }

        /// <summary>
        /// Gets the maximum and minimum trigger 0 delay count range (Unit: Sample counts).
        /// </summary>
        public MathInterval TriggerDelayRange {
            get {
                return getTriggerDelayRange(0);
            }
        }
        /// <summary>
        /// Gets the array of supported trigger 0 sources.
        /// </summary>
        public SignalDrop[] TriggerSources {
            get {
                return getTriggerSources(0);
            }
        }

        /// <summary>
        /// Gets the supported value range for analog trigger 0 source.
        /// </summary>
        public ValueRange TriggerSourceVrg {
            get {
                return getTriggerSourceVrg(0);
            }
        }

        /// <summary>
        /// Gets the maximum supported hysteresis index value for trigger 0.  For analog triggers.
        /// </summary>
        public double TriggerHysteresisIndexMax {
            get {
                return getTriggerHysteresisIndexMax(0);
            }
        }

        /// <summary>
        /// Gets the supported hysteresis index step value for trigger 0.
        /// </summary>
        public int TriggerHysteresisIndexStep {
            get {
                return getTriggerHysteresisIndexStep(0);
            }
        }

        /// <summary>
        /// Gets a true or false value indicating whether the device supports trigger 1.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public bool Trigger1Supported {
            get { return TriggerCount > 1; }
        }
        /// <summary>
        ///  Gets an Array of supported trigger 1 actions.
        /// </summary>
        public TriggerAction[] Trigger1Actions {
            get {
                return getTriggerActions(1);
            }
        }

        /// <summary>
        /// Gets the maximum and minimum trigger 1 delay count range (Unit: Sample counts).
        /// </summary>
        public MathInterval Trigger1DelayRange {
            get {
                return getTriggerDelayRange(1);
            }
        }
        /// <summary>
        /// Gets the array of supported trigger 1 sources.
        /// </summary>
        public SignalDrop[] Trigger1Sources {
            get {
                return getTriggerSources(1);
            }
        }

        /// <summary>
        /// Gets the supported value range for analog trigger 1 source.
        /// </summary>
        public ValueRange Trigger1SourceVrg {
            get {
                return getTriggerSourceVrg(1);
            }
        }

        /// <summary>
        /// Gets the maximum supported hysteresis index value for trigger 1.  For analog triggers.
        /// </summary>
        public double Trigger1HysteresisIndexMax {
            get {
                return getTriggerHysteresisIndexMax(1);
            }
        }

        /// <summary>
        /// Gets the supported hysteresis index step value for trigger 1.
        /// </summary>
        public int Trigger1HysteresisIndexStep {
            get {
                return getTriggerHysteresisIndexStep(1);
            }
        }

        /// <summary>
        /// Gets an Array of supported trigger 2 actions.
        /// </summary>
        public TriggerAction[] Trigger2Actions {
            // There is no Supported property for triggers 2 and 3. Following the same rule,
            // trigger n exists only when TriggerCount is greater than n.
            get {
                return getTriggerActions(2);
            }
        }

        /// <summary>
        /// Gets the maximum and minimum trigger 2 delay count range (Unit: Sample counts).
        /// </summary>
        public MathInterval Trigger2DelayRange {
            get {
                return getTriggerDelayRange(2);
            }
        }
        /// <summary>
        /// Gets the array of supported trigger 2 sources.
        /// </summary>
        public SignalDrop[] Trigger2Sources {
            get {
                return getTriggerSources(2);
            }
        }

        /// <summary>
        /// Gets the supported value range for analog trigger 2 source.
        /// </summary>
        public ValueRange Trigger2SourceVrg {
            get {
                return getTriggerSourceVrg(2);
            }
        }

        /// <summary>
        /// Gets the maximum supported hysteresis index value for trigger 2.  For analog triggers.
        /// </summary>
        public double Trigger2HysteresisIndexMax {
            get {
                return getTriggerHysteresisIndexMax(2);
            }
        }

        /// <summary>
        /// Gets the supported hysteresis index step value for trigger 2.
        /// </summary>
        public int Trigger2HysteresisIndexStep {
            get {
                return getTriggerHysteresisIndexStep(2);
            }
        }

        /// <summary>
        ///  Gets an Array of supported trigger 3 actions.
        /// </summary>
        public TriggerAction[] Trigger3Actions {
            get {
                return getTriggerActions(3);
            }
        }

        /// <summary>
        /// Gets the maximum and minimum trigger 3 delay count range (Unit: Sample counts).
        /// </summary>
        public MathInterval Trigger3DelayRange {
            get {
                return getTriggerDelayRange(3);
            }
        }
        /// <summary>
        /// Gets the array of supported trigger 3 sources.
        /// </summary>
        public SignalDrop[] Trigger3Sources {
            get {
                return getTriggerSources(3);
            }
        }

        /// <summary>
        /// Gets the supported value range for analog trigger 3 source.
        /// </summary>
        public ValueRange Trigger3SourceVrg {
            get {
                return getTriggerSourceVrg(3);
            }
        }

        /// <summary>
        /// Gets the maximum supported hysteresis index value for trigger 3.  For analog triggers.
        /// </summary>
        public double Trigger3HysteresisIndexMax {
            get {
                return getTriggerHysteresisIndexMax(3);
            }
        }

        /// <summary>
        /// Gets the supported hysteresis index step value for trigger 3.
        /// </summary>
        public int Trigger3HysteresisIndexStep {
            get {
                return getTriggerHysteresisIndexStep(3);
            }
        }
        /// <summary>
        /// These helpers take a zero-based trigger number. The Trigger, Trigger1, Trigger2 and
        /// Trigger3 properties pass 0 to 3 and never check it against TriggerCount.
        /// </summary>
        internal TriggerAction[] getTriggerActions(int trigger) {
            IntPtr p = TAiFeatures.getTriggerActions(m_nativeObj, trigger);
            return TArray.ToTriggerAction(p, true);
        }

        internal MathInterval getTriggerDelayRange(int trigger) {
            MathInterval mathItval;
            TAiFeatures.getTriggerDelayRange(m_nativeObj, trigger, out mathItval);
            return mathItval;
        }

        internal SignalDrop[] getTriggerSources(int trigger) {
            IntPtr p = TAiFeatures.getTriggerSources(m_nativeObj, trigger);
            return TArray.ToSignalDrop(p, true);
        }

        internal ValueRange getTriggerSourceVrg(int trigger) {
            // ValueRange comes straight back from the native call, with no array conversion.
            return TAiFeatures.getTriggerSourceVrg(m_nativeObj, trigger);
        }

        internal double getTriggerHysteresisIndexMax(int trigger) {
            return TAiFeatures.getTriggerHysteresisIndexMax(m_nativeObj, trigger);
        }

        internal int getTriggerHysteresisIndexStep(int trigger) {
            return TAiFeatures.getTriggerHysteresisIndexStep(m_nativeObj, trigger);
        }

    }
}
