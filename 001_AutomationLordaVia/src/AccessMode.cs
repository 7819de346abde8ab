/*
 * Access modes numbered from ModeRead = 0, so ModeWriteWithReset is 2.
 */
namespace Automation.LordaVia
{
    public enum AccessMode
    {
        ModeRead = 0,
        ModeWrite,
        ModeWriteWithReset,        
    }
}
