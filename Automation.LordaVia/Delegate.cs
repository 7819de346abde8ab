using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Automation.LordaVia {
    /// <summary>
    /// One-time transfer event delegate function for analog input event
    /// </summary>
    /// <param name="sender">A pointer to <see cref="BfdAi"/> object</param>
    /// <param name="args">Event arguments</param>
    /// <param name="userParam">User specified value passed to AnalogEvent which is stored into the UserParam property</param>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void BfdAiEventDelegate(IntPtr sender, ref TBfdAiEventArgs args, IntPtr userParam);
    /// <summary>
    /// One-time transfer event delegate function for analog output event
    /// </summary>
    /// <param name="sender">A pointer to <see cref="BfdAo"/> object</param>
    /// <param name="args">Event arguments</param>
    /// <param name="userParam">User specified value passed to AnalogEvent which is stored into the UserParam property</param>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void BfdAoEventDelegate(IntPtr sender, ref TBfdAoEventArgs args, IntPtr userParam);
    /// <summary>
    /// One-time transfer event delegate function for analog input event
    /// </summary>
    /// <param name="sender">A pointer to <see cref="BfdCntr"/> object</param>
    /// <param name="args">Event arguments</param>
    /// <param name="userParam">User specified value passed to AnalogEvent which is stored into the UserParam property</param>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void BfdCntrEventDelegate(IntPtr sender, ref TBfdCntrEventArgs args, IntPtr userParam);
    /// <summary>
    /// One-time transfer event delegate function for analog input event
    /// </summary>
    /// <param name="sender">A pointer to <see cref="BfdDi"/> object</param>
    /// <param name="args">Event arguments</param>
    /// <param name="userParam">User specified value passed to AnalogEvent which is stored into the UserParam property</param>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void BfdDiEventDelegate(IntPtr sender, ref TBfdDiEventArgs args, IntPtr userParam);
    /// <summary>
    /// One-time transfer event delegate function for analog output event
    /// </summary>
    /// <param name="sender">A pointer to <see cref="BfdDo"/> object</param>
    /// <param name="args">Event arguments</param>
    /// <param name="userParam">User specified value passed to AnalogEvent which is stored into the UserParam property</param>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void BfdDoEventDelegate(IntPtr sender, ref TBfdDoEventArgs args, IntPtr userParam);
    /// <summary>
    /// Transfer event delegate function for counter module.
    /// </summary>
    /// <param name="sender">Souce object</param>
    /// <param name="args">Event arguments</param>
    /// <param name="userParam">User specified value passed to CounterEvent which is stored into the UserParam property</param>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void CntrEventDelegate(IntPtr sender, ref TCntrEventArgs args, IntPtr userParam);
    /// <summary>
    /// Native code calls back through this delegate with the stdcall convention, which must match
    /// the driver's callback type. It is the only delegate here declared with SetLastError = true.
    /// args refers to the driver's own struct and is read during the call. DeviceCtrl keeps its
    /// instance in a field, so the pointer held by the driver stays valid for the life of that
    /// wrapper.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall, SetLastError = true)]
    internal delegate void DeviceEventDelegate(IntPtr sender, ref TDeviceEventArgs args, IntPtr userParam);
}
