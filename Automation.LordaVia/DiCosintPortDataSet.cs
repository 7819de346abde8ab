using System;

namespace Automation.LordaVia
{
    // helper class
    // definition of the dataset: used in conjunction with 'TArray', wrap the native byte array.
    // We define a C# wrapper as the user-interface of the TArray class.
    internal class DiCosintPortDataSet
    {
        public byte[] Mask;

        public DiCosintPortDataSet(IntPtr nativeCosintPorts)
        {
            Int32 portCount = TArray.getLength(nativeCosintPorts);
            // With no ports Mask stays null. LoadFrom and SaveTo still work on an empty native
            // array, because their loops never run.
            if (portCount == 0)
            {
                return;
            }

            Mask = new byte[portCount];
            LoadFrom(nativeCosintPorts);
        }
        public void LoadFrom(IntPtr nativeCosintPorts)
        {
            // The native length is read again on every pass, but Mask was sized once at
            // construction. Both arrays must keep the same length, or Mask[i] goes out of range.
            for (Int32 i = 0; i < TArray.getLength(nativeCosintPorts); ++i)
            {
                IntPtr nativePort = TArray.getItem(nativeCosintPorts, i);
                Mask[i] = TDiCosintPort.getMask(nativePort);
            }
        }

        public void SaveTo(IntPtr nativeCosintPorts)
        {
            // Pushes every cached mask back to the native ports in index order, so Mask[i] must
            // belong to native item i.
            for (Int32 i = 0; i < TArray.getLength(nativeCosintPorts); ++i)
            {
                IntPtr nativePort = TArray.getItem(nativeCosintPorts, i);
                TDiCosintPort.setMask(nativePort, Mask[i]);
            }
        }
    }
}
