/*
 * ai.c - STAND-IN for the native driver (see biodaq.h): analog input. The AI features of the
 * model (TAiFeatures_*), the AI channels (TAiChannel_*), CJC (TCjcSetting_*), the AI control base
 * (TAiCtrlBase_*), instant AI (TInstantAiCtrl_*), buffered AI (TBufferedAiCtrl_*) and waveform AI
 * (TWaveformAiCtrl_*).
 * What a channel reads is computed from the wiring: AI channel k reads Dev.ao[k] volts (k < 2),
 * the others 0 V; a differential channel reads its even channel minus its odd one; an offset
 * taken by runSensorCalibration is subtracted; the value is clamped to the channel's value range.
 * Raw codes span 0 .. 0xFFFF linearly over the value range. On a thermocouple range the stand-in's
 * own conversion is: degrees = CJC value + 100 * volts.
 * Buffered and waveform AI run on the control's worker thread: a scan of the scan channels every
 * scan period, DataReady after every interval / section of scans (MarkCount: the trigger marks
 * since the last event), Stopped at the end of the run or on Stop.
 */
#include "biodaq.h"

#define AI_RAW_MAX ((1 << AI_RAW_BITS) - 1)

/* ---- features ---- */
static const int AI_VRGS[] = { 1, 2, 3, 4, 5, 6 };
static const int AI_CONNS[] = { 0, 1 };          /* single-ended, differential */
static const int AI_CJC_CHANNELS[] = { 0 };

API int TAiFeatures_getResolution(Obj *f) { (void)f; return AI_RAW_BITS; }
API int TAiFeatures_getDataSize(Obj *f) { (void)f; return 2; }
API int TAiFeatures_getDataMask(Obj *f) { (void)f; return AI_RAW_MAX; }
API int TAiFeatures_getChannelCountMax(Obj *f) { (void)f; return AI_CH; }
API int TAiFeatures_getChannelType(Obj *f) { (void)f; return 3; /* MixedSeDiffAdj */ }
API uint8_t TAiFeatures_getOverallValueRange(Obj *f) { (void)f; return 0; }
API TArray *TAiFeatures_getValueRanges(Obj *f) { (void)f; return arr_ints(6, AI_VRGS); }
API TArray *TAiFeatures_getBurnoutReturnTypes(Obj *f) { (void)f; return NULL; }
API uint8_t TAiFeatures_getOverallConnection(Obj *f) { (void)f; return 0; }
API TArray *TAiFeatures_getConnectionTypes(Obj *f) { (void)f; return arr_ints(2, AI_CONNS); }
API TArray *TAiFeatures_getCouplingTypes(Obj *f) { (void)f; return NULL; }
API TArray *TAiFeatures_getIepeTypes(Obj *f) { (void)f; return NULL; }
API TArray *TAiFeatures_getImpedanceTypes(Obj *f) { (void)f; return NULL; }
API TArray *TAiFeatures_getFilterTypes(Obj *f) { (void)f; return NULL; }
API uint8_t TAiFeatures_getThermoSupported(Obj *f) { (void)f; return 1; }
API TArray *TAiFeatures_getCjcChannels(Obj *f) { (void)f; return arr_ints(1, AI_CJC_CHANNELS); }
API uint8_t TAiFeatures_getBufferedAiSupported(Obj *f) { (void)f; return 1; }
API int TAiFeatures_getSamplingMethod(Obj *f) { (void)f; return 0; }
API int TAiFeatures_getChannelStartBase(Obj *f) { (void)f; return 1; }
API int TAiFeatures_getChannelCountBase(Obj *f) { (void)f; return 1; }
API double TAiFeatures_getTimestampResolution(Obj *f) { (void)f; return 1e6; }

/* ---- scale tables (AI and AO channels): the bytes the managed side packs, read back as written;
 * size is in bytes ---- */
typedef struct Table { int len; unsigned char *data; } Table;

ErrorCode table_get(Table *t, int *size, void *buf)
{
    if (!size) return ErrorBufferIsNull;
    if (*size < t->len) { *size = t->len; return ErrorBufferTooSmall; }
    if (t->len && !buf) return ErrorBufferIsNull;
    lock();
    memcpy(buf, t->data, t->len);
    *size = t->len;
    unlock();
    return Success;
}

ErrorCode table_set(Table *t, int size, const void *buf)
{
    if (size < 0) return ErrorParamOutOfRange;
    if (size && !buf) return ErrorBufferIsNull;
    lock();
    t->data = realloc(t->data, size);
    memcpy(t->data, buf, size);
    t->len = size;
    unlock();
    return Success;
}

/* ---- per-control AI state (Ctrl.ext) ---- */
typedef struct AiExt {
    TArray *channels;          /* the channel objects, handed out by getChannels */
    Obj cjc;                   /* the CJC object */
    Obj feat;                  /* the features object */
    wchar_t desc[AI_CH][128];  /* sensor description of each channel */
    Table scale[AI_CH];        /* scale table of each channel */
    struct Acq *acq;           /* buffered / waveform acquisition */
} AiExt;

static void ai_free(Ctrl *c)
{
    AiExt *x = c->ext;
    if (x) {
        for (int i = 0; i < AI_CH; i++) free(x->scale[i].data);
        free(x->channels); free(x->acq); free(x);
    }
    c->ext = NULL;
}

static AiExt *ai_ext(Ctrl *c)
{
    lock();
    if (!c->ext) {
        AiExt *x = calloc(1, sizeof *x);
        x->channels = arr_objs(ctrl_sub(c, "aich", AI_CH), AI_CH);
        x->cjc.kind = K_ITEM;
        x->cjc.ctrl = c;
        x->feat.kind = K_FEATURES;
        x->feat.ctrl = c;
        c->ext = x;
        c->freeExt = ai_free;
    }
    unlock();
    return c->ext;
}

static Obj *ai_chan(Ctrl *c, int ch) { return ctrl_sub(c, "aich", AI_CH) + ch; }

API Obj *TAiCtrlBase_getFeatures(Ctrl *c) { return c ? &ai_ext(c)->feat : NULL; }
API TArray *TAiCtrlBase_getChannels(Ctrl *c) { return c ? ai_ext(c)->channels : NULL; }
/* the library's rule for mixed channels (AiCtrlBase.ChannelCount): each differential even channel
 * takes its odd partner */
API int TAiCtrlBase_getChannelCount(Ctrl *c)
{
    if (!ctrl_dev(c)) return 0;
    int n = AI_CH;
    for (int i = 0; i < AI_CH; i += 2) n -= pget(ai_chan(c, i), "sig", 0) == 1;
    return n;
}
/* the model detects no open or shorted input: every channel is normal (0) */
API ErrorCode TAiCtrlBase_getChannelState(Ctrl *c, int count, int32_t *state)
{
    if (!c) return ErrorHandleNotValid;
    if (!ctrl_dev(c)) return ErrorFuncNotInited;
    if (!state) return ErrorBufferIsNull;
    for (int i = 0; i < count && i < AI_CH; i++) state[i] = 0;
    return Success;
}
API Obj *TInstantAiCtrl_getCjc(Ctrl *c) { return c ? &ai_ext(c)->cjc : NULL; }

/* ---- channels: settings read back as written, refused outside the features ---- */
static int in_list(const int *v, int n, int x)
{
    for (int i = 0; i < n; i++) if (v[i] == x) return 1;
    return 0;
}

API int TAiChannel_getChannel(Obj *o) { return o->index; }
API int TAiChannel_getLogicalNumber(Obj *o) { return o->index; }
API int TAiChannel_getValueRange(Obj *o) { return (int)pget(o, "vrg", 3); }
API ErrorCode TAiChannel_setValueRange(Obj *o, int v)
{
    if (!in_list(AI_VRGS, 6, v)) return ErrorPropValueOutOfRange;
    pset(o, "vrg", v);
    return Success;
}
API int TAiChannel_getSignalType(Obj *o) { return (int)pget(o, "sig", 0); }
API ErrorCode TAiChannel_setSignalType(Obj *o, int v)
{
    if (!in_list(AI_CONNS, 2, v)) return ErrorPropValueOutOfRange;
    pset(o, "sig", v);
    return Success;
}
API int TAiChannel_getCouplingType(Obj *o) { return (int)pget(o, "coupling", 0); }
API ErrorCode TAiChannel_setCouplingType(Obj *o, int v) { return v == 0 ? (pset(o, "coupling", v), Success) : ErrorPropNotSpted; }
API int TAiChannel_getIepeType(Obj *o) { return (int)pget(o, "iepe", 0); }
API ErrorCode TAiChannel_setIepeType(Obj *o, int v) { return v == 0 ? (pset(o, "iepe", v), Success) : ErrorPropNotSpted; }
API int TAiChannel_getImpedanceType(Obj *o) { return (int)pget(o, "impedance", 0); }
API ErrorCode TAiChannel_setImpedanceType(Obj *o, int v) { return v == 0 ? (pset(o, "impedance", v), Success) : ErrorPropNotSpted; }
/* the model has no burnout detection and no filters (zero cutoff ranges): only 0 is taken */
API int TAiChannel_getBurnoutRetType(Obj *o) { return (int)pget(o, "burnout", 0); }
API ErrorCode TAiChannel_setBurnoutRetType(Obj *o, int v) { return v == 0 ? (pset(o, "burnout", v), Success) : ErrorPropNotSpted; }
API double TAiChannel_getBurnoutRetValue(Obj *o) { return pget(o, "burnoutValue", 0); }
API ErrorCode TAiChannel_setBurnoutRetValue(Obj *o, double v) { return v == 0 ? (pset(o, "burnoutValue", v), Success) : ErrorPropNotSpted; }
API double TAiChannel_getBurnShortRetValue(Obj *o) { return pget(o, "burnShortValue", 0); }
API ErrorCode TAiChannel_setBurnShortRetValue(Obj *o, double v) { return v == 0 ? (pset(o, "burnShortValue", v), Success) : ErrorPropNotSpted; }
API int TAiChannel_getFilterType(Obj *o) { return (int)pget(o, "filter", 0); }
API ErrorCode TAiChannel_setFilterType(Obj *o, int v) { return v == 0 ? (pset(o, "filter", v), Success) : ErrorPropNotSpted; }
API double TAiChannel_getFilterCutoffFreq(Obj *o) { return pget(o, "cutoff", 0); }
API ErrorCode TAiChannel_setFilterCutoffFreq(Obj *o, double v) { return v == 0 ? (pset(o, "cutoff", v), Success) : ErrorPropNotSpted; }
API double TAiChannel_getFilterCutoffFreq1(Obj *o) { return pget(o, "cutoff1", 0); }
API ErrorCode TAiChannel_setFilterCutoffFreq1(Obj *o, double v) { return v == 0 ? (pset(o, "cutoff1", v), Success) : ErrorPropNotSpted; }
API ErrorCode TAiChannel_getScaleTable(Obj *o, int *size, void *buf) { return table_get(&ai_ext(o->ctrl)->scale[o->index], size, buf); }
API ErrorCode TAiChannel_setScaleTable(Obj *o, int size, const void *buf) { return table_set(&ai_ext(o->ctrl)->scale[o->index], size, buf); }

/* the sensor description is kept per channel; sizes in characters */
API ErrorCode TAiChannel_getSensorDescription(Obj *o, int *size, void *utfx)
{
    if (!size) return ErrorBufferIsNull;
    const wchar_t *s = ai_ext(o->ctrl)->desc[o->index];
    int need = (int)wcslen(s) + 1;
    if (*size < need) { *size = need; return ErrorBufferTooSmall; }
    wput(utfx, *size, s);
    *size = need;
    return Success;
}

API ErrorCode TAiChannel_setSensorDescription(Obj *o, int size, const wchar_t *s)
{
    if (!s) return ErrorBufferIsNull;
    if (size < 0 || size > 127) return ErrorParamOutOfRange;
    lock();
    wchar_t *d = ai_ext(o->ctrl)->desc[o->index];
    wmemcpy(d, s, size);
    d[size] = 0;
    unlock();
    return Success;
}

/* ---- CJC ---- */
API int TCjcSetting_getChannel(Obj *o) { return (int)pget(o, "ch", AI_CJC_CHANNELS[0]); }
API ErrorCode TCjcSetting_setChannel(Obj *o, int ch)
{
    if (!in_list(AI_CJC_CHANNELS, 1, ch)) return ErrorPropValueOutOfRange;
    pset(o, "ch", ch);
    return Success;
}
API double TCjcSetting_getValue(Obj *o) { return pget(o, "value", 25.0); }
API ErrorCode TCjcSetting_setValue(Obj *o, double v) { pset(o, "value", v); return Success; }
API double TCjcSetting_getUpdateFreq(Obj *o) { return pget(o, "freq", 1.0); }
API ErrorCode TCjcSetting_setUpdateFreq(Obj *o, double v)
{
    if (v <= 0) return ErrorPropValueOutOfRange;
    pset(o, "freq", v);
    return Success;
}

/* ---- reading a channel from the wiring ---- */

/* the scaled value of channel ch (in its unit) and its raw code; lock held by the caller */
static double ai_sample(Ctrl *c, Dev *d, int ch, uint16_t *raw)
{
    Obj *o = ai_chan(c, ch);
    double v = wire_volts(d, ch);
    if (pget(o, "sig", 0) == 1)   /* differential: the pair's even channel minus its odd one */
        v = wire_volts(d, ch & ~1) - wire_volts(d, ch | 1);
    v -= pget(o, "offset", 0);
    const VrgInfo *r = vrg_find((int)pget(o, "vrg", 3));
    double x = r->unit == UNIT_CELSIUS ? TCjcSetting_getValue(&ai_ext(c)->cjc) + 100 * v : v;
    if (x < r->lo) x = r->lo;
    if (x > r->hi) x = r->hi;
    if (raw) *raw = (uint16_t)((x - r->lo) / (r->hi - r->lo) * AI_RAW_MAX + 0.5);
    return x;
}

API ErrorCode TInstantAiCtrl_ReadAny(Ctrl *c, int chStart, int chCount, void *raw, double *scaled)
{
    if (!c) return ErrorHandleNotValid;
    Dev *d = ctrl_dev(c);
    if (!d) return ErrorFuncNotInited;
    if (chStart < 0 || chStart >= AI_CH || chCount < 1 || chStart + chCount > AI_CH) return ErrorParamOutOfRange;
    if (!raw && !scaled) return ErrorBufferIsNull;
    lock();
    for (int i = 0; i < chCount; i++) {
        uint16_t r;
        double x = ai_sample(c, d, chStart + i, &r);
        if (raw) ((uint16_t *)raw)[i] = r;
        if (scaled) scaled[i] = x;
    }
    unlock();
    return Success;
}

API double TInstantAiCtrl_getAutoConvertClockRate(Ctrl *c) { return pget(&c->o, "acRate", 0); }
API ErrorCode TInstantAiCtrl_setAutoConvertClockRate(Ctrl *c, double v) { if (v < 0) return ErrorPropValueOutOfRange; pset(&c->o, "acRate", v); return Success; }
API int TInstantAiCtrl_getAutoConvertChannelStart(Ctrl *c) { return (int)pget(&c->o, "acStart", 0); }
API ErrorCode TInstantAiCtrl_setAutoConvertChannelStart(Ctrl *c, int v) { if (v < 0 || v >= AI_CH) return ErrorPropValueOutOfRange; pset(&c->o, "acStart", v); return Success; }
API int TInstantAiCtrl_getAutoConvertChannelCount(Ctrl *c) { return (int)pget(&c->o, "acCount", 0); }
API ErrorCode TInstantAiCtrl_setAutoConvertChannelCount(Ctrl *c, int v) { if (v < 0 || v > AI_CH) return ErrorPropValueOutOfRange; pset(&c->o, "acCount", v); return Success; }

/* Sensor calibration of the stand-in: the volts channel ch sees now are taken as its zero, and
 * subtracted from what it reads from then on. data (ADC calibration data) may be NULL. */
API ErrorCode TAiCtrlBase_runSensorCalibration(Ctrl *c, int ch, void *data)
{
    (void)data;
    if (!c) return ErrorHandleNotValid;
    Dev *d = ctrl_dev(c);
    if (!d) return ErrorFuncNotInited;
    if (ch < 0 || ch >= AI_CH) return ErrorParamOutOfRange;
    lock();
    Obj *o = ai_chan(c, ch);
    pset(o, "offset", 0);
    double v = pget(o, "sig", 0) == 1 ? wire_volts(d, ch & ~1) - wire_volts(d, ch | 1) : wire_volts(d, ch);
    pset(o, "offset", v);
    unlock();
    return Success;
}

/* ---- features of buffered acquisition ---- */
typedef struct MathInterval { int32_t type; double min, max; } MathInterval;
static const int AI_CLOCK_SOURCES[] = { 1 };                      /* internal clock */
static const int AI_TRIG_SOURCES[] = { 0, SIG_AI0, SIG_AI0 + 1, SIG_AI0 + 2, SIG_AI0 + 3, SIG_AI0 + 4, SIG_AI0 + 5, SIG_AI0 + 6, SIG_AI0 + 7 };   /* none, AI channel k */
static const int AI_TRIG_ACTIONS[] = { 0, TRIG_ACT_START };       /* none, start */

static void interval(MathInterval *x, double lo, double hi) { if (x) { x->type = 0; x->min = lo; x->max = hi; } }

API void TAiFeatures_getFilterCutoffFreqRange(Obj *f, MathInterval *x) { (void)f; interval(x, 0, 0); }
API void TAiFeatures_getFilterCutoffFreq1Range(Obj *f, MathInterval *x) { (void)f; interval(x, 0, 0); }

API TArray *TAiFeatures_getConvertClockSources(Obj *f) { (void)f; return arr_ints(1, AI_CLOCK_SOURCES); }
API void TAiFeatures_getConvertClockRange(Obj *f, MathInterval *x) { (void)f; interval(x, 1, 100000); }
API uint8_t TAiFeatures_getBurstScanSupported(Obj *f) { (void)f; return 1; }
API TArray *TAiFeatures_getScanClockSources(Obj *f) { (void)f; return arr_ints(1, AI_CLOCK_SOURCES); }
API void TAiFeatures_getScanClockRange(Obj *f, MathInterval *x) { (void)f; interval(x, 1, 100000); }
API int TAiFeatures_getScanCountMax(Obj *f) { (void)f; return 1000000; }
API int TAiFeatures_getTriggerCount(Obj *f) { (void)f; return 1; }
API uint8_t TAiFeatures_getRetriggerable(Obj *f) { (void)f; return 0; }
API TArray *TAiFeatures_getTriggerFilterTypes(Obj *f, int reserved) { (void)f; (void)reserved; return NULL; }
API void TAiFeatures_getTriggerFilterCutoffFreqRange(Obj *f, int reserved, MathInterval *x) { (void)f; (void)reserved; interval(x, 0, 0); }
API TArray *TAiFeatures_getTriggerActions(Obj *f, int trig) { (void)f; return trig == 0 ? arr_ints(2, AI_TRIG_ACTIONS) : NULL; }
API void TAiFeatures_getTriggerDelayRange(Obj *f, int trig, MathInterval *x) { (void)f; (void)trig; interval(x, 0, 1000000); }
API TArray *TAiFeatures_getTriggerSources(Obj *f, int trig) { (void)f; return trig == 0 ? arr_ints(9, AI_TRIG_SOURCES) : NULL; }
API int TAiFeatures_getTriggerSourceVrg(Obj *f, int trig) { (void)f; (void)trig; return 3; }
API double TAiFeatures_getTriggerHysteresisIndexMax(Obj *f, int trig) { (void)f; (void)trig; return 10; }
API int TAiFeatures_getTriggerHysteresisIndexStep(Obj *f, int trig) { (void)f; (void)trig; return 1; }

/* ---- scan clock (burst scan): a scan every 1 / Rate s; ScanCount scans, when not 0, end a
 * one-buffer (not streaming) run before the buffer is full ---- */
API int TScanClock_getSource(Obj *o) { return (int)pget(o, "src", 1); }
API ErrorCode TScanClock_setSource(Obj *o, int v) { if (v != 1) return ErrorPropValueOutOfRange; pset(o, "src", v); return Success; }
API double TScanClock_getRate(Obj *o) { return pget(o, "rate", 1000); }
API ErrorCode TScanClock_setRate(Obj *o, double v) { if (v < 1 || v > 100000) return ErrorPropValueOutOfRange; pset(o, "rate", v); return Success; }
API int TScanClock_getScanCount(Obj *o) { return (int)pget(o, "count", 0); }
API ErrorCode TScanClock_setScanCount(Obj *o, int v) { if (v < 0 || v > 1000000) return ErrorPropValueOutOfRange; pset(o, "count", v); return Success; }

/* ---- record (waveform): DataReady after every SectionLength scans; SectionCount sections make
 * a cycle (0: streaming, without end); Cycles cycles make the run (0: without end) ---- */
API int TRecord_getSectionLength(Obj *o) { return (int)pget(o, "secLen", 64); }
API ErrorCode TRecord_setSectionLength(Obj *o, int v) { if (v < 1 || v > 1000000) return ErrorPropValueOutOfRange; pset(o, "secLen", v); return Success; }
API int TRecord_getSectionCount(Obj *o) { return (int)pget(o, "secCount", 1); }
API ErrorCode TRecord_setSectionCount(Obj *o, int v) { if (v < 0 || v > 1000000) return ErrorPropValueOutOfRange; pset(o, "secCount", v); return Success; }
API int TRecord_getCycles(Obj *o) { return (int)pget(o, "cycles", 1); }
API ErrorCode TRecord_setCycles(Obj *o, int v) { if (v < 0 || v > 1000000) return ErrorPropValueOutOfRange; pset(o, "cycles", v); return Success; }

/* ---- the acquisition engine shared by buffered and waveform AI ---- */
typedef struct BfdAiArgs { int32_t id, offset, count, markCount; } BfdAiArgs;   /* TBfdAiEventArgs */

typedef struct Acq {
    int prepared;
    int chStart, chCount;            /* channels of a scan */
    int capacity;                    /* samples the buffer holds (a whole number of scans) */
    uint16_t *raw; double *scaled;
    long long written, readPos;      /* samples acquired / taken by GetData since Start */
    long long scansTarget;           /* scans before the run ends; 0: streaming, until Stop */
    int section;                     /* scans between DataReady events */
    double period;                   /* seconds between scans */
    int trigSrc, trigEdge, trigAction, trigDelay; double trigLevel;
    long long marks;                 /* trigger marks not yet reported */
    int stopFired;
} Acq;

static Acq *acq_of(Ctrl *c)
{
    AiExt *x = ai_ext(c);
    lock();
    if (!x->acq) x->acq = calloc(1, sizeof(Acq));
    unlock();
    return x->acq;
}

static void acq_free_buffer(Acq *a)
{
    free(a->raw); free(a->scaled);
    a->raw = NULL; a->scaled = NULL;
    a->prepared = 0;
}

/* Prepare: takes the settings of the control's objects (waveform: conversion and record;
 * buffered: scan channel, convert clock, scan clock) and allocates the buffer. */
static ErrorCode acq_prepare(Ctrl *c)
{
    if (!ctrl_dev(c)) return ErrorFuncNotInited;
    if (c->state == StateRunning) return ErrorFuncBusy;
    Acq *a = acq_of(c);
    int waveform = c->scenario == 4;   /* SceWaveformAi */
    Obj *trig;
    int scans;
    lock();
    acq_free_buffer(a);
    if (waveform) {
        Obj *conv = ctrl_sub(c, "conversion", 1), *rec = ctrl_sub(c, "record", 1);
        a->chStart = TScanChannel_getChannelStart(conv);
        a->chCount = TScanChannel_getChannelCount(conv);
        a->period = 1.0 / TConvertClock_getRate(conv);
        a->section = TRecord_getSectionLength(rec);
        int secCount = TRecord_getSectionCount(rec);
        int cycles = TRecord_getCycles(rec);
        scans = a->section * (secCount > 0 ? secCount : 8);
        a->scansTarget = secCount > 0 && cycles > 0 ? (long long)a->section * secCount * cycles : 0;
        trig = ctrl_sub(c, "wtrigger", 1);
    } else {
        Obj *sc = ctrl_sub(c, "scanchannel", 1), *scanClk = ctrl_sub(c, "scanclock", 1);
        a->chStart = TScanChannel_getChannelStart(sc);
        a->chCount = TScanChannel_getChannelCount(sc);
        /* a scan converts its channels at the convert clock rate and starts at the scan clock */
        double cnv = a->chCount / TConvertClock_getRate(ctrl_sub(c, "convertclock", 1));
        double scan = 1.0 / TScanClock_getRate(scanClk);
        a->period = cnv > scan ? cnv : scan;
        a->section = TScanChannel_getIntervalCount(sc);
        scans = TScanChannel_getSamples(sc);
        int scanCount = TScanClock_getScanCount(scanClk);
        a->scansTarget = pget(&c->o, "streaming", 0) ? 0 : (scanCount > 0 && scanCount < scans ? scanCount : scans);
        trig = ctrl_sub(c, "trigger", 1);
    }
    a->trigSrc = TTrigger_getSource(trig);
    a->trigEdge = TTrigger_getEdge(trig);
    a->trigAction = TTrigger_getAction(trig);
    a->trigDelay = TTrigger_getDelayCount(trig);
    a->trigLevel = TTrigger_getLevel(trig);
    if (a->section > scans) a->section = scans;
    a->capacity = scans * a->chCount;
    a->raw = calloc(a->capacity, sizeof *a->raw);
    a->scaled = calloc(a->capacity, sizeof *a->scaled);
    a->prepared = 1;
    c->state = StateReady;
    unlock();
    return Success;
}

static void acq_fire(Ctrl *c, int id, long long from, long long to, int marks)
{
    Acq *a = acq_of(c);
    BfdAiArgs args = { id, (int)(from % a->capacity), (int)(to - from), marks };
    ctrl_fire(c, id, &args);
}

static void acq_stopped(Ctrl *c)
{
    Acq *a = acq_of(c);
    lock();
    int fire = !a->stopFired && c->state == StateRunning;
    if (fire) { a->stopFired = 1; c->state = StateStopped; }
    long long w = a->written;
    unlock();
    if (fire) acq_fire(c, EvtBufferedAiStopped, w, w, 0);
}

static void *acq_worker(void *arg)
{
    Ctrl *c = arg;
    Acq *a = acq_of(c);
    Dev *d = ctrl_dev(c);
    if (a->trigAction == TRIG_ACT_START && a->trigSrc >= SIG_AI0) {   /* wait for the edge across the level */
        if (!trigger_crossed(d, a->trigSrc, a->trigEdge, a->trigLevel, ctrl_running, c)) return NULL;
        a->marks++;
        double delay = a->trigDelay * a->period;
        for (double t0 = now_sec(); c->run && now_sec() - t0 < delay; ) sleep_ms(1);
    }
    double t0 = now_sec();
    long long scans = 0, reported = 0;
    while (c->run && (a->scansTarget == 0 || scans < a->scansTarget)) {
        long long due = (long long)((now_sec() - t0) / a->period) + 1;
        if (a->scansTarget && due > a->scansTarget) due = a->scansTarget;
        lock();
        for (; scans < due; scans++)
            for (int i = 0; i < a->chCount; i++) {
                long long k = a->written++ % a->capacity;
                a->scaled[k] = ai_sample(c, d, (a->chStart + i) % AI_CH, &a->raw[k]);
            }
        unlock();
        while (scans - reported >= a->section || (a->scansTarget && scans == a->scansTarget && scans > reported)) {
            long long n = scans - reported < a->section ? scans - reported : a->section;
            int marks = (int)a->marks;
            a->marks = 0;
            acq_fire(c, EvtBufferedAiDataReady, reported * a->chCount, (reported + n) * a->chCount, marks);
            reported += n;
        }
        sleep_ms(1);
    }
    if (c->run) acq_stopped(c);
    return NULL;
}

static void acq_stop_worker(Ctrl *c)
{
    ctrl_join(c);
    acq_stopped(c);
}

static ErrorCode acq_start(Ctrl *c)
{
    if (!ctrl_dev(c)) return ErrorFuncNotInited;
    if (c->state == StateRunning) return ErrorFuncBusy;
    Acq *a = acq_of(c);
    if (!a->prepared || c->state != StateReady) {   /* settings are taken anew after a run */
        ErrorCode e = acq_prepare(c);
        if (e != Success) return e;
    }
    ctrl_join(c);
    lock();
    a->written = a->readPos = 0;
    a->marks = 0;
    a->stopFired = 0;
    c->state = StateRunning;
    c->stop = acq_stop_worker;
    unlock();
    ctrl_start(c, acq_worker);
    return Success;
}

static ErrorCode acq_stop(Ctrl *c)
{
    if (!ctrl_dev(c)) return ErrorFuncNotInited;
    acq_stop_worker(c);
    return Success;
}

static void acq_release(Ctrl *c)
{
    if (!c) return;
    acq_stop_worker(c);
    lock();
    acq_free_buffer(acq_of(c));
    if (ctrl_dev(c)) c->state = StateIdle;
    unlock();
}

/* takes count samples from the buffer in acquisition order; dt: 2 raw Int16, 4 raw Int32,
 * 8 scaled double. Waits up to timeout ms (-1: without end) while the run goes on. */
static ErrorCode acq_get(Ctrl *c, int dt, int count, void *buffer, int timeout, int *returned)
{
    if (returned) *returned = 0;
    if (!ctrl_dev(c)) return ErrorFuncNotInited;
    Acq *a = acq_of(c);
    if (!a->prepared) return ErrorFuncNotInited;
    if (dt != 2 && dt != 4 && dt != 8) return ErrorParamNotSpted;
    if (count < 0 || count > a->capacity) return ErrorParamOutOfRange;
    if (!buffer) return ErrorBufferIsNull;
    double t0 = now_sec();
    for (;;) {
        lock();
        long long avail = a->written - a->readPos;
        int running = c->state == StateRunning;
        unlock();
        if (avail >= count || !running || (timeout >= 0 && (now_sec() - t0) * 1000 >= timeout)) break;
        sleep_ms(1);
    }
    lock();
    long long avail = a->written - a->readPos;
    int n = avail < count ? (int)avail : count;
    for (int i = 0; i < n; i++) {
        long long k = a->readPos++ % a->capacity;
        if (dt == 2) ((int16_t *)buffer)[i] = (int16_t)a->raw[k];
        else if (dt == 4) ((int32_t *)buffer)[i] = a->raw[k];
        else ((double *)buffer)[i] = a->scaled[k];
    }
    int running = c->state == StateRunning;
    unlock();
    if (returned) *returned = n;
    if (n == count) return Success;
    return running ? WarningFuncTimeout : WarningFuncStopped;
}

static uint8_t acq_status(Ctrl *c, int *count, int *offset)
{
    Acq *a = acq_of(c);
    lock();
    long long avail = a->written - a->readPos;
    if (count) *count = (int)(avail < a->capacity ? avail : a->capacity);
    if (offset) *offset = a->capacity ? (int)(a->readPos % a->capacity) : 0;
    unlock();
    return avail > a->capacity;   /* samples were overwritten before they were taken */
}

/* ---- TBufferedAiCtrl ---- */
API ErrorCode TBufferedAiCtrl_Prepare(Ctrl *c) { return c ? acq_prepare(c) : ErrorHandleNotValid; }
API ErrorCode TBufferedAiCtrl_Start(Ctrl *c) { return c ? acq_start(c) : ErrorHandleNotValid; }
API ErrorCode TBufferedAiCtrl_Stop(Ctrl *c) { return c ? acq_stop(c) : ErrorHandleNotValid; }
API void TBufferedAiCtrl_Release(Ctrl *c) { acq_release(c); }
API ErrorCode TBufferedAiCtrl_RunOnce(Ctrl *c)
{
    if (!c) return ErrorHandleNotValid;
    pset(&c->o, "streaming", 0);
    ErrorCode e = acq_prepare(c);
    if (e == Success) e = acq_start(c);
    if (e == Success) ctrl_finish(c);
    return e;
}
API uint8_t TBufferedAiCtrl_GetBufferStatus(Ctrl *c, int *count, int *offset) { return acq_status(c, count, offset); }
API ErrorCode TBufferedAiCtrl_GetData(Ctrl *c, int dt, int count, void *buffer)
{
    return c ? acq_get(c, dt, count, buffer, -1, NULL) : ErrorHandleNotValid;
}
API void *TBufferedAiCtrl_getBuffer(Ctrl *c) { return c ? acq_of(c)->raw : NULL; }
API int TBufferedAiCtrl_getBufferCapacity(Ctrl *c) { return c ? acq_of(c)->capacity : 0; }
API Obj *TBufferedAiCtrl_getScanChannel(Ctrl *c) { return ctrl_sub(c, "scanchannel", 1); }
API Obj *TBufferedAiCtrl_getConvertClock(Ctrl *c) { return ctrl_sub(c, "convertclock", 1); }
API Obj *TBufferedAiCtrl_getScanClock(Ctrl *c) { return ctrl_sub(c, "scanclock", 1); }
API Obj *TBufferedAiCtrl_getTrigger(Ctrl *c, int trig) { return trig == 0 ? ctrl_sub(c, "trigger", 1) : NULL; }
API ErrorCode TBufferedAiCtrl_setStreaming(Ctrl *c, uint8_t v)
{
    if (c->state == StateRunning) return ErrorFuncBusy;
    pset(&c->o, "streaming", v != 0);
    return Success;
}

/* ---- TWaveformAiCtrl ---- */
API ErrorCode TWaveformAiCtrl_Prepare(Ctrl *c) { return c ? acq_prepare(c) : ErrorHandleNotValid; }
API ErrorCode TWaveformAiCtrl_Start(Ctrl *c) { return c ? acq_start(c) : ErrorHandleNotValid; }
API ErrorCode TWaveformAiCtrl_Stop(Ctrl *c) { return c ? acq_stop(c) : ErrorHandleNotValid; }
API void TWaveformAiCtrl_Release(Ctrl *c) { acq_release(c); }
API uint8_t TWaveformAiCtrl_GetBufferStatus(Ctrl *c, int *count, int *offset) { return acq_status(c, count, offset); }
/* startTime: seconds since Start of the first sample returned; marks: the trigger marks not yet
 * reported (DataIndex: sample index 0 of the run, SrcId: the trigger source) */
typedef struct DataMark { int64_t dataIndex; int32_t srcId, reserved; } DataMark;
API ErrorCode TWaveformAiCtrl_GetData(Ctrl *c, int dt, int count, void *buffer, int timeout,
                                      int *returned, double *startTime, int *markCount, DataMark *markBuf)
{
    if (!c) return ErrorHandleNotValid;
    Acq *a = acq_of(c);
    long long first = a->readPos;
    ErrorCode e = acq_get(c, dt, count, buffer, timeout, returned);
    if (startTime) *startTime = a->chCount ? (first / a->chCount) * a->period : 0;
    if (markCount) {
        int n = *markCount;
        *markCount = 0;
        if (n > 0 && markBuf && a->trigAction == TRIG_ACT_START && a->trigSrc >= SIG_AI0 && first == 0 && e >= 0) {
            markBuf[0] = (DataMark){ 0, a->trigSrc, 0 };
            *markCount = 1;
        }
    }
    return e;
}
API void *TWaveformAiCtrl_getBuffer(Ctrl *c) { return c ? acq_of(c)->raw : NULL; }
API int TWaveformAiCtrl_getBufferCapacity(Ctrl *c) { return c ? acq_of(c)->capacity : 0; }
API Obj *TWaveformAiCtrl_getConversion(Ctrl *c) { return ctrl_sub(c, "conversion", 1); }
API Obj *TWaveformAiCtrl_getRecord(Ctrl *c) { return ctrl_sub(c, "record", 1); }
API Obj *TWaveformAiCtrl_getTrigger(Ctrl *c, int trig) { return trig == 0 ? ctrl_sub(c, "wtrigger", 1) : NULL; }
