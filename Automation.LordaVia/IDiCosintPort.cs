/*
 * Per-port byte mask get and set plus the IsCosintSpted query, all keyed by port index.
 */
namespace Automation.LordaVia
{
    internal interface IDiCosintPort
    {
        bool  IsCosintSpted(int port);
        /////////////////////////////////////////////////////////////////////////////
        byte  getMask(int port);
        void  setMask(int port, byte value);     
    }
}
