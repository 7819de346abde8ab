/*
 * Tests whether an integer lies in an interval whose type says which bounds exist and whether each
 * bound includes its end.
 */
using System;

namespace Automation.LordaVia
{
    internal static class HelperMethods
    {
        public static bool IsValueInRange(MathInterval range, int value)
        {
            // Unknown type values return false. Example: with LCBROB, Min 0 and Max 10, the value
            // 0 passes but 10 fails because 10 < 10 is false.
            switch ((MathIntervalType)range.Type)
            {
                // This interval has no bounds, so Min and Max are never read.
                case MathIntervalType.RightOpenSet: return true;                                    // (-Inf, +Inf)
                case MathIntervalType.RightClosedBoundary: return (value <= range.Max);  // (-Inf, R0]
                case MathIntervalType.RightOpenBoundary: return (value < range.Max);   // (-Inf, R0)
                case MathIntervalType.LeftClosedBoundary: return (value >= range.Min);  // [L0, +Inf)
                case MathIntervalType.LCBRCB: return (value >= range.Min) && (value <= range.Max);  // [L0, R0]
                case MathIntervalType.LCBROB: return (value >= range.Min) && (value < range.Max);   // [L0, R0)
                case MathIntervalType.LeftOpenBoundary: return (value > range.Min);    // (L0, +Inf)
                case MathIntervalType.LOBRCB: return (value > range.Min) && (value <= range.Max);  // (L0, R0]
                case MathIntervalType.LOBROB: return (value > range.Min) && (value < range.Max);   // (L0, R0)
                default: return false;
            }
        }
    }
}
