using System;

namespace Automation.LordaVia
{
    /// <summary>
    /// Identifies a device or module event. Marshalled as a plain integer (event argument structs, addEventHandler,
    /// AdxEventGetHandle). Per-channel and per-port events take a block of consecutive values: the event of
    /// channel/port n is the block's first member + n, so no other member lies inside a block.
    /// </summary>
    public enum EventId
    {
        /// <summary>The device was removed. Device events run from EvtDeviceRemoved to EvtPropertyChanged.</summary>
        EvtDeviceRemoved = 0,
        /// <summary>The removed device was reconnected.</summary>
        EvtDeviceReconnected = 1,
        /// <summary>A device property was changed.</summary>
        EvtPropertyChanged = 2,

        /// <summary>Buffered AI: new data is ready.</summary>
        EvtBufferedAiDataReady = 3,
        /// <summary>Buffered AI: data were overrun.</summary>
        EvtBufferedAiOverrun = 4,
        /// <summary>Buffered AI: the cache overflowed.</summary>
        EvtBufferedAiCacheOverflow = 5,
        /// <summary>Buffered AI: the acquisition stopped.</summary>
        EvtBufferedAiStopped = 6,
        /// <summary>Buffered AI: a burn-out was detected.</summary>
        EvtBufferedAiBurnOut = 7,
        /// <summary>Buffered AI: time stamps were overrun.</summary>
        EvtBufferedAiTimeStampOverrun = 8,
        /// <summary>Buffered AI: the time stamp cache overflowed.</summary>
        EvtBufferedAiTimeStampCacheOverflow = 9,
        /// <summary>Buffered AI: marks were overrun.</summary>
        EvtBufferedAiMarkOverrun = 10,

        /// <summary>Buffered AO: data were transmitted.</summary>
        EvtBufferedAoDataTransmitted = 11,
        /// <summary>Buffered AO: the output ran out of data.</summary>
        EvtBufferedAoUnderrun = 12,
        /// <summary>Buffered AO: the cache was emptied.</summary>
        EvtBufferedAoCacheEmptied = 13,
        /// <summary>Buffered AO: transmission stopped.</summary>
        EvtBufferedAoTransStopped = 14,
        /// <summary>Buffered AO: the output stopped.</summary>
        EvtBufferedAoStopped = 15,

        /// <summary>Buffered DI: new data is ready.</summary>
        EvtBufferedDiDataReady = 16,
        /// <summary>Buffered DI: data were overrun.</summary>
        EvtBufferedDiOverrun = 17,
        /// <summary>Buffered DI: the cache overflowed.</summary>
        EvtBufferedDiCacheOverflow = 18,
        /// <summary>Buffered DI: the acquisition stopped.</summary>
        EvtBufferedDiStopped = 19,

        /// <summary>Buffered DO: data were transmitted.</summary>
        EvtBufferedDoDataTransmitted = 20,
        /// <summary>Buffered DO: the output ran out of data.</summary>
        EvtBufferedDoUnderrun = 21,
        /// <summary>Buffered DO: the cache was emptied.</summary>
        EvtBufferedDoCacheEmptied = 22,
        /// <summary>Buffered DO: transmission stopped.</summary>
        EvtBufferedDoTransStopped = 23,
        /// <summary>Buffered DO: the output stopped.</summary>
        EvtBufferedDoStopped = 24,

        /// <summary>Counter channel 0 stopped; channel n is + n (8 counters, 32..39).</summary>
        EvtCntrStopped = 32,
        /// <summary>Buffered counter input: data ready on channel 0; channel n is + n (40..47).</summary>
        EvtCiDataReady = 40,
        /// <summary>Buffered counter input: overrun on channel 0; channel n is + n (48..55).</summary>
        EvtCiOverrun = 48,
        /// <summary>Buffered counter input: cache overflow on channel 0; channel n is + n (56..63).</summary>
        EvtCiCacheOverflow = 56,
        /// <summary>Buffered counter output: data transmitted on channel 0; channel n is + n (64..71).</summary>
        EvtCoDataTransmitted = 64,
        /// <summary>Buffered counter output: underrun on channel 0; channel n is + n (72..79).</summary>
        EvtCoUnderrun = 72,
        /// <summary>Buffered counter output: cache emptied on channel 0; channel n is + n (80..87).</summary>
        EvtCoCacheEmptied = 80,
        /// <summary>Buffered counter output: transmission stopped on channel 0; channel n is + n (88..95).</summary>
        EvtCoTransStopped = 88,
        /// <summary>One-shot fired on counter 0; counter n is + n (96..103).</summary>
        EvtCtrOneShot = 96,
        /// <summary>Pulse width meter overflow on counter 0; counter n is + n (104..111).</summary>
        EvtCtrPwmInOverflow = 104,
        /// <summary>Up-down counter event of counter 0; counter n is + n (112..119).</summary>
        EvtUdCounter = 112,

        /// <summary>Timer pulse overflow of counter 0 (low-level layer); counter n is + n (128..135).</summary>
        EVT_TMR_CNT0_OVERFLOW = 128,

        /// <summary>DI interrupt of channel 0; channel n (source number) is + n, 32 ports x 8 bits (256..511).</summary>
        EvtDiInterrupt = 256,
        /// <summary>DI change of state on port 0; port n is + n, 32 ports (512..543).</summary>
        EvtDiStatusChange = 512,
        /// <summary>DI pattern match on port 0; port n is + n, 32 ports (544..575).</summary>
        EvtDiPatternMatch = 544,
        /// <summary>DI interrupt of channel 0 (low-level layer); channel n is + n (576..831).</summary>
        DiintOfChannel0 = 576,
    }
}
