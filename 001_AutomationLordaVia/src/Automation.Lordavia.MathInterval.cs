/*
 * MathInterval holds Min and Max doubles plus an int Type carrying MathIntervalType bits: bits 0–1
 * describe the right boundary and bits 2–3 the left, and 0 means neither side has a boundary bit
 * set.
 */
namespace Automation.LordaVia
{
    using System;

    public struct MathInterval
    {
        public int Type;     //  MathIntervalType
        public double Min;
        public double Max;
    }

    [Flags]
    public enum MathIntervalType
    {
        //combine type
        RightOpenSet = 0x00,
        RightClosedBoundary = 0x01,
        RightOpenBoundary = 0x02,

        LeftOpenSet = 0x00,
        LeftClosedBoundary = 0x04,
        LeftOpenBoundary = 0x08,

        Boundless = 0x00,

        //original value
        LOSROS = 0x00,  //abbreviation of LeftOpenSet with RightOpenSet
        LOSRCB = 0x01,
        LOSROB = 0x02,
        LCBROS = 0x04,
        LCBRCB = 0x05,
        /// <summary>
        /// Combined names are left bits OR right bits, for example LCBROB = 0x04 | 0x02 = 0x06.
        /// </summary>
        LCBROB = 0x06,
        LOBROS = 0x08,
        LOBRCB = 0x09,
        LOBROB = 0x0A,
    }
}
