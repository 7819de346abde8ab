/*
 * Declares P/Invoke bindings into the native biodaq library for seven kinds of counter channel,
 * one static class per kind. Every method takes an IntPtr to a native channel object as its first
 * argument and forwards the call unchanged; none of these classes keeps state or checks the
 * pointer. Getters hand back the native value, either as the return value or through an out
 * struct, while setters return an ErrorCode for the caller to inspect. Boolean properties cross
 * the boundary as a byte, and each class adds bool overloads of its byte setters that map true to
 * 1 and false to 0 before calling the extern.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Automation.LordaVia
{
    /// <summary>
    /// Bindings for TEcChannel. Besides the channel number and noise filter that all seven classes
    /// expose, it offers clock source and polarity, gate polarity and an on/off gate flag, but no
    /// gate source.
    /// </summary>
    internal static class TEcChannel
    {
        /// <summary>
        /// EntryPoint names the exported symbol with a class prefix, because the same C# method
        /// names appear in every class here and the default entry point would be the bare method
        /// name. SuppressUnmanagedCodeSecurity skips the code-access-security stack walk that would
        /// otherwise run on each call.
        /// </summary>
        [DllImport ("biodaq", EntryPoint = "TEcChannel_getChannel"), SuppressUnmanagedCodeSecurity]
        public static extern int getChannel (IntPtr obj);

        /// <summary>
        /// Returns the raw byte from native code. There is no bool getter, so callers decide how to
        /// interpret it, while the bool setters below write only 0 or 1.
        /// </summary>
        [DllImport ("biodaq", EntryPoint = "TEcChannel_getNoiseFiltered"), SuppressUnmanagedCodeSecurity]
        public static extern byte getNoiseFiltered (IntPtr obj);

        /// <summary>
        /// Setters report failure only through the returned ErrorCode. Nothing here throws on a
        /// non-success code, so a caller that ignores the result never sees the failure.
        /// </summary>
        [DllImport ("biodaq", EntryPoint = "TEcChannel_setNoiseFiltered"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setNoiseFiltered (IntPtr obj, byte value);

        /// <summary>
        /// SignalDrop and SignalPolarity values are marshaled as the enum's underlying integer, so
        /// their numeric values must match what the native library expects.
        /// </summary>
        [DllImport ("biodaq", EntryPoint = "TEcChannel_getClockSource"), SuppressUnmanagedCodeSecurity]
        public static extern SignalDrop getClockSource (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TEcChannel_setClockSource"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setClockSource (IntPtr obj, SignalDrop value);

        [DllImport ("biodaq", EntryPoint = "TEcChannel_getClockPolarity"), SuppressUnmanagedCodeSecurity]
        public static extern SignalPolarity getClockPolarity (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TEcChannel_setClockPolarity"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setClockPolarity (IntPtr obj, SignalPolarity value);

        [DllImport ("biodaq", EntryPoint = "TEcChannel_getGatePolarity"), SuppressUnmanagedCodeSecurity]
        public static extern SignalPolarity getGatePolarity (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TEcChannel_setGatePolarity"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setGatePolarity (IntPtr obj, SignalPolarity value);

        /// <summary>
        /// The gate flag comes back as a raw byte, like the noise filter.
        /// </summary>
        [DllImport ("biodaq", EntryPoint = "TEcChannel_getGated"), SuppressUnmanagedCodeSecurity]
        public static extern byte getGated (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TEcChannel_setGated"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setGated (IntPtr obj, byte value);

        /// <summary>
        /// The (byte) cast selects the extern byte overload. Passing the bool itself would resolve
        /// to this same method and recurse without end. For example, setNoiseFiltered(h, true)
        /// calls the native setter with 1, and false sends 0.
        /// </summary>
        public static ErrorCode setNoiseFiltered (IntPtr obj, bool value)
        {
            return setNoiseFiltered (obj, (byte)(value ? 1 : 0));
        }
        /// <summary>
        /// The same mapping applies to the gate flag: true becomes 1 and false becomes 0 before the
        /// extern setGated runs, and its ErrorCode is returned as is.
        /// </summary>
        public static ErrorCode setGated (IntPtr obj, bool value)
        {
            return setGated (obj, (byte)(value ? 1 : 0));
        }
    }

    /// <summary>
    /// Bindings for TFmChannel: a frequency measurement method, a collection period and a timeup
    /// value. The last two are passed as doubles with no unit or range checked on this side.
    /// </summary>
    internal static class TFmChannel
    {
        [DllImport ("biodaq", EntryPoint = "TFmChannel_getChannel"), SuppressUnmanagedCodeSecurity]
        public static extern int getChannel (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TFmChannel_getNoiseFiltered"), SuppressUnmanagedCodeSecurity]
        public static extern byte getNoiseFiltered (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TFmChannel_setNoiseFiltered"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setNoiseFiltered (IntPtr obj, byte value);

        /// <summary>
        /// FreqMeasureMethod crosses the boundary as its underlying integer.
        /// </summary>
        [DllImport ("biodaq", EntryPoint = "TFmChannel_getFmMethod"), SuppressUnmanagedCodeSecurity]
        public static extern FreqMeasureMethod getFmMethod (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TFmChannel_setFmMethod"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setFmMethod (IntPtr obj, FreqMeasureMethod value);

        [DllImport ("biodaq", EntryPoint = "TFmChannel_getCollectionPeriod"), SuppressUnmanagedCodeSecurity]
        public static extern double getCollectionPeriod (IntPtr obj);

        /// <summary>
        /// The double is handed to native code unchanged. Handling zero, negative or out-of-range
        /// periods is left to the native setter and shows up only in the returned ErrorCode.
        /// </summary>
        [DllImport ("biodaq", EntryPoint = "TFmChannel_setCollectionPeriod"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setCollectionPeriod (IntPtr obj, double value);

        [DllImport ("biodaq", EntryPoint = "TFmChannel_getTimeup"), SuppressUnmanagedCodeSecurity]
        public static extern double getTimeup (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TFmChannel_setTimeup"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setTimeup (IntPtr obj, double value);


        /// <summary>
        /// The noise filter is the only byte flag in this class, so this is its only bool overload.
        /// </summary>
        public static ErrorCode setNoiseFiltered (IntPtr obj, bool value)
        {
            return setNoiseFiltered (obj, (byte)(value ? 1 : 0));
        }
    }

    /// <summary>
    /// Bindings for TOsChannel: an integer delay count, separate sources and polarities for clock
    /// and gate, and an output signal type. Unlike TEcChannel, it has a gate source but no on/off
    /// gate flag.
    /// </summary>
    internal static class TOsChannel
    {

        [DllImport ("biodaq", EntryPoint = "TOsChannel_getChannel"), SuppressUnmanagedCodeSecurity]
        public static extern int getChannel (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TOsChannel_getNoiseFiltered"), SuppressUnmanagedCodeSecurity]
        public static extern byte getNoiseFiltered (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TOsChannel_setNoiseFiltered"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setNoiseFiltered (IntPtr obj, byte value);

        /// <summary>
        /// The delay count is a plain int. Zero or negative values pass straight through to the
        /// native setter without any check here.
        /// </summary>
        [DllImport ("biodaq", EntryPoint = "TOsChannel_getDelayCount"), SuppressUnmanagedCodeSecurity]
        public static extern int getDelayCount (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TOsChannel_setDelayCount"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setDelayCount (IntPtr obj, int value);

        [DllImport ("biodaq", EntryPoint = "TOsChannel_getClockSource"), SuppressUnmanagedCodeSecurity]
        public static extern SignalDrop getClockSource (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TOsChannel_setClockSource"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setClockSource (IntPtr obj, SignalDrop value);

        [DllImport ("biodaq", EntryPoint = "TOsChannel_getClockPolarity"), SuppressUnmanagedCodeSecurity]
        public static extern SignalPolarity getClockPolarity (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TOsChannel_setClockPolarity"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setClockPolarity (IntPtr obj, SignalPolarity value);

        /// <summary>
        /// The gate source uses the same SignalDrop type as the clock source, so one enum value set
        /// serves both.
        /// </summary>
        [DllImport ("biodaq", EntryPoint = "TOsChannel_getGateSource"), SuppressUnmanagedCodeSecurity]
        public static extern SignalDrop getGateSource (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TOsChannel_setGateSource"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setGateSource (IntPtr obj, SignalDrop value);

        [DllImport ("biodaq", EntryPoint = "TOsChannel_getGatePolarity"), SuppressUnmanagedCodeSecurity]
        public static extern SignalPolarity getGatePolarity (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TOsChannel_setGatePolarity"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setGatePolarity (IntPtr obj, SignalPolarity value);

        /// <summary>
        /// OutSignalType is marshaled as its underlying integer, like the other enums.
        /// </summary>
        [DllImport ("biodaq", EntryPoint = "TOsChannel_getOutSignal"), SuppressUnmanagedCodeSecurity]
        public static extern OutSignalType getOutSignal (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TOsChannel_setOutSignal"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setOutSignal (IntPtr obj, OutSignalType value);


        /// <summary>
        /// The byte cast routes the call to the extern instead of back into this overload.
        /// </summary>
        public static ErrorCode setNoiseFiltered (IntPtr obj, bool value)
        {
            return setNoiseFiltered (obj, (byte)(value ? 1 : 0));
        }

    }

    /// <summary>
    /// Bindings for TTmrChannel: a frequency as a double, a gate flag and polarity, and an output
    /// signal type. It has no clock source binding, unlike TEcChannel and TOsChannel.
    /// </summary>
    internal static class TTmrChannel
    {
        [DllImport ("biodaq", EntryPoint = "TTmrChannel_getChannel"), SuppressUnmanagedCodeSecurity]
        public static extern int getChannel (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TTmrChannel_getNoiseFiltered"), SuppressUnmanagedCodeSecurity]
        public static extern byte getNoiseFiltered (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TTmrChannel_setNoiseFiltered"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setNoiseFiltered (IntPtr obj, byte value);

        /// <summary>
        /// The frequency travels as a double in both directions; no conversion or clamping happens
        /// here.
        /// </summary>
        [DllImport ("biodaq", EntryPoint = "TTmrChannel_getFrequency"), SuppressUnmanagedCodeSecurity]
        public static extern double getFrequency (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TTmrChannel_setFrequency"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setFrequency (IntPtr obj, double value);

        [DllImport ("biodaq", EntryPoint = "TTmrChannel_getGated"), SuppressUnmanagedCodeSecurity]
        public static extern byte getGated (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TTmrChannel_setGated"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setGated (IntPtr obj, byte value);

        [DllImport ("biodaq", EntryPoint = "TTmrChannel_getGatePolarity"), SuppressUnmanagedCodeSecurity]
        public static extern SignalPolarity getGatePolarity (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TTmrChannel_setGatePolarity"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setGatePolarity (IntPtr obj, SignalPolarity value);

        [DllImport ("biodaq", EntryPoint = "TTmrChannel_getOutSignal"), SuppressUnmanagedCodeSecurity]
        public static extern OutSignalType getOutSignal (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TTmrChannel_setOutSignal"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setOutSignal (IntPtr obj, OutSignalType value);

        /// <summary>
        /// Maps true to 1 and false to 0, then returns the native ErrorCode unchanged.
        /// </summary>
        public static ErrorCode setNoiseFiltered (IntPtr obj, bool value)
        {
            return setNoiseFiltered (obj, (byte)(value ? 1 : 0));
        }
        /// <summary>
        /// The gate flag follows the same 1/0 mapping through the byte extern.
        /// </summary>
        public static ErrorCode setGated (IntPtr obj, bool value)
        {
            return setGated (obj, (byte)(value ? 1 : 0));
        }

    }

    /// <summary>
    /// Bindings for TPiChannel, the smallest set in this file: it adds only a timeup value to the
    /// shared channel number and noise filter.
    /// </summary>
    internal static class TPiChannel
    {
        [DllImport ("biodaq", EntryPoint = "TPiChannel_getChannel"), SuppressUnmanagedCodeSecurity]
        public static extern int getChannel (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TPiChannel_getNoiseFiltered"), SuppressUnmanagedCodeSecurity]
        public static extern byte getNoiseFiltered (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TPiChannel_setNoiseFiltered"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setNoiseFiltered (IntPtr obj, byte value);

        /// <summary>
        /// This is the same double timeup pair as TFmChannel, bound to TPiChannel's own exports.
        /// </summary>
        [DllImport ("biodaq", EntryPoint = "TPiChannel_getTimeup"), SuppressUnmanagedCodeSecurity]
        public static extern double getTimeup (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TPiChannel_setTimeup"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setTimeup (IntPtr obj, double value);

        /// <summary>
        /// The byte cast picks the extern setter; without it the call would resolve back to this
        /// method.
        /// </summary>
        public static ErrorCode setNoiseFiltered (IntPtr obj, bool value)
        {
            return setNoiseFiltered (obj, (byte)(value ? 1 : 0));
        }
    }

    /// <summary>
    /// Bindings for TPoChannel, the largest set here: pulse width as a struct, gate flag and
    /// polarity, output signal and count, and trigger source, edge, action and delay count.
    /// </summary>
    internal static class TPoChannel
    {
        [DllImport ("biodaq", EntryPoint = "TPoChannel_getChannel"), SuppressUnmanagedCodeSecurity]
        public static extern int getChannel (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TPoChannel_getNoiseFiltered"), SuppressUnmanagedCodeSecurity]
        public static extern byte getNoiseFiltered (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TPoChannel_setNoiseFiltered"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setNoiseFiltered (IntPtr obj, byte value);

        /// <summary>
        /// The pulse width comes back through an out struct, and this getter returns void, so there
        /// is no ErrorCode for the read. The PulseWidth field layout must match the native side for
        /// the copied values to land in the right fields.
        /// </summary>
        [DllImport ("biodaq", EntryPoint = "TPoChannel_getPulseWidth"), SuppressUnmanagedCodeSecurity]
        public static extern void getPulseWidth (IntPtr obj, out PulseWidth x);

        /// <summary>
        /// The setter takes the struct by ref, so native code receives a pointer to the caller's
        /// variable. The outcome comes back only as the ErrorCode.
        /// </summary>
        [DllImport ("biodaq", EntryPoint = "TPoChannel_setPulseWidth"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setPulseWidth (IntPtr obj,ref PulseWidth x);

        [DllImport ("biodaq", EntryPoint = "TPoChannel_getGated"), SuppressUnmanagedCodeSecurity]
        public static extern byte getGated (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TPoChannel_setGated"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setGated (IntPtr obj, byte value);

        [DllImport ("biodaq", EntryPoint = "TPoChannel_getGatePolarity"), SuppressUnmanagedCodeSecurity]
        public static extern SignalPolarity getGatePolarity (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TPoChannel_setGatePolarity"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setGatePolarity (IntPtr obj, SignalPolarity value);

        [DllImport ("biodaq", EntryPoint = "TPoChannel_getOutSignal"), SuppressUnmanagedCodeSecurity]
        public static extern OutSignalType getOutSignal (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TPoChannel_setOutSignal"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setOutSignal (IntPtr obj, OutSignalType value);

        /// <summary>
        /// The output count is a plain int with no range check on this side.
        /// </summary>
        [DllImport ("biodaq", EntryPoint = "TPoChannel_getOutCount"), SuppressUnmanagedCodeSecurity]
        public static extern int getOutCount (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TPoChannel_setOutCount"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setOutCount (IntPtr obj, int value);

        /// <summary>
        /// The trigger source reuses SignalDrop, the same type used for clock and gate sources
        /// elsewhere in this file.
        /// </summary>
        [DllImport ("biodaq", EntryPoint = "TPoChannel_getTriggerSource"), SuppressUnmanagedCodeSecurity]
        public static extern SignalDrop getTriggerSource (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TPoChannel_setTriggerSource"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setTriggerSource (IntPtr obj, SignalDrop value);

        /// <summary>
        /// The trigger edge is typed ActiveSignal rather than SignalPolarity, which is the type
        /// used for clock and gate polarity in this file.
        /// </summary>
        [DllImport ("biodaq", EntryPoint = "TPoChannel_getTriggerEdge"), SuppressUnmanagedCodeSecurity]
        public static extern ActiveSignal getTriggerEdge (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TPoChannel_setTriggerEdge"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setTriggerEdge (IntPtr obj, ActiveSignal value);

        /// <summary>
        /// TriggerAction is marshaled as its underlying integer.
        /// </summary>
        [DllImport ("biodaq", EntryPoint = "TPoChannel_getTriggerAction"), SuppressUnmanagedCodeSecurity]
        public static extern TriggerAction getTriggerAction (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TPoChannel_setTriggerAction"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setTriggerAction (IntPtr obj, TriggerAction value);

        /// <summary>
        /// The delay is exchanged as a double and passed through unchanged.
        /// </summary>
        [DllImport ("biodaq", EntryPoint = "TPoChannel_getTriggerDelayCount"), SuppressUnmanagedCodeSecurity]
        public static extern double getTriggerDelayCount (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TPoChannel_setTriggerDelayCount"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setTriggerDelayCount (IntPtr obj, double value);

        /// <summary>
        /// Converts the bool to 1 or 0 and forwards it to the byte extern.
        /// </summary>
        public static ErrorCode setNoiseFiltered (IntPtr obj, bool value)
        {
            return setNoiseFiltered (obj, (byte) (value ? 1 : 0));
        }
        /// <summary>
        /// The same 1/0 conversion applies to the gate flag.
        /// </summary>
        public static ErrorCode setGated (IntPtr obj, bool value)
        {
            return setGated (obj, (byte) (value ? 1 : 0));
        }
    }

    /// <summary>
    /// Bindings for TUdChannel: counting type, initial value, ResetTimesByIndex, pulse width, gate
    /// flag and polarity, and output signal and count. It shares the out/ref PulseWidth pattern
    /// with TPoChannel.
    /// </summary>
    internal static class TUdChannel
    {
        [DllImport ("biodaq", EntryPoint = "TUdChannel_getChannel"), SuppressUnmanagedCodeSecurity]
        public static extern int getChannel (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TUdChannel_getNoiseFiltered"), SuppressUnmanagedCodeSecurity]
        public static extern byte getNoiseFiltered (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TUdChannel_setNoiseFiltered"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setNoiseFiltered (IntPtr obj, byte value);

        /// <summary>
        /// CountingType goes through as its underlying integer, so its values must match the native
        /// enum.
        /// </summary>
        [DllImport ("biodaq", EntryPoint = "TUdChannel_getCountingType"), SuppressUnmanagedCodeSecurity]
        public static extern CountingType getCountingType (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TUdChannel_setCountingType"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setCountingType (IntPtr obj, CountingType value);

        /// <summary>
        /// The initial value is a plain int passed through unchanged; any range limit is left to
        /// the native setter's ErrorCode.
        /// </summary>
        [DllImport ("biodaq", EntryPoint = "TUdChannel_getInitialValue"), SuppressUnmanagedCodeSecurity]
        public static extern int getInitialValue (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TUdChannel_setInitialValue"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setInitialValue (IntPtr obj, int value);

        /// <summary>
        /// Reads a single int. The binding takes no argument beyond the channel pointer.
        /// </summary>
        [DllImport ("biodaq", EntryPoint = "TUdChannel_getResetTimesByIndex"), SuppressUnmanagedCodeSecurity]
        public static extern int getResetTimesByIndex (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TUdChannel_setResetTimesByIndex"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setResetTimesByIndex (IntPtr obj, int value);

        /// <summary>
        /// This follows the same out/ref pattern as TPoChannel: the getter fills the struct and
        /// returns no ErrorCode, and the setter passes a pointer to the caller's struct.
        /// </summary>
        [DllImport ("biodaq", EntryPoint = "TUdChannel_getPulseWidth"), SuppressUnmanagedCodeSecurity]
        public static extern void getPulseWidth (IntPtr obj, out PulseWidth x);

        [DllImport ("biodaq", EntryPoint = "TUdChannel_setPulseWidth"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setPulseWidth (IntPtr obj, ref PulseWidth x);

        [DllImport ("biodaq", EntryPoint = "TUdChannel_getGated"), SuppressUnmanagedCodeSecurity]
        public static extern byte getGated (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TUdChannel_setGated"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setGated (IntPtr obj, byte value);

        [DllImport ("biodaq", EntryPoint = "TUdChannel_getGatePolarity"), SuppressUnmanagedCodeSecurity]
        public static extern SignalPolarity getGatePolarity (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TUdChannel_setGatePolarity"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setGatePolarity (IntPtr obj, SignalPolarity value);

        [DllImport ("biodaq", EntryPoint = "TUdChannel_getOutSignal"), SuppressUnmanagedCodeSecurity]
        public static extern OutSignalType getOutSignal (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TUdChannel_setOutSignal"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setOutSignal (IntPtr obj, OutSignalType value);

        /// <summary>
        /// The output count is a plain int with no range check here.
        /// </summary>
        [DllImport ("biodaq", EntryPoint = "TUdChannel_getOutCount"), SuppressUnmanagedCodeSecurity]
        public static extern int getOutCount (IntPtr obj);

        [DllImport ("biodaq", EntryPoint = "TUdChannel_setOutCount"), SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode setOutCount (IntPtr obj, int value);

        /// <summary>
        /// The byte cast keeps this from calling itself; true becomes 1 and false becomes 0.
        /// </summary>
        public static ErrorCode setNoiseFiltered (IntPtr obj, bool value)
        {
            return setNoiseFiltered (obj, (byte)(value ? 1 : 0));
        }
        /// <summary>
        /// The gate flag uses the same 1/0 mapping before reaching the extern.
        /// </summary>
        public static ErrorCode setGated (IntPtr obj, bool value)
        {
            return setGated (obj, (byte)(value ? 1 : 0));
        }
    }

}
