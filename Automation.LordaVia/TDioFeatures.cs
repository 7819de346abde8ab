/*
 * Declares static P/Invoke bindings into the native biodaq library that report what a digital I/O
 * device supports: port layout, input and output support, data masks, noise filtering, interrupt
 * kinds, and buffered acquisition clocks and triggers. Every method takes the native object
 * pointer as its first argument and passes it through unchanged; nothing is cached or validated on
 * the managed side. Results come back in three shapes: scalars returned directly, IntPtr values
 * the caller must interpret or wrap, and MathInterval ranges written through out parameters.
 * SuppressUnmanagedCodeSecurity on the class removes the runtime security stack walk from each
 * call.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

#pragma warning disable 169
namespace Automation.LordaVia {
	//TDioFeatures
	[SuppressUnmanagedCodeSecurity]
	internal static class TDioFeatures {
		/// <summary>
		/// Support flags here are returned as System.Byte rather than bool, so the default bool
		/// marshaling, which expects a four-byte value, is not applied; callers test the byte
		/// themselves.
		/// </summary>
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getPortProgrammable")]
		public extern static System.Byte getPortProgrammable(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getChannelCountMax")]
		public extern static System.Int32 getChannelCountMax(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getPortCount")]
		public extern static System.Int32 getPortCount(IntPtr obj);
		/// <summary>
		/// The return is a bare native pointer with no length or element type in the signature; no
		/// binding in this class releases it, so whoever wraps it decides how it is read.
		/// </summary>
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getPortsType")]
		public extern static IntPtr getPortsType(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDiSupported")]
		public extern static System.Byte getDiSupported(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDoSupported")]
		public extern static System.Byte getDoSupported(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDiDataMask")]
		public extern static IntPtr getDiDataMask(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDiNoiseFilterSupported")]
		public extern static System.Byte getDiNoiseFilterSupported(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDiNoiseFilterOfChannels")]
		public extern static IntPtr getDiNoiseFilterOfChannels(IntPtr obj);
		
		/// <summary>
		/// The range comes back through an out MathInterval rather than as the return value; the
		/// native side writes into the struct, so its managed layout must match the native one
		/// field for field.
		/// </summary>
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDiNoiseFilterBlockTimeRange")]
		public extern static void getDiNoiseFilterBlockTimeRange(IntPtr obj, out MathInterval x);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDiintSupported")]
		public extern static System.Byte getDiintSupported(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDiintGateSupported")]
		public extern static System.Byte getDiintGateSupported(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDiCosintSupported")]
		public extern static System.Byte getDiCosintSupported(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDiPmintSupported")]
		public extern static System.Byte getDiPmintSupported(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDiintTriggerEdges")]
		public extern static IntPtr getDiintTriggerEdges(IntPtr obj);
		/// <summary>
		/// Like the other IntPtr getters, these per-channel and per-port queries return only a
		/// native pointer; its contents are defined entirely by the native library.
		/// </summary>
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDiintOfChannels")]
		public extern static IntPtr getDiintOfChannels(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDiintGateOfChannels")]
		public extern static IntPtr getDiintGateOfChannels(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDiCosintOfPorts")]
		public extern static IntPtr getDiCosintOfPorts(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDiPmintOfPorts")]
		public extern static IntPtr getDiPmintOfPorts(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDiSnapEventSources")]
		public extern static IntPtr getDiSnapEventSources(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDoDataMask")]
		public extern static IntPtr getDoDataMask(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDoFreezeSignalSources")]
		public extern static IntPtr getDoFreezeSignalSources(IntPtr obj);
		
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDoReflectWdtFeedIntervalRange")]
		public extern static void getDoReflectWdtFeedIntervalRange(IntPtr obj, out MathInterval x);
		/// <summary>
		/// Depository is returned by value straight from the native function, so its managed
		/// definition must have the same size as the native return type.
		/// </summary>
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDoPresetValueDepository")]
		public extern static Depository getDoPresetValueDepository(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDoCircuitSelectableTypes")]
		public extern static IntPtr getDoCircuitSelectableTypes(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDataMask")]
		public extern static IntPtr getDataMask(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getResolution")]
		public extern static System.Int32 getResolution(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDataSize")]
		public extern static System.Int32 getDataSize(IntPtr obj);
		/// <summary>
		/// The bindings from here describe buffered input: the support flag, sampling method,
		/// convert clock, retrigger flag and per-trigger details.
		/// </summary>
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getBufferedDiSupported")]
		public extern static System.Byte getBufferedDiSupported(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDiSamplingMethod")]
		public extern static SamplingMethod getDiSamplingMethod(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDiConvertClockSources")]
		public extern static IntPtr getDiConvertClockSources(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDiConvertClockRange")]
		public extern static void getDiConvertClockRange(IntPtr obj, out MathInterval value);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDiRetriggerable")]
		public extern static System.Byte getDiRetriggerable(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDiTriggerCount")]
		public extern static System.Int32 getDiTriggerCount(IntPtr obj);
		/// <summary>
		/// Per-trigger queries take a trigger index as a second argument and pass it straight to
		/// the native call, so each trigger is described separately; no range check happens here.
		/// </summary>
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDiTriggerActions")]
		public extern static IntPtr getDiTriggerActions(IntPtr obj, System.Int32 trigger);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDiTriggerDelayRange")]
		public extern static void getDiTriggerDelayRange(IntPtr obj, System.Int32 trigger, out MathInterval x);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDiTriggerSources")]
		public extern static IntPtr getDiTriggerSources(IntPtr obj, System.Int32 trigger);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDiTriggerSourceVrg")]
		public extern static ValueRange getDiTriggerSourceVrg(IntPtr obj, System.Int32 trigger);
		/// <summary>
		/// HysteresisIndexMax is declared as Double while the matching Step getter returns Int32;
		/// each managed return type must match its native export exactly, since the marshaler reads
		/// the result by that type.
		/// </summary>
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDiTriggerHysteresisIndexMax")]
		public extern static System.Double getDiTriggerHysteresisIndexMax(IntPtr obj, System.Int32 trigger);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDiTriggerHysteresisIndexStep")]
		public extern static System.Int32 getDiTriggerHysteresisIndexStep(IntPtr obj, System.Int32 trigger);
		/// <summary>
		/// The buffered-output group mirrors the buffered-input group one for one: the same twelve
		/// signatures, with Do in place of Di in the entry point names.
		/// </summary>
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getBufferedDoSupported")]
		public extern static System.Byte getBufferedDoSupported(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDoSamplingMethod")]
		public extern static SamplingMethod getDoSamplingMethod(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDoConvertClockSources")]
		public extern static IntPtr getDoConvertClockSources(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDoConvertClockRange")]
		public extern static void getDoConvertClockRange(IntPtr obj, out MathInterval value);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDoRetriggerable")]
		public extern static System.Byte getDoRetriggerable(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDoTriggerCount")]
		public extern static System.Int32 getDoTriggerCount(IntPtr obj);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDoTriggerActions")]
		public extern static IntPtr getDoTriggerActions(IntPtr obj, System.Int32 trigger);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDoTriggerDelayRange")]
		public extern static void getDoTriggerDelayRange(IntPtr obj, System.Int32 trigger, out MathInterval x);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDoTriggerSources")]
		public extern static IntPtr getDoTriggerSources(IntPtr obj, System.Int32 trigger);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDoTriggerSourceVrg")]
		public extern static ValueRange getDoTriggerSourceVrg(IntPtr obj, System.Int32 trigger);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDoTriggerHysteresisIndexMax")]
		public extern static System.Double getDoTriggerHysteresisIndexMax(IntPtr obj, System.Int32 trigger);
		[DllImport("biodaq", EntryPoint = "TDioFeatures_getDoTriggerHysteresisIndexStep")]
		public extern static System.Int32 getDoTriggerHysteresisIndexStep(IntPtr obj, System.Int32 trigger);
	}

}
