using System;

namespace Automation.LordaVia
{
    /// <summary>
    /// Identifies a device or module property read and written through AdxPropertyRead / AdxPropertyWrite.
    /// The values go to the driver as plain integers; the code names no value, so they are numbered in the code's
    /// own order. Only the members that built code or the driver stand-in names are kept.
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
        /// <summary>Channel count.</summary>
        CFG_ChannelCount = 18,
        /// <summary>Convert clock rate per channel.</summary>
        CFG_ConvertClockRatePerChannel = 23,
        /// <summary>DI scan port count.</summary>
        CFG_DiScanPortCount = 34,
        /// <summary>DI scan port start.</summary>
        CFG_DiScanPortStart = 35,
        /// <summary>DO scan port count.</summary>
        CFG_DoScanPortCount = 53,
        /// <summary>DO scan port start.</summary>
        CFG_DoScanPortStart = 54,
        /// <summary>Feature: highest channel index, one less than the channel count.</summary>
        CFG_FeatureChannelNumberMax = 70,
        /// <summary>Feature: convert clock rate range.</summary>
        CFG_FeatureConvertClockRateRange = 73,
        /// <summary>Feature: data size.</summary>
        CFG_FeatureDataSize = 76,
        /// <summary>Feature: one-shot delay count range.</summary>
        CFG_FeatureOsDelayCountRange = 115,
        /// <summary>Feature: pulse output high period range.</summary>
        CFG_FeaturePoHiPeriodRange = 118,
        /// <summary>Feature: pulse output low period range.</summary>
        CFG_FeaturePoLoPeriodRange = 119,
        /// <summary>Feature: ports count.</summary>
        CFG_FeaturePortsCount = 120,
        /// <summary>Feature: resolution in bits.</summary>
        CFG_FeatureResolutionInBit = 122,
        /// <summary>Feature: timer frequency range.</summary>
        CFG_FeatureTmrFrequencyRange = 129,
        /// <summary>Feature: value range types.</summary>
        CFG_FeatureVrgTypes = 139,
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
        /// <summary>Timer frequency of each counter.</summary>
        CFG_TmrFrequencyOfCounters = 153,
        /// <summary>Value range type of each channel.</summary>
        CFG_VrgTypeOfChannels = 167,
    }
}
