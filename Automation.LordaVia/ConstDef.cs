using System;

namespace Automation.LordaVia {
    /// <summary>
    /// These values go to the driver through TDeviceCtrl.Create as plain integers, so renumbering
    /// them changes what the driver receives.
    /// </summary>
    public enum AccessMode {
        ModeRead = 0,
        ModeWrite = 1,
        ModeWriteWithReset = 2,
        ModeWriteShared = 3
    }
    /// <summary>
    /// Active signal type.
    /// </summary>
    public enum ActiveSignal {
        /// <summary>
        /// ActiveNone is 0, so an unset ActiveSignal field reads as no active signal.
        /// </summary>
        ActiveNone = 0,
        RisingEdge = 1,
        FallingEdge = 2,
        /// <summary>
        /// BothEdge is 3, the sum of RisingEdge and FallingEdge. HighLevel 4 and LowLevel 5 simply
        /// continue the sequence, so the members are not bit flags.
        /// </summary>
        BothEdge = 3,
        HighLevel = 4,
        LowLevel = 5,
    }
    /// <summary>
    /// Analog input channel state.
    /// </summary>
    public enum AiChannelState {
        /// <summary>
        /// Normal state, AI channel value is in normal its range.
        /// </summary>
        ACSNormal = 0,
        /// <summary>
        /// Analog channel over-range (i.e.,open).
        /// </summary>
        ACSOpen = 1,
        /// <summary>
        /// Analog channel short.
        /// </summary>
        ACSShort = 2,
    }
    /// <summary>
    /// Analog input channel type 
    /// </summary>
    public enum AiChannelType {
        /// <summary>
        /// All channels are Single-Ended. This is the default type.
        /// </summary>
        AllSingleEnded = 0,
        /// <summary>
        /// All channels are Differential.
        /// </summary>
        AllDifferential = 1,
        /// <summary>
        /// All channels are selectable for Single-Ended or Differential configuration
        /// </summary>
        AllSeDiffAdj = 2,
        /// <summary>
        /// Channel 0~7 are Single-Ended, and Channel 8~15 are Differential
        /// </summary>
        MixedSeDiffAdj = 3,
    }
    /// <summary>
    /// Analog input singal connection type
    /// </summary>
    public enum AiSignalType {
        /// <summary>
        /// Single-ended connection
        /// </summary>
        SingleEnded = 0,
        /// <summary>
        /// Differential connection
        /// </summary>
        Differential = 1,
        /// <summary>
        /// Pseudo differential connection
        /// </summary>
        PseudoDifferential = 2,
    }
    /// <summary>
    /// Communication baud rate.
    /// </summary>
    public enum Baudrate {
        /// <summary>
        /// The values are in hertz despite the KHz names. For example, 2000000 Hz is 2000 kHz.
        /// </summary>
        Baudrate2000KHz = 2000000,
        Baudrate1500KHz = 1500000,
        Baudrate1000KHz = 1000000,
        /// <summary>
        /// Casting a member to int gives the rate directly, for example 500000 for Baudrate500KHz.
        /// default(Baudrate), which is 0, is not a named member.
        /// </summary>
        Baudrate500KHz = 500000,
    }
    /// <summary>
    /// Burn-out return type. 
    /// </summary>
    public enum BurnoutRetType {
        /// <summary>
        /// Returns current input value.
        /// </summary>
        Current = 0,
        /// <summary>
        ///  Return a special value when burn-out is detected. 
        ///  This value is device dependent. 
        /// </summary>
        ParticularValue = 1,
        /// <summary>
        ///  Returns the up limit when burn-out is detected.
        /// </summary>
        UpLimit = 2,
        /// <summary>
        /// Returns the low limit when burn-out is detected.
        /// </summary>
        LowLimit = 3,
        /// <summary>
        /// Returns the last correct input value when burn-out is detected. 
        /// </summary>
        LastCorrectValue = 4,
    }
    /// <summary>
    /// CaliSuccess is 0, so default(CaliState) reads as success rather than idle.
    /// </summary>
    public enum CaliState {
        /// <summary>
        /// Calibrate succeeded.
        /// </summary>
        CaliSuccess = 0,
        /// <summary>
        /// Calibrate failed.
        /// </summary>
        CaliFailed = 1,
        /// <summary>
        /// The device is doing calibrated job.
        /// </summary>
        CaliBusy = 2,
        /// <summary>
        /// The device is in idle state.
        /// </summary>
        CaliIdle = 3,
    }
    /// <summary>
    /// ADC calibration data
    /// </summary>
    public struct CalibrationData {
        /// <summary>
        /// A C# struct uses sequential layout by default, so the field order matters if this struct
        /// is marshalled.
        /// </summary>
        public int Size;
        /// <summary>
        /// 2880 for PCI-1733, 2870 for PCI-1735U.
        /// </summary>
        public int ShuntResistance;
    }
    /// <summary>
    /// Counter coding type
    /// </summary>
    public enum CodingType { 
        /// <summary>
        /// Binary code. Using (0-9) decimal number after counting for each digit
        /// </summary>
        BinaryCode = 0,
        /// <summary>
        /// Gray code. The adjacent digits' value is different for one code bit.
        /// </summary>
        GrayCode = 1
    }
    /// <summary>
    /// Counter capability
    /// </summary>
    public enum CounterCapability {
        /// <summary>
        /// The primary function can be used to count an input signal level.
        /// </summary>
        Primary = 1,
        /// <summary>
        /// The frequency meter can be used to measure input signal frequency at
        /// specified period and rising/falling edge counting.
        /// </summary>
        InstantEventCount = 2,
        /// <summary>
        /// The one-shot can be used to measure the pulse width of event
        /// signal at rising/falling edge.
        /// </summary>
        OneShot = 3,
        /// <summary>
        /// The pluse output can be used to count rising/falling edge of each pluse that pulse  output.
        /// </summary>
        TimerPulse = 4,
        /// <summary>
        /// The instant frequency meter can be used to measure input signal frequency 
        /// at specified period and digit form.
        /// </summary>
        InstantFreqMeter = 5,
        /// <summary>
        /// The instant pulse width meter can be used to measure pluse width of
        /// pulse input at specified digit form.
        /// </summary>
        InstantPwmIn = 6,
        /// <summary>
        /// The instant pulse width modulation can be used to output a specify duty cycle pulse at specified digit form.
        /// </summary>
        InstantPwmOut = 7,
        /// <summary>
        /// The instant up-down counter can be used to count up if high level input
        /// signal to counter-clock-gate pin; count down if low level input signal to
        /// counter_clock_gate pin.
        /// </summary>
        UpDownCount = 8,
        /// <summary>
        /// The buffered event counter can be used to count high or low level signal of
        /// counter clock source pin and write the result to memory specified.
        /// </summary>
        BufferedEventCount = 9,
        /// <summary>
        /// The buffered pulse width meter can be used to measure pulse width on
        /// input for ether high level or high-to-low edge of counter clock source pin presenting.
        /// </summary>
        BufferedPwmIn = 10,
        /// <summary>
        /// The buffered pulse width modulation can be used to pulse output whose high period equal to the width present by next sample data in memory-1.  and whose low period equal to the width present by the sample data in memory-2 in re-cycle way.
        /// </summary>
        BufferedPwmOut = 11,
        /// <summary>
        /// The buffered up-down counter can be used to count up if high level input
        /// signal to counter_clock_gate pin and count down if low level input signal to counter_clock_gate pin.
        /// </summary>
        BufferedUpDownCount = 12,
        /// <summary>
        /// The instant edge separation can be used to measure edge separation between 
        /// two active edge of two counter input signals at specified digit form.
        /// </summary>
        InstantEdgeSeparation = 13,
        /// <summary>
        /// The absolute count can be used to count absolute equality comparison match times of the counter read register.
        /// </summary>
        AbsoluteCount = 14,
    };
    /// <summary>
    /// Counter cascade group
    /// </summary>
    public enum CounterCascadeGroup {
        /// <summary>
        /// No cascade group
        /// </summary>
        GroupNone = 0,
        /// <summary>
        /// Counter-0 and 1 in cascade mode
        /// </summary>
        Cnt0Cnt1 = 1,
        /// <summary>
        /// Counter-2 and 3 in cascade mode
        /// </summary>
        Cnt2Cnt3 = 2,
        /// <summary>
        /// Counter-4 and 5 in cascade mode
        /// </summary>
        Cnt4Cnt5 = 3,
        /// <summary>
        /// Counter-6 and 7 in cascade mode
        /// </summary>
        Cnt6Cnt7 = 4,
    }
}
