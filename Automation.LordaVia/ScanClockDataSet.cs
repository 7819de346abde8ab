using System;

namespace Automation.LordaVia
{
    /// <summary>
    /// Holds a managed copy of the scan clock settings so that values set at design time survive
    /// without live hardware and can be saved back.
    /// </summary>
    internal class ScanClockDataSet
    {
        public SignalDrop Source;
        public double Rate;
        public int ScanCount;

        public ScanClockDataSet(IntPtr nativeScanClock)
        {
            LoadFrom(nativeScanClock);
        }

        public void LoadFrom(IntPtr nativeScanClock)
        {
            this.Source = TScanClock.getSource(nativeScanClock);
            this.Rate = TScanClock.getRate(nativeScanClock);
            this.ScanCount = TScanClock.getScanCount(nativeScanClock);
        }

        /// <summary>
        /// Written in the order used in LoadFrom: Source, Rate, then ScanCount.
        /// </summary>
        public void SaveTo(IntPtr nativeScanClock)
        {
            TScanClock.setSource(nativeScanClock, this.Source);
            TScanClock.setRate(nativeScanClock, this.Rate);
            TScanClock.setScanCount(nativeScanClock, this.ScanCount);
        }
    }
}
