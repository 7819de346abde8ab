/*
 * Nibble flags: LoutHin is 0x0F, LinHout is 0xF0, and Output equals both, 0xFF.
 */
namespace Automation.LordaVia
{
    using System;
    [Flags]
    public enum DioPortDir
    {
        Input  = 0x00,
        LoutHin= 0x0F,
        LinHout= 0xF0,
        Output = 0xFF,
    }
}
