/*
 * ao.c - STAND-IN for the native driver (see biodaq.h): analog output. The base of the AO
 * controls (TAoCtrlBase_*), its features (TAoFeatures_*) and channels (TAoChannel_*), instant
 * output (TInstantAoCtrl_*) and buffered output (TBufferedAoCtrl_*). Whatever AO channel k is
 * given lands in Dev.ao[k], the volts that AI channel k then reads.
 */
#include "biodaq.h"

/* the stand-in's AO value ranges: its own voltage ranges 3..6 (see core.c) */
static const int AO_VRGS[] = { 3, 4, 5, 6 };
#define AO_VRG_DEFAULT 3
#define AO_RAW_MAX ((1 << AO_RAW_BITS) - 1)
/* the stand-in's own numbers for the signal drops and trigger actions it offers */
#define SIG_INTERNAL_CLOCK 1
#define SIG_EXT_DIGITAL    2
#define TRIG_ACT_NONE      0
#define TRIG_ACT_DELAY_TO_START 1
#define AO_RATE_MIN 1.0
#define AO_RATE_MAX 100000.0
#ifndef ErrorPropValueNotSpted
#define ErrorPropValueNotSpted ((ErrorCode)0xE000000e)
#endif

typedef struct MathInterval { int32_t type; double min, max; } MathInterval;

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
API int TAoCtrlBase_getChannelCount(Ctrl *c) { return ctrl_dev(c) ? AO_CH : 0; }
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
    int s[] = { 0 /* SigInvalid */, SIG_EXT_DIGITAL };
    return trigger == 0 ? arr_ints(2, s) : arr_new(0, sizeof(int));
}

API TArray *TAoFeatures_getTriggerActions(Obj *f, int trigger)
{
    (void)f;
    int a[] = { TRIG_ACT_NONE, TRIG_ACT_DELAY_TO_START };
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
