/*
 * Result codes held as 32-bit ints: Success is 0, warnings start at 0xA0000000, and errors start
 * at 0xE0000000. The top bit is set in both prefixes, so every warning and error member is
 * negative when read as an int, and Success is the only zero. Comments group the codes into
 * warnings, validation errors, operation errors and other errors, and the numbers run on across
 * those groups without gaps.
 */
namespace  Automation.LordaVia
{
    public enum ErrorCode
    {
        //////////////////////////////////////////////////////////////////////////
        //Success
        Success                         = 0x00000000,

        //////////////////////////////////////////////////////////////////////////
        //Start of warning range
        WarningIntrNotAvailable         = unchecked((int)0xA0000000),
        /// <summary>
        /// Each literal is wrapped in unchecked((int)...) because a hex literal above int.MaxValue
        /// has type uint, and a plain cast of such a constant to int is a compile error.
        /// </summary>
        WarningParamOutOfRange          = unchecked((int)0xA0000001),
        WarningPropValueOutOfRange      = unchecked((int)0xA0000002),

        WarningPropValueNotSpted        = unchecked((int)0xA0000003),

        WarningPropValueConflict        = unchecked((int)0xA0000004),

        WarningVrgOfGroupNotSame        = unchecked((int)0xA0000005),

        //End of warning range
        //////////////////////////////////////////////////////////////////////////
      
        //Start of function validation error
        //////////////////////////////////////////////////////////////////////////
        ErrorHandleNotValid             = unchecked((int)0xE0000000),
        /// <summary>
        /// Warning and error members are numbered independently: ErrorParamOutOfRange matches its
        /// warning at 0x1, but PropValueOutOfRange is 0x2 as a warning and 0xD as an error.
        /// </summary>
        ErrorParamOutOfRange            = unchecked((int)0xE0000001),
        ErrorParamNotSpted              = unchecked((int)0xE0000002),
        ErrorParamFmtUnexpted           = unchecked((int)0xE0000003),
        ErrorMemoryNotEnough            = unchecked((int)0xE0000004),
        ErrorBufferIsNull               = unchecked((int)0xE0000005),
        ErrorBufferTooSmall             = unchecked((int)0xE0000006),
        ErrorDataLenExceedLimit         = unchecked((int)0xE0000007),
        ErrorFuncNotSpted               = unchecked((int)0xE0000008),
        ErrorEventNotSpted              = unchecked((int)0xE0000009),
        ErrorPropNotSpted               = unchecked((int)0xE000000A),
        ErrorPropReadOnly               = unchecked((int)0xE000000B),
        ErrorPropValueConflict          = unchecked((int)0xE000000C),
        ErrorPropValueOutOfRange        = unchecked((int)0xE000000D),
        ErrorPropValueNotSpted          = unchecked((int)0xE000000E),

        //End of function validation error
        //////////////////////////////////////////////////////////////////////////
       
        //Start of operate error
        //////////////////////////////////////////////////////////////////////////
        ErrorPrivilegeNotHeld           = unchecked((int)0xE000000F),
        /// <summary>
        /// Operation errors begin at 0xE000000F, directly after ErrorPropValueNotSpted, so that
        /// number and the ones after it already belong to this group.
        /// </summary>
        ErrorPrivilegeNotAvailable      = unchecked((int)0xE0000010),
        ErrorDriverNotFound             = unchecked((int)0xE0000011),
        ErrorDriverVerMismatch          = unchecked((int)0xE0000012),
        ErrorDriverCountExceedLimit     = unchecked((int)0xE0000013),
        ErrorDeviceNotOpened            = unchecked((int)0xE0000014),
        ErrorDeviceNotExist             = unchecked((int)0xE0000015),
        ErrorDeviceUnrecognized         = unchecked((int)0xE0000016),
        ErrorConfigDataLost             = unchecked((int)0xE0000017),
        ErrorFuncNotInited              = unchecked((int)0xE0000018),
        ErrorFuncBusy                   = unchecked((int)0xE0000019),
        ErrorIntrNotAvailable           = unchecked((int)0xE000001A),
        ErrorDmaNotAvailable            = unchecked((int)0xE000001B),
        ErrorDeviceIoTimeOut            = unchecked((int)0xE000001C),
        //End of operate error
        /////////////////////////////////////////////////////////////////////////
        //Other errors
        ErrorSignatureNotMatch          = unchecked((int)0xE000001D),
        /// <summary>
        /// The remaining errors continue the same counter and end at 0xE0000021.
        /// </summary>
        ErrorFuncConflictWithBfdAi      = unchecked((int)0xE000001E),
        ErrorVrgNotAvailableInSeMode    = unchecked((int)0xE000001F),
        ErrorVrgNotAvailableIn50ohmMode = unchecked((int)0xE0000020),
        ErrorCouplingNotAvailableIn50ohmMode  = unchecked((int)0xE0000021),

        /// <summary>
        /// ErrorUndefined sits apart at 0xE000FFFF, well beyond the last sequential code,
        /// 0xE0000021.
        /// </summary>
        ErrorUndefined                  = unchecked((int)0xE000FFFF),
    }
}
