using System;

namespace Automation.LordaVia
{
    /// <summary>
    /// Attribute bits of a device property, as read by LordaViaProperty.GetAttribute. Callers test
    /// single bits, for example (attribute &amp; PropertyAttribute.Writable) != 0.
    /// </summary>
    [Flags]
    public enum PropertyAttribute
    {
        /// <summary>
        /// Set when the property can be written.
        /// </summary>
        Writable = 0x1,
    }
}
