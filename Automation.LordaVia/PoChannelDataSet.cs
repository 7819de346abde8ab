/*
 * Caches every setting of the pulse-output channels of a device in parallel arrays, one slot per
 * native channel, sized and filled at construction. LoadFrom reads each native channel into its
 * slot and SaveTo writes the slots back in the same order, covering noise filter, pulse width,
 * gate, output and trigger settings. Enum-valued settings are held as int and cast to
 * SignalPolarity, OutSignalType, SignalDrop, ActiveSignal or TriggerAction on save.
 */
using System;

namespace Automation.LordaVia
{
    internal class PoChannelDataSet
    {
        public bool[] NoiseFiltered;
        /// <summary>
        /// Elements are filled through out and written back through ref directly on their array
        /// slot, with no local copy.
        /// </summary>
        public PulseWidth[] PulseWidth;
        public int[] GatePolarity;
        public bool[] Gated;
        public int[] OutSignal;
        public int[] OutCount;
        public int[] TrgSource;
        public int[] TrgEdge;
        public int[] TrgAction;
        /// <summary>
        /// Stored unchanged from getTriggerDelayCount and handed back to setTriggerDelayCount as a
        /// double.
        /// </summary>
        public double[] TrgDelay;

        /// <summary>
        /// Every array gets this same length, and LoadFrom and SaveTo index all of them with the
        /// same i.
        /// </summary>
        public PoChannelDataSet(IntPtr nativeChannels)
        {
            int count = TArray.getLength(nativeChannels);
            this.NoiseFiltered = new bool[count];
            this.PulseWidth = new PulseWidth[count];
            this.GatePolarity = new int[count];
            this.Gated = new bool[count];
            this.OutSignal = new int[count];
            this.OutCount = new int[count];
            this.TrgSource = new int[count];
            this.TrgEdge = new int[count];
            this.TrgAction = new int[count];
            this.TrgDelay = new double[count];

            LoadFrom(nativeChannels);
        }

        public void LoadFrom(IntPtr nativeChannels)
        {
            for (int i = 0; i < TArray.getLength(nativeChannels); i++)
            {
                IntPtr channel = TArray.getItem(nativeChannels, i);
                // A native zero becomes false and any other number true, both here and for the
                // gated flag.
                this.NoiseFiltered[i] = (TPoChannel.getNoiseFiltered(channel) == 0) ? false : true;
                TPoChannel.getPulseWidth(channel, out this.PulseWidth[i]);
                this.GatePolarity[i] = (int)TPoChannel.getGatePolarity(channel);
                this.Gated[i] = (TPoChannel.getGated(channel) == 0) ? false : true;
                this.OutSignal[i] = (int)TPoChannel.getOutSignal(channel);
                this.OutCount[i] = TPoChannel.getOutCount(channel);
                this.TrgSource[i] = (int)TPoChannel.getTriggerSource(channel);
                this.TrgEdge[i] = (int)TPoChannel.getTriggerEdge(channel);
                this.TrgAction[i] = (int)TPoChannel.getTriggerAction(channel);
                this.TrgDelay[i] = TPoChannel.getTriggerDelayCount(channel);
            }
        }

        /// <summary>
        /// Writes slot i to native item i; the native array must have no more items than the arrays
        /// were sized for, or indexing a slot fails.
        /// </summary>
        public void SaveTo(IntPtr nativeChannels)
        {
            for (int i = 0; i < TArray.getLength(nativeChannels); i++)
            {
                IntPtr channel = TArray.getItem(nativeChannels, i);
                TPoChannel.setNoiseFiltered(channel, this.NoiseFiltered[i]);
                TPoChannel.setPulseWidth(channel, ref this.PulseWidth[i]);
                TPoChannel.setGatePolarity(channel, (SignalPolarity)this.GatePolarity[i]);
                TPoChannel.setGated(channel, this.Gated[i]);
                TPoChannel.setOutSignal(channel, (OutSignalType)this.OutSignal[i]);
                TPoChannel.setOutCount(channel, this.OutCount[i]);
                TPoChannel.setTriggerSource(channel, (SignalDrop)this.TrgSource[i]);
                TPoChannel.setTriggerEdge(channel, (ActiveSignal)this.TrgEdge[i]);
                TPoChannel.setTriggerAction(channel, (TriggerAction)this.TrgAction[i]);
                TPoChannel.setTriggerDelayCount(channel, this.TrgDelay[i]);
            }
        }
    }   
}
