/*
 * Caches the noise-filter flag and time-up value of every pulse-width-measurement channel in
 * arrays sized from the native channel array, loading them at construction and copying them back
 * to the native channels, slot i to item i, through SaveTo.
 */
using System;

namespace Automation.LordaVia
{
    internal class PiChannelDataSet 
    {
        public bool[] NoiseFiltered;
        public double[] Timeup;

        public PiChannelDataSet(IntPtr nativeChannels)
        {
            int count = TArray.getLength(nativeChannels);
            this.NoiseFiltered = new bool[count];
            this.Timeup = new double[count];

            LoadFrom(nativeChannels);
        }

        public void LoadFrom(IntPtr nativeChannels)
        {
            // The arrays were sized at construction, so the native array passed here must not hold
            // more items than that.
            for (int i = 0; i < TArray.getLength(nativeChannels); i++)
            {
                IntPtr channel = TArray.getItem(nativeChannels, i);
                this.NoiseFiltered[i] = (TPiChannel.getNoiseFiltered(channel) == 0) ? false : true;
                this.Timeup[i] = TPiChannel.getTimeup(channel);
            }
        }

        public void SaveTo(IntPtr nativeChannels)
        {
            for (int i = 0; i < TArray.getLength(nativeChannels); i++)
            {
                IntPtr channel = TArray.getItem(nativeChannels, i);
                TPiChannel.setNoiseFiltered(channel, this.NoiseFiltered[i]);
                TPiChannel.setTimeup(channel, this.Timeup[i]);
            }
        }
    }
}
