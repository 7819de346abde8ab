namespace Automation.LordaVia
{
    /// <summary>
    /// Lists Error, Warning and Successful codes
    /// </summary>
    public enum ErrorCode
    {
        // Success
        /// <summary>
        /// It's NOT an error code, the operation is completed successfully.
        /// </summary>
        Success                             = 0x00000000,	//Success

        // Warning
        /// <summary>
        /// The interrupt isn't available on I/O device.
        /// </summary>
        WarningIntrNotAvailable             = unchecked((int)0xA0000000),// (-1610612736) Interrupt is not available on I/O device.
        /// <summary>
        /// A out-of-range parameter has been adjusted into range automatically.
        /// </summary>
        WarningParamOutOfRange              = unchecked((int)0xA0000001),// (-1610612735) Out-of-range parameter has been adjusted into range automatically.
        /// <summary>
        /// An out-of-range property has been adjusted into range automatically.
        /// </summary>
        WarningPropValueOutOfRange          = unchecked((int)0xA0000002),// (-1610612734) Out-of-range Property has been adjusted into range automatically.
        /// <summary>
        /// Haven't specified the property value.
        /// </summary>
        WarningPropValueNotSpted            = unchecked((int)0xA0000003),// (-1610612733) Property value isn't specified.
        /// <summary>
        /// The property value is conflicted with others.
        /// </summary>
        WarningPropValueConflict            = unchecked((int)0xA0000004),// (-1610612732) Property value is conflicted with others
        /// <summary>
        /// Vrg values of different channel are not same when in tripwire
        /// voltage-threshold mode.
        /// </summary>
        WarningVrgOfGroupNotSame            = unchecked((int)0xA0000005),// (-1610612731) Vrg Values of different channel are not same when in tripwire Voltage-threshold Mode
        /// <summary>
        /// An set property value operation partially completed.
        /// </summary>
        WarningPropPartialFailed            = unchecked((int)0xA0000006),// (-1610612730) Property does not been set completely.
        /// <summary>
        /// The device function is stopped intentionally by calling stop method.
        /// </summary>
        WarningFuncStopped                  = unchecked((int)0xA0000007),// (-1610612729) Device function is stopped intentionally by calling Stop method.
        /// <summary>
        /// Wait a specify event but device function didn't response in specific time.
        /// </summary>
        WarningFuncTimeout                  = unchecked((int)0xA0000008),// (-1610612728) The specific time is elapsed, but the time-cost function is not ready.
        /// <summary>
        /// It's device specific internal buffer is overflow.
        /// </summary>
        WarningCacheOverflow                = unchecked((int)0xA0000009),// (-1610612727) Device specific internal cache is overflow.
        /// <summary>
        /// Data is lost because the external CPU/USB bandwidth is smaller than the sampling rate.
        /// </summary>
        WarningBurnout                      = unchecked((int)0xA000000a),// (-1610612726) Samples have been lost because of the external CPU/USB bandwidth is not enough.
        /// <summary>
        /// Data record is ended.
        /// </summary>
        WarningRecordEnd                    = unchecked((int)0xA000000b),// (-1610612725) External trigger record is ended, but FIFO may not be empty.
        /// <summary>
        /// The operation does't match the profile file completely.
        /// </summary>
        WarningProfileNotValid              = unchecked((int)0xA000000c),// (-1610612724) Please set the specified property value?
        /// <summary>
        /// A mismatch has been detected when parsing the profile file.
        /// </summary>
        WarningFileMismatch                 = unchecked((int)0xA000000d), // (-1610612723) Profile or function size read from data file doesn't equal to the size defined in external table.
        /// <summary>
        /// The scale table in EEPROM isn't final.
        /// </summary>
        WarningScaleTableNotFinal           = unchecked((int)0xA000000e),// (-1610612722) Scale table in EEPROM isn't the final version.

        // Error
        /// <summary>
        /// The specified device handle isn't valid.
        /// </summary>
        ErrorHandleNotValid                 = unchecked((int)0xE0000000),// (-536870912) Device handle is NOT valid.
        /// <summary>
        /// A specifying value of property or instance exceeds the allowed range.
        /// </summary>
        ErrorParamOutOfRange                = unchecked((int)0xE0000001),// (-536870911) Specified parameter or value is outside the range of settings for the function/property.
        /// <summary>
        /// A param or property is required but hasn't been specified.
        /// </summary>
        ErrorParamNotSpted                  = unchecked((int)0xE0000002),// (-536870910) Specified parameter or property is not specified. 
        /// <summary>
        /// A input format wasn't accepted. 
        /// </summary>
        ErrorParamFmtUnexpted               = unchecked((int)0xE0000003),// (-536870909) A input format wasn't accepted. 
        /// <summary>
        /// The operation can't finish because an enough memory isn't available.
        /// </summary>
        ErrorMemoryNotEnough                = unchecked((int)0xE0000004),// (-536870908) Failed to allocate memory.
        /// <summary>
        /// A required buffer is null.
        /// </summary>
        ErrorBufferIsNull                   = unchecked((int)0xE0000005),// (-536870907) Buffer is NULL.
        /// <summary>
        /// For some buffer which is allocated by user and is used to collect
        /// data, the buffer length isn't get enough.
        /// </summary>
        ErrorBufferTooSmall                 = unchecked((int)0xE0000006),// (-536870906) Buffer size is less than required.
        /// <summary>
        /// The data length exceeds limit.
        /// </summary>
        ErrorDataLenExceedLimit             = unchecked((int)0xE0000007),// (-536870905) Length of transferred data exceeds limited length.
        /// <summary>
        /// An unsupported function.
        /// </summary>
        ErrorFuncNotSpted                   = unchecked((int)0xE0000008),// (-536870904) Function is not supported by the hardware or sub-system.
        /// <summary>
        /// Unsupported event.
        /// </summary>
        ErrorEventNotSpted                  = unchecked((int)0xE0000009),// (-536870903) Event is not supported by the hardware or sub-system.
        /// <summary>
        /// Unsupported property setting.
        /// </summary>
        ErrorPropNotSpted                   = unchecked((int)0xE000000a),// (-536870902) Property is not supported by the hardware or sub-system.
        /// <summary>
        /// Setting to a ReadOnly property.
        /// </summary>
        ErrorPropReadOnly                   = unchecked((int)0xE000000b),// (-536870901) Property you tried to set is readonly.
        /// <summary>
        /// Failed set Property value due some other property conflicts.
        /// </summary>
        ErrorPropValueConflict              = unchecked((int)0xE000000c),// (-536870900) Property value is conflicted with others.
        /// <summary>
        /// A specifying value of property exceeds the allowed range.
        /// </summary>
        ErrorPropValueOutOfRange            = unchecked((int)0xE000000d),// (-536870899) Specified Property or value is outside the range of settings for the funciton.
        /// <summary>
        /// A Property value is not specified.
        /// </summary>
        ErrorPropValueNotSpted              = unchecked((int)0xE000000e),// (-536870898) Property value is not specified.
        /// <summary>
        /// The current process has NOT got the privilege to access hardware.
        /// The privilege of accessing hardware may have been occupied by
        /// others,such as only single process instance is allowed in Windows.
        /// </summary>
        ErrorPrivilegeNotHeld               = unchecked((int)0xE000000f),// (-536870897) Current process didn't hold the privilege to access hardware.
        /// <summary>
        /// It happens when set the connection timeout and keep-alive timeout
        /// on Ethernet device.
        /// </summary>
        ErrorPrivilegeNotAvailable          = unchecked((int)0xE0000010),// (-536870896) Internal Error.
        /// <summary>
        /// The driver component is corrupt or not installed correctly.
        /// </summary>
        ErrorDriverNotFound                 = unchecked((int)0xE0000011),// (-536870895) Driver component is missing or not installed.
        /// <summary>
        /// The driver component version is mismatched with software.
        /// </summary>
        ErrorDriverVerMismatch              = unchecked((int)0xE0000012),// (-536870894) Driver component is not match the version required.
        /// <summary>
        /// The operation specifies a too large instance max count.
        /// </summary>
        ErrorDriverCountExceedLimit         = unchecked((int)0xE0000013),// (-536870893) Maximum driver instance count has been exceeded.
        /// <summary>
        /// The specific device hasn't been opened yet. It happens when general
        /// function called before open method.
        /// </summary>
        ErrorDeviceNotOpened                = unchecked((int)0xE0000014),// (-536870892) The device has NOT been opened or initialized.
        /// <summary>
        /// The device isn't attached. In this moment, open method will return
        /// an device-absent success code; and calling general method will raise an exception.
        /// </summary>
        ErrorDeviceNotExist                 = unchecked((int)0xE0000015),// (-536870891) The remote device doesn't exist.
        /// <summary>
        /// The device id isn't recognized. For examples: specifying an unknown
        /// device number or a deviceDes to open, maybe a trouble happens in
        /// open method.
        /// </summary>
        ErrorDeviceUnrecognized             = unchecked((int)0xE0000016),// (-536870890) Device number or Device Description is not recognized.
        /// <summary>
        /// Loaded out configuration file might be damaged.
        /// </summary>
        ErrorConfigDataLost                 = unchecked((int)0xE0000017),// (-536870889) Configuration data is missed.
        /// <summary>
        /// The function hasn't been set into a correct state.
        /// </summary>
        ErrorFuncNotInited                  = unchecked((int)0xE0000018),// (-536870888) Function hasn't been initialized yet.
        /// <summary>
        /// The function have been working, it can't be interrupted.
        /// </summary>
        ErrorFuncBusy                       = unchecked((int)0xE0000019),// (-536870887) Device or function is busying.
        /// <summary>
        /// The interrupt isn't available on I/O device.
        /// </summary>
        ErrorIntrNotAvailable               = unchecked((int)0xE000001a),// (-536870886) Interrupt is not available on I/O device.
        /// <summary>
        /// DMA isn't available on I/O device.
        /// </summary>
        ErrorDmaNotAvailable                = unchecked((int)0xE000001b),// (-536870885) DMA is NOT available on I/O device.
        /// <summary>
        /// A device IO time out is occurred.
        /// </summary>
        ErrorDeviceIoTimeOut                = unchecked((int)0xE000001c),// (-536870884) I/O operation time-out.
        /// <summary>
        /// Device configuration is conflicted with configuration file.
        /// </summary>
        ErrorSignatureNotMatch              = unchecked((int)0xE000001d),// (-536870883) Device signature doesn't match the data file.
        /// <summary>
        /// Ai function on a counter integration device is conflicted with BFD AI.
        /// </summary>
        ErrorFuncConflictWithBfdAi          = unchecked((int)0xE000001e),// (-536870882) Ai function conflicted with BFD Ai.
        /// <summary>
        /// Ai range on some certain deivce is not available in unipolar mode.
        /// </summary>
        ErrorVrgNotAvailableInSeMode        = unchecked((int)0xE000001f),// (-536870881) Vrg is not available in SE mode.
        /// <summary>
        /// Ai range on some certain deivce is not available in 50ohm mode.
        /// </summary>
        ErrorVrgNotAvailableIn50ohmMode     = unchecked((int)0xE0000020),// (-536870880) Vrg is not available in 50ohm mode.
        /// <summary>
        /// Coupling type on some certain deivce is not available in 50ohm mode.
        /// </summary>
        ErrorCouplingNotAvailableIn50ohmMode= unchecked((int)0xE0000021),// (-536870879) Coupling is not available in 50ohm mode
        /// <summary>
        /// Coupling type on some certain deivce is not available in IEPE mode.
        /// </summary>
        ErrorCouplingNotAvailableInIEPEMode = unchecked((int)0xE0000022),// (-536870878) Coupling is not available in IEPE mode

        /// <summary>
        /// The communication with device is failed.
        /// </summary>
        ErrorDeviceCommunicationFailed      = unchecked((int)0xe0000023),// (-536870877) The communication with device is failed.
        /// <summary>
        /// For vald and fvwd counter module, the FixNumeric isn't set and not
        /// equal.
        /// </summary>
        ErrorFixNumberConflict              = unchecked((int)0xE0000024),// (-536870876) For vald and fvwd counter module, the FixNumeric isn't set or not equal.
        /// <summary>
        /// The trigger sources aren't match.
        /// </summary>
        ErrorTrigSrcConflict                = unchecked((int)0xE0000025),// (-536870875) Different channel's trigger source is conflict.
        /// <summary>
        /// An set property value operation is all failed. 
        /// </summary>
        ErrorPropAllFailed                  = unchecked((int)0xE0000026),// (-536870874) All of properties are failed being set.
        /// <summary>
        /// The device isn't installed into a same fusion system.
        /// </summary>
        ErrorDeviceNotFusionable            = unchecked((int)0xE0000027),// (-536870873) The device is not be installed in a fusion system.
        /// <summary>
        /// Can't open the files.
        /// </summary>
        ErrorFileOpenFailed                 = unchecked((int)0xE0000028),// (-536870872) Open file failed.
        /// <summary>
        /// For DAQe device, the primary and secondary isn't comparable.
        /// </summary>
        ErrorNotCompatible                  = unchecked((int)0xE0000029),// (-536870871) Primary and secondary module are NOT compatible.

        // Networking Errors
        /// <summary>
        /// The specified edge service failed to start.
        /// </summary>
        ErrorEthOneServiceStartedFailed     = unchecked((int)0xe000002a),
        /// <summary>
        /// The specified edge doesn't have the required service files.
        /// </summary>
        ErrorEthOneServiceFilesNotExisted   = unchecked((int)0xe000002b),
        /// <summary>
        /// The specified edge isn't found, and doesn't match the criteria.
        /// </summary>
        ErrorEdgeNotFound                   = unchecked((int)0xe000002c),
        /// <summary>
        /// The operation can't finish because the edge count is out of the limit.
        /// </summary>
        ErrorEdgeCountExceedLimit           = unchecked((int)0xe000002d),
        /// <summary>
        /// The operation can't finish for an unknown I/O error on server.
        /// </summary>
        ErrorSaveIniFileFailed              = unchecked((int)0xe000002e),
        /// <summary>
        /// Host doesn't respond to the configuring.
        /// </summary>
        ErrorHostConfigFailed               = unchecked((int)0xe000002f),
        /// <summary>
        /// Co-processor doesn't respond to the configuring.
        /// </summary>
        ErrorCoprocessorConfigFailed        = unchecked((int)0xe0000030),

        // Undefined Error (0xe000ffff)
        /// <summary>
        /// Undefined system error.
        /// </summary>
        ErrorUndefined                      = unchecked((int)0xe000ffff),	//	Undefined system error.
    }
}
