/*
 * common.c - STAND-IN for the native driver (see biodaq.h): the setting objects that buffered
 * controls of several kinds share: scan channel (TScanChannel_*), convert clock (TConvertClock_*),
 * trigger (TTrigger_*) and conversion (TConversion_*). Each is an Obj of its control (ctrl_sub);
 * its settings are stored and read back as written, and a value outside what the model offers is
 * refused with ErrorPropValueOutOfRange. The control's worker reads them when it runs, and waits for
 * its start trigger through trigger_wait / trigger_crossed below.
 * Signal drops of the stand-in: 0 none (SigInvalid), 1 internal clock, 16 + k AI channel k.
 */
#include "biodaq.h"
#include <stdio.h>

/* channels (AI, AO) or ports (DI, DO) that the owning control's kind has */
static int obj_channels(Obj *o)
{
    int sce = o->ctrl ? o->ctrl->scenario : 0;
    if (sce & (1 | 2 | 4)) return AI_CH;           /* SceInstantAi, SceBufferedAi, SceWaveformAi */
    if (sce & (8 | 16)) return AO_CH;              /* SceInstantAo, SceBufferedAo */
    if (sce & 524288) return DI_PORTS;             /* SceBufferedDi */
    if (sce & 1048576) return DO_PORTS;            /* SceBufferedDo */
    return AI_CH;
}

#define SET_IF(o, name, v, ok) do { if (!(ok)) return ErrorPropValueOutOfRange; pset(o, name, v); return Success; } while (0)

/* ---- scan channel ---- */
API int TScanChannel_getChannelStart(Obj *o) { return (int)pget(o, "chStart", 0); }
API ErrorCode TScanChannel_setChannelStart(Obj *o, int v) { SET_IF(o, "chStart", v, v >= 0 && v < obj_channels(o)); }
API int TScanChannel_getChannelCount(Obj *o) { return (int)pget(o, "chCount", 1); }
API ErrorCode TScanChannel_setChannelCount(Obj *o, int v) { SET_IF(o, "chCount", v, v >= 1 && v <= obj_channels(o)); }
API int TScanChannel_getIntervalCount(Obj *o) { return (int)pget(o, "interval", 64); }
API ErrorCode TScanChannel_setIntervalCount(Obj *o, int v) { SET_IF(o, "interval", v, v >= 1 && v <= 1000000); }
API int TScanChannel_getSamples(Obj *o) { return (int)pget(o, "samples", 1024); }
API ErrorCode TScanChannel_setSamples(Obj *o, int v) { SET_IF(o, "samples", v, v >= 1 && v <= 1000000); }

/* ---- convert clock: rate of each channel (AI/AO) or port (DI/DO), per second ---- */
API int TConvertClock_getSource(Obj *o) { return (int)pget(o, "src", 1); }
API ErrorCode TConvertClock_setSource(Obj *o, int v) { SET_IF(o, "src", v, v == 1); }
API double TConvertClock_getRate(Obj *o) { return pget(o, "rate", 1000); }
API ErrorCode TConvertClock_setRate(Obj *o, double v) { SET_IF(o, "rate", v, v >= 1 && v <= 100000); }

/* ---- trigger: source 0 is none; a trigger on AI channel k (16 + k) fires on its edge across the
 * level; action 0 none, 1 start (acquisition starts DelayCount scans after the trigger) ---- */
API int TTrigger_getSource(Obj *o) { return (int)pget(o, "src", 0); }
API ErrorCode TTrigger_setSource(Obj *o, int v) { SET_IF(o, "src", v, v == 0 || (v >= SIG_AI0 && v < SIG_AI0 + AI_CH)); }
API int TTrigger_getEdge(Obj *o) { return (int)pget(o, "edge", 1); }
API ErrorCode TTrigger_setEdge(Obj *o, int v) { SET_IF(o, "edge", v, v == 1 || v == 2); }   /* rising, falling */
API double TTrigger_getLevel(Obj *o) { return pget(o, "level", 0); }
API ErrorCode TTrigger_setLevel(Obj *o, double v) { SET_IF(o, "level", v, v >= -10 && v <= 10); }
API int TTrigger_getAction(Obj *o) { return (int)pget(o, "action", 0); }
API ErrorCode TTrigger_setAction(Obj *o, int v) { SET_IF(o, "action", v, v == 0 || v == TRIG_ACT_START); }
API int TTrigger_getDelayCount(Obj *o) { return (int)pget(o, "delay", 0); }
API ErrorCode TTrigger_setDelayCount(Obj *o, int v) { SET_IF(o, "delay", v, v >= 0 && v <= 1000000); }
API double TTrigger_getHysteresisIndex(Obj *o) { return pget(o, "hyst", 0); }
API ErrorCode TTrigger_setHysteresisIndex(Obj *o, double v) { SET_IF(o, "hyst", v, v >= 0 && v <= 10); }
API int TTrigger_getFilterType(Obj *o) { return (int)pget(o, "filter", 0); }
API ErrorCode TTrigger_setFilterType(Obj *o, int v) { SET_IF(o, "filter", v, v == 0); }   /* FilterNone only */
API double TTrigger_getFilterCutoffFreq(Obj *o) { return pget(o, "cutoff", 0); }
API ErrorCode TTrigger_setFilterCutoffFreq(Obj *o, double v) { SET_IF(o, "cutoff", v, v >= 0); }

/* ---- conversion (waveform controls): clock, channels and channel map ---- */
API int TConversion_getClockSource(Obj *o) { return TConvertClock_getSource(o); }
API ErrorCode TConversion_setClockSource(Obj *o, int v) { return TConvertClock_setSource(o, v); }
API double TConversion_getClockRate(Obj *o) { return TConvertClock_getRate(o); }
API ErrorCode TConversion_setClockRate(Obj *o, double v) { return TConvertClock_setRate(o, v); }
API int TConversion_getChannelStart(Obj *o) { return TScanChannel_getChannelStart(o); }
API ErrorCode TConversion_setChannelStart(Obj *o, int v) { return TScanChannel_setChannelStart(o, v); }
API int TConversion_getChannelCount(Obj *o) { return TScanChannel_getChannelCount(o); }
API ErrorCode TConversion_setChannelCount(Obj *o, int v) { return TScanChannel_setChannelCount(o, v); }

/* the channel map: entry i is the channel converted i-th (default: i) */
API void TConversion_getChannelMap(Obj *o, int count, uint8_t *map)
{
    char name[16];
    for (int i = 0; map && i < count; i++) {
        snprintf(name, sizeof name, "map%d", i);
        map[i] = (uint8_t)pget(o, name, i);
    }
}

API ErrorCode TConversion_setChannelMap(Obj *o, int count, const uint8_t *map)
{
    char name[16];
    if (!map) return ErrorBufferIsNull;
    if (count < 0 || count > 32) return ErrorParamOutOfRange;
    for (int i = 0; i < count; i++) if (map[i] >= obj_channels(o)) return ErrorPropValueOutOfRange;
    for (int i = 0; i < count; i++) {
        snprintf(name, sizeof name, "map%d", i);
        pset(o, name, map[i]);
    }
    return Success;
}

/* ---- the start trigger, as the buffered workers wait for it ---- */
double wire_volts(Dev *d, int ch) { return ch >= 0 && ch < AO_CH ? d->ao[ch] : 0.0; }

int ctrl_running(void *c) { return ((Ctrl *)c)->run; }

int trigger_crossed(Dev *d, int src, int edge, double level, int (*go)(void *), void *arg)
{
    double prev = wire_volts(d, src - SIG_AI0);
    while (go(arg)) {
        double v = wire_volts(d, src - SIG_AI0);
        if (edge == 1 ? prev < level && v >= level : prev > level && v <= level) return 1;
        prev = v;
        sleep_ms(1);
    }
    return 0;
}

int trigger_wait(Dev *d, Obj *t, int (*go)(void *), void *arg)
{
    int src = TTrigger_getSource(t);
    if (TTrigger_getAction(t) != TRIG_ACT_START || src < SIG_AI0 || src >= SIG_AI0 + AI_CH) return 0;
    return trigger_crossed(d, src, TTrigger_getEdge(t), TTrigger_getLevel(t), go, arg);
}
