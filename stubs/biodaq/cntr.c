/*
 * cntr.c - STAND-IN for the native driver (see biodaq.h): the instant counter controls.
 * TCntrCtrlBase_*, TCntrFeatures_*, TCounterIndexer_* serve every counter control (buffered ones too);
 * TEventCounterCtrl, TFreqMeterCtrl, TOneShotCtrl, TTimerPulseCtrl, TPwMeterCtrl, TPwModulatorCtrl,
 * TUdCounterCtrl, TAbsCounterCtrl and their channels (TEc/TFm/TOs/TTmr/TPi/TPo/TUd/TAbsChannel).
 * The model's counters: 4 channels, each supporting every instant capability; no gate input.
 * Wiring: rising edges on DO port 0 bit k count on counter k (Dev.edges[k]); a timer pulse channel
 * puts out Dev.outFreq[k], a PWM channel Dev.outHi/outLo[k]; the meters read those on channel k.
 * The one-shot's delay is counted on the stand-in's internal 1 kHz clock (DelayCount n = n ms).
 * A running timer pulse raises EVT_TMR_CNT0_OVERFLOW once a period, its args { id + k, channel k }.
 * An up-down counter's snap sources are the DI channel interrupts (DiintOfChannel0 + b): a rising
 * edge on DO port 0 bit b, which drives DI port 0 bit b, snaps the control's channel values.
 */
#include "biodaq.h"
#include <math.h>

/* Scenario bits of the counter controls */
enum { SceEventCounter = 128, SceFreqMeter = 256, SceOneShot = 512, SceTimerPulse = 1024,
       ScePwMeter = 2048, ScePwModulator = 4096, SceUdCounter = 8192, SceAbsCounter = 8388608 };
/* CountingType */
enum { DownCount = 1, UpCount = 2 };
/* CodingType */
enum { BinaryCode = 0, GrayCode = 1 };

typedef struct MathIntv { int32_t type; double min, max; } MathIntv;
typedef struct PulseWidth { double hi, lo; } PulseWidth;
typedef struct CntrEventArgs { int32_t id; int32_t channel; } CntrEventArgs;
typedef struct UdCntrEventArgs { int32_t id; int32_t length; int32_t data[8]; } UdCntrEventArgs;

#define CMP_MAX 256
typedef struct Cntr {
    Obj feat;                       /* the features object */
    int enabled;
    int64_t base[CNTR_CH];          /* edges at enable / value reset */
    int32_t held[CNTR_CH];          /* value when disabled */
    double osDue[CNTR_CH];          /* one-shot, timer pulse: time the next event is due, 0 when none */
    int ovf[CNTR_CH];               /* pulse-width meter: overflow raised */
    int snap[8]; int nsnap;         /* up-down: snap sources */
    int64_t snapSeen[CNTR_CH];
    int cmp[CNTR_CH][CMP_MAX]; int ncmp[CNTR_CH], cmpNext[CNTR_CH];
    TArray chans;                   /* view of the channel objects */
} Cntr;

static void cntr_stop(Ctrl *c);
static void cntr_free(Ctrl *c) { free(c->ext); c->ext = NULL; }

static Cntr *cntr_ext(Ctrl *c)
{
    lock();
    if (!c->ext) {
        Cntr *x = calloc(1, sizeof *x);
        x->feat.kind = K_FEATURES;
        x->feat.ctrl = c;
        c->ext = x;
        c->stop = cntr_stop;
        c->freeExt = cntr_free;
    }
    unlock();
    return c->ext;
}

static Obj *chans(Ctrl *c) { return ctrl_sub(c, "cntr", CNTR_CH); }

static int ch_start(Ctrl *c) { return (int)pget(&c->o, "ChannelStart", 0); }
static int ch_count(Ctrl *c) { return (int)pget(&c->o, "ChannelCount", 1); }

static int32_t ud_value(Ctrl *c, Cntr *x, int k)
{
    Dev *d = ctrl_dev(c);
    if (!d) return 0;
    Obj *ch = &chans(c)[k];
    int64_t n = x->enabled ? d->edges[k] - x->base[k] : 0;
    if (!x->enabled) return x->held[k];
    int32_t init = (int32_t)pget(ch, "InitialValue", 0);
    return (int)pget(ch, "CountingType", UpCount) == DownCount ? init - (int32_t)n : init + (int32_t)n;
}

static int32_t ec_value(Ctrl *c, Cntr *x, int k)
{
    if (c->scenario == SceUdCounter) return ud_value(c, x, k);
    Dev *d = ctrl_dev(c);
    return x->enabled && d ? (int32_t)(d->edges[k] - x->base[k]) : x->held[k];
}

/* what channel k puts out, as a meter measures it */
static PulseWidth measured(Dev *d, int k)
{
    PulseWidth pw = { 0, 0 };
    lock();
    if (d->outHi[k] + d->outLo[k] > 0) { pw.hi = d->outHi[k]; pw.lo = d->outLo[k]; }
    else if (d->outFreq[k] > 0) pw.hi = pw.lo = 0.5 / d->outFreq[k];
    unlock();
    return pw;
}

/* ---- the worker of one-shot, pulse-width meter and up-down counter controls ---- */
static void *cntr_worker(void *arg)
{
    Ctrl *c = arg;
    Cntr *x = c->ext;
    Dev *d = ctrl_dev(c);
    while (c->run && d) {
        int s = ch_start(c), n = ch_count(c);
        for (int i = 0; i < n; i++) {
            int k = (s + i) % CNTR_CH;
            if (c->scenario == SceOneShot && x->osDue[k] > 0 && now_sec() >= x->osDue[k]) {
                x->osDue[k] = 0;
                CntrEventArgs a = { EvtCtrOneShot, k };
                ctrl_fire(c, EvtCtrOneShot, &a);
            }
            while (c->scenario == SceTimerPulse && c->run && d->outFreq[k] > 0 && now_sec() >= x->osDue[k]) {
                x->osDue[k] += 1 / d->outFreq[k];
                CntrEventArgs a = { EVT_TMR_CNT0_OVERFLOW + k, k };
                ctrl_fire(c, EVT_TMR_CNT0_OVERFLOW, &a);
            }
            if (c->scenario == ScePwMeter && !x->ovf[k]) {
                PulseWidth pw = measured(d, k);
                double t = pget(&chans(c)[k], "Timeup", 0);
                if (t > 0 && (pw.hi > t || pw.lo > t)) {
                    x->ovf[k] = 1;
                    CntrEventArgs a = { EvtCtrPwmInOverflow, k };
                    ctrl_fire(c, EvtCtrPwmInOverflow, &a);
                }
            }
            if (c->scenario == SceUdCounter && x->cmpNext[k] < x->ncmp[k]) {
                int32_t v = ud_value(c, x, k), want = x->cmp[k][x->cmpNext[k]];
                int down = (int)pget(&chans(c)[k], "CountingType", UpCount) == DownCount;
                if (down ? v <= want : v >= want) {
                    x->cmpNext[k]++;
                    UdCntrEventArgs a = { EvtUdCounter + k, 2, { x->cmpNext[k], want } };
                    ctrl_fire(c, EvtUdCounter, &a);
                }
            }
        }
        if (c->scenario == SceUdCounter)
            for (int j = 0; j < x->nsnap; j++) {
                int b = x->snap[j] - DiintOfChannel0;
                if (d->edges[b] == x->snapSeen[b]) continue;
                x->snapSeen[b] = d->edges[b];
                UdCntrEventArgs a = { x->snap[j], n > 8 ? 8 : n, { 0 } };
                for (int i = 0; i < a.length; i++) a.data[i] = ud_value(c, x, (s + i) % CNTR_CH);
                ctrl_fire(c, EvtUdCounter, &a);
            }
        sleep_ms(1);
    }
    return NULL;
}

static ErrorCode set_enabled(Ctrl *c, int on)
{
    Dev *d = ctrl_dev(c);
    if (!d) return ErrorFuncNotInited;
    Cntr *x = cntr_ext(c);
    int s = ch_start(c), n = ch_count(c);
    if (s < 0 && on) return ErrorFuncNotInited;
    if (!on) ctrl_join(c);
    lock();
    for (int i = 0; i < n && s >= 0; i++) {
        int k = (s + i) % CNTR_CH;
        Obj *ch = &chans(c)[k];
        if (!on && x->enabled) x->held[k] = ec_value(c, x, k);
        if (on && !x->enabled) x->base[k] = d->edges[k];
        switch (c->scenario) {
        case SceTimerPulse:
            d->outFreq[k] = on ? pget(ch, "Frequency", 1) : 0;
            x->osDue[k] = on ? now_sec() + 1 / d->outFreq[k] : 0;
            break;
        case ScePwModulator:
            d->outHi[k] = on ? pget(ch, "HiPeriod", 0) : 0;
            d->outLo[k] = on ? pget(ch, "LoPeriod", 0) : 0;
            break;
        case SceOneShot: x->osDue[k] = on ? now_sec() + pget(ch, "DelayCount", 0) / 1000.0 : 0; break;
        case ScePwMeter: x->ovf[k] = 0; break;
        case SceUdCounter: x->snapSeen[k] = d->edges[k]; break;
        }
    }
    x->enabled = on;
    unlock();
    pset(&c->o, "Enabled", on);
    if (on && (c->scenario == SceOneShot || c->scenario == ScePwMeter || c->scenario == SceUdCounter
               || c->scenario == SceTimerPulse))
        ctrl_start(c, cntr_worker);
    return Success;
}

void bfd_map_from_start(Ctrl *c);   /* bfdcntr.c: a buffered counter's map follows start and count */

static void cntr_stop(Ctrl *c) { if (c->ext && ((Cntr *)c->ext)->enabled) set_enabled(c, 0); }

/* ---- TCntrCtrlBase ---- */
API Obj *TCntrCtrlBase_getFeatures(Ctrl *c) { return c ? &cntr_ext(c)->feat : NULL; }
API int TCntrCtrlBase_getChannelStart(Ctrl *c) { return ch_start(c); }
API int TCntrCtrlBase_getChannelCount(Ctrl *c) { return ch_count(c); }
API uint8_t TCntrCtrlBase_getEnabled(Ctrl *c) { return c->ext && ((Cntr *)c->ext)->enabled; }
API uint8_t TCntrCtrlBase_getRunning(Ctrl *c) { return TCntrCtrlBase_getEnabled(c); }
API ErrorCode TCntrCtrlBase_setEnabled(Ctrl *c, uint8_t on) { return set_enabled(c, on != 0); }

API ErrorCode TCntrCtrlBase_setChannelStart(Ctrl *c, int v)
{
    if (!ctrl_dev(c)) return ErrorDeviceNotOpened;
    if (v >= CNTR_CH) return ErrorParamOutOfRange;
    if (cntr_ext(c)->enabled) return ErrorFuncBusy;
    pset(&c->o, "ChannelStart", v);
    bfd_map_from_start(c);
    return Success;
}

API ErrorCode TCntrCtrlBase_setChannelCount(Ctrl *c, int v)
{
    if (!ctrl_dev(c)) return ErrorDeviceNotOpened;
    if (v <= 0 || v > CNTR_CH) return ErrorParamOutOfRange;
    if (cntr_ext(c)->enabled) return ErrorFuncBusy;
    pset(&c->o, "ChannelCount", v);
    bfd_map_from_start(c);
    return Success;
}

API double TCntrCtrlBase_getNoiseFilterBlockTime(Ctrl *c) { return pget(&c->o, "NoiseFilterBlockTime", 0); }
API ErrorCode TCntrCtrlBase_setNoiseFilterBlockTime(Ctrl *c, double v)
{
    if (v < 0 || v > 1000) return ErrorPropValueOutOfRange;
    pset(&c->o, "NoiseFilterBlockTime", v);
    return Success;
}
/* the noise filter of the start channel (TNosFltChannel, dio.c) */
API Obj *TCntrCtrlBase_getNoiseFilter(Ctrl *c)
{
    int s = ch_start(c);
    return &ctrl_sub(c, "nosflt", CNTR_CH)[s > 0 ? s : 0];
}
API double TCntrCtrlBase_getMeasurementTimeout(Ctrl *c) { return pget(&c->o, "MeasurementTimeout", 1); }
API ErrorCode TCntrCtrlBase_setMeasurementTimeout(Ctrl *c, double v)
{
    if (v < 0 || v > 60) return ErrorPropValueOutOfRange;
    pset(&c->o, "MeasurementTimeout", v);
    return Success;
}

/* ---- TCntrFeatures: answered from the model ---- */
static const int CAPS[] = { 2, 3, 4, 5, 6, 7, 8, 10, 11, 12, 14 };   /* the instant and buffered CounterCapability values */
static const int OUTSIGS[] = { 0, 1, 2, 3, 4, 5, 6 };   /* OutSignalType */
static const int NOGATE[CNTR_CH] = { 0 };
static const int ONES[CNTR_CH] = { 1, 1, 1, 1 };

static const int INTCLK[] = { 1 };   /* SignalDrop: the internal clock (one-shot delay, buffered sample clock) */

typedef struct Indexer { int len; const int *v; int n; } Indexer;
static Indexer g_capIndexer = { CNTR_CH, CAPS, sizeof CAPS / sizeof *CAPS };
static Indexer g_clkIndexer = { CNTR_CH, INTCLK, 1 };
static Indexer g_noIndexer = { 0, ONES, 0 };

API void TCounterIndexer_Dispose(Indexer *i) { (void)i; }   /* the indexers are the model's own */
API int TCounterIndexer_getLength(Indexer *i) { return i ? i->len : 0; }
API TArray *TCounterIndexer_getItem(Indexer *i, int ch)
{
    if (!i || ch < 0 || ch >= i->len) return arr_new(0, sizeof(int));
    return arr_ints(i->n, i->v);
}

#define LIST(name, arr, n) API TArray *TCntrFeatures_get##name(Obj *f) { (void)f; return arr_ints(n, arr); }
#define NONE(name) LIST(name, ONES, 0)
#define INDEXER(name, ix) API Indexer *TCntrFeatures_get##name(Obj *f) { (void)f; return &ix; }
#define RANGE(name, lo, hi) API void TCntrFeatures_get##name(Obj *f, MathIntv *x) { (void)f; x->type = 0; x->min = lo; x->max = hi; }

API int TCntrFeatures_getChannelCountMax(Obj *f) { (void)f; return CNTR_CH; }
API int TCntrFeatures_getResolution(Obj *f) { (void)f; return 32; }
API int TCntrFeatures_getDataSize(Obj *f) { (void)f; return sizeof(int32_t); }
API Indexer *TCntrFeatures_getCapabilities(Obj *f) { (void)f; return &g_capIndexer; }
API uint8_t TCntrFeatures_getNoiseFilterSupported(Obj *f) { (void)f; return 1; }
LIST(NoiseFilterOfChannels, ONES, CNTR_CH)
RANGE(NoiseFilterBlockTimeRange, 0, 1000)
RANGE(MeasurementTimeoutRange, 0, 60)
LIST(EcGateControlOfChannels, NOGATE, CNTR_CH)
/* the model has no signal polarities, gates, external clocks, cascading or pulse-output triggers;
 * the one-shot and the buffered counters run on the internal clock */
INDEXER(EcClockSources, g_noIndexer) NONE(EcClockPolarities) NONE(EcGatePolarities)
INDEXER(OsClockSources, g_clkIndexer) NONE(OsClockPolarities) INDEXER(OsGateSources, g_noIndexer) NONE(OsGatePolarities)
NONE(TmrGatePolarities) NONE(PiCascadeGroup) NONE(PoGatePolarities) NONE(CcpGatePolarities)
API int TCntrFeatures_getPoTriggerCount(Obj *f) { (void)f; return 0; }
INDEXER(PoTriggerSources, g_noIndexer) NONE(PoTriggerActions) RANGE(PoTriggerDelayRange, 0, 0)
API uint8_t TCntrFeatures_getCcpDataCtrlCodeSupported(Obj *f) { (void)f; return 0; }
INDEXER(EcSampleClockSources, g_clkIndexer) INDEXER(PiSampleClockSources, g_clkIndexer)
INDEXER(PoSampleClockSources, g_clkIndexer) INDEXER(UdSampleClockSources, g_clkIndexer)
static const int FMMETHODS[] = { 0, 1, 2, 3 };   /* FreqMeasureMethod */
LIST(FmMethods, FMMETHODS, 4)
LIST(OsOutSignals, OUTSIGS, 7)
RANGE(OsDelayCountRange, 1, 65535)
LIST(TmrGateControlOfChannels, NOGATE, CNTR_CH)
LIST(TmrOutSignals, OUTSIGS, 7)
RANGE(TmrFrequencyRange, 0.01, 1e6)
LIST(PoGateControlOfChannels, NOGATE, CNTR_CH)
LIST(PoOutSignals, OUTSIGS, 7)
RANGE(PoHiPeriodRange, 1e-6, 100)
RANGE(PoLoPeriodRange, 1e-6, 100)
RANGE(PoOutCountRange, 0, 65535)
static const int UDTYPES[] = { DownCount, UpCount };
LIST(UdCountingTypes, UDTYPES, 2)
static const int UDINIT[] = { -1 };              /* any initial value */
LIST(UdInitialValues, UDINIT, 1)
static const int UDSNAP[] = { DiintOfChannel0, DiintOfChannel0 + 1, DiintOfChannel0 + 2, DiintOfChannel0 + 3 };
LIST(UdSnapEventSources, UDSNAP, 4)
RANGE(UdValueResetTimes, -1, 65535)
LIST(CcpGateControlOfChannels, NOGATE, CNTR_CH)
LIST(CcpOutSignals, OUTSIGS, 7)
RANGE(CcpHiPeriodRange, 1e-6, 100)
RANGE(CcpLoPeriodRange, 1e-6, 100)
RANGE(CcpOutCountRange, 0, 65535)
static const int ABSCODING[] = { BinaryCode, GrayCode };
LIST(AbsCodingTypes, ABSCODING, 2)
static const int ABSBAUD[] = { 2000000, 1500000, 1000000, 500000 };
LIST(AbsBaudrates, ABSBAUD, 4)
static const int ABSERR[] = { 0, 1, 2, 3, 4 };   /* ErrorRetType */
LIST(AbsErrorRetTypes, ABSERR, 5)
LIST(AbsOutSignals, OUTSIGS, 7)
static const int ABSLATCH[] = { 1, 2 };           /* ActiveSignal: rising, falling edge */
LIST(AbsLatchSignalEdges, ABSLATCH, 2)

/* ---- the channels: settings stored and read back ---- */
static TArray *get_channels(Ctrl *c)
{
    Cntr *x = cntr_ext(c);
    x->chans = (TArray){ CNTR_CH, sizeof(Obj), (char *)chans(c), 0 };
    return &x->chans;
}

static int busy(Obj *ch) { return ch->ctrl && ch->ctrl->ext && ((Cntr *)ch->ctrl->ext)->enabled; }

#define GETI(T, P, def) API int32_t T##_get##P(Obj *o) { return (int32_t)pget(o, #P, def); }
#define SETI(T, P) API ErrorCode T##_set##P(Obj *o, int32_t v) { pset(o, #P, v); return Success; }
#define GETB(T, P) API uint8_t T##_get##P(Obj *o) { return pget(o, #P, 0) != 0; }
#define SETB(T, P) API ErrorCode T##_set##P(Obj *o, uint8_t v) { pset(o, #P, v != 0); return Success; }
#define GETD(T, P, def) API double T##_get##P(Obj *o) { return pget(o, #P, def); }
#define INT(T, P, def) GETI(T, P, def) SETI(T, P)
#define BOOL(T, P) GETB(T, P) SETB(T, P)
/* a gate the model lacks */
#define NOGATED(T) GETB(T, Gated) API ErrorCode T##_setGated(Obj *o, uint8_t v) { (void)o; return v ? ErrorPropValueNotSpted : Success; }
#define CHAN(T) API int32_t T##_getChannel(Obj *o) { return o->index; } BOOL(T, NoiseFiltered)
#define PW(T) \
    API void T##_getPulseWidth(Obj *o, PulseWidth *x) { x->hi = pget(o, "HiPeriod", 0); x->lo = pget(o, "LoPeriod", 0); } \
    API ErrorCode T##_setPulseWidth(Obj *o, PulseWidth *x) \
    { \
        if (x->hi < 1e-6 || x->hi > 100 || x->lo < 1e-6 || x->lo > 100) return ErrorPropValueOutOfRange; \
        pset(o, "HiPeriod", x->hi); pset(o, "LoPeriod", x->lo); return Success; \
    }

CHAN(TEcChannel) INT(TEcChannel, ClockSource, 0) INT(TEcChannel, ClockPolarity, 0) INT(TEcChannel, GatePolarity, 0)
NOGATED(TEcChannel)

CHAN(TFmChannel) INT(TFmChannel, FmMethod, 0) GETD(TFmChannel, CollectionPeriod, 0) GETD(TFmChannel, Timeup, 0)
API ErrorCode TFmChannel_setCollectionPeriod(Obj *o, double v) { if (v < 0) return ErrorPropValueOutOfRange; pset(o, "CollectionPeriod", v); return Success; }
API ErrorCode TFmChannel_setTimeup(Obj *o, double v) { if (v < 0) return ErrorPropValueOutOfRange; pset(o, "Timeup", v); return Success; }

CHAN(TOsChannel) GETI(TOsChannel, DelayCount, 1) INT(TOsChannel, ClockSource, 0) INT(TOsChannel, ClockPolarity, 0)
INT(TOsChannel, GateSource, 0) INT(TOsChannel, GatePolarity, 0) INT(TOsChannel, OutSignal, 0)
API ErrorCode TOsChannel_setDelayCount(Obj *o, int32_t v)
{
    if (v < 1 || v > 65535) return ErrorPropValueOutOfRange;
    pset(o, "DelayCount", v);
    return Success;
}

CHAN(TTmrChannel) GETD(TTmrChannel, Frequency, 1) INT(TTmrChannel, GatePolarity, 0) INT(TTmrChannel, OutSignal, 0)
NOGATED(TTmrChannel)
API ErrorCode TTmrChannel_setFrequency(Obj *o, double v)
{
    if (v < 0.01 || v > 1e6) return ErrorPropValueOutOfRange;
    pset(o, "Frequency", v);
    if (busy(o)) { lock(); ctrl_dev(o->ctrl)->outFreq[o->index] = v; unlock(); }
    return Success;
}

CHAN(TPiChannel) GETD(TPiChannel, Timeup, 0)
API ErrorCode TPiChannel_setTimeup(Obj *o, double v) { if (v < 0) return ErrorPropValueOutOfRange; pset(o, "Timeup", v); return Success; }

CHAN(TPoChannel) PW(TPoChannel) INT(TPoChannel, GatePolarity, 0) INT(TPoChannel, OutSignal, 0) INT(TPoChannel, OutCount, 0)
INT(TPoChannel, TriggerSource, 0) INT(TPoChannel, TriggerEdge, 0) INT(TPoChannel, TriggerAction, 0)
GETD(TPoChannel, TriggerDelayCount, 0)
API ErrorCode TPoChannel_setTriggerDelayCount(Obj *o, double v) { pset(o, "TriggerDelayCount", v); return Success; }
NOGATED(TPoChannel)

CHAN(TUdChannel) INT(TUdChannel, CountingType, UpCount) INT(TUdChannel, InitialValue, 0) INT(TUdChannel, ResetTimesByIndex, 0)
PW(TUdChannel) INT(TUdChannel, GatePolarity, 0) INT(TUdChannel, OutSignal, 0) INT(TUdChannel, OutCount, 0)
NOGATED(TUdChannel)

CHAN(TAbsChannel) INT(TAbsChannel, CodingType, BinaryCode) INT(TAbsChannel, Baudrate, 2000000)
INT(TAbsChannel, ErrorRetType, 0) INT(TAbsChannel, ErrorRetValue, 0) INT(TAbsChannel, LatchSigEdge, 1)
INT(TAbsChannel, OutSignal, 0) INT(TAbsChannel, CompareValue0, 0) INT(TAbsChannel, CompareValue1, 0)
BOOL(TAbsChannel, Compare0Enabled) BOOL(TAbsChannel, Compare1Enabled) GETI(TAbsChannel, LatchedValue, 0)

API TArray *TEventCounterCtrl_getChannels(Ctrl *c) { return get_channels(c); }
API TArray *TFreqMeterCtrl_getChannels(Ctrl *c) { return get_channels(c); }
API TArray *TOneShotCtrl_getChannels(Ctrl *c) { return get_channels(c); }
API TArray *TTimerPulseCtrl_getChannels(Ctrl *c) { return get_channels(c); }
API TArray *TPwMeterCtrl_getChannels(Ctrl *c) { return get_channels(c); }
API TArray *TPwModulatorCtrl_getChannels(Ctrl *c) { return get_channels(c); }
API TArray *TUdCounterCtrl_getChannels(Ctrl *c) { return get_channels(c); }
API TArray *TAbsCounterCtrl_getChannels(Ctrl *c) { return get_channels(c); }

/* ---- reads: count channels from the start channel (wrapping) ---- */
#define READ_CHECK(c, count, buf) \
    Dev *d = ctrl_dev(c); \
    if (!d) return ErrorFuncNotInited; \
    if (!buf) return ErrorBufferIsNull; \
    if (count <= 0 || count > CNTR_CH) return ErrorParamOutOfRange; \
    int s = ch_start(c); \
    if (s < 0) return ErrorFuncNotInited; \
    Cntr *x = cntr_ext(c); (void)x

API ErrorCode TEventCounterCtrl_Read(Ctrl *c, int count, int32_t *buf)
{
    READ_CHECK(c, count, buf);
    for (int i = 0; i < count; i++) buf[i] = ec_value(c, x, (s + i) % CNTR_CH);
    return Success;
}

API ErrorCode TUdCounterCtrl_Read(Ctrl *c, int count, int32_t *buf) { return TEventCounterCtrl_Read(c, count, buf); }

API ErrorCode TFreqMeterCtrl_Read(Ctrl *c, int count, double *buf)
{
    READ_CHECK(c, count, buf);
    for (int i = 0; i < count; i++) {
        PulseWidth pw = measured(d, (s + i) % CNTR_CH);
        buf[i] = pw.hi + pw.lo > 0 ? 1 / (pw.hi + pw.lo) : 0;
    }
    return Success;
}

API ErrorCode TPwMeterCtrl_Read(Ctrl *c, int count, PulseWidth *buf)
{
    READ_CHECK(c, count, buf);
    for (int i = 0; i < count; i++) buf[i] = measured(d, (s + i) % CNTR_CH);
    return Success;
}

/* an absolute encoder's position is the count of edges on its channel, coded as the channel says */
API ErrorCode TAbsCounterCtrl_Read(Ctrl *c, int count, int32_t *buf)
{
    READ_CHECK(c, count, buf);
    for (int i = 0; i < count; i++) {
        Obj *ch = &chans(c)[(s + i) % CNTR_CH];
        uint32_t pos = (uint32_t)d->edges[ch->index];
        buf[i] = (int)pget(ch, "CodingType", BinaryCode) == GrayCode ? (int32_t)(pos ^ (pos >> 1)) : (int32_t)pos;
        pset(ch, "LatchedValue", buf[i]);
    }
    return Success;
}

/* status bit 0: compare 0 enabled and reached; bit 1: the same for compare 1 */
API ErrorCode TAbsCounterCtrl_StatusRead(Ctrl *c, int count, int32_t *buf)
{
    READ_CHECK(c, count, buf);
    for (int i = 0; i < count; i++) {
        Obj *ch = &chans(c)[(s + i) % CNTR_CH];
        int64_t pos = d->edges[ch->index];
        buf[i] = (pget(ch, "Compare0Enabled", 0) && pos >= pget(ch, "CompareValue0", 0) ? 1 : 0)
               | (pget(ch, "Compare1Enabled", 0) && pos >= pget(ch, "CompareValue1", 0) ? 2 : 0);
    }
    return Success;
}

/* ---- up-down counter: value reset, snap, compare ---- */
API ErrorCode TUdCounterCtrl_ValueReset(Ctrl *c)
{
    Dev *d = ctrl_dev(c);
    if (!d) return ErrorFuncNotInited;
    Cntr *x = cntr_ext(c);
    lock();
    for (int k = 0; k < CNTR_CH; k++) { x->base[k] = d->edges[k]; x->held[k] = (int32_t)pget(&chans(c)[k], "InitialValue", 0); }
    unlock();
    return Success;
}

API ErrorCode TUdCounterCtrl_SnapStart(Ctrl *c, int src)
{
    if (!ctrl_dev(c)) return ErrorFuncNotInited;
    if (src < DiintOfChannel0 || src >= DiintOfChannel0 + CNTR_CH) return ErrorParamNotSpted;
    Cntr *x = cntr_ext(c);
    lock();
    int i = 0;
    while (i < x->nsnap && x->snap[i] != src) i++;
    if (i == x->nsnap && x->nsnap < 8) x->snap[x->nsnap++] = src;
    x->snapSeen[src - DiintOfChannel0] = ctrl_dev(c)->edges[src - DiintOfChannel0];
    unlock();
    return Success;
}

API ErrorCode TUdCounterCtrl_SnapStop(Ctrl *c, int src)
{
    if (!ctrl_dev(c)) return ErrorFuncNotInited;
    Cntr *x = cntr_ext(c);
    lock();
    for (int i = 0; i < x->nsnap; i++)
        if (x->snap[i] == src) { x->snap[i] = x->snap[--x->nsnap]; break; }
    unlock();
    return Success;
}

static ErrorCode cmp_add(Ctrl *c, int ch, int count, const int *table, int start, int inc, int reset)
{
    if (!ctrl_dev(c)) return ErrorFuncNotInited;
    if (ch < 0 || ch >= CNTR_CH) return ErrorParamOutOfRange;
    Cntr *x = cntr_ext(c);
    lock();
    if (reset > 0) x->ncmp[ch] = x->cmpNext[ch] = 0;
    int n = x->ncmp[ch];
    if (count < 0 || n + count > CMP_MAX) { unlock(); return ErrorParamOutOfRange; }
    for (int i = 0; i < count; i++) x->cmp[ch][n + i] = table ? table[i] : start + i * inc;
    x->ncmp[ch] = n + count;
    unlock();
    return Success;
}

API ErrorCode TUdCounterCtrl_CompareSetTable(Ctrl *c, int ch, int count, int *table)
{
    if (!table) return ErrorBufferIsNull;
    return cmp_add(c, ch, count, table, 0, 0, 1);
}
API ErrorCode TUdCounterCtrl_CompareAppendTable(Ctrl *c, int ch, int count, int *table)
{
    if (!table) return ErrorBufferIsNull;
    return cmp_add(c, ch, count, table, 0, 0, 0);
}
API ErrorCode TUdCounterCtrl_CompareSetInterval(Ctrl *c, int ch, int start, int inc, int count)
{
    return cmp_add(c, ch, count, NULL, start, inc, 1);
}
API ErrorCode TUdCounterCtrl_CompareAppendInterval(Ctrl *c, int ch, int start, int inc, int count)
{
    return cmp_add(c, ch, count, NULL, start, inc, 0);
}
API ErrorCode TUdCounterCtrl_CompareClear(Ctrl *c, int ch) { return cmp_add(c, ch, 0, NULL, 0, 0, 1); }

API uint8_t TUdCounterCtrl_getCcpDatCtrlCodeEnabled(Ctrl *c) { return pget(&c->o, "CcpDatCtrlCodeEnabled", 0) != 0; }
API ErrorCode TUdCounterCtrl_setCcpDatCtrlCodeEnabled(Ctrl *c, uint8_t v) { pset(&c->o, "CcpDatCtrlCodeEnabled", v != 0); return Success; }
