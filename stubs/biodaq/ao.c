/*
 * ao.c - STAND-IN for the native driver (see biodaq.h): analog output. The base of the AO
 * controls (TAoCtrlBase_*), its features (TAoFeatures_*) and channels (TAoChannel_*), instant
 * output (TInstantAoCtrl_*) and buffered output (TBufferedAoCtrl_*). Whatever AO channel k is
 * given lands in Dev.ao[k], the volts that AI channel k then reads.
 */
#include "biodaq.h"

/* the shared setting objects (common.c), kept with the control */
static Obj *scan_channel(Ctrl *c) { return ctrl_sub(c, "ScanChannel", 1); }
static Obj *convert_clock(Ctrl *c) { return ctrl_sub(c, "ConvertClock", 1); }
static int scan_start(Ctrl *c) { return TScanChannel_getChannelStart(scan_channel(c)); }
static int scan_count(Ctrl *c) { return TScanChannel_getChannelCount(scan_channel(c)); }
static int scan_samples(Ctrl *c) { return TScanChannel_getSamples(scan_channel(c)); }
static int scan_interval(Ctrl *c) { return TScanChannel_getIntervalCount(scan_channel(c)); }
static double clock_rate(Ctrl *c) { return TConvertClock_getRate(convert_clock(c)); }

/* the stand-in's AO value ranges: its own voltage ranges 3..6 (see core.c) */
static const int AO_VRGS[] = { 3, 4, 5, 6 };
#define AO_VRG_DEFAULT 3
#define AO_RAW_MAX ((1 << AO_RAW_BITS) - 1)
/* the stand-in's own numbers for the signal drops and trigger actions it offers */
#define SIG_INTERNAL_CLOCK 1
#define TRIG_ACT_NONE      0
#define AO_RATE_MIN 1.0
#define AO_RATE_MAX 100000.0

typedef struct MathInterval { int32_t type; double min, max; } MathInterval;
/* scale tables (ai.c) */
typedef struct Table { int len; unsigned char *data; } Table;
ErrorCode table_get(Table *t, int *size, void *buf);
ErrorCode table_set(Table *t, int size, const void *buf);

static Obj *ao_features(Ctrl *c) { Obj *f = ctrl_sub(c, "AoFeatures", 1); f->kind = K_FEATURES; return f; }
static Obj *ao_channels(Ctrl *c) { return ctrl_sub(c, "AoChannel", AO_CH); }

static int ao_vrg_ok(int vrg)
{
    for (size_t i = 0; i < sizeof AO_VRGS / sizeof AO_VRGS[0]; i++)
        if (AO_VRGS[i] == vrg) return 1;
    return 0;
}

/* the value range channel ch of control c uses */
static const VrgInfo *ao_vrg(Ctrl *c, int ch)
{
    return vrg_find((int)pget(&ao_channels(c)[ch], "ValueRange", AO_VRG_DEFAULT));
}

/* raw code <-> volts, linear over the channel's value range */
static double ao_raw_to_volts(const VrgInfo *v, int raw) { return v->lo + (v->hi - v->lo) * raw / AO_RAW_MAX; }

/* drives AO channel ch with volts (checked against the channel's range) */
static ErrorCode ao_drive(Ctrl *c, int ch, double volts)
{
    const VrgInfo *v = ao_vrg(c, ch);
    if (volts < v->lo || volts > v->hi) return ErrorParamOutOfRange;
    lock();
    ctrl_dev(c)->ao[ch] = volts;
    unlock();
    return Success;
}

/* ---- TAoCtrlBase ---- */
API Obj *TAoCtrlBase_getFeatures(Ctrl *c) { return c ? ao_features(c) : NULL; }
API TArray *TAoCtrlBase_getChannels(Ctrl *c) { return c ? arr_objs(ao_channels(c), AO_CH) : NULL; }
API double TAoCtrlBase_getExtRefValueForUnipolar(Ctrl *c) { return pget(&c->o, "ExtRefUnipolar", 0); }
API ErrorCode TAoCtrlBase_setExtRefValueForUnipolar(Ctrl *c, double v) { pset(&c->o, "ExtRefUnipolar", v); return Success; }
API double TAoCtrlBase_getExtRefValueForBipolar(Ctrl *c) { return pget(&c->o, "ExtRefBipolar", 0); }
API ErrorCode TAoCtrlBase_setExtRefValueForBipolar(Ctrl *c, double v) { pset(&c->o, "ExtRefBipolar", v); return Success; }

/* ---- TAoFeatures: answered from the model (2 channels, 12-bit, ranges 3..6, one trigger) ---- */
API int TAoFeatures_getResolution(Obj *f) { (void)f; return AO_RAW_BITS; }
API int TAoFeatures_getDataSize(Obj *f) { (void)f; return sizeof(int16_t); }
API int TAoFeatures_getDataMask(Obj *f) { (void)f; return AO_RAW_MAX; }
API int TAoFeatures_getChannelCountMax(Obj *f) { (void)f; return AO_CH; }
API TArray *TAoFeatures_getValueRanges(Obj *f) { (void)f; return arr_ints(sizeof AO_VRGS / sizeof AO_VRGS[0], AO_VRGS); }
API uint8_t TAoFeatures_getExternalRefAntiPolar(Obj *f) { (void)f; return 0; }
API void TAoFeatures_getExternalRefRange(Obj *f, MathInterval *x) { (void)f; *x = (MathInterval){ 0, 0, 10 }; }
API uint8_t TAoFeatures_getBufferedAoSupported(Obj *f) { (void)f; return 1; }
API int TAoFeatures_getSamplingMethod(Obj *f) { (void)f; return 0; /* EqualTimeSwitch */ }
API int TAoFeatures_getChannelStartBase(Obj *f) { (void)f; return 1; }
API int TAoFeatures_getChannelCountBase(Obj *f) { (void)f; return 1; }
API TArray *TAoFeatures_getConvertClockSources(Obj *f) { (void)f; int s = SIG_INTERNAL_CLOCK; return arr_ints(1, &s); }
API void TAoFeatures_getConvertClockRange(Obj *f, MathInterval *x) { (void)f; *x = (MathInterval){ 0, AO_RATE_MIN, AO_RATE_MAX }; }
API int TAoFeatures_getTriggerCount(Obj *f) { (void)f; return 1; }
API uint8_t TAoFeatures_getRetriggerable(Obj *f) { (void)f; return 0; }

API TArray *TAoFeatures_getTriggerSources(Obj *f, int trigger)
{
    (void)f;
    int s[1 + AI_CH] = { 0 /* SigInvalid */ };
    for (int k = 0; k < AI_CH; k++) s[1 + k] = SIG_AI0 + k;
    return trigger == 0 ? arr_ints(1 + AI_CH, s) : arr_new(0, sizeof(int));
}

API TArray *TAoFeatures_getTriggerActions(Obj *f, int trigger)
{
    (void)f;
    int a[] = { TRIG_ACT_NONE, TRIG_ACT_START };
    return trigger == 0 ? arr_ints(2, a) : arr_new(0, sizeof(int));
}

API void TAoFeatures_getTriggerDelayRange(Obj *f, int trigger, MathInterval *x)
{
    (void)f;
    *x = trigger == 0 ? (MathInterval){ 0, 0, 65535 } : (MathInterval){ 0, 0, 0 };
}

/* ---- TAoChannel ---- */
API int TAoChannel_getChannel(Obj *o) { return o->index; }
API int TAoChannel_getValueRange(Obj *o) { return (int)pget(o, "ValueRange", AO_VRG_DEFAULT); }

API ErrorCode TAoChannel_setValueRange(Obj *o, int v)
{
    if (!ao_vrg_ok(v)) return ErrorPropValueNotSpted;
    if (o->ctrl->state == StateRunning) return ErrorFuncBusy;
    pset(o, "ValueRange", v);
    return Success;
}

API double TAoChannel_getExtRefBipolar(Obj *o) { return pget(o, "ExtRefBipolar", 0); }
API ErrorCode TAoChannel_setExtRefBipolar(Obj *o, double v) { pset(o, "ExtRefBipolar", v); return Success; }
API double TAoChannel_getExtRefUnipolar(Obj *o) { return pget(o, "ExtRefUnipolar", 0); }
API ErrorCode TAoChannel_setExtRefUnipolar(Obj *o, double v) { pset(o, "ExtRefUnipolar", v); return Success; }

/* ---- TInstantAoCtrl ---- */

/* Raw codes are DataSize (2) bytes each; scaled values are volts. Either pointer may be given. */
API ErrorCode TInstantAoCtrl_WriteAny(Ctrl *c, int chStart, int chCount, const void *dataRaw, const double *dataScaled)
{
    if (!c) return ErrorHandleNotValid;
    if (!ctrl_dev(c)) return ErrorFuncNotInited;
    if (!dataRaw && !dataScaled) return ErrorBufferIsNull;
    if (chStart < 0 || chCount <= 0 || chStart + chCount > AO_CH) return ErrorParamOutOfRange;
    for (int i = 0; i < chCount; i++) {
        int ch = chStart + i;
        double volts;
        if (dataScaled) {
            volts = dataScaled[i];
        } else {
            int raw = ((const int16_t *)dataRaw)[i];
            if (raw < 0 || raw > AO_RAW_MAX) return ErrorParamOutOfRange;
            volts = ao_raw_to_volts(ao_vrg(c, ch), raw);
        }
        ErrorCode err = ao_drive(c, ch, volts);
        if (err != Success) return err;
    }
    return Success;
}

/* ---- TBufferedAoCtrl ---- */

/* An AO control's own data: the channels' scale tables; buffered: the buffer of volts, one sample
 * per channel in scan order. */
typedef struct AoBuf {
    Table scale[AO_CH];
    double *data;
    int capacity;             /* samples the buffer holds: Samples x ChannelCount at Prepare */
    int count;                /* samples SetData put in */
    int pos;                  /* next sample the worker puts out */
    int fresh;                /* SetData since the worker last wrapped (streaming) */
    int streaming;
} AoBuf;

typedef struct TBfdAoEventArgs { int32_t id, offset, count; } TBfdAoEventArgs;

static AoBuf *aobuf(Ctrl *c) { return c->ext; }

static void ao_fire(Ctrl *c, int id, int offset, int count)
{
    TBfdAoEventArgs a = { id, offset, count };
    ctrl_fire(c, id, &a);
}

static void ao_free_ext(Ctrl *c)
{
    AoBuf *b = aobuf(c);
    if (b) { free(b->data); for (int i = 0; i < AO_CH; i++) free(b->scale[i].data); }
    free(b);
    c->ext = NULL;
}

static void ao_halt(Ctrl *c) { ctrl_join(c); }

static AoBuf *ao_ext(Ctrl *c)
{
    if (!c->ext) {
        c->ext = calloc(1, sizeof(AoBuf));
        c->freeExt = ao_free_ext;
        c->stop = ao_halt;
    }
    return c->ext;
}

/* the AO channels' scale tables, kept in the control's AoBuf */
API ErrorCode TAoChannel_getScaleTable(Obj *o, int *size, void *buf) { return table_get(&ao_ext(o->ctrl)->scale[o->index], size, buf); }
API ErrorCode TAoChannel_setScaleTable(Obj *o, int size, const void *buf) { return table_set(&ao_ext(o->ctrl)->scale[o->index], size, buf); }

/* makes the buffer of Samples x ChannelCount samples; what SetData put in stays */
static ErrorCode ao_prepare(Ctrl *c)
{
    if (!ctrl_dev(c)) return ErrorFuncNotInited;
    if (c->state == StateRunning) return ErrorFuncBusy;
    AoBuf *b = ao_ext(c);
    int cap = scan_samples(c) * scan_count(c);
    lock();
    if (cap != b->capacity) {
        b->data = realloc(b->data, cap * sizeof(double));
        if (b->count > cap) b->count = cap;
        b->capacity = cap;
    }
    b->pos = 0;
    c->state = StateReady;
    unlock();
    return Success;
}

API ErrorCode TBufferedAoCtrl_Prepare(Ctrl *c) { return c ? ao_prepare(c) : ErrorHandleNotValid; }

/* dt: the element size the managed side passes: 2 raw Int16, 4 raw Int32, 8 scaled double */
API ErrorCode TBufferedAoCtrl_SetData(Ctrl *c, int dt, int count, const void *buffer)
{
    if (!c) return ErrorHandleNotValid;
    if (!buffer) return ErrorBufferIsNull;
    if (dt != 2 && dt != 4 && dt != 8) return ErrorParamNotSpted;
    if (!ctrl_dev(c)) return ErrorFuncNotInited;
    if (c->state == StateIdle) { ErrorCode err = ao_prepare(c); if (err) return err; }
    AoBuf *b = ao_ext(c);
    if (count <= 0 || count > b->capacity) return ErrorParamOutOfRange;
    int start = scan_start(c), n = scan_count(c);
    double *v = malloc(count * sizeof(double));
    for (int i = 0; i < count; i++) {
        const VrgInfo *r = ao_vrg(c, (start + i % n) % AO_CH);
        if (dt == 8) {
            v[i] = ((const double *)buffer)[i];
        } else {
            int raw = dt == 2 ? ((const int16_t *)buffer)[i] : ((const int32_t *)buffer)[i];
            if (raw < 0 || raw > AO_RAW_MAX) { free(v); return ErrorParamOutOfRange; }
            v[i] = ao_raw_to_volts(r, raw);
        }
        if (v[i] < r->lo || v[i] > r->hi) { free(v); return ErrorParamOutOfRange; }
    }
    lock();
    memcpy(b->data, v, count * sizeof(double));
    if (c->state != StateRunning || count > b->count) b->count = count;
    b->fresh = 1;
    unlock();
    free(v);
    return Success;
}

/* The start trigger (trigger 0, action "delay to start" on AI channel k): waits until the volts
 * on AI channel k cross the level on the trigger's edge (1 rising, 2 falling); the output then
 * starts DelayCount convert clock ticks later. Returns the time the output starts. */
static double ao_wait_trigger(Ctrl *c, Dev *d, double rate)
{
    Obj *t = ctrl_sub(c, "Trigger", 2);
    return trigger_wait(d, t, ctrl_running, c) ? now_sec() + TTrigger_getDelayCount(t) / rate : now_sec();
}

/* The output worker: after the start trigger, if one is set, sample i goes to channel
 * ChannelStart + i % ChannelCount (Dev.ao) when the convert clock (Rate samples per second per
 * channel) reaches it; each IntervalCount samples per channel raise DataTransmitted. At the end of
 * the data a streaming run starts over (Underrun when no SetData came since the last pass); any
 * other run ends with TransitStopped. */
static void *ao_worker(void *arg)
{
    Ctrl *c = arg;
    AoBuf *b = c->ext;
    Dev *d = ctrl_dev(c);
    int start = scan_start(c), n = scan_count(c), section = scan_interval(c) * n;
    double rate = clock_rate(c), t0 = ao_wait_trigger(c, d, rate);
    long done = 0;                      /* samples put out since Start */
    int sectionStart = b->pos;
    while (c->run) {
        long due = (long)((now_sec() - t0) * rate) * n + n;   /* whole scans the clock has reached */
        while (c->run && done < due) {
            lock();
            int count = b->count, i = b->pos;
            d->ao[(start + i % n) % AO_CH] = b->data[i];
            b->pos = ++i;
            unlock();
            done++;
            if (i - sectionStart >= section || i >= count) {
                ao_fire(c, EvtBufferedAoDataTransmitted, sectionStart, i - sectionStart);
                sectionStart = i;
            }
            if (i >= count) {
                if (!b->streaming) {
                    c->state = StateStopped;
                    ao_fire(c, EvtBufferedAoTransStopped, 0, count);
                    c->run = 0;
                    break;
                }
                lock();
                int underrun = !b->fresh;
                b->fresh = 0;
                b->pos = sectionStart = 0;
                unlock();
                if (underrun) ao_fire(c, EvtBufferedAoUnderrun, 0, count);
            }
        }
        sleep_ms(1);
    }
    return NULL;
}

API ErrorCode TBufferedAoCtrl_Start(Ctrl *c)
{
    if (!c) return ErrorHandleNotValid;
    if (c->state == StateRunning) return ErrorFuncBusy;
    if (c->state == StateIdle || c->state == StateUninited) { ErrorCode err = ao_prepare(c); if (err) return err; }
    AoBuf *b = ao_ext(c);
    if (b->count == 0) return ErrorFuncNotInited;     /* nothing to put out: SetData first */
    ctrl_join(c);
    b->pos = 0;
    b->fresh = 0;
    c->state = StateRunning;
    ctrl_start(c, ao_worker);
    return c->hasWorker ? Success : ErrorFuncBusy;
}

API ErrorCode TBufferedAoCtrl_RunOnce(Ctrl *c)
{
    if (!c) return ErrorHandleNotValid;
    int streaming = c->ext ? aobuf(c)->streaming : 0;
    if (streaming) aobuf(c)->streaming = 0;
    ErrorCode err = TBufferedAoCtrl_Start(c);
    if (err == Success) ctrl_finish(c);
    if (streaming) aobuf(c)->streaming = 1;
    return err;
}

/* action 0 stops the output and keeps the buffer (the control can start again); any other action
 * also releases the buffer and returns the control to idle. */
API ErrorCode TBufferedAoCtrl_Stop(Ctrl *c, int action)
{
    if (!c) return ErrorHandleNotValid;
    if (!ctrl_dev(c)) return ErrorFuncNotInited;
    int wasRunning = c->state == StateRunning;
    ctrl_join(c);
    if (wasRunning) {
        c->state = StateStopped;
        AoBuf *b = aobuf(c);
        ao_fire(c, EvtBufferedAoStopped, 0, b ? b->pos : 0);
    }
    if (action != 0) {
        if (c->ext) { aobuf(c)->count = 0; aobuf(c)->pos = 0; }
        c->state = StateIdle;
    }
    return Success;
}

API void TBufferedAoCtrl_Release(Ctrl *c)
{
    if (!c || !ctrl_dev(c)) return;
    ctrl_join(c);
    if (c->ext) { AoBuf *b = aobuf(c); free(b->data); b->data = NULL; b->capacity = b->count = b->pos = 0; }
    c->state = StateIdle;
}

API void *TBufferedAoCtrl_getBuffer(Ctrl *c) { return c && c->ext ? aobuf(c)->data : NULL; }
API int TBufferedAoCtrl_getBufferCapacity(Ctrl *c) { return c && c->ext ? aobuf(c)->capacity : 0; }
API Obj *TBufferedAoCtrl_getScanChannel(Ctrl *c) { return c ? scan_channel(c) : NULL; }
API Obj *TBufferedAoCtrl_getConvertClock(Ctrl *c) { return c ? convert_clock(c) : NULL; }
API Obj *TBufferedAoCtrl_getTrigger(Ctrl *c, int trigger)
{
    return c && trigger >= 0 && trigger < 2 ? ctrl_sub(c, "Trigger", 2) + trigger : NULL;
}

API ErrorCode TBufferedAoCtrl_setStreaming(Ctrl *c, uint8_t v)
{
    if (!c) return ErrorHandleNotValid;
    if (c->state == StateRunning) return ErrorFuncBusy;
    ao_ext(c)->streaming = v != 0;
    return Success;
}
