/*
 * Keeps a managed copy of a native conversion object's clock source, clock rate, channel range and
 * optional channel map. The constructor and LoadFrom read each field from a handle, and SaveTo
 * writes them back.
 */
using System;

namespace Automation.LordaVia
{
    internal class ConversionDataSet
    {
        public SignalDrop ClockSource;
        public double ClockRate;
        public int ChannelStart;
        public int ChannelCount;
        public byte[] ChannelMap;
        
        public ConversionDataSet(IntPtr nativeConversion, int chanMapLen)
        {
            // A length of 0 leaves ChannelMap null, which Conversion treats as a device without a
            // map. Otherwise the array length is fixed here and used for every later map transfer.
            if (chanMapLen != 0)
                ChannelMap = new byte[chanMapLen];
            
            LoadFrom(nativeConversion);
        }

        public void LoadFrom(IntPtr nativeConversion)
        {
            ClockSource  = TConversion.getClockSource(nativeConversion);
            ClockRate    = TConversion.getClockRate(nativeConversion);
            ChannelStart = TConversion.getChannelStart(nativeConversion);
            ChannelCount = TConversion.getChannelCount(nativeConversion);
            if (ChannelMap != null)
                TConversion.getChannelMap(nativeConversion, ChannelMap.Length, ChannelMap);
        }

        public void SaveTo(IntPtr nativeConversion)
        {
            TConversion.setClockSource(nativeConversion, ClockSource);
            TConversion.setClockRate(nativeConversion, ClockRate);
            TConversion.setChannelStart(nativeConversion, ChannelStart);
            TConversion.setChannelCount(nativeConversion, ChannelCount);
            if (ChannelMap != null)
                TConversion.setChannelMap(nativeConversion, ChannelMap.Length, ChannelMap);
        }
    }
}
