using System;
using System.Drawing.Design;

namespace Automation.LordaVia
{
    #region LordaViaCntr

    /// <summary>
    /// Provides a full set of methods to control the counter modules.
    /// </summary>
    /// <remarks>    
    /// All the operations in this class is performed synchronously.
    /// </remarks>
    public abstract class LordaViaCntr : LordaViaModule
    {
        /// <summary>
        /// Reset one or more channels of the counter function0(event counter,timer/pulse generator,
        /// frequency meter,PWM input,PWM output).
        /// </summary>
        /// <param name="cntrStart">Specify the start channel number of the sequence of counters.</param>
        /// <param name="cntrCount">Specify the counter count of the sequence of counters.</param>
        /// <remarks>
        /// This operation only make the specific channel(s) stopping the counting function.If we want to
        /// start the function again,please call the <see cref="Automation.LordaVia.LordaViaCntr.EventCountStart"/>.
        /// If the specific channe's operation mode is OneShoot, please attention the OneShoot may be stopped automatically
        /// when it gets a trigger, it means the actual counting stop time may be not equal to the time you
        /// execute Reset operation.
        /// </remarks>
        public ErrorCode Reset(int cntrStart, int cntrCount)
        {
            // Returns the native result directly, with no local kept.
            return LordaViaApi.AdxCounterReset(Handle, cntrStart, cntrCount);
        }

        /// <summary>
        /// Start the counter to count under the event count mode for a sequence of counter channels.
        /// </summary>
        /// <param name="cntrStart">Specify the start channel number of the sequence of counters.</param>
        /// <param name="cntrCount">Specify the counter count of the sequence of counters.</param>
        /// <returns>
        /// Returns the result of the operation.If the operation encounters any error, it will return an
        /// error code to indicate the error information;otherwise return <see cref="Automation.LordaVia.ErrorCode.Success"/>.
        /// </returns>
        public ErrorCode EventCountStart(int cntrStart, int cntrCount)
        {
            // Starts event counting on cntrCount channels from cntrStart.
            return LordaViaApi.AdxEventCountStart(Handle, cntrStart, cntrCount);
        }

        /// <summary>
        /// Read the event counting value from the specific content channel under event count mode.
        /// </summary>
        /// <param name="cntr">Specify the channel of the counter.</param>
        /// <param name="cntrValue">
        /// Specify an integer value which will contains the Event counting value.
        /// </param>
        /// <returns>
        /// Returns the result of the operation.If the operation encounters any error, it will return an
        /// error code to indicate the error information;otherwise return <see cref="Automation.LordaVia.ErrorCode.Success"/>.
        /// </returns>
        public unsafe ErrorCode EventCountRead(int cntr, out Int32 cntrValue)
        {
            // The single-value read asks for exactly one channel, so one int of pinned storage is
            // enough.
            fixed (int* pValue = &cntrValue)
            {
                return LordaViaApi.AdxEventCountRead(Handle, cntr, 1, pValue);
            }
        }

        /// <summary>
        /// Read the profile path contents of the counter for event counting.
        /// </summary>
        /// <param name="cntrStart">Specify the start channel number of the sequence of counters.</param>
        /// <param name="cntrCount">Specify the counter count of the sequence of counters.</param>
        /// <param name="cntrValue">
        /// Specify an array of integer which will contain the sequence of event counting values.
        /// </param>
        /// <returns>
        /// Returns the result of the operation.If the operation encounters any error, it will return an
        /// error code to indicate the error information;otherwise return <see cref="Automation.LordaVia.ErrorCode.Success"/>.
        /// </returns>
        public unsafe ErrorCode EventCountRead(int cntrStart, int cntrCount, Int32[] cntrValue)
        {
            // The array must hold at least cntrCount ints; its length is not checked before the
            // pointer is passed on.
            fixed (int* pValue = cntrValue)
            {
                return LordaViaApi.AdxEventCountRead(Handle, cntrStart, cntrCount, pValue);
            }
        }

        /// <summary>
        /// Start the counter to count under the One Shot mode for a sequence of counter channels.
        /// </summary>
        /// <param name="cntrStart">Specify the start channel number of the sequence of counters.</param>
        /// <param name="cntrCount">Specify the counter count of the sequence of counters.</param>
        /// <returns>
        /// Returns the result of the operation.If the operation encounters any error, it will return an
        /// error code to indicate the error information;otherwise return <see cref="Automation.LordaVia.ErrorCode.Success"/>.
        /// </returns>
        public ErrorCode OneShotStart(int cntrStart, int cntrCount)
        {
            // Starts one-shot mode on cntrCount channels from cntrStart.
            return LordaViaApi.AdxOneShotStart(Handle, cntrStart, cntrCount);
        }

        /// <summary>
        /// Start the timer/pulse generator(tmrPls) under the counting mode for a sequence of counter channels.
        /// </summary>
        /// <param name="cntrStart">Specify the start channel number of the sequence of counters.</param>
        /// <param name="cntrCount">Specify the counter count of the sequence of counters.</param>
        /// <returns>
        /// Returns the result of the operation.If the operation encounters any error, it will return an
        /// error code to indicate the error information;otherwise return <see cref="Automation.LordaVia.ErrorCode.Success"/>.
        /// </returns>
        /// <remarks>
        /// the duty ratio of the wave of the pulse for most devices cannot be adjustable,it will be fixed at 50%.
        /// </remarks>
        public ErrorCode TimerPulseStart(int cntrStart, int cntrCount)
        {
            // Starts timer/pulse output on cntrCount channels from cntrStart.
            return LordaViaApi.AdxTimerPulseStart(Handle, cntrStart, cntrCount);
        }

        /// <summary>
        /// Starts the frequency measure counter to count for a sequence of counter channel under the
        /// counting mode.
        /// </summary>
        /// <param name="cntrStart">Specify the start channel number of the sequence of counters.</param>
        /// <param name="cntrCount">Specify the counter count of the sequence of counters.</param>
        /// <returns>
        /// Returns the result of the operation.If the operation encounters any error, it will return an
        /// error code to indicate the error information;otherwise return <see cref="Automation.LordaVia.ErrorCode.Success"/>.
        /// </returns>
        public ErrorCode FreqMeasureStart(int cntrStart, int cntrCount)
        {
            // Starts frequency measuring on cntrCount channels from cntrStart.
            return LordaViaApi.AdxFrequencyMeasureStart(Handle, cntrStart, cntrCount);
        }

        /// <summary>
        /// Read the frequency measure value from the specific counter channel under frequency measuring mode.
        /// </summary>
        /// <param name="cntr">Specify the channel of the counter.</param>
        /// <param name="frequency">
        /// Specify an double value which will contains the frequency measuring value.
        /// </param>
        /// <returns>
        /// Returns the result of the operation.If the operation encounters any error, it will return an
        /// error code to indicate the error information;otherwise return <see cref="Automation.LordaVia.ErrorCode.Success"/>.
        /// </returns>
        public unsafe ErrorCode FreqMeasureRead(int cntr, out double frequency)
        {
            // Pins the out double so the native read for one channel writes into it.
            fixed (double* pValue = &frequency)
            {
                return LordaViaApi.AdxFrequencyMeasureRead(Handle, cntr, 1, pValue);
            }
        }

        /// <summary>
        /// Read the a sequence ofthe frequency measure values from the specific counter channels
        /// under frequency measuring mode.
        /// </summary>
        /// <param name="cntrStart">Specify the start channel number of the sequence of counters.</param>
        /// <param name="cntrCount">Specify the channel cient of the sequence of counters.</param>
        /// <param name="frequency">
        /// Specify an array of double which will contain the sequence of frequency measuring
        /// values.
        /// </param>
        /// <returns>
        /// Returns the result of the operation.If the operation encounters any error, it will return an
        /// error code to indicate the error information;otherwise return <see cref="Automation.LordaVia.ErrorCode.Success"/>.
        /// </returns>
        public unsafe ErrorCode FreqMeasureRead(int cntrStart, int cntrCount, double[] frequency)
        {
            // The array must hold at least cntrCount doubles.
            fixed (double* pFrequency = frequency)
            {
                return LordaViaApi.AdxFrequencyMeasureRead(Handle, cntrStart, cntrCount, pFrequency);
            }
        }

        /// <summary>
        /// Start the capture of PWM input for a sequence of counter channel under PWM input mode.
        /// </summary>
        /// <param name="cntrStart">
        /// Specify the start channel number of the sequence of counters.
        /// </param>
        /// <param name="groupCount">
        /// Specify the number of the group to count.one channel of counter can be divided into several logic
        /// groups for counting,every group has resolutionbit data size. 
        /// </param>
        /// <returns>
        /// Returns the result of the operation.If the operation encounters any error, it will return an
        /// error code to indicate the error information;otherwise return <see cref="Automation.LordaVia.ErrorCode.Success"/>.
        /// </returns>
        public ErrorCode PwmInStart(int cntrStart, int groupCount)
        {
            // The second argument is a group count, not a channel count, and goes to the native
            // call unchanged.
            return LordaViaApi.AdxPwmInStart(Handle, cntrStart, groupCount);
        }

        /// <summary>
        /// Read the pwm caprture values.
        /// </summary>
        /// <param name="cntr">
        /// Specify the channel of the counter.
        /// </param>
        /// <param name="hiPeriod">
        /// A double variable which will store the period length of high level.
        /// </param>
        /// <param name="lowPeriod">
        /// A double variable which will store the period length of low level.
        /// </param>
        /// <returns>
        /// Returns the result of the operation.If the operation encounters any error, it will return an
        /// error code to indicate the error information;otherwise return <see cref="Automation.LordaVia.ErrorCode.Success"/>.
        /// </returns>
        public unsafe ErrorCode PwmInRead(int cntr, out double hiPeriod, out double lowPeriod)
        {
            // Both out values are pinned together so one native call fills the high and low
            // periods of one channel.
            fixed (double* pHiPeriod = &hiPeriod)
            fixed (double* pLowPeriod = &lowPeriod)
            {
                return LordaViaApi.AdxPwmInRead(Handle, cntr, 1, pHiPeriod, pLowPeriod);
            }
        }

        /// <summary>
        /// Read the pwm capture values for a sequence of counter channels under PWM input mode.
        /// </summary>
        /// <param name="cntrStart">
        /// Specify the start channel number of the sequence of counters.
        /// </param>
        /// <param name="groupCount">
        /// Specify the number of the group to count.one channel of counter can be divided into several logic
        /// groups for counting,every group has resolutionbit data size. 
        /// </param>
        /// <param name="hiPeriod">
        /// A double array which will store the period length of high level.
        /// </param>
        /// <param name="lowPeriod">
        /// A double array which will store the period length of low level.
        /// </param>
        /// <returns>
        /// Returns the result of the operation.If the operation encounters any error, it will return an
        /// error code to indicate the error information;otherwise return <see cref="Automation.LordaVia.ErrorCode.Success"/>.
        /// </returns>
        public unsafe ErrorCode PwmInRead(int cntrStart, int groupCount, double[] hiPeriod, double[] lowPeriod)
        {
            // Both arrays must hold at least groupCount entries, since the native call fills them
            // in step.
            fixed (double* pHiPeriod = hiPeriod)
            fixed (double* pLowPeriod = lowPeriod)
            {
                return LordaViaApi.AdxPwmInRead(Handle, cntrStart, groupCount, pHiPeriod, pLowPeriod);
            }
        }

        /// <summary>
        /// Starts a sequence of counter channels to output PWM based on the specific waveform
        /// parameters. 
        /// </summary>
        /// <param name="cntrStart">
        /// Specify the start channel number of the sequence of counters.
        /// </param>
        /// <param name="cntrCount">
        /// Specify the counter count of the sequence of counters.
        /// </param>
        /// <returns>
        /// Returns the result of the operation.If the operation encounters any error, it will return an
        /// error code to indicate the error information;otherwise return <see cref="Automation.LordaVia.ErrorCode.Success"/>.
        /// </returns>
        public ErrorCode PwmOutStart(int cntrStart, int cntrCount)
        {
            // Starts PWM output on cntrCount channels from cntrStart.
            return LordaViaApi.AdxPwmOutStart(Handle, cntrStart, cntrCount);
        }

        /// <summary>
        /// Starts a sequence of up/down-counters to count based on the specific control parameters.
        /// </summary>
        /// <param name="cntrStart">
        /// Specify the start channel number of the sequence of counters.
        /// </param>
        /// <param name="cntrCount">
        /// Specify the counter count of the sequence of counters.
        /// </param>
        /// <param name="resetCntr">
        /// Indicate whether needs to reset counter to zero before starting counter,true means reset,false means no action.
        /// </param>
        /// <returns>
        /// Returns the result of the operation.If the operation encounters any error, it will return an
        /// error code to indicate the error information;otherwise return <see cref="Automation.LordaVia.ErrorCode.Success"/>.
        /// </returns>
        public ErrorCode UpDownCountStart(int cntrStart, int cntrCount, bool resetCntr)
        {
            // The reset flag goes to the native call as 1 or 0.
            return LordaViaApi.AdxUpDownCountStart(Handle, cntrStart, cntrCount, Convert.ToInt32(resetCntr));
        }

        /// <summary>
        /// Reset the counting values of the specific channels of the counters 0 for up/down-counters.
        /// </summary>
        /// <param name="cntrStart">
        /// Specify the start channel number of the sequence of counters.
        /// </param>
        /// <param name="cntrCount">
        /// Specify the counter count of the sequence of counters.
        /// </param>
        /// <returns>
        /// Returns the result of the operation.If the operation encounters any error, it will return an
        /// error code to indicate the error information;otherwise return <see cref="Automation.LordaVia.ErrorCode.Success"/>.
        /// </returns>
        /// <remarks>
        /// This operation only make the specific channel(s) reset a value,for example,the resetValue property
        /// is 1234,it means after this operation,the specific counter's count will be 1234.Please reference the details
        /// in the <see cref="Automation.LordaVia.UpDownCountCtrl"/> Class.
        /// </remarks>
        public ErrorCode UpDownCountValueReset(int cntrStart, int cntrCount)
        {
            // Resets the up/down counts on cntrCount channels from cntrStart.
            return LordaViaApi.AdxUpDownCountValueReset(Handle, cntrStart, cntrCount);
        }

        /// <summary>
        /// Read the up/down counting value from the specific up/down-counter for event counting.
        /// </summary>
        /// <param name="cntr">
        /// Specify the channel of the counter.
        /// </param>
        /// <param name="upDownCount">
        /// Specify an integer value which will contains the up/down counting value.
        /// </param>
        /// <returns>
        /// Returns the result of the operation.If the operation encounters any error, it will return an
        /// error code to indicate the error information;otherwise return <see cref="Automation.LordaVia.ErrorCode.Success"/>.
        /// </returns>
        public unsafe ErrorCode UpDownCountRead(int cntr, out Int32 upDownCount)
        {
            // Pins the out int so the native read for one channel writes into it.
            fixed (int* pValue = &upDownCount)
            {
                return LordaViaApi.AdxUpDownCountRead(Handle, cntr, 1, pValue);
            }
        }

        /// <summary>
        /// Read the up/down counting values from a sequence of up/down coutners for event counting.
        /// </summary>
        /// <param name="cntrStart">
        /// Specify the start channel number of the sequence of counters.
        /// </param>
        /// <param name="cntrCount">
        /// Specify the counter count of the sequence of counters.
        /// </param>
        /// <param name="upDownCount">
        /// Specify an array of integers which will contain the sequence of up/down counting on
        /// those counters.
        /// </param>
        /// <returns>
        /// Returns the result of the operation.If the operation encounters any error, it will return an
        /// error code to indicate the error information;otherwise return <see cref="Automation.LordaVia.ErrorCode.Success"/>.
        /// </returns>
        public unsafe ErrorCode UpDownCountRead(int cntrStart, int cntrCount, Int32[] upDownCount)
        {
            // The array must hold at least cntrCount ints.
            fixed (int* pValue = upDownCount)
            {
                return LordaViaApi.AdxUpDownCountRead(Handle, cntrStart, cntrCount, pValue);
            }
        }

        /// <summary>
        /// Turn on the data snap with counters.
        /// </summary>
        /// <param name="id">
        /// Indicate which action cause the execution of the data snap
        /// </param>
        /// <param name="cntrStart">
        /// Specify the start channel number of the sequence of counters.
        /// </param>
        /// <param name="cntrCount">
        /// Specify the counter count of the sequence of counters.
        /// </param>
        /// <param name="loadValues">
        /// Uint buffer which will store the counter load values.Support new buffer for feature. 
        /// </param>
        /// <param name="holdValues">
        /// Uint buffer which will store the counter hold values.Support new buffer for feature. 
        /// </param>
        /// <returns>
        /// Returns the result of the operation.If the operation encounters any error, it will return an
        /// error code to indicate the error information;otherwise return <see cref="Automation.LordaVia.ErrorCode.Success"/>.
        /// </returns>
        public ErrorCode CounterSnapStart(EventId id, int cntrStart, int cntrCount, out IntPtr loadValues, out IntPtr holdValues)
        {
            // Both buffers are native pointers handed back to the caller and not freed here.
            return LordaViaApi.AdxCounterSnapStart(Handle, id, cntrStart, cntrCount, out loadValues, out holdValues);
        }

        /// <summary>
        /// Turn off the data snap.
        /// </summary> 
        /// <param name="id">
        /// Indicate which action cause the execution of the data snap
        /// </param>
        /// <returns>
        /// Returns the result of the operation.If the operation encounters any error, it will return an
        /// error code to indicate the error information;otherwise return <see cref="Automation.LordaVia.ErrorCode.Success"/>.
        /// </returns>
        public ErrorCode CounterSnapStop(EventId id)
        {
            // Stops the counter snap started with the same event id.
            return LordaViaApi.AdxCounterSnapStop(Handle, id);
        }

        #region Counter compare methods

        /// <summary>
        /// Set table value for compare in counter.
        /// </summary>
        /// <param name="cntr">
        /// Specify the channel of the counter.
        /// </param>
        /// <param name="dataCount">
        /// table item number of "buffer"
        /// </param>
        /// <param name="buffer">
        /// buffer for save value.
        /// </param>
        /// <returns>
        /// Returns the result of the operation.If the operation encounters any error, it will return an
        /// error code to indicate the error information;otherwise return <see cref="Automation.LordaVia.ErrorCode.Success"/>.
        /// </returns>
        public unsafe ErrorCode CounterCompareSetTable(int cntr, int dataCount, int[] buffer)
        {
            // dataCount is passed as given; the array is not checked against it, so dataCount must
            // not exceed buffer.Length.
            fixed (int* pBuffer = buffer)
            {
                return LordaViaApi.AdxCounterCompareSetTable(Handle, cntr, dataCount, pBuffer);
            }
        }

        /// <summary>
        /// Set table value for compare in counter.
        /// </summary>
        /// <param name="cntr">
        /// Specify the channel of the counter.
        /// </param>
        /// <param name="firstValue">
        /// The first value to be compared.
        /// </param>
        /// <param name="increment">
        /// The increment from second compare value.
        /// </param>
        /// <param name="count">
        /// The compare count.
        /// </param>
        /// <returns>
        /// Returns the result of the operation.If the operation encounters any error, it will return an
        /// error code to indicate the error information;otherwise return <see cref="Automation.LordaVia.ErrorCode.Success"/>.
        /// </returns>
        public ErrorCode CounterCompareSetInterval(int cntr, int firstValue, int increment, int count)
        {
            // All values go to the native call unchanged.
            return LordaViaApi.AdxCounterCompareSetInterval(Handle, cntr, firstValue, increment, count);
        }

        /// <summary>
        /// Clear compare settings of specify counter.
        /// </summary>
        /// <param name="cntr">
        /// Specify the channel of the counter.
        /// </param>
        /// <returns>
        /// Returns the result of the operation.If the operation encounters any error, it will return an
        /// error code to indicate the error information;otherwise return <see cref="Automation.LordaVia.ErrorCode.Success"/>.
        /// </returns>
        public ErrorCode CounterCompareClear(int cntr)
        {
            // Clears the compare settings of one counter channel.
            return LordaViaApi.AdxCounterCompareClear(Handle, cntr);
        }
        #endregion

        #region constructor

        /// <summary>
        /// Internal, so instances come only from inside this assembly.
        /// </summary>
        internal LordaViaCntr(IntPtr cntrHandle)
            : base(cntrHandle)
        {
        }

        #endregion
    }

    #endregion
}
