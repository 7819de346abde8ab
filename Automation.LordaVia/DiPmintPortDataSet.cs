using System;

namespace Automation.LordaVia
{
    // helper class
    // definition of the dataset: used in conjunction with 'TArray', wrap the native array of
    // pattern match interrupt ports, one mask byte and one pattern byte per port.
    internal class DiPmintPortDataSet
    {
        public byte[] Mask;
        public byte[] Pattern;

        public DiPmintPortDataSet(IntPtr nativePmintPorts)
        {
            Int32 portCount = TArray.getLength(nativePmintPorts);
            // With no ports Mask and Pattern stay null, as in DiCosintPortDataSet.
            if (portCount == 0)
            {
                return;
            }

            Mask = new byte[portCount];
            Pattern = new byte[portCount];
            LoadFrom(nativePmintPorts);
        }

        public void LoadFrom(IntPtr nativePmintPorts)
        {
            for (Int32 i = 0; i < TArray.getLength(nativePmintPorts); ++i)
            {
                IntPtr nativePort = TArray.getItem(nativePmintPorts, i);
                Mask[i] = TDiPmintPort.getMask(nativePort);
                Pattern[i] = TDiPmintPort.getPattern(nativePort);
            }
        }

        /// <summary>
        /// Pushes every cached mask and pattern back to the native ports in index order, so item i
        /// of both arrays must belong to native item i.
        /// </summary>
        public void SaveTo(IntPtr nativePmintPorts)
        {
            for (Int32 i = 0; i < TArray.getLength(nativePmintPorts); ++i)
            {
                IntPtr nativePort = TArray.getItem(nativePmintPorts, i);
                TDiPmintPort.setMask(nativePort, Mask[i]);
                TDiPmintPort.setPattern(nativePort, Pattern[i]);
            }
        }
    }
}
