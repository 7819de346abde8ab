/*
 * Holds the settings of all one-shot channels of a device as parallel arrays, one slot per
 * channel. The constructor sizes every array from the native channel array and fills them with
 * LoadFrom; SaveTo writes the slots back to the native channels in the same order. Enum-valued
 * settings are kept as int and cast back to their enum types on save.
 */
using System;

namespace Automation.LordaVia
{
    /// <summary>
    /// Shared by the OsChannel objects of one device, each of which reads and writes only its own
    /// slot.
    /// </summary>
    internal class OsChannelDataSet
    {
        public bool[] NoiseFiltered;
        public int[] DelayCount;
        public int[] ClockSource;
        public int[] ClockPolarity;
        public int[] GateSource;
        public int[] GatePolarity;
        public int[] OutSignal; 

        /// <summary>
        /// Sizing happens only here, so later LoadFrom or SaveTo calls need a native array with no
        /// more items than this one, or a slot index runs past the arrays.
        /// </summary>
        public OsChannelDataSet(IntPtr nativeChannels)
        {
            int count = TArray.getLength(nativeChannels);
            this.NoiseFiltered = new bool[count];
            this.DelayCount = new int[count];
            this.ClockSource = new int[count];
            this.ClockPolarity = new int[count];
            this.GateSource = new int[count];
            this.GatePolarity = new int[count];
            this.OutSignal =  new int[count];

            LoadFrom(nativeChannels);
        }

        public void LoadFrom(IntPtr nativeChannels)
        {
            // The length is queried again on each pass; native item i fills slot i, and a nonzero
            // noise-filter value reads as true.
            for (int i = 0; i < TArray.getLength(nativeChannels); i++)
            {
                IntPtr channel = TArray.getItem(nativeChannels, i);
                this.NoiseFiltered[i] = (TOsChannel.getNoiseFiltered(channel) == 0) ? false : true;
                this.DelayCount[i] = TOsChannel.getDelayCount(channel);
                this.ClockSource[i] = (int)TOsChannel.getClockSource(channel);
                this.ClockPolarity[i] = (int)TOsChannel.getClockPolarity(channel);
                this.GateSource[i] = (int)TOsChannel.getGateSource(channel);
                this.GatePolarity[i] = (int)TOsChannel.getGatePolarity(channel);
                this.OutSignal[i] = (int)TOsChannel.getOutSignal(channel);
            }
        }

        public void SaveTo(IntPtr nativeChannels)
        {
            for (int i = 0; i < TArray.getLength(nativeChannels); i++)
            {
                IntPtr channel = TArray.getItem(nativeChannels, i);
                TOsChannel.setNoiseFiltered(channel, this.NoiseFiltered[i]);
                TOsChannel.setDelayCount(channel, this.DelayCount[i]);
                TOsChannel.setClockSource(channel, (SignalDrop)this.ClockSource[i]);
                TOsChannel.setClockPolarity(channel, (SignalPolarity)this.ClockPolarity[i]);
                TOsChannel.setGateSource(channel, (SignalDrop)this.GateSource[i]);
                TOsChannel.setGatePolarity(channel, (SignalPolarity)this.GatePolarity[i]);
                TOsChannel.setOutSignal(channel, (OutSignalType)this.OutSignal[i]);
            }
        }
    }
}
