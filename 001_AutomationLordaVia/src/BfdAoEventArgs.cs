/*
 * Event data holding an integer offset and count, both settable after construction; Empty is one
 * shared static instance created with both values zero.
 */
using System;

namespace Automation.LordaVia
{
    public class BfdAoEventArgs:EventArgs
    {
        int m_offset;
        int m_count;
        public BfdAoEventArgs(int offset, int count)
        {
            m_offset =offset;
            m_count = count;
        }
       public int Offset {get{return m_offset;}set{m_offset=value;}}
       public int Count {get{return m_count;}set{m_count=value;}}
       public static readonly BfdAoEventArgs Empty = new BfdAoEventArgs(0, 0);
    }
}
