/*
 * Declares the managed side of a native data-acquisition API exported by the biodaq library, as
 * static classes of P/Invoke entry points grouped by the prefix of each exported function name.
 * Every method takes a native object pointer as its first argument, and most operations report
 * their status as an ErrorCode. Getters that return IntPtr hand back raw native addresses that the
 * caller interprets and passes on. The aliases below give C-style names to the managed types, so
 * BOOL here is one byte and HANDLE is just IntPtr.
 */
using System;
using System.Runtime.InteropServices;

using WCHAR = System.Int16;
using LPCWSTR = System.IntPtr;
using LPWSTR = System.IntPtr;
using UINT = System.UInt32;
using BYTE = System.Byte;
using ULONG_PTR = System.UIntPtr;
using BOOL = System.Byte;
using HANDLE = System.IntPtr;
using INT32 = System.Int32;
using DWORD = System.UInt32;
using INT64 = System.Int64;
using DOUBLE = System.Double;


namespace Automation.LordaVia
{
    /// <summary>
    /// Sequential layout keeps the fields in declared order so the struct lines up field by field
    /// with a native counterpart; it holds no strings, so the CharSet setting has nothing to
    /// convert.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct TCntrEventArgs
    {
        /// <summary>
        /// The underlying type of EventId fixes this field's size, and so the offset at which
        /// Channel follows.
        /// </summary>
        public EventId Id;
        public int Channel;
    }


    //-----------------------------------------------------------------------------------
    // TBfdUdCounterCtrl
    //-----------------------------------------------------------------------------------
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static class TBfdUdCounterCtrl
    {
        /// <summary>
        /// SuppressUnmanagedCodeSecurity on the class skips the runtime's per-call permission check
        /// for these imports; obj is the native counter object that every method in this class acts
        /// on.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBfdUdCounterCtrl_getBufferCapacity")]
        public static extern Int32 getBufferCapacity(IntPtr obj);

        /// <summary>
        /// Byte[] is a blittable array, so the marshaler pins it for the call instead of copying
        /// it, which lets the native side fill map in place.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBfdUdCounterCtrl_getChannelMap")]
        public static extern void getChannelMap(IntPtr obj, Int32 count, Byte[] map);

        /// <summary>
        /// Unlike the getter, this returns an ErrorCode, so a map the native side rejects is
        /// reported back to the caller.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBfdUdCounterCtrl_setChannelMap")]
        public static extern ErrorCode setChannelMap(IntPtr obj, Int32 count, Byte[] map);

        /// <summary>
        /// trigger selects which trigger object is returned; the result is a raw pointer that is
        /// not checked here.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBfdUdCounterCtrl_getTrigger")]
        public static extern IntPtr getTrigger(IntPtr obj, Int32 trigger);

        [DllImport("biodaq", EntryPoint = "TBfdUdCounterCtrl_getRecord")]
        public static extern IntPtr getRecord(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBfdUdCounterCtrl_getSampleClkSrc")]
        public static extern SignalDrop getSampleClkSrc(IntPtr obj);
        /// <summary>
        /// This setter uses the HANDLE alias, which is IntPtr, so it takes the same handle as the
        /// getSampleClkSrc getter above it.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBfdUdCounterCtrl_setSampleClkSrc")]
        public static extern ErrorCode setSampleClkSrc(HANDLE obj, SignalDrop value);

        [DllImport("biodaq", EntryPoint = "TBfdUdCounterCtrl_getSampleClkRate")]
        public static extern Double getSampleClkRate(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TBfdUdCounterCtrl_setSampleClkRate")]
        public static extern ErrorCode setSampleClkRate(HANDLE obj, Double value);

        [DllImport("biodaq", EntryPoint = "TBfdUdCounterCtrl_getChannels")]
        public static extern IntPtr getChannels(IntPtr obj);

        /// <summary>
        /// Prepare reports failure through ErrorCode, while Release returns void, so nothing it
        /// does can be reported to the caller.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBfdUdCounterCtrl_Prepare")]
        public static extern ErrorCode Prepare(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBfdUdCounterCtrl_Release")]
        public static extern void Release(IntPtr obj);

        /// <summary>
        /// The pointer parameters need an unsafe context: the caller pins buffer, for example with
        /// fixed, for the whole call and passes the addresses of an Int32 and a Double for the
        /// native side to write returned and startTime into. ch picks the channel, and timeout is
        /// passed through unchanged.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBfdUdCounterCtrl_GetData")]
        public unsafe static extern ErrorCode GetData(
            IntPtr obj, Int32 ch, Int32 count, void* buffer, int timeout, Int32* returned, Double* startTime);
    }


    //-----------------------------------------------------------------------------------
    // TBufferedDiCtrl
    //-----------------------------------------------------------------------------------
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static class TBufferedDiCtrl
    {
        [DllImport("biodaq", EntryPoint = "TBufferedDiCtrl_Prepare")]
        public static extern ErrorCode Prepare(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBufferedDiCtrl_Start")]
        public static extern ErrorCode Start(IntPtr obj);

        /// <summary>
        /// This Stop takes only the handle, unlike TBufferedDoCtrl.Stop, which also takes an action
        /// argument.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBufferedDiCtrl_Stop")]
        public static extern ErrorCode Stop(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBufferedDiCtrl_Release")]
        public static extern void Release(IntPtr obj);

        /// <summary>
        /// The result comes back as a one-byte BOOL, while count and offset are passed by reference
        /// as out parameters and are filled when the call returns.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBufferedDiCtrl_GetBufferStatus")]
        public static extern BOOL GetBufferStatus(IntPtr obj, out Int32 count, out Int32 offset);

        /// <summary>
        /// Besides the data buffer and the returned and startTime slots, the caller supplies
        /// markCount and markBuf pointers, so DataMark entries can be written to caller memory in
        /// the same call.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBufferedDiCtrl_GetData")]
        public unsafe static extern ErrorCode GetData(IntPtr obj, Int32 count, void* buffer, Int32 timeout,
            Int32* returned, Double* startTime, Int32* markCount, DataMark* markBuf);

        /// <summary>
        /// The return value is a raw native address; nothing here records its size, and
        /// getBufferCapacity is a separate call.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBufferedDiCtrl_getBuffer")]
        public static extern IntPtr getBuffer(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBufferedDiCtrl_getBufferCapacity")]
        public static extern Int32 getBufferCapacity(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBufferedDiCtrl_getScanPort")]
        public static extern IntPtr getScanPort(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBufferedDiCtrl_getConvertClock")]
        public static extern IntPtr getConvertClock(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBufferedDiCtrl_getTrigger")]
        public static extern IntPtr getTrigger(IntPtr obj, Int32 trigger);

        [DllImport("biodaq", EntryPoint = "TBufferedDiCtrl_RunOnce")]
        public static extern ErrorCode RunOnce(IntPtr obj);

        /// <summary>
        /// The streaming flag crosses the boundary as a one-byte BOOL, so the raw getter returns a
        /// byte rather than a bool.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBufferedDiCtrl_getStreaming")]
        public static extern BOOL getStreaming(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBufferedDiCtrl_setStreaming")]
        public static extern ErrorCode setStreaming(IntPtr obj, BOOL value);

        /// <summary>
        /// Managed bool overload. True becomes 1 and false becomes 0 before the byte-typed import
        /// is called, so setStreaming(h, true) passes (BOOL)1. A bool argument resolves to this
        /// overload because bool has no implicit conversion to byte.
        /// </summary>
        public static ErrorCode setStreaming(IntPtr obj, bool value)
        {
            return setStreaming(obj, (BOOL)(value ? 1 : 0));
        }
    }


    //-----------------------------------------------------------------------------------
    // TBufferedDoCtrl
    //-----------------------------------------------------------------------------------
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static class TBufferedDoCtrl
    {
        [DllImport("biodaq", EntryPoint = "TBufferedDoCtrl_Prepare")]
        public static extern ErrorCode Prepare(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBufferedDoCtrl_RunOnce")]
        public static extern ErrorCode RunOnce(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBufferedDoCtrl_Start")]
        public static extern ErrorCode Start(IntPtr obj);

        /// <summary>
        /// Unlike TBufferedDiCtrl.Stop, this takes an extra Int32 action that is passed to the
        /// native side unchanged.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBufferedDoCtrl_Stop")]
        public static extern ErrorCode Stop(IntPtr obj, Int32 action);

        [DllImport("biodaq", EntryPoint = "TBufferedDoCtrl_Release")]
        public static extern void Release(IntPtr obj);

        /// <summary>
        /// The signature matches TBufferedDiCtrl.GetBufferStatus: a one-byte BOOL result, with
        /// count and offset returned through out parameters.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBufferedDoCtrl_GetBufferStatus")]
        public static extern BOOL GetBufferStatus(IntPtr obj, out Int32 count, out Int32 offset);

        /// <summary>
        /// buffer is an untyped pointer, so the caller decides its element layout and keeps the
        /// memory pinned for the call, with count passed alongside it.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TBufferedDoCtrl_SetData")]
        public unsafe static extern ErrorCode SetData(IntPtr obj, Int32 count, void* buffer);

        [DllImport("biodaq", EntryPoint = "TBufferedDoCtrl_getBuffer")]
        public static extern IntPtr getBuffer(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBufferedDoCtrl_getBufferCapacity")]
        public static extern Int32 getBufferCapacity(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBufferedDoCtrl_getScanPort")]
        public static extern IntPtr getScanPort(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBufferedDoCtrl_getConvertClock")]
        public static extern IntPtr getConvertClock(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TBufferedDoCtrl_getTrigger")]
        public static extern IntPtr getTrigger(IntPtr obj, Int32 trigger);
    }


    //-----------------------------------------------------------------------------------
    // TCaliSection
    //-----------------------------------------------------------------------------------
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static class TCaliSection
    {
        /// <summary>
        /// CharSet.Unicode converts only string parameters and returns; with an IntPtr return
        /// nothing is converted, so the caller reads any text from the pointer, for example with
        /// Marshal.PtrToStringUni.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCaliSection_getTypeName", CharSet = CharSet.Unicode)]
        public static extern IntPtr getTypeName(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TCaliSection_getDescription", CharSet = CharSet.Unicode)]
        public static extern IntPtr getDescription(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TCaliSection_getInstruction", CharSet = CharSet.Unicode)]
        public static extern IntPtr getInstruction(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TCaliSection_getSubjects")]
        public static extern IntPtr getSubjects(IntPtr obj);

        /// <summary>
        /// The changed flag is a one-byte BOOL; the caller compares it with zero.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCaliSection_getInParamsChanged")]
        public static extern BOOL getInParamsChanged(IntPtr obj);
        /// <summary>
        /// The count and the pointer from getInParams are separate calls, so the caller reads both
        /// from the same section object.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCaliSection_getInParamsCount")]
        public static extern Int32 getInParamsCount(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCaliSection_getInParams")]
        public static extern IntPtr getInParams(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TCaliSection_Prepare")]
        public static extern ErrorCode Prepare(IntPtr obj);
        /// <summary>
        /// BatchStart returns an ErrorCode, but BatchTerminate returns void, so a failed
        /// termination cannot be reported through this binding.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCaliSection_BatchStart")]
        public static extern ErrorCode BatchStart(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCaliSection_BatchTerminate")]
        public static extern void BatchTerminate(IntPtr obj);
    }

    //-----------------------------------------------------------------------------------
    // TCaliSectionInParam
    //-----------------------------------------------------------------------------------
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static class TCaliSectionInParam
    {
        [DllImport("biodaq", EntryPoint = "TCaliSectionInParam_getDescription", CharSet = CharSet.Unicode)]
        public static extern IntPtr getDescription(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCaliSectionInParam_getTypeName", CharSet = CharSet.Unicode)]
        public static extern IntPtr getTypeName(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCaliSectionInParam_getCaption", CharSet = CharSet.Unicode)]
        public static extern IntPtr getCaption(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCaliSectionInParam_getDataEnum", CharSet = CharSet.Unicode)]
        public static extern IntPtr getDataEnum(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCaliSectionInParam_getDataType", CharSet = CharSet.Unicode)]
        public static extern IntPtr getDataType(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCaliSectionInParam_getSuffix", CharSet = CharSet.Unicode)]
        public static extern IntPtr getSuffix(IntPtr obj);

        /// <summary>
        /// As with the other getters here, the value arrives as a raw IntPtr, and CharSet does not
        /// convert it.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCaliSectionInParam_getValue", CharSet = CharSet.Unicode)]
        public static extern IntPtr getValue(IntPtr obj);
        /// <summary>
        /// The new value goes in as an untyped pointer with no length, so its layout is up to the
        /// caller, who keeps the memory pinned for the call.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCaliSectionInParam_setValue")]
        public unsafe static extern ErrorCode setValue(IntPtr obj, void* buffer);
    }

    //-----------------------------------------------------------------------------------
    // TCaliSolution
    //-----------------------------------------------------------------------------------
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static class TCaliSolution
    {
        [DllImport("biodaq", EntryPoint = "TCaliSolution_getTypeName", CharSet = CharSet.Unicode)]
        public static extern IntPtr getTypeName(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TCaliSolution_getDescription", CharSet = CharSet.Unicode)]
        public static extern IntPtr getDescription(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TCaliSolution_getInstruction", CharSet = CharSet.Unicode)]
        public static extern IntPtr getInstruction(IntPtr obj);

        /// <summary>
        /// Besides the returned pointer, the byte size comes back through the out parameter, so the
        /// caller can copy size bytes from the address, for example with Marshal.Copy.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCaliSolution_getAuxiliaryImage")]
        public static extern IntPtr getAuxiliaryImage(IntPtr obj, out Int32 size);

        [DllImport("biodaq", EntryPoint = "TCaliSolution_getSections")]
        public static extern IntPtr getSections(IntPtr obj);


        /// <summary>
        /// Each of these AdjCodes calls takes only the handle and reports its outcome as an
        /// ErrorCode.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCaliSolution_AdjCodesSave")]
        public static extern ErrorCode AdjCodesSave(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCaliSolution_AdjCodesLoad")]
        public static extern ErrorCode AdjCodesLoad(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCaliSolution_AdjCodesSaveToGoldBackup")]
        public static extern ErrorCode AdjCodesSaveToGoldBackup(IntPtr obj);
        /// <summary>
        /// AdjCodesLoadFromGoldBackup is the only one of these that takes an extra argument, an
        /// Int32 action passed through unchanged.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCaliSolution_AdjCodesLoadFromGoldBackup")]
        public static extern ErrorCode AdjCodesLoadFromGoldBackup(IntPtr obj, Int32 action);
    }

    //-----------------------------------------------------------------------------------
    // TCaliSubject
    //-----------------------------------------------------------------------------------
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static class TCaliSubject
    {
        [DllImport("biodaq", EntryPoint = "TCaliSubject_getDescription", CharSet = CharSet.Unicode)]
        public static extern IntPtr getDescription(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TCaliSubject_getInstruction", CharSet = CharSet.Unicode)]
        public static extern IntPtr getInstruction(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TCaliSubject_getTargetRange", CharSet = CharSet.Unicode)]
        public static extern IntPtr getTargetRange(IntPtr obj);

        /// <summary>
        /// Because count is passed by ref, the caller supplies a value and may read back a changed
        /// one, while code is a pinned Int32 array the native side can fill in place. The current
        /// value comes back through the out Double, and the state is the return value.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCaliSubject_AdjCodeGetCurrentState")]
        public static extern CaliState AdjCodeGetCurrentState(IntPtr obj, out Double value, ref Int32 count, Int32[] code);

        /// <summary>
        /// No length is passed with lower and upper, so the caller sizes both arrays to whatever
        /// the native side will write.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCaliSubject_AdjCodeGetRange")]
        public static extern void AdjCodeGetRange(
            IntPtr obj, Int32[] lower, Int32[] upper);

        [DllImport("biodaq", EntryPoint = "TCaliSubject_ManualAdjStart")]
        public static extern ErrorCode ManualAdjStart(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TCaliSubject_ManualAdjStop")]
        public static extern ErrorCode ManualAdjStop(IntPtr obj);

        /// <summary>
        /// count travels with the code array; the caller keeps the two consistent, because nothing
        /// here checks the array length against count.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCaliSubject_ManualAdjSetCode")]
        public static extern ErrorCode ManualAdjSetCode(
            IntPtr obj, Int32 count, Int32[] code);
    }

    //-----------------------------------------------------------------------------------
    // TCalibrationCtrl
    //-----------------------------------------------------------------------------------
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static class TCalibrationCtrl
    {
        [DllImport("biodaq", EntryPoint = "TCalibrationCtrl_getSolutions")]
        public static extern IntPtr getSolutions(IntPtr obj);

        /// <summary>
        /// The language choice is passed as a plain Int32, so its meaning comes from the native
        /// side and not from any managed enum.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCalibrationCtrl_setLanguageType")]
        public static extern ErrorCode setLanguageType(IntPtr obj, Int32 type);
    }


    //-----------------------------------------------------------------------------------
    // TCjcSetting
    //-----------------------------------------------------------------------------------
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static class TCjcSetting
    {
        /// <summary>
        /// The CJC getters and setters come in pairs over Int32 channel and Double value
        /// properties; each setter returns an ErrorCode, while the getters return the value
        /// directly with no status.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCjcSetting_getChannel")]
        public static extern Int32 getChannel(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TCjcSetting_setChannel")]
        public static extern ErrorCode setChannel(IntPtr obj, Int32 ch);

        [DllImport("biodaq", EntryPoint = "TCjcSetting_getValue")]
        public static extern Double getValue(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TCjcSetting_setValue")]
        public static extern ErrorCode setValue(IntPtr obj, Double value);

        [DllImport("biodaq", EntryPoint = "TCjcSetting_getUpdateFreq")]
        public static extern Double getUpdateFreq(IntPtr obj);

        /// <summary>
        /// The update frequency is a Double; a rejected value shows up only in the returned
        /// ErrorCode, since nothing is checked on the managed side.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCjcSetting_setUpdateFreq")]
        public static extern ErrorCode setUpdateFreq(IntPtr obj, Double value);
    }
}
