/*
 * Holds a pulse as a high period and a low period in a plain value struct whose properties read
 * and write two fields directly.
 */
using System;
using System.ComponentModel;

namespace Automation.LordaVia
{
    /// <summary>
    /// A class that represents the pulse width with hi-period and lo-period
    /// </summary>
    [TypeConverter("Automation.LordaVia.Design.PulseWidthConverter, Automation.LordaVia.Design, Version=1.0.1.0, Culture=neutral, PublicKeyToken=463f5928d60183a0")]
    public struct PulseWidth
    {
        public PulseWidth(double hiPeriod, double loPeriod)
        {
            xHiPeriod   = hiPeriod;
            xLoPeriod   = loPeriod;
        }

        public double HiPeriod
        {
            get { return xHiPeriod; }
            set { xHiPeriod = value; }
        }

        public double LoPeriod
        {
            get { return xLoPeriod; }
            set { xLoPeriod = value; }
        }

        /// <summary>
        /// Internal, so code in this assembly can set the periods without going through the
        /// properties.
        /// </summary>
        internal double xHiPeriod;
        internal double xLoPeriod;
    }
}
