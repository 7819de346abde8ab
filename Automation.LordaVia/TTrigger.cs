using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Automation.LordaVia {
    /// <summary>
    /// Binds one native trigger's settings; the setters report failure only through the returned
    /// ErrorCode.
    /// </summary>
    internal static class TTrigger {
        /// <summary>
        /// SignalDrop, ActiveSignal, TriggerAction and FilterType cross as their underlying integer
        /// values, so their numbering must match the native side. Every EntryPoint must match its
        /// native export name; the managed names can change freely. A read returns the value alone,
        /// with no error code.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TTrigger_getSource"), SuppressUnmanagedCodeSecurity]
        public static extern SignalDrop getSource(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TTrigger_setSource"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setSource(IntPtr obj, SignalDrop value);
        [DllImport("biodaq", EntryPoint = "TTrigger_getEdge"), SuppressUnmanagedCodeSecurity]
        public static extern ActiveSignal getEdge(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TTrigger_setEdge"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setEdge(IntPtr obj, ActiveSignal value);
        [DllImport("biodaq", EntryPoint = "TTrigger_getLevel"), SuppressUnmanagedCodeSecurity]
        public static extern double getLevel(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TTrigger_setLevel"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setLevel(IntPtr obj, double value);
        [DllImport("biodaq", EntryPoint = "TTrigger_getAction"), SuppressUnmanagedCodeSecurity]
        public static extern TriggerAction getAction(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TTrigger_setAction"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setAction(IntPtr obj, TriggerAction value);
        [DllImport("biodaq", EntryPoint = "TTrigger_getDelayCount"), SuppressUnmanagedCodeSecurity]
        public static extern int getDelayCount(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TTrigger_setDelayCount"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setDelayCount(IntPtr obj, int value);
        [DllImport("biodaq", EntryPoint = "TTrigger_getHysteresisIndex"), SuppressUnmanagedCodeSecurity]
        public static extern double getHysteresisIndex(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TTrigger_setHysteresisIndex"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setHysteresisIndex(IntPtr obj, double value);
        [DllImport("biodaq", EntryPoint = "TTrigger_getFilterType"), SuppressUnmanagedCodeSecurity]
        public static extern FilterType getFilterType(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TTrigger_setFilterType"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setFilterType(IntPtr obj, FilterType value);
        [DllImport("biodaq", EntryPoint = "TTrigger_getFilterCutoffFreq"), SuppressUnmanagedCodeSecurity]
        public static extern double getFilterCutoffFreq(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TTrigger_setFilterCutoffFreq"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setFilterCutoffFreq(IntPtr obj, double value);
    }
}
