/*
 * Exception type that carries an ErrorCode. xthrow throws one for any code other than Success and
 * uses the code's name as the message when none is given.
 */
using System;

namespace Automation.LordaVia
{
    /// <summary>
    /// Summary description for DaqException.
    /// </summary>
    public class DaqException : Exception
    {
        public ErrorCode Error;

        public DaqException(ErrorCode error, string msg) : base(msg)
        {
            Error = error;
        }
        internal static void xthrow(ErrorCode err)
        {
            xthrow(err, null);
        }
        internal static void xthrow(ErrorCode err, string msg)
        {
            // A Success code returns without throwing, so callers can pass every result through
            // xthrow.
            if (err != ErrorCode.Success)
            {
                if (msg == null)
                    msg = err.ToString();
                throw new DaqException(err, msg);
            }
        }
    }
}
