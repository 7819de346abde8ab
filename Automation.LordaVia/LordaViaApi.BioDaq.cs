using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Security;

namespace Automation.LordaVia
{
    /// <summary>
    /// Static P/Invoke surface over BioDaq.dll. Every import uses StdCall, and most return an
    /// ErrorCode that callers must check, because no call here throws on a driver failure.
    /// </summary>
    public static partial class LordaViaApi
    {
        // The members up to the matching #endif are held by the 002 part of this partial class
        // (LordaViaApi.cs), which is the copy that is built.
#if LORDAVIA_001_COPY
        /// <summary>
        /// Character capacity to give a StringBuilder that receives a device description.
        /// </summary>
        public const Int32 DEVICE_DESC_MAX_LEN = 64;
        /// <summary>
        /// Character capacity for the description buffer passed to AdxGetValueRangeInformation.
        /// </summary>
        public const Int32 VALUE_RANGE_DESC_MAX_LEN = 256;
        /// <summary>
        /// Character capacity for the description buffer passed to
        /// AdxGetSignalConnectionInformation.
        /// </summary>
        public const Int32 SIGNAL_DROP_DESC_MAX_LEN = 256;
        #region Device Description enumeration APIs

        /// <summary>
        /// Unicode marshalling means the description buffer receives UTF-16 text. The caller sizes
        /// the StringBuilder, and no size argument is passed, so give it at least
        /// DEVICE_DESC_MAX_LEN capacity.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxDeviceGetLinkageInfo(
             Int32            deviceParent,
             Int32            index,
             out Int32        deviceNumber,
             StringBuilder    description,
             out Int32        subDeviceCount
        );

        #endregion

        #region Validation API

        /// <summary>
        /// bufferSize should match the StringBuilder capacity in characters, because the marshaller
        /// copies back only up to that capacity.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxGetValueRangeInformation(
            ValueRange    type,
            Int32         bufferSize,
            StringBuilder description,
            out MathInterval range,
            out ValueUnit unit
        );

        /// <summary>
        /// bufferSize is given in characters and should equal the StringBuilder capacity, for
        /// example SIGNAL_DROP_DESC_MAX_LEN.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxGetSignalConnectionInformation(
            SignalDrop       sig,
            Int32            bufferSize,
            StringBuilder    description,
            out SignalPosition position
        );

        #endregion

        #region Enum value <-> text string converter functions

        /// <summary>
        /// enumTypeName is the managed enum type name, and enumStringLength is the capacity of
        /// enumString in characters.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxEnumToString(
            String        enumTypeName,
            Int32         enumValue,
            Int32         enumStringLength,
            StringBuilder enumString
        );

        /// <summary>
        /// Reverse of AdxEnumToString. enumValue is only meaningful when Success is returned.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxStringToEnum(
            String enumTypeName,
            String enumString,
            out Int32 enumValue
        );

        /// <summary>
        /// Managed convenience overload. It never throws on a driver error and falls back to the
        /// enum's own name instead.
        /// </summary>
        public static String AdxEnumToString(Enum value)
        {
            // The capacity of 256 must equal the length argument passed on the next line, or the
            // driver could write past the buffer.
            StringBuilder stringValue = new StringBuilder(256);
            // Convert.ToInt32 throws OverflowException for enums backed by values outside the
            // Int32 range, such as a large UInt32 or Int64.
            ErrorCode err = AdxEnumToString(value.GetType().Name, Convert.ToInt32(value), 256, stringValue);
            if (err != ErrorCode.Success)
            {
                // Any driver failure, such as an unknown type name, yields the Enum.ToString text,
                // for example "Success".
                return value.ToString();
            }
            return stringValue.ToString();
        }

        #endregion

        #region Temperature scale convertion

        /// <summary>
        /// Returns the converted value directly rather than an ErrorCode, so failures cannot be
        /// told apart from results here.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet=CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern Double AdxTranslateTemperatureScale(TemperatureDegree degreeType, Double degreeCelsius);

        #endregion

        #region Device Access and Configuration

        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern void AdxUnloadIdleDrivers();

        #endregion
#endif

        #region Event handling API

        /// <summary>
        /// The handle belongs to the module. Do not close it from managed code.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxEventGetHandle(
             IntPtr module,
             EventId        id,
             out IntPtr eventHandle
        );

        /// <summary>
        /// The status parameters are raw pointers, so callers must pin or stack-allocate both Int32
        /// targets for the duration of the call.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern unsafe ErrorCode AdxEventGetLastStatus(
             IntPtr module,
             EventId        id,
             Int32* statusLParam,
             Int32* statusRParam
        );

        /// <summary>
        /// The flag values are usually those obtained from AdxEventGetLastStatus for the same event
        /// id.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxEventClearFlag(
             IntPtr module,
             EventId        id,
             Int32          flagLParam,
             Int32          flagRParam
        );

        #endregion

        #region Property API

        /// <summary>
        /// bufferSize is in bytes. dataLength receives the real size, so a too-small buffer can be
        /// retried with that length. The buffer must stay pinned during the call.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern unsafe ErrorCode AdxPropertyRead(
             IntPtr module,
             PropertyId      id,
             Int32           bufferSize,
             void* buffer,
             Int32* dataLength,
             Int32* attribute
        );

        /// <summary>
        /// Setting notifyNow to non-zero asks the driver to apply the change immediately, while 0
        /// defers it.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern unsafe ErrorCode AdxPropertyWrite(
             IntPtr module,
             PropertyId      id,
             Int32           dataLength,
             void* buffer,
             Int32           notifyNow
        );

        #endregion

        #region  Device family
        /// <summary>
        /// deviceHandle is valid only on Success and must be released with AdxDeviceClose.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxDeviceOpen(
             Int32           number,
             AccessMode      accessMode,
             out IntPtr deviceHandle
        );

        /// <summary>
        /// Close only after releasing any buffered operations that use its modules.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxDeviceClose(
             IntPtr deviceHandle
        );

        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxDeviceReset(
             IntPtr deviceHandle,
             Int32           state
        );

        /// <summary>
        /// Module handles are owned by the device handle and become invalid once it is closed.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxDeviceGetModuleHandle(
             IntPtr deviceHandle,
             ModuleType      moduleType,
             Int32           index,
             out IntPtr moduleHandle
        );

        /// <summary>
        /// Re-reads driver-side property values after the device changes.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxDeviceRefreshProperties(
             IntPtr deviceHandle
        );

        /// <summary>
        /// wndRect is passed as a raw pointer, so it must be IntPtr.Zero or a pinned/unmanaged
        /// RECT.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxDeviceShowConfigDialogBox(
             IntPtr deviceHandle,
             IntPtr parentWindow,
             IntPtr wndRect,
             Config_DataSource dataSource,
             Config_ShowFashion modal,
             out IntPtr dialogWindow
        );

        /// <summary>
        /// data must hold at least length bytes, starting from the port at startAddress.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern unsafe ErrorCode AdxDeviceReadPorts(
             IntPtr deviceHandle,
             Int32           startAddress,
             Int32           length,
             Byte* data
        );

        /// <summary>
        /// The length bytes at data are written starting at startAddress.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern unsafe ErrorCode AdxDeviceWritePorts(
             IntPtr deviceHandle,
             Int32           startAddress,
             Int32           length,
             Byte* data
        );

        /// <summary>
        /// data must hold at least length bytes. signature selects the region access.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern unsafe ErrorCode AdxDevicePrivateRegionRead(
             IntPtr deviceHandle,
             Int32           signature,
             Int32           length,
             Byte* data
        );

        /// <summary>
        /// This writes persistent device storage, so the length bytes in data are committed to the
        /// device.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern unsafe ErrorCode AdxDevicePrivateRegionWrite(
             IntPtr deviceHandle,
             Int32           signature,
             Int32           length,
             Byte* data
        );
        #endregion

        #region Analog Input family

        /// <summary>
        /// One element per channel from chStart to chStart+chCount-1. Either dataRaw or dataScaled
        /// can receive the values; the raw element size depends on the device.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern unsafe ErrorCode AdxAiReadSamples(
             IntPtr aiHandle,
             Int32           chStart,
             Int32           chCount,
             void* dataRaw,
             Double* dataScaled
        );

        /// <summary>
        /// dataRaw points into a driver-owned buffer that stays valid until AdxBufferedAiRelease is
        /// called. Do not free it from managed code.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxBufferedAiPrepare(
             IntPtr aiHandle,
             Int32           dataCount,
             out IntPtr dataRaw
        );

        /// <summary>
        /// A non-zero asynchronous value returns at once, and completion is then reported through
        /// events.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxBufferedAiRunOnce(
             IntPtr aiHandle,
             Int32           asynchronous
        );

        /// <summary>
        /// Runs continuously until AdxBufferedAiStop is called.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxBufferedAiRun(
             IntPtr aiHandle
        );

        /// <summary>
        /// Stop before release so the driver no longer fills the buffer.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxBufferedAiStop(
             IntPtr aiHandle
        );

        /// <summary>
        /// Invalidates the dataRaw pointer obtained from Prepare.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxBufferedAiRelease(
             IntPtr aiHandle
        );

        /// <summary>
        /// chOffset is both input and output. It carries the channel position across successive
        /// calls so that a chunk not starting at channel 0 scales correctly.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern unsafe ErrorCode AdxBufferedAiScaleData(
             IntPtr aiHandle,
             void* dataRaw,
             Double* dataScaled,
             Int32           dataCount,
             ref Int32 chOffset
        );
        #endregion

        #region Analog Output family

        /// <summary>
        /// Mirror of AdxAiReadSamples. Supply either raw or scaled values for chCount channels.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern unsafe ErrorCode AdxAoWriteSamples(
             IntPtr aoHandle,
             Int32           chStart,
             Int32           chCount,
             void* dataRaw,
             Double* dataScaled
        );

        /// <summary>
        /// Returns a driver-owned output buffer that stays valid until AdxBufferedAoRelease is
        /// called.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxBufferedAoPrepare(
             IntPtr aoHandle,
             Int32           dataCount,
             out IntPtr dataRaw
        );

        /// <summary>
        /// A non-zero asynchronous value returns immediately instead of blocking until the output
        /// completes.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxBufferedAoRunOnce(
             IntPtr aoHandle,
             Int32           asynchronous
        );

        /// <summary>
        /// Continuous output until AdxBufferedAoStop is called.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxBufferedAoRun(
            IntPtr aoHandle
        );

        /// <summary>
        /// action selects how the output stops, as defined by the driver.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxBufferedAoStop(
             IntPtr aoHandle,
             Int32           action
        );

        /// <summary>
        /// Invalidates the dataRaw pointer obtained from AdxBufferedAoPrepare.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxBufferedAoRelease(
             IntPtr aoHandle
        );

        /// <summary>
        /// Note that the argument order is reversed compared with AI scaling: scaled values go in
        /// and raw values come out. channelOffset is updated in the same way as chOffset.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern unsafe ErrorCode AdxBufferedAoScaleData(
             IntPtr aoHandle,
             Double* dataScaled,
             void* dataRaw,
             Int32           dataCount,
             ref Int32 channelOffset
        );

        #endregion

        #region Digital input and output family

        /// <summary>
        /// buffer needs one byte per port, so portCount bytes in total.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern unsafe ErrorCode AdxDiReadPorts(
             IntPtr dioHandle,
             Int32           portStart,
             Int32           portCount,
             Byte* buffer
        );

        /// <summary>
        /// Reads a single bit into buffer[0].
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern unsafe ErrorCode AdxDiReadBit(
             IntPtr dioHandle,
             Int32           port,
             Int32           bit,
             Byte* buffer
        );

        /// <summary>
        /// portCount bytes are taken from buffer, one for each port.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern unsafe ErrorCode AdxDoWritePorts(
             IntPtr dioHandle,
             Int32           portStart,
             Int32           portCount,
             Byte* buffer
        );

        /// <summary>
        /// The data byte is passed by value, and presumably only its lowest bit matters.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxDoWriteBit(
             IntPtr dioHandle,
             Int32           port,
             Int32           bit,
             Byte            data
        );

        /// <summary>
        /// Returns the last output state, not the pin levels. buffer needs portCount bytes.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern unsafe ErrorCode AdxDoReadBackPorts(
             IntPtr dioHandle,
             Int32           portStart,
             Int32           portCount,
             Byte* buffer
        );

        /// <summary>
        /// Single-bit read-back into buffer[0].
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern unsafe ErrorCode AdxDoReadBackBit(
             IntPtr dioHandle,
             Int32           port,
             Int32           bit,
             Byte* buffer
        );

        /// <summary>
        /// dataBuffer is driver-owned and valid until AdxBufferedDiRelease is called.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxBufferedDiPrepare(
             IntPtr dioHandle,
             Int32           sampleCount,
             out IntPtr dataBuffer
        );

        /// <summary>
        /// Non-zero returns immediately.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxBufferedDiRunOnce(
             IntPtr dioHandle,
             Int32           asynchronous
        );

        /// <summary>
        /// Continuous input until AdxBufferedDiStop is called.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxBufferedDiRun(
             IntPtr dioHandle
        );

        /// <summary>
        /// Stop before release.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxBufferedDiStop(
             IntPtr dioHandle
        );

        /// <summary>
        /// Invalidates the dataBuffer pointer.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxBufferedDiRelease(
             IntPtr dioHandle
        );


        /// <summary>
        /// dataBuffer is driver-owned and valid until AdxBufferedDoRelease is called.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxBufferedDoPrepare(
             IntPtr dioHandle,
             Int32           sampleCount,
             out IntPtr dataBuffer
        );

        /// <summary>
        /// Non-zero returns immediately.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxBufferedDoRunOnce(
             IntPtr dioHandle,
             Int32           asynchronous
        );

        /// <summary>
        /// Continuous output until AdxBufferedDoStop is called.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxBufferedDoRun(
             IntPtr dioHandle
        );

        /// <summary>
        /// action has the same meaning as in AdxBufferedAoStop.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxBufferedDoStop(
             IntPtr dioHandle,
             Int32           action
        );

        /// <summary>
        /// Invalidates the dataBuffer pointer.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxBufferedDoRelease(
             IntPtr dioHandle
        );

        /// <summary>
        /// buffer receives a driver-owned snapshot area of portCount bytes, filled whenever event
        /// id fires. It remains valid until AdxDiSnapStop is called for the same id.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxDiSnapStart(
             IntPtr dioHandle,
             EventId        id,
             Int32          portStart,
             Int32          portCount,
             out IntPtr buffer
        );

        /// <summary>
        /// Stop with the same id that was passed to AdxDiSnapStart.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxDiSnapStop(
             IntPtr dioHandle,
             EventId        id
        );

        #endregion

        #region Counter function family

        /// <summary>
        /// Applies to counters cntrStart through cntrStart+cntrCount-1, as do the other counter
        /// calls.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxCounterReset(
             IntPtr cntrHandle,
             Int32 cntrStart,
             Int32 cntrCount
        );

        /// <summary>
        /// Start counting events, then read the counts with AdxEventCountRead.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxEventCountStart(
             IntPtr cntrHandle,
             Int32 cntrStart,
             Int32 cntrCount
        );

        /// <summary>
        /// eventCount needs cntrCount Int32 slots.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern unsafe ErrorCode AdxEventCountRead(
             IntPtr cntrHandle,
             Int32 cntrStart,
             Int32           cntrCount,
             Int32* eventCount
        );

        /// <summary>
        /// Starts one-shot mode on the given counter range.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxOneShotStart(
             IntPtr cntrHandle,
             Int32 cntrStart,
             Int32           cntrCount
        );

        /// <summary>
        /// Starts timer-pulse mode on the given counter range.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxTimerPulseStart(
             IntPtr cntrHandle,
             Int32 cntrStart,
             Int32           cntrCount
        );

        /// <summary>
        /// Read the results with AdxFrequencyMeasureRead.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxFrequencyMeasureStart(
            IntPtr cntrHandle,
            Int32 cntrStart,
            Int32 cntrCount
        );

        /// <summary>
        /// frequency needs cntrCount Double slots.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern unsafe ErrorCode AdxFrequencyMeasureRead(
             IntPtr cntrHandle,
             Int32           cntrStart,
             Int32           cntrCount,
             Double* frequency
        );

        /// <summary>
        /// Counts groups, not single counters.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxPwmInStart(
             IntPtr cntrHandle,
             Int32 cntrStart,
             Int32          groupCount
        );

        /// <summary>
        /// hiPeriod and lowPeriod each need groupCount Double slots.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern unsafe ErrorCode AdxPwmInRead(
             IntPtr cntrHandle,
             Int32 cntrStart,
             Int32           groupCount,
             Double* hiPeriod,
             Double* lowPeriod
        );

        /// <summary>
        /// Starts PWM output on the given counter range.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxPwmOutStart(
            IntPtr cntrHandle,
            Int32 cntrStart,
            Int32 cntrCount
        );

        /// <summary>
        /// A non-zero resetCntr clears the count before starting.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxUpDownCountStart(
             IntPtr cntrHandle,
             Int32 cntrStart,
             Int32 cntrCount,
             Int32 resetCntr
        );

        /// <summary>
        /// Resets the count values without stopping the counters.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxUpDownCountValueReset(
             IntPtr cntrHandle,
             Int32 cntrStart,
             Int32 cntrCount
        );

        /// <summary>
        /// values needs cntrCount Int32 slots.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern unsafe ErrorCode AdxUpDownCountRead(
             IntPtr cntrHandle,
             Int32 cntrStart,
             Int32 cntrCount,
             Int32* values
        );

        /// <summary>
        /// loadValues and holdValues are driver-owned arrays of cntrCount entries. They stay valid
        /// until AdxCounterSnapStop is called for the same id.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxCounterSnapStart(
             IntPtr cntrHandle,
             EventId        id,
             Int32 cntrStart,
             Int32 cntrCount,
             out IntPtr loadValues,
             out IntPtr holdValues
        );

        /// <summary>
        /// Use the same id that was passed to AdxCounterSnapStart.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxCounterSnapStop(
             IntPtr cntrHandle,
             EventId        id
        );

        /// <summary>
        /// buffer holds dataCount compare values for a single counter.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern unsafe ErrorCode AdxCounterCompareSetTable(
             IntPtr cntrHandle,
             Int32           cntr,
             Int32           dataCount,
             Int32* buffer
        );

        /// <summary>
        /// Generates count compare values of the form start + k*increment.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxCounterCompareSetInterval(
             IntPtr cntrHandle,
             Int32           cntr,
             Int32           start,
             Int32           increment,
             Int32           count
        );

        /// <summary>
        /// Removes any table or interval that was set for the counter.
        /// </summary>
        [DllImport("BioDaq.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode AdxCounterCompareClear(
             IntPtr cntrHandle,
             Int32           cntr
        );
        #endregion
    }
}
