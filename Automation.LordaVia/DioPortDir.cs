using System;

namespace Automation.LordaVia
{
    /// <summary>
    /// Specifies the usage for each port of Digital I/O, only be used for
    /// individual DIO.
    /// </summary>
    [Flags]
    public enum DioPortDir
    {
        /// <summary>
        /// Set port as input port.
        /// </summary>
        Input = 0x00,       // 0000 0000
        /// <summary>
        /// Set lower 4 bits as output, and upper 4 bits as input.
        /// </summary>
        LoutHin = 0x0F,     // 0000 1111
        /// <summary>
        /// Set upper 4 bits as output, and lower 4 bits as input.
        /// </summary>
        LinHout = 0xF0,     // 1111 0000
        /// <summary>
        /// Set port as output port.
        /// </summary>
        Output = 0xFF,      // 1111 1111
    }
}
