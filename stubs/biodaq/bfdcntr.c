/*
 * bfdcntr.c - STAND-IN (see biodaq.h): the buffered counters TBfdPwMeterCtrl_*,
 * TBfdPwModulatorCtrl_*, TBfdUdCounterCtrl_*, and the counter features that only the buffered
 * counters read (sample clock range, triggers). Records (TRecord_*) and triggers (TTrigger_*)
 * are the shared ones of ai.c and common.c.
 *
 * Each of the three keeps a channel map (one byte a counter channel), a sample clock (source and
 * rate) and, once prepared, a buffer a channel in use. The run starts when the counter base
 * enables the control (TCntrCtrlBase_setEnabled, cntr.c) and ends when it disables it or when the
 * data run out. It runs on a thread of its own (the control's worker slot belongs to the counter
 * base), one sample a channel for each tick of the sample clock:
 *   - the pulse-width meter samples the pulse widths counter k puts out (Dev.outHi/outLo, or a
 *     timer pulse's Dev.outFreq), as the instant meter measures them;
 *   - the up-down counter samples counter k's value: its initial value plus (or, counting down,
 *     minus) the rising edges counted on it since the start (Dev.edges);
 *   - the pulse-width modulator puts out on counter k the pulse widths handed in through SetData,
 *     and holds the last one until it is disabled.
 * Trigger 0 works as common.c describes: with the action start (1) and the source 16 + k, the
 * first sample waits for the edge of AI channel k (what AO channel k drives) across the level,
 * then DelayCount clock ticks more.
 * Setting the counter base's ChannelStart or ChannelCount sets the map to channels start ..
 * start + count - 1, wrapping past the last counter; setting the map sets start (the first channel
 * of its run, -1 when empty) and count (its channels in use).
 * Events carry TBfdCntrEventArgs { id + channel, channel, offset, count }. The channel objects are
 * the counter base's own ("cntr"), so TUdChannel/TPiChannel/TPoChannel settings apply.
 */
#include "biodaq.h"

#define BFD_CAP 1024              /* a channel's buffer capacity, in samples */
#define SIG_INTERNAL_CLOCK 1      /* the stand-in's signal drops (common.c): 1 internal clock, */
#define TRIGGER_MAX 4

/* PulseWidth as the managed side lays it out: two doubles, in seconds */
typedef struct PulseWidth { double hi, lo; } PulseWidth;
/* TBfdCntrEventArgs */
typedef struct BfdArgs { int32_t id, channel, offset, count; } BfdArgs;
typedef struct MathIntv { int32_t type; double min, max; } MathIntv;

enum { SCE_PWMETER = 32768, SCE_PWMODULATOR = 65536, SCE_UDCOUNTER = 131072 };
enum { DOWN_COUNT = 1, UP_COUNT = 2 };   /* CountingType, as cntr.c numbers it */

/* the counter base (cntr.c) */
Obj *TCntrCtrlBase_getFeatures(Ctrl *c);
uint8_t TCntrCtrlBase_getEnabled(Ctrl *c);
void TArray_Dispose(TArray *a);
/* the record's settings (ai.c) */
int TRecord_getSectionLength(Obj *o);
int TRecord_getSectionCount(Obj *o);
int TRecord_getCycles(Obj *o);

typedef struct Bfd {
    Ctrl *c;
    struct Bfd *next;
    void (*baseStop)(Ctrl *), (*baseFree)(Ctrl *);   /* the counter base's own */
    uint8_t map[CNTR_CH];         /* channels in use */
    TArray chans;                 /* the channel objects, as handed out */
    int prepared;
    pthread_t thread; int hasThread; volatile int run;
    int len;                      /* samples in a channel's buffer */
    int esz;                      /* bytes a sample */
    char *buf[CNTR_CH];
    volatile int64_t wr[CNTR_CH]; /* samples taken (meter, counter) or put out (modulator) */
    int64_t rd[CNTR_CH];          /* samples read by GetData, or handed in by SetData */
    int64_t edges0[CNTR_CH];      /* edge counts at the start */
    double t0, rate;              /* time of sample 0, samples a second */
} Bfd;

static Bfd *g_bfds;

static Obj *record(Ctrl *c) { return ctrl_sub(c, "Record", 1); }
static Obj *chans(Ctrl *c) { return ctrl_sub(c, "cntr", CNTR_CH); }
static Obj *trigger(Ctrl *c, int i) { return i >= 0 && i < TRIGGER_MAX ? ctrl_sub(c, "trigger", TRIGGER_MAX) + i : NULL; }

static void bfd_release(Bfd *b);
static int bfd_going(void *b) { return ((Bfd *)b)->run && TCntrCtrlBase_getEnabled(((Bfd *)b)->c); }

static Bfd *find(Ctrl *c)
{
    lock();
    Bfd *b = g_bfds;
    while (b && b->c != c) b = b->next;
    unlock();
    return b;
}

static void bfd_stop(Ctrl *c)
{
    Bfd *b = find(c);
    if (b) bfd_release(b);
    if (b && b->baseStop) b->baseStop(c);
}

static void bfd_free(Ctrl *c)
{
    Bfd *b = find(c);
    if (!b) return;
    lock();
    for (Bfd **p = &g_bfds; *p; p = &(*p)->next)
        if (*p == b) { *p = b->next; break; }
    unlock();
    if (b->baseFree) b->baseFree(c);
    free(b);
}

/* The control's buffered part, made once; the counter base's stop and free are chained. */
static Bfd *bfd(Ctrl *c)
{
    if (!c) return NULL;
    Bfd *b = find(c);
    if (b) return b;
    TCntrCtrlBase_getFeatures(c);        /* the counter base sets its own stop and free first */
    b = calloc(1, sizeof *b);
    b->c = c;
    b->chans = (TArray){ CNTR_CH, sizeof(Obj), (char *)chans(c), 0 };
    lock();
    b->baseStop = c->stop;
    b->baseFree = c->freeExt;
    c->stop = bfd_stop;
    c->freeExt = bfd_free;
    b->next = g_bfds;
    g_bfds = b;
    unlock();
    return b;
}

static int nchannels(Bfd *b)
{
    int n = 0;
    for (int k = 0; k < CNTR_CH; k++) n += b->map[k] != 0;
    return n;
}

static void fire(Ctrl *c, int id, int ch, int offset, int count)
{
    BfdArgs a = { id + ch, ch, offset, count };
    ctrl_fire(c, id, &a);   /* registered under the base id; the args carry id + channel */
}

/* ---- the run ---- */
static void sample_in(Ctrl *c, Bfd *b, Dev *d, int k, int64_t n)
{
    char *p = b->buf[k] + (n % b->len) * b->esz;
    lock();
    if (c->scenario == SCE_PWMETER) {
        PulseWidth pw = { 0, 0 };
        if (d->outHi[k] + d->outLo[k] > 0) { pw.hi = d->outHi[k]; pw.lo = d->outLo[k]; }
        else if (d->outFreq[k] > 0) pw.hi = pw.lo = 0.5 / d->outFreq[k];
        memcpy(p, &pw, sizeof pw);
    } else {
        Obj *ch = &chans(c)[k];
        int32_t n = (int32_t)(d->edges[k] - b->edges0[k]), v = (int32_t)pget(ch, "InitialValue", 0);
        v = (int)pget(ch, "CountingType", UP_COUNT) == DOWN_COUNT ? v - n : v + n;
        memcpy(p, &v, sizeof v);
    }
    unlock();
}

static void put_out(Bfd *b, Dev *d, int k, int64_t n)
{
    PulseWidth *pw = (PulseWidth *)b->buf[k] + n % b->len;
    lock();
    d->outHi[k] = pw->hi;
    d->outLo[k] = pw->lo;
    unlock();
}

static void outputs_off(Bfd *b, Dev *d)
{
    lock();
    for (int k = 0; k < CNTR_CH; k++) if (b->map[k]) d->outHi[k] = d->outLo[k] = 0;
    unlock();
}

/* One run each time the control is enabled, from the enable to the disable or the end of the data:
 * the record's cycles for the meter and the counter (0: no end), the buffer once for a modulator
 * that does not stream. */
static void *worker(void *arg)
{
    Bfd *b = arg;
    Ctrl *c = b->c;
    Dev *d = ctrl_dev(c);
    int out = c->scenario == SCE_PWMODULATOR;
    int evData = out ? EvtCoDataTransmitted : EvtCiDataReady;
    while (b->run) {
        while (b->run && !TCntrCtrlBase_getEnabled(c)) sleep_ms(1);
        if (!b->run) break;

        int sect = out ? (int)pget(&c->o, "IntervalCount", 64) : TRecord_getSectionLength(record(c));
        int64_t total = out ? (pget(&c->o, "Streaming", 0) ? 0 : b->len)
                            : (int64_t)TRecord_getCycles(record(c)) * b->len;
        lock();
        for (int k = 0; k < CNTR_CH; k++) {
            b->wr[k] = 0;
            if (!out) b->rd[k] = 0;
            b->edges0[k] = d->edges[k];
        }
        b->rate = pget(&c->o, "SampleClkRate", 1000);
        b->t0 = now_sec();
        c->state = StateRunning;
        unlock();
        /* a start trigger: the first sample is DelayCount clock ticks after the edge across the level */
        Obj *t = trigger(c, 0);
        if (trigger_wait(d, t, bfd_going, b)) b->t0 = now_sec() + TTrigger_getDelayCount(t) / b->rate;

        int64_t n = 0;
        while (b->run && TCntrCtrlBase_getEnabled(c) && (total == 0 || n < total)) {
            double elapsed = now_sec() - b->t0;
            int64_t due = elapsed < 0 ? 0 : (int64_t)(elapsed * b->rate) + 1;
            for (; n < due && (total == 0 || n < total); n++) {
                for (int k = 0; k < CNTR_CH; k++) {
                    if (!b->map[k]) continue;
                    if (out) put_out(b, d, k, n); else sample_in(c, b, d, k, n);
                    b->wr[k] = n + 1;
                    if ((n + 1) % sect == 0) fire(c, evData, k, (int)((n + 1 - sect) % b->len), sect);
                }
            }
            sleep_ms(1);
        }
        c->state = StateStopped;
        for (int k = 0; k < CNTR_CH; k++) {
            if (!b->map[k]) continue;
            if (out) fire(c, EvtCoTransStopped, k, (int)(b->wr[k] % b->len), 0);
            fire(c, EvtCntrStopped, k, (int)(b->wr[k] % b->len), 0);
        }
        while (b->run && TCntrCtrlBase_getEnabled(c)) sleep_ms(1);
        if (out) outputs_off(b, d);
    }
    return NULL;
}

/* Ends the run, frees the buffers; the control is idle again. */
static void bfd_release(Bfd *b)
{
    Ctrl *c = b->c;
    if (b->hasThread) {
        b->run = 0;
        if (!pthread_equal(b->thread, pthread_self())) pthread_join(b->thread, NULL);
        else pthread_detach(b->thread);
        b->hasThread = 0;
    }
    Dev *d = ctrl_dev(c);
    if (c->scenario == SCE_PWMODULATOR && d && b->prepared) outputs_off(b, d);
    lock();
    for (int k = 0; k < CNTR_CH; k++) { free(b->buf[k]); b->buf[k] = NULL; }
    b->prepared = 0;
    if (c->state != StateUninited) c->state = StateIdle;
    unlock();
}

/* ---- what the three controls share ---- */
static void bfd_get_map(Ctrl *c, int count, uint8_t *map)
{
    Bfd *b = bfd(c);
    if (!b || !map) return;
    lock();
    for (int k = 0; k < count && k < CNTR_CH; k++) map[k] = b->map[k];
    unlock();
}

void bfd_map_from_start(Ctrl *c)
{
    Bfd *b = find(c);
    if (!b) return;
    int s = (int)pget(&c->o, "ChannelStart", 0), n = (int)pget(&c->o, "ChannelCount", 1);
    lock();
    for (int k = 0; k < CNTR_CH; k++) b->map[k] = s >= 0 && (k - s + CNTR_CH) % CNTR_CH < n;
    unlock();
}

static ErrorCode bfd_set_map(Ctrl *c, int count, const uint8_t *map)
{
    Bfd *b = bfd(c);
    if (!b) return ErrorHandleNotValid;
    if (!map) return ErrorBufferIsNull;
    if (c->state == StateRunning) return ErrorFuncBusy;
    lock();
    for (int k = 0; k < count && k < CNTR_CH; k++) b->map[k] = map[k] != 0;
    int s = -1, n = nchannels(b);
    for (int k = 0; k < CNTR_CH && s < 0; k++)
        if (b->map[k] && (n == CNTR_CH || !b->map[(k + CNTR_CH - 1) % CNTR_CH])) s = k;
    pset(&c->o, "ChannelStart", s);
    pset(&c->o, "ChannelCount", n);
    unlock();
    return Success;
}

static ErrorCode bfd_set(Ctrl *c, const char *name, double v, int ok)
{
    if (!bfd(c)) return ErrorHandleNotValid;
    if (c->state == StateRunning) return ErrorFuncBusy;
    if (!ok) return ErrorPropValueOutOfRange;
    pset(&c->o, name, v);
    return Success;
}

/* The buffer of a channel: the record's sections for the meter and the counter, Samples for the
 * modulator. It must fit the capacity, and at least one channel must be in the map. */
static ErrorCode bfd_prepare(Ctrl *c)
{
    Bfd *b = bfd(c);
    if (!b) return ErrorHandleNotValid;
    if (!ctrl_dev(c)) return ErrorDeviceNotOpened;
    if (c->state == StateRunning) return ErrorFuncBusy;
    int out = c->scenario == SCE_PWMODULATOR;
    Obj *r = record(c);
    int64_t len = out ? (int64_t)pget(&c->o, "Samples", BFD_CAP)
                      : (int64_t)TRecord_getSectionLength(r) * TRecord_getSectionCount(r);
    int sect = out ? (int)pget(&c->o, "IntervalCount", 64) : TRecord_getSectionLength(r);
    if (nchannels(b) == 0 || len <= 0 || len > BFD_CAP || sect <= 0 || sect > len)
        return ErrorParamOutOfRange;
    bfd_release(b);
    lock();
    b->len = (int)len;
    b->esz = c->scenario == SCE_UDCOUNTER ? (int)sizeof(int32_t) : (int)sizeof(PulseWidth);
    for (int k = 0; k < CNTR_CH; k++) {
        b->wr[k] = b->rd[k] = 0;
        if (b->map[k]) b->buf[k] = calloc(b->len, b->esz);
    }
    b->prepared = 1;
    c->state = StateReady;
    b->run = 1;
    b->hasThread = pthread_create(&b->thread, NULL, worker, b) == 0;
    unlock();
    return Success;
}

static ErrorCode channel_ok(Bfd *b, int ch, int count, void *buffer)
{
    if (!b->prepared) return ErrorFuncNotInited;
    if (ch < 0 || ch >= CNTR_CH || !b->map[ch] || count < 0 || count > BFD_CAP) return ErrorParamOutOfRange;
    if (!buffer && count) return ErrorBufferIsNull;
    return Success;
}

/* Reads the next count samples of channel ch, waiting up to timeout ms for them. */
static ErrorCode bfd_get_data(Ctrl *c, int ch, int count, void *buffer, int timeout, int32_t *returned, double *startTime)
{
    Bfd *b = bfd(c);
    if (returned) *returned = 0;
    if (!b) return ErrorHandleNotValid;
    ErrorCode err = channel_ok(b, ch, count, buffer);
    if (err != Success) return err;
    double end = now_sec() + timeout / 1000.0;
    while (b->wr[ch] - b->rd[ch] < count && now_sec() < end
           && (c->state == StateRunning || (c->state == StateReady && TCntrCtrlBase_getEnabled(c)))) sleep_ms(1);
    lock();
    if (b->wr[ch] - b->rd[ch] > b->len) b->rd[ch] = b->wr[ch] - b->len;   /* older samples are overwritten */
    int n = (int)(b->wr[ch] - b->rd[ch] < count ? b->wr[ch] - b->rd[ch] : count);
    for (int i = 0; i < n; i++)
        memcpy((char *)buffer + (size_t)i * b->esz, b->buf[ch] + ((b->rd[ch] + i) % b->len) * b->esz, b->esz);
    if (startTime) *startTime = b->rate > 0 ? b->t0 + b->rd[ch] / b->rate : 0;
    b->rd[ch] += n;
    unlock();
    if (returned) *returned = n;
    if (n < count) return c->state == StateRunning ? WarningFuncTimeout : WarningFuncStopped;
    return Success;
}

#define CLOCK_ENTRIES(T) \
    API int T##_getBufferCapacity(Ctrl *c) { return bfd(c) ? BFD_CAP : 0; } \
    API void T##_getChannelMap(Ctrl *c, int count, uint8_t *map) { bfd_get_map(c, count, map); } \
    API ErrorCode T##_setChannelMap(Ctrl *c, int count, uint8_t *map) { return bfd_set_map(c, count, map); } \
    API Obj *T##_getTrigger(Ctrl *c, int i) { return bfd(c) ? trigger(c, i) : NULL; } \
    API int T##_getSampleClkSrc(Ctrl *c) { return bfd(c) ? (int)pget(&c->o, "SampleClkSrc", SIG_INTERNAL_CLOCK) : 0; } \
    API ErrorCode T##_setSampleClkSrc(Ctrl *c, int v) { return bfd_set(c, "SampleClkSrc", v, v == SIG_INTERNAL_CLOCK); } \
    API double T##_getSampleClkRate(Ctrl *c) { return bfd(c) ? pget(&c->o, "SampleClkRate", 1000) : 0; } \
    API ErrorCode T##_setSampleClkRate(Ctrl *c, double v) { return bfd_set(c, "SampleClkRate", v, v >= 1 && v <= 100000); } \
    API TArray *T##_getChannels(Ctrl *c) { return bfd(c) ? &bfd(c)->chans : NULL; } \
    API ErrorCode T##_Prepare(Ctrl *c) { return bfd_prepare(c); } \
    API void T##_Release(Ctrl *c) { if (bfd(c)) bfd_release(bfd(c)); }

/* ---- TBfdPwMeterCtrl, TBfdUdCounterCtrl ---- */
CLOCK_ENTRIES(TBfdPwMeterCtrl)
API Obj *TBfdPwMeterCtrl_getRecord(Ctrl *c) { return bfd(c) ? record(c) : NULL; }
API ErrorCode TBfdPwMeterCtrl_GetData(Ctrl *c, int ch, int count, void *buffer, int timeout, int32_t *returned, double *startTime)
{
    return bfd_get_data(c, ch, count, buffer, timeout, returned, startTime);
}

CLOCK_ENTRIES(TBfdUdCounterCtrl)
API Obj *TBfdUdCounterCtrl_getRecord(Ctrl *c) { return bfd(c) ? record(c) : NULL; }
API ErrorCode TBfdUdCounterCtrl_GetData(Ctrl *c, int ch, int count, void *buffer, int timeout, int32_t *returned, double *startTime)
{
    return bfd_get_data(c, ch, count, buffer, timeout, returned, startTime);
}

/* ---- TBfdPwModulatorCtrl ---- */
CLOCK_ENTRIES(TBfdPwModulatorCtrl)
API int TBfdPwModulatorCtrl_getSamples(Ctrl *c) { return bfd(c) ? (int)pget(&c->o, "Samples", BFD_CAP) : 0; }
API ErrorCode TBfdPwModulatorCtrl_setSamples(Ctrl *c, int v) { return bfd_set(c, "Samples", v, v >= 1); }
API int TBfdPwModulatorCtrl_getIntervalCount(Ctrl *c) { return bfd(c) ? (int)pget(&c->o, "IntervalCount", 64) : 0; }
API ErrorCode TBfdPwModulatorCtrl_setIntervalCount(Ctrl *c, int v) { return bfd_set(c, "IntervalCount", v, v >= 1); }
API int TBfdPwModulatorCtrl_getStreaming(Ctrl *c) { return bfd(c) ? pget(&c->o, "Streaming", 0) != 0 : 0; }
API ErrorCode TBfdPwModulatorCtrl_setStreaming(Ctrl *c, int v) { return bfd_set(c, "Streaming", v != 0, 1); }

/* Hands in count pulse widths for channel ch; they follow those handed in before, round the
 * channel's buffer. */
API ErrorCode TBfdPwModulatorCtrl_SetData(Ctrl *c, int ch, int count, void *buffer)
{
    Bfd *b = bfd(c);
    if (!b) return ErrorHandleNotValid;
    ErrorCode err = channel_ok(b, ch, count, buffer);
    if (err != Success) return err;
    if (count > b->len) return ErrorParamOutOfRange;
    lock();
    for (int i = 0; i < count; i++)
        ((PulseWidth *)b->buf[ch])[(b->rd[ch] + i) % b->len] = ((PulseWidth *)buffer)[i];
    b->rd[ch] += count;
    unlock();
    return Success;
}

/* ---- the counter features that only the buffered counters read ---- */
API void TCntrFeatures_getSampleClockRange(Obj *f, MathIntv *x) { (void)f; *x = (MathIntv){ 0, 1, 100000 }; }
API int TCntrFeatures_getTriggerCount(Obj *f) { (void)f; return 1; }
API TArray *TCntrFeatures_getTriggerSources(Obj *f, int trigger)
{
    (void)f;
    int s[] = { 0 /* SigInvalid */, SIG_AI0, SIG_AI0 + 1, SIG_AI0 + 2, SIG_AI0 + 3,
                SIG_AI0 + 4, SIG_AI0 + 5, SIG_AI0 + 6, SIG_AI0 + 7 };
    return trigger == 0 ? arr_ints(AI_CH + 1, s) : arr_new(0, sizeof(int));
}
API TArray *TCntrFeatures_getTriggerActions(Obj *f, int trigger)
{
    (void)f;
    int a[] = { 0, TRIG_ACT_START };
    return trigger == 0 ? arr_ints(2, a) : arr_new(0, sizeof(int));
}
API void TCntrFeatures_getTriggerDelayRange(Obj *f, int trigger, MathIntv *x)
{
    (void)f;
    *x = trigger == 0 ? (MathIntv){ 0, 0, 1000000 } : (MathIntv){ 0, 0, 0 };
}
