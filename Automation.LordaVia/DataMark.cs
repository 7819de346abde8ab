using System.Runtime.InteropServices;

namespace Automation.LordaVia
{
    /// <summary>
    /// A marker to recognize the samples from different sources.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DataMark
    {
        /// <summary>
        /// Specifies the sample index this mark effect.
        /// </summary>
        public long DataIndex;
        /// <summary>
        /// Specifies the source id for the samples of which the marker
        /// has been associated. 
        /// </summary>
        /// <remarks>
        /// Generally, this id is the (logical) channel number combined with
        /// signal type, so that marker could be used to tell which channel
        /// and signal type the samples comes from.
        /// </remarks>
        public int SrcId;
        /// <summary>
        /// Keep this field and its position: the struct is passed to the driver in sequential
        /// layout, so its fields must match the driver's marker field for field.
        /// </summary>
        public int _reserved_;     //user should make _reserved_=0;
    }
}
