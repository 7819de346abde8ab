/*
 * Holds helpers for checking a value against a supported list, and for converting MapFuncPiece
 * arrays to and from a flat binary buffer. In that buffer each piece is stored as an Int32 size,
 * an Int32 degree, a Double upper limit and then its Double coefficients, in that order.
 * toByteArray writes this layout and toMapFuncPiece reads it back.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Automation.LordaVia
{
    internal static class Utils
    {
        /// <summary>
        /// Null list gives ErrorPropNotSpted, a value absent from the list gives
        /// ErrorPropValueNotSpted, and otherwise Success. Membership uses Array.IndexOf's default
        /// equality.
        /// </summary>
        public static ErrorCode CheckValue<T>(T[] spted, T value)
        {
            if(spted == null)
            {
                return ErrorCode.ErrorPropNotSpted;
            }
            else if(Array.IndexOf(spted, value) == -1)
            {
                return ErrorCode.ErrorPropValueNotSpted;
            }
            else
            {
                return ErrorCode.Success;
            }
        }

        /// <summary>
        /// size is the total byte length to consume. Each pass reads one piece and subtracts that
        /// piece's stored size, stopping once size is zero or below. A size of 0 returns an empty
        /// array.
        /// </summary>
        public static MapFuncPiece[] toMapFuncPiece(Int32 size, byte[] buffer)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(buffer));
            List<MapFuncPiece> list = new List<MapFuncPiece>();
            while(size > 0)
            {
                int pieceSize = reader.ReadInt32();
                // The coefficient count is derived from the stored byte size via bytesToCoefLen.
                // That count fixes how many Doubles the loop below reads.
                MapFuncPiece piece = new MapFuncPiece(MapFuncPiece.bytesToCoefLen(pieceSize));
                piece.Degree = reader.ReadInt32();
                piece.UpperLimit = reader.ReadDouble();
                for(int i = 0; i < piece.Coef.Length; ++i)
                {
                    piece.Coef[i] = reader.ReadDouble();
                }
                list.Add(piece);
                size -= pieceSize;
            }
            return list.ToArray();
        }

        /// <summary>
        /// Writes pieces in array order. Each piece's Size goes first so toMapFuncPiece can size
        /// the piece and advance its byte count. An empty table yields an empty array.
        /// </summary>
        public static byte[] toByteArray(MapFuncPiece[] table)
        {
            MemoryStream mstream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(mstream);
            for(int i = 0; i < table.Length; ++i)
            {
                writer.Write(table[i].Size);
                writer.Write(table[i].Degree);
                writer.Write(table[i].UpperLimit);
                for(int j = 0; j < table[i].Coef.Length; ++j)
                {
                    writer.Write(table[i].Coef[j]);
                }
            }
            return mstream.ToArray();
        }
    }
}
