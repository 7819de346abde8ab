/*
 * common.c - STAND-IN for the native driver (see biodaq.h): the sub-objects that buffered controls
 * share: TScanChannel_*, TConvertClock_*, TTrigger_*. Each is a property store kept with its
 * control (ctrl_sub); limits come from the control's category (the channel count of the model).
 */
#include "common.h"

/* the channels the control's category has (Scenario bits: 1, 2, 4 AI; 8, 16 AO) */
static int category_channels(Ctrl *c)
{
    if (c->scenario & (1 | 2 | 4)) return AI_CH;
    if (c->scenario & (8 | 16)) return AO_CH;
    return 0;
}

Obj *scan_channel(Ctrl *c) { return ctrl_sub(c, "ScanChannel", 1); }
Obj *convert_clock(Ctrl *c) { return ctrl_sub(c, "ConvertClock", 1); }
Obj *trigger_obj(Ctrl *c, int i) { return (i >= 0 && i < TRIGGER_MAX) ? &ctrl_sub(c, "Trigger", TRIGGER_MAX)[i] : NULL; }

/* defaults of a fresh control */
#define SCAN_SAMPLES_DEFAULT  1024
#define SCAN_INTERVAL_DEFAULT 256
#define CLOCK_RATE_DEFAULT    1000.0
#define CLOCK_SOURCE_DEFAULT  1          /* the stand-in's internal clock drop */

int scan_start(Ctrl *c) { return (int)pget(scan_channel(c), "ChannelStart", 0); }
int scan_count(Ctrl *c) { return (int)pget(scan_channel(c), "ChannelCount", 1); }
int scan_samples(Ctrl *c) { return (int)pget(scan_channel(c), "Samples", SCAN_SAMPLES_DEFAULT); }
int scan_interval(Ctrl *c) { return (int)pget(scan_channel(c), "IntervalCount", SCAN_INTERVAL_DEFAULT); }
double clock_rate(Ctrl *c) { return pget(convert_clock(c), "Rate", CLOCK_RATE_DEFAULT); }

static ErrorCode busy(Obj *o) { return o->ctrl && o->ctrl->state == StateRunning ? ErrorFuncBusy : Success; }

/* ---- TScanChannel ---- */
API int TScanChannel_getChannelStart(Obj *o) { return scan_start(o->ctrl); }
API int TScanChannel_getChannelCount(Obj *o) { return scan_count(o->ctrl); }
API int TScanChannel_getSamples(Obj *o) { return scan_samples(o->ctrl); }
API int TScanChannel_getIntervalCount(Obj *o) { return scan_interval(o->ctrl); }

API ErrorCode TScanChannel_setChannelStart(Obj *o, int v)
{
    if (busy(o)) return ErrorFuncBusy;
    if (v < 0 || v >= category_channels(o->ctrl)) return ErrorPropValueOutOfRange;
    pset(o, "ChannelStart", v);
    return Success;
}

API ErrorCode TScanChannel_setChannelCount(Obj *o, int v)
{
    if (busy(o)) return ErrorFuncBusy;
    if (v < 1 || v > category_channels(o->ctrl)) return ErrorPropValueOutOfRange;
    pset(o, "ChannelCount", v);
    return Success;
}

API ErrorCode TScanChannel_setSamples(Obj *o, int v)
{
    if (busy(o)) return ErrorFuncBusy;
    if (v < 1) return ErrorPropValueOutOfRange;
    pset(o, "Samples", v);
    return Success;
}

API ErrorCode TScanChannel_setIntervalCount(Obj *o, int v)
{
    if (busy(o)) return ErrorFuncBusy;
    if (v < 1) return ErrorPropValueOutOfRange;
    pset(o, "IntervalCount", v);
    return Success;
}

/* ---- TConvertClock ---- */
API int TConvertClock_getSource(Obj *o) { return (int)pget(o, "Source", CLOCK_SOURCE_DEFAULT); }
API double TConvertClock_getRate(Obj *o) { return clock_rate(o->ctrl); }

API ErrorCode TConvertClock_setSource(Obj *o, int v)
{
    if (busy(o)) return ErrorFuncBusy;
    if (v <= 0) return ErrorPropValueNotSpted;    /* SigInvalid drives no clock */
    pset(o, "Source", v);
    return Success;
}

API ErrorCode TConvertClock_setRate(Obj *o, double v)
{
    if (busy(o)) return ErrorFuncBusy;
    if (!(v > 0)) return ErrorPropValueOutOfRange;
    pset(o, "Rate", v);
    return Success;
}

/* ---- TTrigger: settings stored and read back (SigInvalid, the default source, is no trigger) ---- */
#define TRIG_GET(T, name, key) API T TTrigger_get##name(Obj *o) { return (T)pget(o, key, 0); }
#define TRIG_SET(T, name, key) API ErrorCode TTrigger_set##name(Obj *o, T v) \
    { if (busy(o)) return ErrorFuncBusy; pset(o, key, v); return Success; }
TRIG_GET(int, Source, "Source")           TRIG_SET(int, Source, "Source")
TRIG_GET(int, Edge, "Edge")               TRIG_SET(int, Edge, "Edge")
TRIG_GET(double, Level, "Level")          TRIG_SET(double, Level, "Level")
TRIG_GET(int, Action, "Action")           TRIG_SET(int, Action, "Action")
TRIG_GET(double, HysteresisIndex, "Hyst") TRIG_SET(double, HysteresisIndex, "Hyst")
TRIG_GET(int, FilterType, "FilterType")   TRIG_SET(int, FilterType, "FilterType")
TRIG_GET(double, FilterCutoffFreq, "Cutoff") TRIG_SET(double, FilterCutoffFreq, "Cutoff")
TRIG_GET(int, DelayCount, "DelayCount")

API ErrorCode TTrigger_setDelayCount(Obj *o, int v)
{
    if (busy(o)) return ErrorFuncBusy;
    if (v < 0) return ErrorPropValueOutOfRange;
    pset(o, "DelayCount", v);
    return Success;
}
