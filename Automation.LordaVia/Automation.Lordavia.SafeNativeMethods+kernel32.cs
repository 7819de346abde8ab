/*
 * CopyMemory binds to the Windows RtlMoveMemory export and copies length bytes from src to dst;
 * SuppressUnmanagedCodeSecurity skips the runtime's permission stack walk on each call.
 */
namespace Automation.LordaVia
{
    using System;
    using System.Runtime.InteropServices;
    using System.Security;
 
    using LPVOID        = System.IntPtr;
    using LPCVOID       = System.IntPtr;

    internal static class OsApi
    {
        [SuppressUnmanagedCodeSecurity]
        [DllImport("kernel32.dll ", EntryPoint = "RtlMoveMemory")]
        public static extern unsafe void CopyMemory(void* dst, void* src, int length);
    }
}
