/*
 * Caches the noise filter, frequency, gate polarity, gating and output-signal settings of every
 * timer channel in arrays sized from the native channel array. The constructor fills them through
 * LoadFrom, and SaveTo copies slot i back to native item i, casting the int-held enums to
 * SignalPolarity and OutSignalType.
 */
using System;

namespace Automation.LordaVia
{
    internal class TmrChannelDataSet 
    {
        public bool[] NoiseFiltered;
        public double[] Frequency;
        public int[] GatePolarity;
        public bool[] Gated;
        public int[] OutSignal;

        public TmrChannelDataSet(IntPtr nativeChannels)
        {
            // All five arrays share this length, so the native array given later to LoadFrom or
            // SaveTo must not hold more items.
            int count = TArray.getLength(nativeChannels);
            this.NoiseFiltered = new bool[count];
            this.Frequency = new double[count];
            this.GatePolarity = new int[count];
            this.Gated = new bool[count];
            this.OutSignal = new int[count];

            LoadFrom(nativeChannels);
        }

        public void LoadFrom(IntPtr nativeChannels)
        {
            for (int i = 0; i < TArray.getLength(nativeChannels); i++)
            {
                IntPtr channel = TArray.getItem(nativeChannels, i);
                // Native flags come back as numbers; zero maps to false and anything else to true,
                // for both noise filter and gating.
                this.NoiseFiltered[i] = (TTmrChannel.getNoiseFiltered(channel) == 0) ? false : true;
                this.Frequency[i] = TTmrChannel.getFrequency(channel);
                this.GatePolarity[i] = (int)TTmrChannel.getGatePolarity(channel);
                this.Gated[i] = (TTmrChannel.getGated(channel) == 0) ? false : true;
                this.OutSignal[i] = (int)TTmrChannel.getOutSignal(channel);
            }
        }

        public void SaveTo(IntPtr nativeChannels)
        {
            for (int i = 0; i < TArray.getLength(nativeChannels); i++)
            {
                IntPtr channel = TArray.getItem(nativeChannels, i);
                TTmrChannel.setNoiseFiltered(channel, this.NoiseFiltered[i]);
                // Frequency goes back exactly as cached; no range is applied here.
                TTmrChannel.setFrequency(channel, this.Frequency[i]);
                TTmrChannel.setGatePolarity(channel, (SignalPolarity)this.GatePolarity[i]);
                TTmrChannel.setGated(channel, this.Gated[i]);
                TTmrChannel.setOutSignal(channel, (OutSignalType)this.OutSignal[i]);
            }
        }
    }
}
