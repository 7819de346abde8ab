/*
 * Copies native arrays held by the biodaq library into managed .NET arrays. Each converter asks
 * the library for the array's length, fetches the address of every element with getItem and reads
 * the value at that address through Marshal. When autoFree is true it then calls Dispose on the
 * native array, after all reads are done. The integer, long and byte converters treat a null
 * pointer or a zero length as no data and return null, while ToDeviceTreeNode and ToEnum return
 * null only for a null pointer. All of the enum helpers go through ToEnum with a cast delegate.
 */
#pragma warning disable 1591 // Ignore "Missing XML Comment" warnings for the code

using System;
using System.Collections.Generic;
using System.Security;
using System.Runtime.InteropServices;

namespace Automation.LordaVia
{
    internal static class TArray
    {
        /// <summary>
        /// Releases the native array. The converters call it only after their last getItem read, so
        /// every value has already been copied into managed memory when the native array goes away.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TArray_Dispose"), SuppressUnmanagedCodeSecurity]
        public static extern void    Dispose(IntPtr obj);
        [DllImport("biodaq", EntryPoint = "TArray_getLength"), SuppressUnmanagedCodeSecurity]
        public static extern int     getLength(IntPtr obj);
        /// <summary>
        /// Returns the address of element index, not its value. That is why each converter reads
        /// through the pointer with Marshal.ReadInt32, ReadInt64, ReadByte or PtrToStructure.
        /// </summary>
        [DllImport("biodaq", EntryPoint = "TArray_getItem"), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr  getItem(IntPtr obj, int index);

        /// <summary>
        /// Reads each element as a 4-byte integer into a new managed array, which stays valid after
        /// Dispose.
        /// </summary>
        public static int[] ToInt32(IntPtr nptr, bool autoFree)
        {
            // A zero length yields null rather than an empty array, so callers get null both for a
            // missing native array and for an empty one.
            if(nptr == IntPtr.Zero || getLength(nptr) == 0) {
                return null;
            }

            int len = getLength(nptr);
            int[] array = new int[len];
            for(int i = 0; i < len; i++) {
                // For a native array of length 3 this makes three getItem calls, each followed by
                // one 4-byte read at the returned address.
                array[i] = Marshal.ReadInt32(getItem(nptr, i));
            }

            // With autoFree the native array is released here, after the copy; without it, nptr is
            // left untouched and releasing it stays with the caller.
            if(autoFree) {
                Dispose(nptr);
            }

            return array;
        }

        /// <summary>
        /// Same flow as ToInt32, but each element address is read as 8 bytes.
        /// </summary>
        public static long[] ToInt64(IntPtr nptr, bool autoFree)
        {
            if(nptr == IntPtr.Zero || getLength(nptr) == 0) {
                return null;
            }

            int len = getLength(nptr);
            long[] array = new long[len];
            for(int i = 0; i < len; i++) {
                array[i] = Marshal.ReadInt64(getItem(nptr, i));
            }

            if(autoFree) {
                Dispose(nptr);
            }

            return array;
        }

        /// <summary>
        /// Same flow as ToInt32, reading a single byte per element.
        /// </summary>
        public static byte[] ToByte(IntPtr nptr, bool autoFree)
        {
            if(nptr == IntPtr.Zero || getLength(nptr) == 0) {
                return null;
            }

            int len = getLength(nptr);
            byte[] array = new byte[len];
            for(int i = 0; i < len; i++) {
                array[i] = Marshal.ReadByte(getItem(nptr, i));
            }

            if(autoFree) {
                Dispose(nptr);
            }

            return array;
        }

        /// <summary>
        /// Builds managed tree nodes from native structures. Unlike the numeric converters it has
        /// no zero-length check, so an empty native array gives an empty managed array.
        /// </summary>
        public static DeviceTreeNode[] ToDeviceTreeNode(IntPtr nptr, bool autoFree)
        {
            if (nptr == IntPtr.Zero) {
                return null;
            }

            int len = getLength(nptr);
            DeviceTreeNode[] node = new DeviceTreeNode[len];
            for(int i = 0; i < len; i++) {
                // The two branches differ only in which structure type the element is read as: the
                // UTF32 form when IsUnixPlatform reports true, the UTF16 form otherwise. The
                // fields are copied the same way in both.
                if (LordaViaApi.IsUnixPlatform()) {
                    DeviceTreeNodeUTF32 node32 = (DeviceTreeNodeUTF32)Marshal.PtrToStructure(getItem(nptr, i), typeof(DeviceTreeNodeUTF32));
                    node[i].DeviceNumber = node32.DeviceNumber;
                    // The List constructor copies the marshalled index array, so the managed node
                    // holds its own list.
                    node[i].ModulesIndex = new List<int>(node32.ModulesIndex);
                    // UTFArrayToString turns the structure's description array into a managed
                    // string.
                    node[i].Description = LordaViaApi.UTFArrayToString(node32.Description);
                }
                else {
                    DeviceTreeNodeUTF16 node16 = (DeviceTreeNodeUTF16)Marshal.PtrToStructure(getItem(nptr, i), typeof(DeviceTreeNodeUTF16));
                    node[i].DeviceNumber = node16.DeviceNumber;
                    node[i].ModulesIndex = new List<int>(node16.ModulesIndex);
                    node[i].Description = LordaViaApi.UTFArrayToString(node16.Description);
                }
            }

            if(autoFree) {
                Dispose(nptr);
            }

            return node;
        }

        /// <summary>
        /// Shared path for every enum converter: each element is read as a 4-byte integer and
        /// passed through converter. A null pointer gives null; a zero length gives an empty array.
        /// </summary>
        public static TOutput[] ToEnum<TOutput>(IntPtr nptr, bool autoFree, Converter<int, TOutput> converter)

        {
            if(nptr == IntPtr.Zero) {
                return null;
            }

            int len = getLength(nptr);
            TOutput[] array = new TOutput[len];
            for(int i = 0; i < len; i++) {
                // For example, an element holding 2, with the cast delegate from ToEventId,
                // becomes (EventId)2.
                array[i] = converter(Marshal.ReadInt32(getItem(nptr, i)));
            }

            if(autoFree) {
                Dispose(nptr);
            }

            return array;
        }

        /// <summary>
        /// Each wrapper below passes a plain cast as the converter. A C# cast to an enum accepts
        /// any integer, so a value the enum does not name passes through unchanged instead of
        /// failing.
        /// </summary>
        public static TerminalBoard[] ToTerminalBoard(IntPtr nptr, bool autoFree)
        {
            return ToEnum<TerminalBoard>(nptr, autoFree, delegate(int x){return(TerminalBoard)x;});
        }

        public static EventId[] ToEventId(IntPtr nptr, bool autoFree)
        {
            return ToEnum<EventId>(nptr, autoFree, delegate(int x){return(EventId)x;});
        }

        public static AccessMode[] ToAccessMode(IntPtr nptr, bool autoFree)
        {
            return ToEnum<AccessMode>(nptr, autoFree, delegate(int x){return(AccessMode)x;});
        }

        public static ValueRange[] ToValueRange(IntPtr nptr, bool autoFree)
        {
            return ToEnum<ValueRange>(nptr, autoFree, delegate(int x){return(ValueRange)x;});
        }

        public static AiSignalType[] ToAiSignalType(IntPtr nptr, bool autoFree)
        {
            return ToEnum<AiSignalType>(nptr, autoFree, delegate(int x){return(AiSignalType)x;});
        }

        public static BurnoutRetType[] ToBurnoutRetType(IntPtr nptr, bool autoFree)
        {
            return ToEnum<BurnoutRetType>(nptr, autoFree, delegate(int x){return(BurnoutRetType)x;});
        }

        public static FilterType[] ToFilterType(IntPtr nptr, bool autoFree)
        {
            return ToEnum<FilterType>(nptr, autoFree, delegate(int x){return(FilterType)x;});
        }

        public static SignalDrop[] ToSignalDrop(IntPtr nptr, bool autoFree)
        {
            return ToEnum<SignalDrop>(nptr, autoFree, delegate(int x){return(SignalDrop)x;});
        }

        public static ActiveSignal[] ToActiveSignal(IntPtr nptr, bool autoFree)
        {
            return ToEnum<ActiveSignal>(nptr, autoFree, delegate(int x){return(ActiveSignal)x;});
        }

        public static TriggerAction[] ToTriggerAction(IntPtr nptr, bool autoFree)
        {
            return ToEnum<TriggerAction>(nptr, autoFree, delegate(int x){return(TriggerAction)x;});
        }

        public static CounterCapability[] ToCounterCapability(IntPtr nptr, bool autoFree)
        {
            return ToEnum<CounterCapability>(nptr, autoFree, delegate(int x){return(CounterCapability)x;});
        }

        public static SignalPolarity[] ToSignalPolarity(IntPtr nptr, bool autoFree)
        {
            return ToEnum<SignalPolarity>(nptr, autoFree, delegate(int x){return(SignalPolarity)x;});
        }

        public static OutSignalType[] ToOutSignalType(IntPtr nptr, bool autoFree)
        {
            return ToEnum<OutSignalType>(nptr, autoFree, delegate(int x){return(OutSignalType)x;});
        }

        public static CodingType[] ToCodingType(IntPtr nptr, bool autoFree)
        {
            return ToEnum<CodingType>(nptr, autoFree, delegate(int x){return(CodingType)x;});
        }

        public static Baudrate[] ToBaudrate(IntPtr nptr, bool autoFree)
        {
            return ToEnum<Baudrate>(nptr, autoFree, delegate(int x){return(Baudrate)x;});
        }

        public static ErrorRetType[] ToErrorRetType(IntPtr nptr, bool autoFree)
        {
            return ToEnum<ErrorRetType>(nptr, autoFree, delegate(int x){return(ErrorRetType)x;});
        }

        public static FreqMeasureMethod[] ToFreqMeasureMethod(IntPtr nptr, bool autoFree)
        {
            return ToEnum<FreqMeasureMethod>(nptr, autoFree, delegate(int x){return(FreqMeasureMethod)x;});
        }

        public static CounterCascadeGroup[] ToCounterCascadeGroup(IntPtr nptr, bool autoFree)
        {
            return ToEnum<CounterCascadeGroup>(nptr, autoFree, delegate(int x){return(CounterCascadeGroup)x;});
        }

        public static CountingType[] ToCountingType(IntPtr nptr, bool autoFree)
        {
            return ToEnum<CountingType>(nptr, autoFree, delegate(int x){return(CountingType)x;});
        }

        public static CouplingType[] ToAiCouplingType(IntPtr nptr, bool autoFree)
        {
            return ToEnum<CouplingType>(nptr, autoFree, delegate(int x){return(CouplingType)x;});
        }

        public static IepeType[] ToAiIepeType(IntPtr nptr, bool autoFree)
        {
            return ToEnum<IepeType>(nptr, autoFree, delegate(int x){return(IepeType)x;});
        }

        public static ImpedanceType[] ToAiImpedanceType(IntPtr nptr, bool autoFree)
        {
            return ToEnum<ImpedanceType>(nptr, autoFree, delegate(int x){return(ImpedanceType)x;});
        }

        public static DoCircuitType[] ToDoCircuitType(IntPtr nptr, bool autoFree)
        {
            return ToEnum<DoCircuitType>(nptr, autoFree, delegate(int x){return(DoCircuitType)x;});
        }

        /// <summary>
        /// ProductId values go through the same unchecked cast as every other wrapper here.
        /// </summary>
        public static ProductId[] ToProductId(IntPtr nptr, bool autoFree)
        {
            return ToEnum<ProductId>(nptr, autoFree, delegate(int x){return(ProductId)x;});
        }

    }
}
