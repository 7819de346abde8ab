/*
 * Caches the settings of every channel read through TUdChannel, one slot per item of the native
 * channel array, in parallel arrays sized at construction. LoadFrom fills the slots from the
 * native channels and SaveTo writes them back item by item, covering counting type, initial value,
 * reset count by index, gate, output and pulse width. Enum-valued settings are stored as int and
 * cast back to CountingType, SignalPolarity and OutSignalType when saved.
 */
using System;

namespace Automation.LordaVia
{
    internal class UdChannelDataSet
    {
        public bool[] NoiseFiltered;
        public int[] CountingType;
        public int[] InitialValue;
        public int[] ResetTimesByIndex;
        /// <summary>
        /// Elements are read through out and written through ref directly on their array slot.
        /// </summary>
        public PulseWidth[] PulseWidth;
        public int[] GatePolarity;
        public bool[] Gated;
        public int[] OutSignal;
        public int[] OutCount;

        public UdChannelDataSet(IntPtr nativeChannels)
        {
            // All nine arrays share this length; a native array with more items at a later
            // LoadFrom or SaveTo would run past them.
            int count = TArray.getLength(nativeChannels);
            this.NoiseFiltered = new bool[count];
            this.CountingType = new int[count];
            this.InitialValue = new int[count];
            this.ResetTimesByIndex = new int[count];
            this.PulseWidth = new PulseWidth[count];
            this.GatePolarity = new int[count];
            this.Gated = new bool[count];
            this.OutSignal = new int[count];
            this.OutCount = new int[count];

            LoadFrom(nativeChannels);
        }

        public void LoadFrom(IntPtr nativeChannels)
        {
            for (int i = 0; i < TArray.getLength(nativeChannels); i++)
            {
                IntPtr channel = TArray.getItem(nativeChannels, i);
                // Nonzero native flags read as true; this holds for both noise filter and gating.
                this.NoiseFiltered[i] = (TUdChannel.getNoiseFiltered(channel) == 0) ? false : true;
                this.CountingType[i] = (int)TUdChannel.getCountingType(channel);
                this.InitialValue[i] = TUdChannel.getInitialValue(channel);
                this.ResetTimesByIndex[i] = TUdChannel.getResetTimesByIndex(channel);
                this.GatePolarity[i] = (int)TUdChannel.getGatePolarity(channel);
                this.Gated[i] = (TUdChannel.getGated(channel) == 0) ? false : true;
                this.OutSignal[i] = (int)TUdChannel.getOutSignal(channel);
                this.OutCount[i] = TUdChannel.getOutCount(channel);
                // Pulse width is read after the other settings of the channel, and SaveTo likewise
                // writes it last.
                TUdChannel.getPulseWidth(channel, out this.PulseWidth[i]);
            }
        }

        public void SaveTo(IntPtr nativeChannels)
        {
            for (int i = 0; i < TArray.getLength(nativeChannels); i++)
            {
                IntPtr channel = TArray.getItem(nativeChannels, i);
                TUdChannel.setNoiseFiltered(channel, this.NoiseFiltered[i]);
                // The int slot is cast back to CountingType without any check, so whatever was
                // cached is passed to the native channel.
                TUdChannel.setCountingType(channel, (CountingType)this.CountingType[i]);
                TUdChannel.setInitialValue(channel, this.InitialValue[i]);
                TUdChannel.setResetTimesByIndex(channel, this.ResetTimesByIndex[i]);
                TUdChannel.setGatePolarity(channel, (SignalPolarity)this.GatePolarity[i]);
                TUdChannel.setGated(channel, this.Gated[i]);
                TUdChannel.setOutSignal(channel, (OutSignalType)this.OutSignal[i]);
                TUdChannel.setOutCount(channel, this.OutCount[i]);
                TUdChannel.setPulseWidth(channel, ref this.PulseWidth[i]);                
            }
        }
    }
}
