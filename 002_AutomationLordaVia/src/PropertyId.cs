using System;

namespace Automation.LordaVia
{
    /// <summary>
    /// Identifies a device or module property read and written through AdxPropertyRead / AdxPropertyWrite.
    /// The values go to the driver as plain integers; the code names no value, so they are numbered in order.
    /// </summary>
    public enum PropertyId
    {
        /// <summary>Device number.</summary>
        CFG_Number = 0,
        /// <summary>Device description.</summary>
        CFG_Description = 1,
        /// <summary>Device base addresses.</summary>
        CFG_DeviceBaseAddresses = 2,
        /// <summary>Device board ID.</summary>
        CFG_DeviceBoardID = 3,
        /// <summary>Device board version.</summary>
        CFG_DeviceBoardVersion = 4,
        /// <summary>Device DLL version.</summary>
        CFG_DeviceDllVersion = 5,
        /// <summary>Device driver version.</summary>
        CFG_DeviceDriverVersion = 6,
        /// <summary>Whether a hot reset of the device can be prevented.</summary>
        CFG_DeviceHotResetPreventable = 7,
        /// <summary>Device interrupts.</summary>
        CFG_DeviceInterrupts = 8,
        /// <summary>Initialization (loading) time of the device.</summary>
        CFG_DeviceLoadingTimeInit = 9,
        /// <summary>Device location.</summary>
        CFG_DeviceLocation = 10,
        /// <summary>Device private region length.</summary>
        CFG_DevicePrivateRegionLength = 11,
        /// <summary>Device product ID.</summary>
        CFG_DeviceProductID = 12,
        /// <summary>Events the device supports (EventId values).</summary>
        CFG_DeviceSupportedEvents = 13,
        /// <summary>Device supported terminal board types.</summary>
        CFG_DeviceSupportedTerminalBoardTypes = 14,
        /// <summary>Device terminal board type.</summary>
        CFG_DeviceTerminalBoardType = 15,
        /// <summary>Burn-out return type of each channel.</summary>
        CFG_BurnDetectedReturnTypeOfChannels = 16,
        /// <summary>Burnout return value of each channel.</summary>
        CFG_BurnoutReturnValueOfChannels = 17,
        /// <summary>Channel count.</summary>
        CFG_ChannelCount = 18,
        /// <summary>CJC channel.</summary>
        CFG_CjcChannel = 19,
        /// <summary>CJC update frequency.</summary>
        CFG_CjcUpdateFrequency = 20,
        /// <summary>CJC value.</summary>
        CFG_CjcValue = 21,
        /// <summary>Connection type of each channel.</summary>
        CFG_ConnectionTypeOfChannels = 22,
        /// <summary>Convert clock rate per channel.</summary>
        CFG_ConvertClockRatePerChannel = 23,
        /// <summary>Convert clock source.</summary>
        CFG_ConvertClockSource = 24,
        /// <summary>DI convert clock rate per port.</summary>
        CFG_DiConvertClockRatePerPort = 25,
        /// <summary>DI convert clock source.</summary>
        CFG_DiConvertClockSource = 26,
        /// <summary>DI change-of-state interrupt enabled channels.</summary>
        CFG_DiCosintEnabledChannels = 27,
        /// <summary>DI data mask of each port.</summary>
        CFG_DiDataMaskOfPorts = 28,
        /// <summary>DI pattern-match interrupt enabled channels.</summary>
        CFG_DiPmintEnabledChannels = 29,
        /// <summary>DI pattern-match interrupt value of each port.</summary>
        CFG_DiPmintValueOfPorts = 30,
        /// <summary>DI scan clock rate.</summary>
        CFG_DiScanClockRate = 31,
        /// <summary>DI scan clock source.</summary>
        CFG_DiScanClockSource = 32,
        /// <summary>DI scan count.</summary>
        CFG_DiScanCount = 33,
        /// <summary>DI scan port count.</summary>
        CFG_DiScanPortCount = 34,
        /// <summary>DI scan port start.</summary>
        CFG_DiScanPortStart = 35,
        /// <summary>DI section data count.</summary>
        CFG_DiSectionDataCount = 36,
        /// <summary>DI trigger action.</summary>
        CFG_DiTriggerAction = 37,
        /// <summary>DI trigger 1 action.</summary>
        CFG_DiTriggerAction1 = 38,
        /// <summary>DI trigger delay count.</summary>
        CFG_DiTriggerDelayCount = 39,
        /// <summary>DI trigger 1 delay count.</summary>
        CFG_DiTriggerDelayCount1 = 40,
        /// <summary>DI trigger source.</summary>
        CFG_DiTriggerSource = 41,
        /// <summary>DI trigger 1 source.</summary>
        CFG_DiTriggerSource1 = 42,
        /// <summary>DI trigger source edge.</summary>
        CFG_DiTriggerSourceEdge = 43,
        /// <summary>DI trigger 1 source edge.</summary>
        CFG_DiTriggerSourceEdge1 = 44,
        /// <summary>DI trigger source level.</summary>
        CFG_DiTriggerSourceLevel = 45,
        /// <summary>DI trigger 1 source level.</summary>
        CFG_DiTriggerSourceLevel1 = 46,
        /// <summary>DI interrupt gate enabled channels.</summary>
        CFG_DiintGateEnabledChannels = 47,
        /// <summary>DI interrupt trigger edge of each channel.</summary>
        CFG_DiintTriggerEdgeOfChannels = 48,
        /// <summary>Direction of each port.</summary>
        CFG_DirectionOfPorts = 49,
        /// <summary>DO convert clock rate per port.</summary>
        CFG_DoConvertClockRatePerPort = 50,
        /// <summary>DO convert clock source.</summary>
        CFG_DoConvertClockSource = 51,
        /// <summary>DO data mask of each port.</summary>
        CFG_DoDataMaskOfPorts = 52,
        /// <summary>DO scan port count.</summary>
        CFG_DoScanPortCount = 53,
        /// <summary>DO scan port start.</summary>
        CFG_DoScanPortStart = 54,
        /// <summary>DO section data count.</summary>
        CFG_DoSectionDataCount = 55,
        /// <summary>DO trigger action.</summary>
        CFG_DoTriggerAction = 56,
        /// <summary>DO trigger 1 action.</summary>
        CFG_DoTriggerAction1 = 57,
        /// <summary>DO trigger delay count.</summary>
        CFG_DoTriggerDelayCount = 58,
        /// <summary>DO trigger 1 delay count.</summary>
        CFG_DoTriggerDelayCount1 = 59,
        /// <summary>DO trigger source.</summary>
        CFG_DoTriggerSource = 60,
        /// <summary>DO trigger 1 source.</summary>
        CFG_DoTriggerSource1 = 61,
        /// <summary>DO trigger source edge.</summary>
        CFG_DoTriggerSourceEdge = 62,
        /// <summary>DO trigger 1 source edge.</summary>
        CFG_DoTriggerSourceEdge1 = 63,
        /// <summary>DO trigger source level.</summary>
        CFG_DoTriggerSourceLevel = 64,
        /// <summary>DO trigger 1 source level.</summary>
        CFG_DoTriggerSourceLevel1 = 65,
        /// <summary>External reference value for bipolar.</summary>
        CFG_ExtRefValueForBipolar = 66,
        /// <summary>External reference value for unipolar.</summary>
        CFG_ExtRefValueForUnipolar = 67,
        /// <summary>Feature: supported burn-out return types.</summary>
        CFG_FeatureBurnDetectedReturnTypes = 68,
        /// <summary>Feature: channel connection type.</summary>
        CFG_FeatureChannelConnectionType = 69,
        /// <summary>Feature: highest channel index, one less than the channel count.</summary>
        CFG_FeatureChannelNumberMax = 70,
        /// <summary>Feature: channel scan method.</summary>
        CFG_FeatureChannelScanMethod = 71,
        /// <summary>Feature: CJC channels.</summary>
        CFG_FeatureCjcChannels = 72,
        /// <summary>Feature: convert clock rate range.</summary>
        CFG_FeatureConvertClockRateRange = 73,
        /// <summary>Feature: convert clock sources.</summary>
        CFG_FeatureConvertClockSources = 74,
        /// <summary>Feature: data mask.</summary>
        CFG_FeatureDataMask = 75,
        /// <summary>Feature: data size.</summary>
        CFG_FeatureDataSize = 76,
        /// <summary>Feature: DI convert clock rate range.</summary>
        CFG_FeatureDiConvertClockRateRange = 77,
        /// <summary>Feature: DI convert clock sources.</summary>
        CFG_FeatureDiConvertClockSources = 78,
        /// <summary>Feature: DI change-of-state interrupt of each channel.</summary>
        CFG_FeatureDiCosintOfChannels = 79,
        /// <summary>Feature: DI pattern-match interrupt of each channel.</summary>
        CFG_FeatureDiPmintOfChannels = 80,
        /// <summary>Feature: DI port scan method.</summary>
        CFG_FeatureDiPortScanMethod = 81,
        /// <summary>Feature: DI scan clock rate range.</summary>
        CFG_FeatureDiScanClockRateRange = 82,
        /// <summary>Feature: DI scan clock sources.</summary>
        CFG_FeatureDiScanClockSources = 83,
        /// <summary>Feature: DI scan count max.</summary>
        CFG_FeatureDiScanCountMax = 84,
        /// <summary>Feature: DI trigger actions.</summary>
        CFG_FeatureDiTriggerActions = 85,
        /// <summary>Feature: DI trigger 1 actions.</summary>
        CFG_FeatureDiTriggerActions1 = 86,
        /// <summary>Feature: DI trigger delay count range.</summary>
        CFG_FeatureDiTriggerDelayCountRange = 87,
        /// <summary>Feature: DI trigger 1 delay count range.</summary>
        CFG_FeatureDiTriggerDelayCountRange1 = 88,
        /// <summary>Feature: DI trigger sources.</summary>
        CFG_FeatureDiTriggerSources = 89,
        /// <summary>Feature: DI trigger 1 sources.</summary>
        CFG_FeatureDiTriggerSources1 = 90,
        /// <summary>Feature: DI triggers count.</summary>
        CFG_FeatureDiTriggersCount = 91,
        /// <summary>Feature: DI interrupt gate of each channel.</summary>
        CFG_FeatureDiintGateOfChannels = 92,
        /// <summary>Feature: DI interrupt of each channel.</summary>
        CFG_FeatureDiintOfChannels = 93,
        /// <summary>Feature: DI interrupt trigger edges.</summary>
        CFG_FeatureDiintTriggerEdges = 94,
        /// <summary>Feature: DO convert clock rate range.</summary>
        CFG_FeatureDoConvertClockRateRange = 95,
        /// <summary>Feature: DO convert clock sources.</summary>
        CFG_FeatureDoConvertClockSources = 96,
        /// <summary>Feature: DO freeze signal sources.</summary>
        CFG_FeatureDoFreezeSignalSources = 97,
        /// <summary>Feature: DO port scan method.</summary>
        CFG_FeatureDoPortScanMethod = 98,
        /// <summary>Feature: DO reflect watchdog feed interval range.</summary>
        CFG_FeatureDoReflectWdtFeedIntervalRange = 99,
        /// <summary>Feature: DO scan clock rate range.</summary>
        CFG_FeatureDoScanClockRateRange = 100,
        /// <summary>Feature: DO scan clock sources.</summary>
        CFG_FeatureDoScanClockSources = 101,
        /// <summary>Feature: DO scan count max.</summary>
        CFG_FeatureDoScanCountMax = 102,
        /// <summary>Feature: DO trigger actions.</summary>
        CFG_FeatureDoTriggerActions = 103,
        /// <summary>Feature: DO trigger 1 actions.</summary>
        CFG_FeatureDoTriggerActions1 = 104,
        /// <summary>Feature: DO trigger delay count range.</summary>
        CFG_FeatureDoTriggerDelayCountRange = 105,
        /// <summary>Feature: DO trigger 1 delay count range.</summary>
        CFG_FeatureDoTriggerDelayCountRange1 = 106,
        /// <summary>Feature: DO trigger sources.</summary>
        CFG_FeatureDoTriggerSources = 107,
        /// <summary>Feature: DO trigger 1 sources.</summary>
        CFG_FeatureDoTriggerSources1 = 108,
        /// <summary>Feature: DO triggers count.</summary>
        CFG_FeatureDoTriggersCount = 109,
        /// <summary>Feature: anti-polar external reference.</summary>
        CFG_FeatureExtRefAntiPolar = 110,
        /// <summary>Feature: external reference range.</summary>
        CFG_FeatureExtRefRange = 111,
        /// <summary>Feature: frequency meter methods.</summary>
        CFG_FeatureFmMethods = 112,
        /// <summary>Feature: noise filter block time range.</summary>
        CFG_FeatureNoiseFilterBlockTimeRange = 113,
        /// <summary>Feature: noise filter of each channel.</summary>
        CFG_FeatureNoiseFilterOfChannels = 114,
        /// <summary>Feature: one-shot delay count range.</summary>
        CFG_FeatureOsDelayCountRange = 115,
        /// <summary>Feature: overall value range type.</summary>
        CFG_FeatureOverallVrgType = 116,
        /// <summary>Feature: pulse input cascade groups.</summary>
        CFG_FeaturePiCascadeGroups = 117,
        /// <summary>Feature: pulse output high period range.</summary>
        CFG_FeaturePoHiPeriodRange = 118,
        /// <summary>Feature: pulse output low period range.</summary>
        CFG_FeaturePoLoPeriodRange = 119,
        /// <summary>Feature: ports count.</summary>
        CFG_FeaturePortsCount = 120,
        /// <summary>Feature: ports type.</summary>
        CFG_FeaturePortsType = 121,
        /// <summary>Feature: resolution in bits.</summary>
        CFG_FeatureResolutionInBit = 122,
        /// <summary>Feature: scan channel count base.</summary>
        CFG_FeatureScanChannelCountBase = 123,
        /// <summary>Feature: scan channel start base.</summary>
        CFG_FeatureScanChannelStartBase = 124,
        /// <summary>Feature: scan clock rate range.</summary>
        CFG_FeatureScanClockRateRange = 125,
        /// <summary>Feature: scan clock sources.</summary>
        CFG_FeatureScanClockSources = 126,
        /// <summary>Feature: scan count max.</summary>
        CFG_FeatureScanCountMax = 127,
        /// <summary>Feature: snap event sources.</summary>
        CFG_FeatureSnapEventSources = 128,
        /// <summary>Feature: timer frequency range.</summary>
        CFG_FeatureTmrFrequencyRange = 129,
        /// <summary>Feature: trigger actions.</summary>
        CFG_FeatureTriggerActions = 130,
        /// <summary>Feature: trigger 1 actions.</summary>
        CFG_FeatureTriggerActions1 = 131,
        /// <summary>Feature: trigger delay count range.</summary>
        CFG_FeatureTriggerDelayCountRange = 132,
        /// <summary>Feature: trigger 1 delay count range.</summary>
        CFG_FeatureTriggerDelayCountRange1 = 133,
        /// <summary>Feature: trigger sources.</summary>
        CFG_FeatureTriggerSources = 134,
        /// <summary>Feature: trigger 1 sources.</summary>
        CFG_FeatureTriggerSources1 = 135,
        /// <summary>Feature: triggers count.</summary>
        CFG_FeatureTriggersCount = 136,
        /// <summary>Feature: up-down counter counting types.</summary>
        CFG_FeatureUdCountingTypes = 137,
        /// <summary>Feature: up-down counter initial values.</summary>
        CFG_FeatureUdInitialValues = 138,
        /// <summary>Feature: value range types.</summary>
        CFG_FeatureVrgTypes = 139,
        /// <summary>Frequency meter collection period of each counter.</summary>
        CFG_FmCollectionPeriodOfCounters = 140,
        /// <summary>Frequency meter method of each counter.</summary>
        CFG_FmMethodOfCounters = 141,
        /// <summary>Noise filter enabled channels.</summary>
        CFG_NoiseFilterEnabledChannels = 142,
        /// <summary>Order of each channel.</summary>
        CFG_OrderOfChannels = 143,
        /// <summary>One-shot delay count of each counter.</summary>
        CFG_OsDelayCountOfCounters = 144,
        /// <summary>Pulse output high period of each counter.</summary>
        CFG_PoHiPeriodOfCounters = 145,
        /// <summary>Pulse output low period of each counter.</summary>
        CFG_PoLoPeriodOfCounters = 146,
        /// <summary>Scan channel count.</summary>
        CFG_ScanChannelCount = 147,
        /// <summary>Scan channel start.</summary>
        CFG_ScanChannelStart = 148,
        /// <summary>Scan clock rate.</summary>
        CFG_ScanClockRate = 149,
        /// <summary>Scan clock source.</summary>
        CFG_ScanClockSource = 150,
        /// <summary>Scan count.</summary>
        CFG_ScanCount = 151,
        /// <summary>Section data count.</summary>
        CFG_SectionDataCount = 152,
        /// <summary>Timer frequency of each counter.</summary>
        CFG_TmrFrequencyOfCounters = 153,
        /// <summary>Trigger action.</summary>
        CFG_TriggerAction = 154,
        /// <summary>Trigger 1 action.</summary>
        CFG_TriggerAction1 = 155,
        /// <summary>Trigger delay count.</summary>
        CFG_TriggerDelayCount = 156,
        /// <summary>Trigger 1 delay count.</summary>
        CFG_TriggerDelayCount1 = 157,
        /// <summary>Trigger source.</summary>
        CFG_TriggerSource = 158,
        /// <summary>Trigger 1 source.</summary>
        CFG_TriggerSource1 = 159,
        /// <summary>Trigger source edge.</summary>
        CFG_TriggerSourceEdge = 160,
        /// <summary>Trigger 1 source edge.</summary>
        CFG_TriggerSourceEdge1 = 161,
        /// <summary>Trigger source level.</summary>
        CFG_TriggerSourceLevel = 162,
        /// <summary>Trigger 1 source level.</summary>
        CFG_TriggerSourceLevel1 = 163,
        /// <summary>Up-down counter value reset times by index.</summary>
        CFG_UdCountValueResetTimesByIndexs = 164,
        /// <summary>Up-down counter counting type of each counter.</summary>
        CFG_UdCountingTypeOfCounters = 165,
        /// <summary>Up-down counter initial value of each counter.</summary>
        CFG_UdInitialValueOfCounters = 166,
        /// <summary>Value range type of each channel.</summary>
        CFG_VrgTypeOfChannels = 167,
        /// <summary>Capability list of counter channel 0; channel n is ElementCapability0 + n, for the 8 counter
        /// channels (CNTR_COUNT_MAX), so the block runs to 175.</summary>
        ElementCapability0 = 168,
    }
}
