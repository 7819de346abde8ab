/*
 * Defines the integer codes and key strings used by a device automation library: plain enums for
 * hardware options, module kinds and product codes, two flag enums whose members combine by
 * bitwise OR, a static class of key constants, an interval struct, and an interface for listing
 * allowed property values. None of these types contains executable code; they are values passed
 * between other parts of the program. Every enum is declared over int and gives each member an
 * explicit value, so casts to and from int keep the numbers stable.
 */
namespace Automation.LordaVia
{
    using System = global::System;

    /// <summary>
    /// FilterNone is 0, so default(FilterType) and any field left unset read as FilterNone.
    /// </summary>
    public enum FilterType : int
    {
        FilterNone = 0,
        LowPass = 1,
        HighPass = 2,
        BandPass = 3,
        BandStop = 4,
    }

    /// <summary>
    /// AutoAdaptive is 0 and is therefore the value of any FreqMeasureMethod field that is never
    /// assigned.
    /// </summary>
    public enum FreqMeasureMethod : int
    {
        AutoAdaptive = 0,
        CountingPulseBySysTime = 1,
        CountingPulseByDevTime = 2,
        PeriodInverse = 3,
    }

    /// <summary>
    /// No member is 0, so default(FwAction) is an unnamed value. FwAbort is the only negative code.
    /// </summary>
    public enum FwAction : int
    {
        FwNormal = 1,
        FwMandatory = 2,
        FwAbort = -1,
    }

    /// <summary>
    /// The values are const, so the compiler copies each string into every assembly that uses it.
    /// Changing one means rebuilding those callers. All four keys share the same dotted prefix and
    /// differ only in their last segments.
    /// </summary>
    public static class HWSpec
    {
        public const string WdtDoEnabled = "HwSpec.Wdt.DoEnabled";
        public const string WdtDoPattern = "HwSpec.Wdt.DoPattern";
        public const string WdtTime = "HwSpec.Wdt.Time";
        public const string WdtFlag = "HwSpec.Wdt.Flag";
    }

    public interface IListableProperty
    {
        /// <summary>
        /// Returns the candidate values as an untyped object array, so callers must cast each
        /// element. The global:: prefix and the System alias make Object and ComponentModel resolve
        /// to the framework namespace even if a nested namespace named System exists.
        /// </summary>
        global::System.Object[] GetSupportedValues(System.ComponentModel.ITypeDescriptorContext context);
    }

    /// <summary>
    /// The numeric order does not follow the listed names: IEPE2mA is 3, after IEPE10mA at 2.
    /// Comparing members by value therefore does not rank them by the current in their names.
    /// </summary>
    public enum IepeType : int
    {
        IEPENone = 0,
        IEPE4mA = 1,
        IEPE10mA = 2,
        IEPE2mA = 3,
    }

    /// <summary>
    /// Ipd1Momh is 0, so it is the default for an unassigned field.
    /// </summary>
    public enum ImpedanceType : int
    {
        Ipd1Momh = 0,
        Ipd50omh = 1,
    }

    /// <summary>
    /// Holds an interval as two double bounds plus a kind code. Nothing in the struct checks that
    /// Min is at most Max.
    /// </summary>
    public struct MathInterval
    {
        /// <summary>
        /// Declared as int rather than as an enum, so any integer is accepted and no named member
        /// is enforced.
        /// </summary>
        public int Type;

        public double Min;

        public double Max;
    }

    /// <summary>
    /// The low two bits (1, 2) describe the right side and the next two bits (4, 8) describe the
    /// left side. A side with neither bit set takes the zero-valued name.
    /// </summary>
    [System.Flags]
    public enum MathIntervalType : int
    {
        /// <summary>
        /// RightOpenSet, LeftOpenSet, Boundless and LOSROS all equal 0. Enum.ToString on 0 does not
        /// guarantee which of these names it returns.
        /// </summary>
        RightOpenSet = 0,
        RightClosedBoundary = 1,
        RightOpenBoundary = 2,
        LeftOpenSet = 0,
        LeftClosedBoundary = 4,
        LeftOpenBoundary = 8,
        Boundless = 0,
        //interval types
        LOSROS = 0,
        /// <summary>
        /// Each combined name equals the OR of one left value and one right value. For example,
        /// LOSRCB is 0 OR RightClosedBoundary 1 = 1.
        /// </summary>
        LOSRCB = 1,
        LOSROB = 2,
        LCBROS = 4,
        LCBRCB = 5,
        /// <summary>
        /// LCBROB is LeftClosedBoundary 4 OR RightOpenBoundary 2 = 6. Setting both bits of one
        /// side, such as 3 or 12, is allowed by the type but has no name.
        /// </summary>
        LCBROB = 6,
        LOBROS = 8,
        LOBRCB = 9,
        LOBROB = 10,
    }

	public enum MeasureType : int
    {
        VoltageType = 0,
        CurrentType = 1,
        FullBridge = 2,
        HalfBridge = 3,
        QuadBridge = 4,
	}

    /// <summary>
    /// No member is 0, so default(ModuleType) is an unnamed value. DaqAny is -1, and the other
    /// kinds run from 1 to 8.
    /// </summary>
    public enum ModuleType : int
    {
        DaqAny = -1,
        DaqGroup = 1,
        DaqDevice = 2,
        DaqAi = 3,
        DaqAo = 4,
        DaqDio = 5,
        DaqCounter = 6,
        DaqCali = 7,
        DaqFw = 8
    }

    public enum OutSignalType : int
    {
        OutSignalNone = 0,
        ChipDefined = 1,
        NegChipDefined = 2,
        PositivePulse = 3,
        NegativePulse = 4,
        ToggledFromLow = 5,
        ToggledFromHigh = 6,
    }

    /// <summary>
    /// These are explicit codes with gaps, not positions. An int cast to ProductId that matches no
    /// member still converts without error, and its ToString prints the bare number.
    /// </summary>
    public enum ProductId : int
    {
        BD_DEMO = 0,
        BD_PCL818 = 5,
        BD_PCL818H = 17,
        BD_PCL818L = 33,
        BD_PCL818HG = 34,
        BD_PCL818HD = 43,
        BD_PCM3718 = 55,
        BD_PCM3724 = 56,
        BD_PCM3730 = 90,
        BD_PCI1750 = 94,
        BD_PCI1751 = 95,
        BD_PCI1710 = 96,
        BD_PCI1712 = 97,
        BD_PCI1710HG = 103,
        BD_PCI1711 = 115,
        BD_PCI1711L = 117,
        BD_PCI1713 = 104,
        BD_PCI1753 = 105,
        BD_PCI1760 = 106,
        BD_PCI1720 = 107,
        BD_PCM3718H = 109,
        BD_PCM3718HG = 110,
        BD_PCI1716 = 116,
        BD_PCI1731 = 117,
        BD_PCI1754 = 123,
        BD_PCI1752 = 124,
        BD_PCI1756 = 125,
        BD_PCM3725 = 127,
        BD_PCI1762 = 128,
        BD_PCI1721 = 129,
        BD_PCI1761 = 130,
        BD_PCI1723 = 131,
        BD_PCI1730 = 135,
        BD_PCI1733 = 136,
        BD_PCI1734 = 137,
        BD_PCI1710L = 144,
        BD_PCI1710HGL = 145,
        BD_PCM3712 = 147,
        BD_PCM3723 = 148,
        BD_PCI1780 = 149,
        BD_MIC3756 = 150,
        BD_PCI1755 = 151,
        BD_PCI1714 = 152,
        BD_PCI1757 = 153,
        BD_MIC3716 = 154,
        BD_MIC3761 = 155,
        BD_MIC3753 = 156,
        BD_MIC3780 = 157,
        BD_PCI1724 = 158,
        BD_PCI1758UDI = 163,
        BD_PCI1758UDO = 164,
        BD_PCI1747 = 165,
        BD_PCM3780 = 166,
		BD_MIC3747 = 167,
		BD_PCI1758UDIO = 168,
		BD_PCI1712L = 169,
		BD_PCI1763UP = 172,
		BD_PCI1736UP = 173,
		BD_PCI1714UL = 174,
		BD_MIC3714 = 175,
		BD_PCM3718HO = 177,
		BD_PCI1741U = 179,
		BD_MIC3723 = 180,
		BD_PCI1718HDU = 181,
		BD_MIC3758DIO = 182,
		BD_PCI1727U = 183,
		BD_PCI1718HGU = 184,
		BD_PCI1715U = 185,		
		BD_PCI1716L = 186,
		BD_PCI1735U = 187,
		BD_USB4711 = 188,
        BD_PCI1737U = 189,
        BD_PCI1739U = 190,
        BD_PCI1742U = 192,
        BD_USB4718 = 198,
        BD_MIC3755 = 199,
		BD_USB4761 = 200,
        BD_PCI1784 = 204,
        BD_USB4716 = 205,
        BD_PCI1752U = 206,
        BD_PCI1752USO = 207,
        BD_USB4751 = 208,
        BD_USB4751L = 209,
        BD_USB4750 = 210,
        BD_MIC3713 = 211,
        BD_USB4711A = 216,
        BD_PCM3753P = 217,
        BD_PCM3784 = 218,
        BD_PCM3761I = 219,
        BD_MIC3751 = 220,
        BD_PCM3730I = 221,
        BD_PCM3813I = 224,
        BD_PCIE1744 = 225,
        BD_PCI1730U = 226,
        BD_PCI1760U = 227,
        BD_MIC3720 = 228,
        BD_PCM3810I = 233,
        BD_USB4702 = 234,
        BD_USB4704 = 235,
        BD_PCM3810I_HG = 236,
        BD_PCI1713U = 237,
        /// <summary>
        /// From here the codes jump to 2048 and then rise by exactly one per entry through 2169.
        /// </summary>
        BD_PCI1706U = 2048,
        BD_PCI1706MSU = 2049,
        BD_PCI1706UL = 2050,
        BD_PCIE1752 = 2051,
        BD_PCIE1754 = 2052,
        BD_PCIE1756 = 2053,
        BD_MIC1911 = 2054,
        BD_MIC3750 = 2055,
        BD_MIC3711 = 2056,
        BD_PCIE1730 = 2057,
        BD_PCI1710_ECU = 2058,
        BD_PCI1720_ECU = 2059,
        BD_PCIE1760 = 2060,
        BD_PCIE1751 = 2061,
        BD_ECUP1706 = 2062,
        BD_PCIE1753 = 2063,
        BD_PCIE1810 = 2064,
        BD_ECUP1702L = 2065,
        BD_PCIE1816 = 2066,
        BD_PCM27D24DI = 2067,
        BD_PCIE1816H = 2068,
        BD_PCIE1840 = 2069,
        BD_PCL725 = 2070,
        BD_PCI176E = 2071,
        BD_PCIE1802 = 2072,
        BD_AIISE730 = 2073,
        BD_PCIE1812 = 2074,
        BD_MIC1810 = 2075,
        BD_PCIE1802L = 2076,
        BD_PCIE1813 = 2077,
        BD_PCIE1840L = 2078,
        BD_PCIE1730H = 2079,
        BD_PCIE1756H = 2080,
        BD_PCIERXM01 = 2081,
        BD_MIC1816 = 2082,
        BD_USB5830 = 2083,
        BD_USB5850 = 2084,
        BD_USB5860 = 2085,
        BD_VPX1172 = 2086,
        BD_USB5855 = 2087,
        BD_USB5856 = 2088,
        BD_USB5862 = 2089,
        BD_PCIE1840T = 2090,
        BD_AudioCard = 2091,
        BD_AIIS1750 = 2092,
        BD_PCIE1840HL = 2093,
        BD_PCIE1765 = 2094,
        BD_PCIE1761H = 2095,
        BD_PCIE1762H = 2096,
        BD_PCIE1884 = 2097,
        BD_PCIE1758DIO = 2098,
        BD_PCIE1758DI = 2099,
        BD_PCIE1758DO = 2100,
        BD_USB5817 = 2101,
        BD_USB5801 = 2102,
        BD_PCM2731 = 2103,
        BD_MOS1110 = 2104,
        BD_PCIE1750UH = 2105,
        BD_PCIE1750U = 2106,
        BD_USB5820 = 2107,
        BD_THK1710R = 2108,
        BD_PCIE1803 = 2109,
        BD_PCIE1824 = 2110,
        BD_PCIE1805 = 2111,
        BD_MIOE1747 = 2112,
        BD_ECUP1710 = 2113,
        BD_PCIE1824L = 2114,
        BD_PCIE1763AH = 2115,
        BD_PCIE1763DH = 2116,
        BD_MIC1816B = 2117,
        BD_SUSIGPIO = 2118,
        BD_MIC1810B = 2119,
        BD_IDAQ731 = 2120,
        BD_IDAQ763D = 2121,
        BD_IDAQ817 = 2122,
        BD_IDAQ821 = 2123,
        BD_EAPIGPIO = 2124,
        BD_IDAQ841 = 2125,
        BD_IDAQ801 = 2126,
        BD_IDAQ815 = 2127,
        BD_PCIE1842 = 2128,
        BD_MIOE3842 = 2129,
        BD_USB4716B = 2130,
        BD_IDAQ1CHASSYNC = 2131,
        BD_USB4711B = 2132,
        BD_IDAQ751 = 2133,
        BD_FusionAuto = 2134,
        BD_AIIS1882 = 2135,
        BD_MIOE3842L = 2136,
        BD_PCI1716B = 2137,
        BD_USB4750C = 2138,
        BD_USB4761B = 2139,
        BD_PCI1716LB = 2140,
        BD_PCI1716H = 2141,
        BD_PCIE1816B = 2142,
        BD_PCIE1816HB = 2143,
        BD_ECUP1710T = 2144,
        BD_PCI1712B = 2145,
        BD_PCI1715B = 2146,
        BD_PCI1721B = 2147,
        BD_USB4751B = 2148,
        BD_USB4751LB = 2149,
        BD_PCIE1841 = 2150,
        BD_PCIE1841L = 2151,
        BD_PCIE1810B = 2152,
        BD_PCIE1812B = 2153,
        BD_PCIE1760B = 2154,
        BD_PCIE1751B = 2155,
        BD_PCIE1753B = 2156,
        BD_IDAQ871 = 2157,
        BD_IDAQ784 = 2158,
        BD_THK1710RB = 2159,
        BD_IDAQ873 = 2160,
        BD_IDAQ868 = 2161,
        BD_PCI1716B1 = 2162,
        BD_PCI1716LB1 = 2163,
        BD_PCI1780B = 2164,
        BD_PCI1784B = 2165,
        BD_PCM37D24DI = 2166,
        BD_PCIE1842L = 2167,
        BD_MIOE3844 = 2168,
        BD_USBDSW01 = 2169,
        /// <summary>
        /// A third block starts at 2305 and runs to 2336. Its last sixteen entries repeat the
        /// suffixes of the first sixteen at an offset of 16; for example, the entries at 2305 and
        /// 2321 share the 5051 suffix.
        /// </summary>
        BD_WISE5051 = 2305,
        BD_WISE5056 = 2306,
        BD_WISE5056SO = 2307,
        BD_WISE5015 = 2308,
        BD_WISE5017 = 2309,
        BD_WISE5018 = 2310,
        BD_WISE5024 = 2311,
        BD_WISE5080 = 2312,
        BD_WISE5074 = 2313,
        BD_WISE5001 = 2314,
        BD_WISE5052 = 2315,
        BD_WISE5057 = 2316,
        BD_WISE5057SO = 2317,
        BD_WISE5017C = 2318,
        BD_WISE5017V = 2319,
        BD_WISE5079 = 2320,
        BD_AMAX5051 = 2321,
        BD_AMAX5056 = 2322,
        BD_AMAX5056SO = 2323,
        BD_AMAX5015 = 2324,
        BD_AMAX5017 = 2325,
        BD_AMAX5018 = 2326,
        BD_AMAX5024 = 2327,
        BD_AMAX5080 = 2328,
        BD_AMAX5074 = 2329,
        BD_AMAX5001 = 2330,
        BD_AMAX5052 = 2331,
        BD_AMAX5057 = 2332,
        BD_AMAX5057SO = 2333,
        BD_AMAX5017C = 2334,
        BD_AMAX5017V = 2335,
        BD_AMAX5079 = 2336,
    }

    /// <summary>
    /// EqualTimeSwitch is 0, so it is the default sampling method.
    /// </summary>
    public enum SamplingMethod : int
    {
        EqualTimeSwitch = 0,
        Simultaneous = 1,
    }

    /// <summary>
    /// Each member is a distinct single bit, so a set of scenarios can be stored in one int mask.
    /// For example, SceInstantAi | SceBufferedAi = 3, and HasFlag(SceBufferedAi) on that mask is
    /// true.
    /// </summary>
    [System.Flags]
    public enum Scenario : int
    {
        SceInstantAi = 1,
        SceBufferedAi = 2,
        SceWaveformAi = 4,
        SceInstantAo = 8,
        SceBufferedAo = 16,
        SceInstantDi = 32,
        SceInstantDo = 64,
        SceEventCounter = 128,
        SceFreqMeter = 256,
        SceOneShot = 512,
        SceTimerPulse = 1024,
        ScePwMeter = 2048,
        ScePwModulator = 4096,
        SceUdCounter = 8192,
        SceBufferedEventCounter = 16384,
        SceBufferedPwMeter = 32768,
        SceBufferedPwModulator = 65536,
        SceBufferedUdCounter = 131072,
        SceBufferedDi = 524288,
        SceBufferedDo = 1048576,
        SceCalibration = 2097152,
        SceFirmware = 4194304,
        /// <summary>
        /// The highest bit is 2^23, well inside the positive range of int, so a mask of every
        /// member stays non-negative.
        /// </summary>
        SceAbsCounter = 8388608,
    }

    /// <summary>
    /// StrainGage is 0 and is the default value.
    /// </summary>
    public enum SensorType : int
    {
        StrainGage = 0,
        ForceCell = 1,
    }

    /// <summary>
    /// SigInput is 0, so an unassigned direction reads as input.
    /// </summary>
    public enum SignalDirection : int
    {
        SigInput = 0,
        SigOutput = 1,
    }
}
