/*
 * Per-port byte mask and byte pattern get and set pairs, with IsPatternMatchSpted as the per-port
 * query.
 */
namespace Automation.LordaVia
{
    internal interface IDiPmintPort
    {
        bool  IsPatternMatchSpted(int port);
        /////////////////////////////////////////////////////////////////////////////
        byte  getMask(int port) ;
        void  setMask(int port, byte value);
        byte  getPattern(int port);
        void  setPattern(int port, byte value);
    }
}
