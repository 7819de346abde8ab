/*
 * Wraps a native indexed collection: getLength gives its size, getItem returns the handle at an
 * index, and Dispose releases the collection.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Automation.LordaVia {
    internal static class TCounterIndexer {
        /// <summary>
        /// After this call the indexer handle must not be passed to getLength or getItem again.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TCounterIndexer_Dispose"), SuppressUnmanagedCodeSecurity]
        public static extern void Dispose(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCounterIndexer_getLength"), SuppressUnmanagedCodeSecurity]
        public static extern int getLength(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TCounterIndexer_getItem"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr getItem(IntPtr obj, int channel);
    }
}
