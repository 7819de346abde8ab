using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Automation.LordaVia
{
    /// <summary>
    /// Static bindings for waveform analog input. Every member takes the native control handle.
    /// </summary>
    internal static class TWaveformAiCtrl
    {
        [DllImport("biodaq", EntryPoint = "TWaveformAiCtrl_Prepare")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode Prepare(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TWaveformAiCtrl_Start")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode Start(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TWaveformAiCtrl_Stop")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static ErrorCode Stop(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TWaveformAiCtrl_Release")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static void Release(IntPtr obj);

        /// <summary>
        /// Returns the status as a byte. Count and offset describe the data currently available in
        /// the buffer.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TWaveformAiCtrl_GetBufferStatus")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static byte GetBufferStatus(IntPtr obj,
            out int count, out int offset);

        /// <summary>
        /// The buffer must stay pinned for the duration of the call and must hold count items of
        /// the type selected by dt. returned, startTime, markCount and markBuf may be null;
        /// markCount is both input and output, so markBuf must hold as many DataMark entries as it
        /// gives.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TWaveformAiCtrl_GetData")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static unsafe ErrorCode GetData(IntPtr obj, int dt, int count, void* buffer,
            int timeout, int* returned, double* startTime, int* markCount, DataMark* markBuf);

        [DllImport("biodaq", EntryPoint = "TWaveformAiCtrl_getBuffer")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static IntPtr getBuffer(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TWaveformAiCtrl_getBufferCapacity")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static int getBufferCapacity(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TWaveformAiCtrl_getConversion")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static IntPtr getConversion(IntPtr obj);

        [DllImport("biodaq", EntryPoint = "TWaveformAiCtrl_getRecord")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static IntPtr getRecord(IntPtr obj);

        /// <summary>
        /// trigger is the index of the trigger to fetch. The returned pointer belongs to the native
        /// control.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TWaveformAiCtrl_getTrigger")]
        [SuppressUnmanagedCodeSecurity()]
        public extern static IntPtr getTrigger(IntPtr obj, int trigger);
    }
}
