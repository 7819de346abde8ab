/*
 * Keeps a managed copy of a native scan channel's start channel, channel count, samples and
 * interval count. The constructor and LoadFrom read them from a handle, and SaveTo writes them
 * back, as BufferedAiCtrl's DeserializeControl does after restoring each field from serialized
 * data.
 */
using System;

namespace Automation.LordaVia
{
    internal class ScanChannelDataSet
    {
        public int ChannelStart;
        public int ChannelCount;
        public int Samples;
        public int Interval;

        public ScanChannelDataSet(IntPtr nativeScanChannel)
        {
            LoadFrom(nativeScanChannel);
        }

        public void LoadFrom(IntPtr nativeScanChannel)
        {
            ChannelStart = TScanChannel.getChannelStart(nativeScanChannel);
            ChannelCount = TScanChannel.getChannelCount(nativeScanChannel);
            Samples = TScanChannel.getSamples(nativeScanChannel);
            Interval = TScanChannel.getIntervalCount(nativeScanChannel);
        }

        public void SaveTo(IntPtr nativeScanChannel)
        {
            TScanChannel.setChannelStart(nativeScanChannel, ChannelStart);
            TScanChannel.setChannelCount(nativeScanChannel, ChannelCount);
            TScanChannel.setSamples(nativeScanChannel, Samples);
            TScanChannel.setIntervalCount(nativeScanChannel, Interval);
        }
    }
}
