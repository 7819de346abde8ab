/*
 * Declares the TAoFeatures_ query entry points of the native biodaq library, each taking the
 * native object handle first. It has the same shape as TAiFeatures. Scalar answers come back as
 * int or enum, several answers as raw bytes, lists as opaque IntPtr values, and ranges through an
 * out MathInterval. The last three queries take a trigger number after the handle, and no member
 * returns an ErrorCode.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Automation.LordaVia
{
    static class TAoFeatures
    {
        [DllImport("biodaq", EntryPoint = "TAoFeatures_getResolution")]
        [SuppressUnmanagedCodeSecurity]
        public static extern int getResolution(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAoFeatures_getDataSize")]
        [SuppressUnmanagedCodeSecurity]
        public static extern int getDataSize(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAoFeatures_getDataMask")]
        [SuppressUnmanagedCodeSecurity]
        public static extern int getDataMask(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAoFeatures_getChannelCountMax")]
        [SuppressUnmanagedCodeSecurity]
        public static extern int getChannelCountMax(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAoFeatures_getValueRanges")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getValueRanges(IntPtr obj);
        /// <summary>
        /// Returns a byte rather than bool, so the caller decides how to interpret the raw value,
        /// as with getBufferedAoSupported and getRetriggerable.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TAoFeatures_getExternalRefAntiPolar")]
        [SuppressUnmanagedCodeSecurity]
        public static extern byte getExternalRefAntiPolar(IntPtr obj);
        /// <summary>
        /// Native code writes the range into the caller's MathInterval through the out parameter.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TAoFeatures_getExternalRefRange")]
        [SuppressUnmanagedCodeSecurity]
        public static extern void getExternalRefRange(IntPtr obj, out MathInterval x);
        [DllImport("biodaq", EntryPoint = "TAoFeatures_getBufferedAoSupported")]
        [SuppressUnmanagedCodeSecurity]
        public static extern byte getBufferedAoSupported(IntPtr obj);
        /// <summary>
        /// The native value is cast to SamplingMethod as is, so a value the enum does not name is
        /// not rejected.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TAoFeatures_getSamplingMethod")]
        [SuppressUnmanagedCodeSecurity]
        public static extern SamplingMethod getSamplingMethod(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAoFeatures_getChannelStartBase")]
        [SuppressUnmanagedCodeSecurity]
        public static extern int getChannelStartBase(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAoFeatures_getChannelCountBase")]
        [SuppressUnmanagedCodeSecurity]
        public static extern int getChannelCountBase(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAoFeatures_getConvertClockSources")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getConvertClockSources(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAoFeatures_getConvertClockRange")]
        [SuppressUnmanagedCodeSecurity]
        public static extern void getConvertClockRange(IntPtr obj, out MathInterval x);
        [DllImport("biodaq", EntryPoint = "TAoFeatures_getTriggerCount")]
        [SuppressUnmanagedCodeSecurity]
        public static extern int getTriggerCount(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TAoFeatures_getRetriggerable")]
        [SuppressUnmanagedCodeSecurity]
        public static extern byte getRetriggerable(IntPtr obj);
        /// <summary>
        /// The trigger argument is forwarded unchecked, and the returned IntPtr is neither read nor
        /// freed by this class.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TAoFeatures_getTriggerSources")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getTriggerSources(IntPtr obj, int trigger);
        [DllImport("biodaq", EntryPoint = "TAoFeatures_getTriggerActions")]
        [SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getTriggerActions(IntPtr obj, int trigger);
        [DllImport("biodaq", EntryPoint = "TAoFeatures_getTriggerDelayRange")]
        [SuppressUnmanagedCodeSecurity]
        public static extern void getTriggerDelayRange(IntPtr obj, int trigger, out MathInterval x);
    }
}
