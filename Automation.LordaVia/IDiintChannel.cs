/*
 * Per-channel members: the IsDiIntSpted query, an enabled flag, a trigger edge taken from
 * ActiveSignal, and a gate query with a gated flag. getSptedTrigEdge alone takes no channel, so it
 * returns one edge list for all channels.
 */
namespace Automation.LordaVia
{
    internal interface IDiintChannel
    {
        bool  IsDiIntSpted(int ch);
        ///////////////////////////////////////////////////////////////////////////
        bool  getIntEnabled(int ch);
        void  setIntEnabled(int ch, bool value);

        ActiveSignal[] getSptedTrigEdge();
        ActiveSignal   getIntTrigEdge(int ch);
        void           setIntTrigEdge(int ch, ActiveSignal value);

        bool  IsIntGateSpted(int ch);
        bool  getGated(int ch);
        void  setGated(int ch, bool value);
    }
}
