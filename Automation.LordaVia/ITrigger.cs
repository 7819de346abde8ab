/*
 * Every member is keyed by an int tag, so each tag carries its own source, edge, double level,
 * action and integer delay count. Unlike the other interfaces here, the getSpted arrays for
 * sources and actions also take the tag, so their lists can differ per tag.
 */
namespace Automation.LordaVia
{
    internal interface ITrigger
    {
        SignalDrop[]   getSptedSources(int tag);
        SignalDrop     getSource(int tag);
        void           setSource(int tag, SignalDrop value);
        
        ActiveSignal   getEdge(int tag);
        void           setEdge(int tag, ActiveSignal value);

        double         getLevel(int tag);
        void           setLevel(int tag, double value);
        
        TriggerAction[] getSptedActions(int tag);
        TriggerAction  getAction(int tag);
        void           setAction(int tag, TriggerAction value);

        int            getDelayCount(int tag);
        void           setDelayCount(int tag, int value);

    }
}
