using System;

namespace Automation.LordaVia
{
    /// <summary>
    /// One piece of a channel's scaling table. In native form a piece is its byte size (Int32),
    /// Degree (Int32), UpperLimit (double) and then the coefficients (double each), in that order
    /// (see Utils.toMapFuncPiece and Utils.toByteArray).
    /// </summary>
    public class MapFuncPiece
    {
        // Bytes before the coefficients: Size, Degree and UpperLimit.
        private const int HeaderSize = sizeof(Int32) + sizeof(Int32) + sizeof(double);

        public Int32 Degree;
        public double UpperLimit;
        public double[] Coef;

        public MapFuncPiece(int coefLen)
        {
            Coef = new double[coefLen];
        }

        /// <summary>
        /// Byte size of the piece in native form; a piece with 3 coefficients is 40 bytes.
        /// </summary>
        public Int32 Size
        {
            get { return HeaderSize + Coef.Length * sizeof(double); }
        }

        /// <summary>
        /// Number of coefficients held by a piece of the given byte size.
        /// </summary>
        public static int bytesToCoefLen(int size)
        {
            return (size - HeaderSize) / sizeof(double);
        }
    }
}
