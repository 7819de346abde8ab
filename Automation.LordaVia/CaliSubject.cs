/*
 * Wraps a native calibration-item handle. Every member forwards to the matching TCaliSubject call
 * with the stored pointer, and the three string properties convert the returned native UTF-16
 * pointers with Marshal.PtrToStringUni.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Automation.LordaVia
{
    /// <summary>
    /// Description of CaliSubject.
    /// </summary>
    public class CaliSubject
    {
        private IntPtr m_nativeObj;
        /// <summary>
        /// The handle is stored as given. Nothing here checks it or frees it.
        /// </summary>
        internal CaliSubject(IntPtr nativeObject)
        {
            m_nativeObj = nativeObject;
        }
        public String Description
        {
            get { return Marshal.PtrToStringUni(TCaliSubject.getDescription(m_nativeObj)); }
        }
        public String Instruction
        {
            get { return Marshal.PtrToStringUni(TCaliSubject.getInstruction(m_nativeObj)); }
        }
        public String TargetRange
        {
            get { return Marshal.PtrToStringUni(TCaliSubject.getTargetRange(m_nativeObj)); }
        }
        /// <summary>
        /// The current value comes back through value. Count is passed by reference along with the
        /// caller-supplied code array, and the call returns the native CaliState.
        /// </summary>
        public CaliState AdjCodeGetCurrentState(out Double value,
                                             ref Int32 count, Int32[] code)
        {
            return TCaliSubject.AdjCodeGetCurrentState(m_nativeObj, out value, ref count, code);
        }
        /// <summary>
        /// Both arrays are passed straight to native, so the caller supplies them already
        /// allocated.
        /// </summary>
        public void AdjCodeGetRange(Int32[] lower, Int32[] upper)
        {
            TCaliSubject.AdjCodeGetRange(m_nativeObj, lower, upper);
        }
        /// <summary>
        /// The manual adjustment calls return native error codes instead of throwing.
        /// </summary>
        public ErrorCode ManualAdjStart()
        {
            return TCaliSubject.ManualAdjStart(m_nativeObj);
        }
        public ErrorCode ManualAdjStop()
        {
            return TCaliSubject.ManualAdjStop(m_nativeObj);
        }
        public ErrorCode ManualAdjSetCode(Int32 count, Int32[] code)
        {
            return TCaliSubject.ManualAdjSetCode(m_nativeObj, count, code);
        }
    }
}
