/*
 * Same field layout as TBfdAiEventArgs: id, offset, count and mark count, in sequential order.
 */
using System.Runtime.InteropServices;

namespace Automation.LordaVia
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    struct TBfdDiEventArgs
    {
        public EventId Id;
        public int Offset;
        public int Count;
        public int MarkCount;
    }
}
