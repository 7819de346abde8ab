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
 */
#include "biodaq.h"
#include <math.h>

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

/* ---- per-control AI state (Ctrl.ext) ---- */
typedef struct AiExt {
    TArray *channels;          /* the channel objects, handed out by getChannels */
    Obj cjc;                   /* the CJC object */
    Obj feat;                  /* the features object */
    wchar_t desc[AI_CH][128];  /* sensor description of each channel */
} AiExt;

static void ai_free(Ctrl *c)
{
    AiExt *x = c->ext;
    if (x) { free(x->channels); free(x); }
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
API int TAiCtrlBase_getChannelCount(Ctrl *c) { return ctrl_dev(c) ? AI_CH : 0; }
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
static double wire_volts(Dev *d, int ch) { return ch >= 0 && ch < AO_CH ? d->ao[ch] : 0.0; }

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
    if (raw) *raw = (uint16_t)lround((x - r->lo) / (r->hi - r->lo) * AI_RAW_MAX);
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
