/*
 * dio.c - STAND-IN for the native driver (see biodaq.h): the digital controls. A DIO control has
 * the device's 2 ports of its kind (DI controls: the 2 input ports, DO controls: the 2 output
 * ports). DO port p drives DI port p: what an input port reads is the output latch of the same
 * port, inverted bit by bit where the control's DiInversePort says so. A DO write raises the
 * interrupt, change-of-state and pattern-match events of the InstantDi controls of that device
 * that did SnapStart. Buffered DI samples the input ports on the worker thread; buffered DO writes
 * its buffer to the output ports on the worker thread.
 */
#include "biodaq.h"

/* Scenario bits of the digital controls */
#define SceInstantDi   32
#define SceInstantDo   64
#define SceBufferedDi  524288
#define SceBufferedDo  1048576

#define DIO_PORTS   2                  /* DI_PORTS == DO_PORTS */
#define DI_CHANNELS (DI_PORTS * 8)     /* every input line can interrupt and be filtered */
#define NOSFLT_MAX  100.0              /* noise filter block time range: 0 .. 100 (ms) */

/* ActiveSignal values */
enum { ActiveNone = 0, RisingEdge = 1, FallingEdge = 2, BothEdge = 3 };

static int is_di(Ctrl *c) { return c->scenario == SceInstantDi || c->scenario == SceBufferedDi; }

static Obj *dio_ports(Ctrl *c) { return ctrl_sub(c, "dioPorts", DIO_PORTS); }
static Obj *dio_diint(Ctrl *c) { return ctrl_sub(c, "diint", DI_CHANNELS); }
static Obj *dio_cos(Ctrl *c) { return ctrl_sub(c, "cosint", DI_PORTS); }
static Obj *dio_pm(Ctrl *c) { return ctrl_sub(c, "pmint", DI_PORTS); }
static Obj *dio_nosflt(Ctrl *c) { return ctrl_sub(c, "nosflt", DI_CHANNELS); }

/* what DI port p of control c reads now */
static uint8_t di_value(Ctrl *c, Dev *d, int port, uint8_t latch)
{
    (void)d;
    return latch ^ (uint8_t)pget(&dio_ports(c)[port], "DiInverse", 0);
}

static ErrorCode port_range(Ctrl *c, int start, int count)
{
    if (!ctrl_dev(c)) return ErrorFuncNotInited;
    if (start < 0 || start >= DIO_PORTS || count < 0 || start + count > DIO_PORTS) return ErrorParamOutOfRange;
    return Success;
}

/* ---- TDioCtrlBase ---- */
API Obj *TDioCtrlBase_getFeatures(Ctrl *c)
{
    Obj *f = ctrl_sub(c, "dioFeatures", 1);
    f->kind = K_FEATURES;
    return f;
}
API int TDioCtrlBase_getPortCount(Ctrl *c) { (void)c; return DIO_PORTS; }
API TArray *TDioCtrlBase_getPorts(Ctrl *c) { return arr_objs(dio_ports(c), DIO_PORTS); }

/* ---- TDioFeatures: the model's ports of the control's kind ---- */
API uint8_t TDioFeatures_getPortProgrammable(Obj *f) { (void)f; return 0; }
API int TDioFeatures_getChannelCountMax(Obj *f) { (void)f; return DIO_PORTS * 8; }
API int TDioFeatures_getPortCount(Obj *f) { (void)f; return DIO_PORTS; }
API TArray *TDioFeatures_getPortsType(Obj *f)
{
    TArray *a = arr_new(DIO_PORTS, 1);
    memset(a->data, is_di(f->ctrl) ? 0 : 1, DIO_PORTS);   /* DioPortType PortDi / PortDo */
    return a;
}
API uint8_t TDioFeatures_getDiSupported(Obj *f) { return is_di(f->ctrl); }
API uint8_t TDioFeatures_getDoSupported(Obj *f) { return !is_di(f->ctrl); }
static TArray *masks(void)
{
    TArray *a = arr_new(DIO_PORTS, 1);
    memset(a->data, 0xFF, DIO_PORTS);
    return a;
}
API TArray *TDioFeatures_getDiDataMask(Obj *f) { (void)f; return masks(); }
API TArray *TDioFeatures_getDoDataMask(Obj *f) { (void)f; return masks(); }
static TArray *di_channels(void)
{
    TArray *a = arr_new(DI_CHANNELS, 1);
    for (int i = 0; i < DI_CHANNELS; i++) a->data[i] = (char)i;
    return a;
}
static TArray *di_ports(void)
{
    TArray *a = arr_new(DI_PORTS, 1);
    for (int i = 0; i < DI_PORTS; i++) a->data[i] = (char)i;
    return a;
}
API uint8_t TDioFeatures_getDiNoiseFilterSupported(Obj *f) { return f->ctrl->scenario == SceInstantDi; }
API TArray *TDioFeatures_getDiNoiseFilterOfChannels(Obj *f) { (void)f; return di_channels(); }
typedef struct DioInterval { int32_t type; double min, max; } DioInterval;   /* MathInterval */
API void TDioFeatures_getDiNoiseFilterBlockTimeRange(Obj *f, DioInterval *x)
{
    (void)f;
    x->type = 0; x->min = 0; x->max = NOSFLT_MAX;
}
API uint8_t TDioFeatures_getDiintSupported(Obj *f) { return f->ctrl->scenario == SceInstantDi; }
API uint8_t TDioFeatures_getDiintGateSupported(Obj *f) { (void)f; return 0; }
API uint8_t TDioFeatures_getDiCosintSupported(Obj *f) { return f->ctrl->scenario == SceInstantDi; }
API uint8_t TDioFeatures_getDiPmintSupported(Obj *f) { return f->ctrl->scenario == SceInstantDi; }
API TArray *TDioFeatures_getDiintTriggerEdges(Obj *f)
{
    (void)f;
    static const int edges[] = { RisingEdge, FallingEdge, BothEdge };
    return arr_ints(3, edges);
}
API TArray *TDioFeatures_getDiintOfChannels(Obj *f) { (void)f; return di_channels(); }
API TArray *TDioFeatures_getDiCosintOfPorts(Obj *f) { (void)f; return di_ports(); }
API TArray *TDioFeatures_getDiPmintOfPorts(Obj *f) { (void)f; return di_ports(); }
API TArray *TDioFeatures_getDiintGateOfChannels(Obj *f) { (void)f; return arr_new(0, 1); }   /* no gates */
API TArray *TDioFeatures_getDiSnapEventSources(Obj *f)
{
    static const int evts[] = { EvtDiInterrupt, EvtDiStatusChange, EvtDiPatternMatch };
    return f->ctrl->scenario == SceInstantDi ? arr_ints(3, evts) : arr_new(0, sizeof(int));
}
API TArray *TDioFeatures_getDoFreezeSignalSources(Obj *f) { (void)f; return arr_new(0, sizeof(int)); }
API void TDioFeatures_getDoReflectWdtFeedIntervalRange(Obj *f, DioInterval *x) { (void)f; memset(x, 0, sizeof *x); }
API int TDioFeatures_getDoPresetValueDepository(Obj *f) { (void)f; return 1; }   /* DepositoryOnSystem: kept per port object */
#define DO_CIRCUIT_TTL 0         /* DoCircuitType: the model's outputs are plain logic */
API TArray *TDioFeatures_getDoCircuitSelectableTypes(Obj *f) { (void)f; int t = DO_CIRCUIT_TTL; return arr_ints(1, &t); }
API int TDioFeatures_getResolution(Obj *f) { (void)f; return 8; }   /* 8 lines a port */
API int TDioFeatures_getDataSize(Obj *f) { (void)f; return 1; }     /* one byte a port */

/* ---- TDioPort ---- */
API int TDioPort_getPort(Obj *p) { return p->index; }
API int TDioPort_getDirection(Obj *p) { return is_di(p->ctrl) ? 0x00 : 0xFF; }   /* Input / Output */
API ErrorCode TDioPort_setDirection(Obj *p, int v)
{
    return v == TDioPort_getDirection(p) ? Success : ErrorPropReadOnly;  /* ports are not programmable */
}
API uint8_t TDioPort_getDiInversePort(Obj *p) { return (uint8_t)pget(p, "DiInverse", 0); }
API ErrorCode TDioPort_setDiInversePort(Obj *p, uint8_t v) { pset(p, "DiInverse", v); return Success; }
/* open state: the values DiOpenState names (PullHigh 0, PullLow 0x11, TriState 0x33); stored only,
 * as every input line is wired to its output line */
API uint8_t TDioPort_getDiOpenState(Obj *p) { return (uint8_t)pget(p, "DiOpenState", 0); }
API ErrorCode TDioPort_setDiOpenState(Obj *p, uint8_t v)
{
    if (v != 0 && v != 0x11 && v != 0x33) return ErrorPropValueOutOfRange;
    pset(p, "DiOpenState", v);
    return Success;
}
API uint8_t TDioPort_getDoPresetValue(Obj *p) { return (uint8_t)pget(p, "DoPreset", 0); }
API ErrorCode TDioPort_setDoPresetValue(Obj *p, uint8_t v) { pset(p, "DoPreset", v); return Success; }
API int TDioPort_getDoCircuitType(Obj *p) { return (int)pget(p, "DoCircuit", DO_CIRCUIT_TTL); }
API ErrorCode TDioPort_setDoCircuitType(Obj *p, int v)
{
    if (v != DO_CIRCUIT_TTL) return ErrorPropValueOutOfRange;
    pset(p, "DoCircuit", v);
    return Success;
}

/* ---- TInstantDoCtrl ---- */
API ErrorCode TInstantDoCtrl_WriteAny(Ctrl *c, int start, int count, const uint8_t *buf)
{
    ErrorCode e = port_range(c, start, count);
    if (e != Success) return e;
    if (!buf) return ErrorBufferIsNull;
    for (int i = 0; i < count; i++) dev_write_do(ctrl_dev(c), start + i, buf[i]);
    return Success;
}

API ErrorCode TInstantDoCtrl_ReadAny(Ctrl *c, int start, int count, uint8_t *buf)
{
    ErrorCode e = port_range(c, start, count);
    if (e != Success) return e;
    if (!buf) return ErrorBufferIsNull;
    Dev *d = ctrl_dev(c);
    lock();
    for (int i = 0; i < count; i++) buf[i] = d->doPort[start + i];
    unlock();
    return Success;
}

API ErrorCode TInstantDoCtrl_WriteBit(Ctrl *c, int port, int bit, uint8_t v)
{
    ErrorCode e = port_range(c, port, 1);
    if (e != Success) return e;
    if (bit < 0 || bit > 7) return ErrorParamOutOfRange;
    Dev *d = ctrl_dev(c);
    lock();
    uint8_t x = v ? (uint8_t)(d->doPort[port] | (1 << bit)) : (uint8_t)(d->doPort[port] & ~(1 << bit));
    unlock();
    dev_write_do(d, port, x);
    return Success;
}

API ErrorCode TInstantDoCtrl_ReadBit(Ctrl *c, int port, int bit, uint8_t *v)
{
    ErrorCode e = port_range(c, port, 1);
    if (e != Success) return e;
    if (bit < 0 || bit > 7) return ErrorParamOutOfRange;
    *v = (ctrl_dev(c)->doPort[port] >> bit) & 1;
    return Success;
}

/* ---- TInstantDiCtrl ---- */
API ErrorCode TInstantDiCtrl_ReadAny(Ctrl *c, int start, int count, uint8_t *buf)
{
    ErrorCode e = port_range(c, start, count);
    if (e != Success) return e;
    if (!buf) return ErrorBufferIsNull;
    Dev *d = ctrl_dev(c);
    for (int i = 0; i < count; i++) buf[i] = di_value(c, d, start + i, d->doPort[start + i]);
    return Success;
}

API ErrorCode TInstantDiCtrl_ReadBit(Ctrl *c, int port, int bit, uint8_t *v)
{
    ErrorCode e = port_range(c, port, 1);
    if (e != Success) return e;
    if (bit < 0 || bit > 7) return ErrorParamOutOfRange;
    Dev *d = ctrl_dev(c);
    *v = (di_value(c, d, port, d->doPort[port]) >> bit) & 1;
    return Success;
}

API ErrorCode TInstantDiCtrl_SnapStart(Ctrl *c)
{
    if (!ctrl_dev(c)) return ErrorFuncNotInited;
    pset(&c->o, "Snap", 1);
    c->state = StateRunning;
    return Success;
}

API ErrorCode TInstantDiCtrl_SnapStop(Ctrl *c)
{
    if (!c) return ErrorHandleNotValid;
    pset(&c->o, "Snap", 0);
    if (ctrl_dev(c)) c->state = StateIdle;
    return Success;
}

API double TInstantDiCtrl_getNoiseFilterBlockTime(Ctrl *c) { return pget(&c->o, "NosFltBlockTime", 0); }
API ErrorCode TInstantDiCtrl_setNoiseFilterBlockTime(Ctrl *c, double v)
{
    if (v < 0 || v > NOSFLT_MAX) return ErrorPropValueOutOfRange;
    pset(&c->o, "NosFltBlockTime", v);
    return Success;
}
API TArray *TInstantDiCtrl_getNoiseFilter(Ctrl *c) { return arr_objs(dio_nosflt(c), DI_CHANNELS); }
API TArray *TInstantDiCtrl_getDiintChannels(Ctrl *c) { return arr_objs(dio_diint(c), DI_CHANNELS); }
API TArray *TInstantDiCtrl_getDiCosintPorts(Ctrl *c) { return arr_objs(dio_cos(c), DI_PORTS); }
API TArray *TInstantDiCtrl_getDiPmintPorts(Ctrl *c) { return arr_objs(dio_pm(c), DI_PORTS); }

/* ---- interrupt, change-of-state and pattern-match settings ---- */
API int TNosFltChannel_getChannel(Obj *o) { return o->index; }
API uint8_t TNosFltChannel_getEnabled(Obj *o) { return (uint8_t)pget(o, "Enabled", 0); }
API ErrorCode TNosFltChannel_setEnabled(Obj *o, uint8_t v) { pset(o, "Enabled", v != 0); return Success; }

API int TDiintChannel_getChannel(Obj *o) { return o->index; }
API uint8_t TDiintChannel_getEnabled(Obj *o) { return (uint8_t)pget(o, "Enabled", 0); }
API ErrorCode TDiintChannel_setEnabled(Obj *o, uint8_t v) { pset(o, "Enabled", v != 0); return Success; }
API uint8_t TDiintChannel_getGated(Obj *o) { (void)o; return 0; }
API ErrorCode TDiintChannel_setGated(Obj *o, uint8_t v) { (void)o; return v ? ErrorPropNotSpted : Success; }
API int TDiintChannel_getTrigEdge(Obj *o) { return (int)pget(o, "TrigEdge", RisingEdge); }
API ErrorCode TDiintChannel_setTrigEdge(Obj *o, int v)
{
    if (v < ActiveNone || v > BothEdge) return ErrorPropValueOutOfRange;
    pset(o, "TrigEdge", v);
    return Success;
}

API int TDiCosintPort_getPort(Obj *o) { return o->index; }
API uint8_t TDiCosintPort_getMask(Obj *o) { return (uint8_t)pget(o, "Mask", 0); }
API ErrorCode TDiCosintPort_setMask(Obj *o, uint8_t v) { pset(o, "Mask", v); return Success; }

API int TDiPmintPort_getPort(Obj *o) { return o->index; }
API uint8_t TDiPmintPort_getMask(Obj *o) { return (uint8_t)pget(o, "Mask", 0); }
API ErrorCode TDiPmintPort_setMask(Obj *o, uint8_t v) { pset(o, "Mask", v); return Success; }
API uint8_t TDiPmintPort_getPattern(Obj *o) { return (uint8_t)pget(o, "Pattern", 0); }
API ErrorCode TDiPmintPort_setPattern(Obj *o, uint8_t v) { pset(o, "Pattern", v); return Success; }

/* ---- snap events: TDiSnapEventArgs as the managed side lays it out ---- */
typedef struct SnapArgs { int32_t id, srcNum, length; uint8_t portData[32]; } SnapArgs;

static void snap_fire(Ctrl *c, int base, int src, Dev *d)
{
    SnapArgs a = { base + src, src, DI_PORTS, { 0 } };
    for (int p = 0; p < DI_PORTS; p++) a.portData[p] = di_value(c, d, p, d->doPort[p]);
    ctrl_fire(c, base, &a);
}

/* the DO write on port p of device d as seen by the snapping InstantDi control c */
static void snap_check(Ctrl *c, Dev *d, int port, uint8_t before, uint8_t after)
{
    uint8_t b = di_value(c, d, port, before), a = di_value(c, d, port, after);
    Obj *chans = dio_diint(c);
    for (int bit = 0; bit < 8; bit++) {
        Obj *ch = &chans[port * 8 + bit];
        if (!pget(ch, "Enabled", 0)) continue;
        int was = (b >> bit) & 1, now = (a >> bit) & 1, edge = (int)pget(ch, "TrigEdge", RisingEdge);
        if ((!was && now && (edge & RisingEdge)) || (was && !now && (edge & FallingEdge)))
            snap_fire(c, EvtDiInterrupt, ch->index, d);
    }
    uint8_t cos = (uint8_t)pget(&dio_cos(c)[port], "Mask", 0);
    if ((b ^ a) & cos) snap_fire(c, EvtDiStatusChange, port, d);
    Obj *pm = &dio_pm(c)[port];
    uint8_t mask = (uint8_t)pget(pm, "Mask", 0), pat = (uint8_t)pget(pm, "Pattern", 0) & mask;
    if (mask && (a & mask) == pat && (b & mask) != pat) snap_fire(c, EvtDiPatternMatch, port, d);
}

static void dio_on_do_write(Dev *d, int port, uint8_t before, uint8_t after)
{
    Ctrl *list[64];
    int n = 0;
    lock();
    for (Ctrl *o = g_ctrls; o && n < 64; o = o->next)
        if (o->scenario == SceInstantDi && o->devnum == d->number && pget(&o->o, "Snap", 0)) list[n++] = o;
    unlock();
    for (int i = 0; i < n; i++) snap_check(list[i], d, port, before, after);
}

__attribute__((constructor)) static void dio_init(void) { on_do_write(dio_on_do_write); }

/* ---- buffered DI and DO: scan port, convert clock, the buffer and its worker ---- */
#define CLOCK_SOURCE  1          /* the stand-in's one convert clock source: its internal clock */
#define CLOCK_MIN     1.0        /* convert clock range (Hz) */
#define CLOCK_MAX     100000.0

API uint8_t TDioFeatures_getBufferedDiSupported(Obj *f) { return f->ctrl->scenario == SceBufferedDi; }
API uint8_t TDioFeatures_getBufferedDoSupported(Obj *f) { return f->ctrl->scenario == SceBufferedDo; }
static TArray *clock_sources(void) { int s = CLOCK_SOURCE; return arr_ints(1, &s); }
API TArray *TDioFeatures_getDiConvertClockSources(Obj *f) { (void)f; return clock_sources(); }
API TArray *TDioFeatures_getDoConvertClockSources(Obj *f) { (void)f; return clock_sources(); }
static void clock_range(DioInterval *x) { x->type = 0; x->min = CLOCK_MIN; x->max = CLOCK_MAX; }
API void TDioFeatures_getDiConvertClockRange(Obj *f, DioInterval *x) { (void)f; clock_range(x); }
API void TDioFeatures_getDoConvertClockRange(Obj *f, DioInterval *x) { (void)f; clock_range(x); }
API int TDioFeatures_getDiSamplingMethod(Obj *f) { (void)f; return 0; }   /* EqualTimeSwitch */
API int TDioFeatures_getDoSamplingMethod(Obj *f) { (void)f; return 0; }
API uint8_t TDioFeatures_getDiRetriggerable(Obj *f) { (void)f; return 0; }
API uint8_t TDioFeatures_getDoRetriggerable(Obj *f) { (void)f; return 0; }

/* one trigger, the start trigger (common.c): source none or AI channel k (16 + k), action none or
 * start; a second trigger index has none of it */
static const int TRIG_SOURCES[] = { 0, SIG_AI0, SIG_AI0 + 1, SIG_AI0 + 2, SIG_AI0 + 3, SIG_AI0 + 4, SIG_AI0 + 5, SIG_AI0 + 6, SIG_AI0 + 7 };
static const int TRIG_ACTIONS[] = { 0, TRIG_ACT_START };
static TArray *trig_list(int t, int n, const int *v) { return t == 0 ? arr_ints(n, v) : arr_new(0, sizeof(int)); }
static void trig_delay(int t, DioInterval *x) { x->type = 0; x->min = 0; x->max = t == 0 ? 1000000 : 0; }
API int TDioFeatures_getDiTriggerCount(Obj *f) { (void)f; return 1; }
API int TDioFeatures_getDoTriggerCount(Obj *f) { (void)f; return 1; }
API TArray *TDioFeatures_getDiTriggerSources(Obj *f, int t) { (void)f; return trig_list(t, 9, TRIG_SOURCES); }
API TArray *TDioFeatures_getDoTriggerSources(Obj *f, int t) { (void)f; return trig_list(t, 9, TRIG_SOURCES); }
API TArray *TDioFeatures_getDiTriggerActions(Obj *f, int t) { (void)f; return trig_list(t, 2, TRIG_ACTIONS); }
API TArray *TDioFeatures_getDoTriggerActions(Obj *f, int t) { (void)f; return trig_list(t, 2, TRIG_ACTIONS); }
API void TDioFeatures_getDiTriggerDelayRange(Obj *f, int t, DioInterval *x) { (void)f; trig_delay(t, x); }
API void TDioFeatures_getDoTriggerDelayRange(Obj *f, int t, DioInterval *x) { (void)f; trig_delay(t, x); }
API int TDioFeatures_getDiTriggerSourceVrg(Obj *f, int t) { (void)f; return t == 0 ? 3 : 0; }   /* ±10 V */
API int TDioFeatures_getDoTriggerSourceVrg(Obj *f, int t) { (void)f; return t == 0 ? 3 : 0; }
API double TDioFeatures_getDiTriggerHysteresisIndexMax(Obj *f, int t) { (void)f; return t == 0 ? 10 : 0; }
API double TDioFeatures_getDoTriggerHysteresisIndexMax(Obj *f, int t) { (void)f; return t == 0 ? 10 : 0; }
API int TDioFeatures_getDiTriggerHysteresisIndexStep(Obj *f, int t) { (void)f; return t == 0; }
API int TDioFeatures_getDoTriggerHysteresisIndexStep(Obj *f, int t) { (void)f; return t == 0; }

/* TScanPort: the ports a buffered DIO control scans and how its buffer is cut into sections */
API int TScanPort_getPortStart(Obj *o) { return (int)pget(o, "PortStart", 0); }
API ErrorCode TScanPort_setPortStart(Obj *o, int v)
{
    if (v < 0 || v >= DIO_PORTS) return ErrorParamOutOfRange;
    pset(o, "PortStart", v);
    return Success;
}
API int TScanPort_getPortCount(Obj *o) { return (int)pget(o, "PortCount", 1); }
API ErrorCode TScanPort_setPortCount(Obj *o, int v)
{
    if (v < 1 || v > DIO_PORTS) return ErrorParamOutOfRange;
    pset(o, "PortCount", v);
    return Success;
}
API int TScanPort_getSectionLength(Obj *o) { return (int)pget(o, "SectionLength", 64); }
API ErrorCode TScanPort_setSectionLength(Obj *o, int v)
{
    if (v < 1) return ErrorParamOutOfRange;
    pset(o, "SectionLength", v);
    return Success;
}
API int TScanPort_getSectionCount(Obj *o) { return (int)pget(o, "SectionCount", 1); }
API ErrorCode TScanPort_setSectionCount(Obj *o, int v)
{
    if (v < 0) return ErrorParamOutOfRange;
    pset(o, "SectionCount", v);
    return Success;
}
API int TScanPort_getCycles(Obj *o) { return (int)pget(o, "Cycles", 1); }
API ErrorCode TScanPort_setCycles(Obj *o, int v) { if (v < 0) return ErrorParamOutOfRange; pset(o, "Cycles", v); return Success; }
static const char *MAPNAMES[DIO_PORTS] = { "PortMap0", "PortMap1" };
API void TScanPort_getPortMap(Obj *o, int count, uint8_t *map)
{
    for (int i = 0; map && i < count && i < DIO_PORTS; i++) map[i] = (uint8_t)pget(o, MAPNAMES[i], i);
}
API ErrorCode TScanPort_setPortMap(Obj *o, int count, const uint8_t *map)
{
    if (!map) return ErrorBufferIsNull;
    for (int i = 0; i < count; i++) if (map[i] >= DIO_PORTS) return ErrorParamOutOfRange;
    for (int i = 0; i < count && i < DIO_PORTS; i++) pset(o, MAPNAMES[i], map[i]);
    return Success;
}

typedef struct Bfd {
    uint8_t *buf; int cap;         /* one byte a port sample */
    int start, ports, sect, sects; /* scan port, at Prepare; sect: bytes a section */
    double rate;
    int streaming;
    int wr, rd, avail;             /* DI: ring positions and unread bytes */
    int count;                     /* DO: bytes SetData gave */
} Bfd;

/* TBfdDiEventArgs / TBfdDoEventArgs as the managed side lays them out */
typedef struct BfdArgs { int32_t id, offset, count, markCount; } BfdArgs;

static Obj *scan_port(Ctrl *c) { return ctrl_sub(c, "scanPort", 1); }
static Obj *cnvt_clock(Ctrl *c) { return ctrl_sub(c, "convertClock", 1); }
static Obj *trigger(Ctrl *c) { return ctrl_sub(c, "trigger", 1); }

static void bfd_fire(Ctrl *c, int id, int offset, int count)
{
    BfdArgs a = { id, offset, count, 0 };
    ctrl_fire(c, id, &a);
}

static void bfd_free(Ctrl *c)
{
    Bfd *b = c->ext;
    if (b) { free(b->buf); free(b); }
    c->ext = NULL;
}

static void bfd_stop(Ctrl *c) { ctrl_join(c); }

static ErrorCode bfd_prepare(Ctrl *c)
{
    if (!ctrl_dev(c)) return ErrorFuncNotInited;
    if (c->state == StateRunning) return ErrorFuncBusy;
    Obj *sp = scan_port(c);
    int start = TScanPort_getPortStart(sp), ports = TScanPort_getPortCount(sp);
    int len = TScanPort_getSectionLength(sp), sects = TScanPort_getSectionCount(sp);
    if (start + ports > DIO_PORTS) return ErrorParamOutOfRange;
    ctrl_join(c);
    if (!c->ext) { c->ext = calloc(1, sizeof(Bfd)); c->freeExt = bfd_free; c->stop = bfd_stop; }
    Bfd *b = c->ext;
    lock();
    b->start = start; b->ports = ports; b->sect = len * ports; b->sects = sects > 0 ? sects : 1;
    b->rate = TConvertClock_getRate(cnvt_clock(c));
    b->streaming = c->scenario == SceBufferedDi && pget(&c->o, "Streaming", 0) != 0;
    free(b->buf);
    b->cap = b->sect * b->sects;
    b->buf = calloc(b->cap, 1);
    b->wr = b->rd = b->avail = b->count = 0;
    c->state = StateReady;
    unlock();
    return Success;
}

static void bfd_release(Ctrl *c)
{
    ctrl_join(c);
    lock();
    Bfd *b = c->ext;
    if (b) { free(b->buf); b->buf = NULL; b->cap = 0; }
    if (ctrl_dev(c)) c->state = StateIdle;
    unlock();
}

static void wait_samples(Ctrl *c, Bfd *b, int samples)
{
    int ms = (int)(samples * 1000.0 / b->rate);
    for (int i = 0; i < (ms > 0 ? ms : 1) && c->run; i++) sleep_ms(1);
}

/* the start trigger: with the action start on AI channel k, waits until the volts on AI channel k
 * (what AO channel k drives) cross the level on the trigger's edge (1 rising, 2 falling), then
 * DelayCount samples of the convert clock */
static void wait_trigger(Ctrl *c, Bfd *b, Dev *d)
{
    Obj *t = trigger(c);
    if (trigger_wait(d, t, ctrl_running, c) && TTrigger_getDelayCount(t) > 0)
        wait_samples(c, b, TTrigger_getDelayCount(t));
}

/* DI: after the start trigger, each section samples the scanned input ports from the wiring */
static void *bdi_worker(void *arg)
{
    Ctrl *c = arg;
    Bfd *b = c->ext;
    Dev *d = ctrl_dev(c);
    wait_trigger(c, b, d);
    for (int n = 0; c->run && (b->streaming || n < b->sects); n++) {
        wait_samples(c, b, b->sect / b->ports);
        if (!c->run) break;
        lock();
        int off = b->wr;
        for (int i = 0; i < b->sect; i++) {
            int p = b->start + i % b->ports;
            b->buf[b->wr] = di_value(c, d, p, d->doPort[p]);
            b->wr = (b->wr + 1) % b->cap;
        }
        b->avail += b->sect;
        if (b->avail > b->cap) { b->avail = b->cap; b->rd = b->wr; }   /* overrun: oldest lost */
        int avail = b->avail;
        unlock();
        bfd_fire(c, EvtBufferedDiDataReady, off, avail);
    }
    c->state = StateStopped;
    bfd_fire(c, EvtBufferedDiStopped, b->rd, b->avail);
    return NULL;
}

/* DO: after the start trigger, each section of the data SetData gave is written to the scanned
 * output ports */
static void *bdo_worker(void *arg)
{
    Ctrl *c = arg;
    Bfd *b = c->ext;
    Dev *d = ctrl_dev(c);
    int pos = 0;
    wait_trigger(c, b, d);
    while (c->run && pos < b->count) {
        int n = b->count - pos < b->sect ? b->count - pos : b->sect;
        wait_samples(c, b, n / b->ports);
        if (!c->run) break;
        for (int i = 0; i < n; i++) dev_write_do(d, b->start + (pos + i) % b->ports, b->buf[pos + i]);
        bfd_fire(c, EvtBufferedDoDataTransmitted, pos, n);
        pos += n;
    }
    if (pos >= b->count) bfd_fire(c, EvtBufferedDoTransStopped, 0, pos);
    c->state = StateStopped;
    bfd_fire(c, EvtBufferedDoStopped, 0, pos);
    return NULL;
}

static ErrorCode bfd_start(Ctrl *c, void *(*worker)(void *))
{
    if (!ctrl_dev(c)) return ErrorFuncNotInited;
    if (c->state == StateRunning) return ErrorFuncBusy;
    Bfd *b = c->ext;
    if (!b || !b->buf) {
        ErrorCode e = bfd_prepare(c);
        if (e != Success) return e;
        b = c->ext;
    }
    ctrl_join(c);
    lock();
    b->wr = b->rd = b->avail = 0;
    c->state = StateRunning;
    unlock();
    ctrl_start(c, worker);
    return Success;
}

/* one non-streaming pass over the prepared buffer, with the events of Start; returns when it ends */
static ErrorCode bfd_run_once(Ctrl *c, void *(*worker)(void *))
{
    ErrorCode e = c->state == StateRunning ? ErrorFuncBusy : c->ext && ((Bfd *)c->ext)->buf ? Success : bfd_prepare(c);
    if (e != Success) return e;
    Bfd *b = c->ext;
    int streaming = b->streaming;
    b->streaming = 0;
    if ((e = bfd_start(c, worker)) == Success) ctrl_finish(c);
    b->streaming = streaming;
    return e;
}

static ErrorCode bfd_stop_run(Ctrl *c)
{
    if (!ctrl_dev(c)) return ErrorFuncNotInited;
    ctrl_join(c);   /* the worker ends and raises Stopped */
    return Success;
}

static int bfd_status(Ctrl *c, int *count, int *offset)
{
    Bfd *b = c->ext;
    *count = b ? b->avail : 0;
    *offset = b ? b->rd : 0;
    return b && b->buf;
}

/* ---- TBufferedDiCtrl ---- */
API ErrorCode TBufferedDiCtrl_Prepare(Ctrl *c) { return bfd_prepare(c); }
API ErrorCode TBufferedDiCtrl_Start(Ctrl *c) { return bfd_start(c, bdi_worker); }
API ErrorCode TBufferedDiCtrl_RunOnce(Ctrl *c) { return bfd_run_once(c, bdi_worker); }
API ErrorCode TBufferedDiCtrl_Stop(Ctrl *c) { return bfd_stop_run(c); }
API void TBufferedDiCtrl_Release(Ctrl *c) { if (c) bfd_release(c); }
API uint8_t TBufferedDiCtrl_GetBufferStatus(Ctrl *c, int *count, int *offset) { return bfd_status(c, count, offset); }
API void *TBufferedDiCtrl_getBuffer(Ctrl *c) { Bfd *b = c->ext; return b ? b->buf : NULL; }
API int TBufferedDiCtrl_getBufferCapacity(Ctrl *c) { Bfd *b = c->ext; return b ? b->cap : 0; }
API Obj *TBufferedDiCtrl_getScanPort(Ctrl *c) { return scan_port(c); }
API Obj *TBufferedDiCtrl_getConvertClock(Ctrl *c) { return cnvt_clock(c); }
API Obj *TBufferedDiCtrl_getTrigger(Ctrl *c, int t) { return t == 0 ? trigger(c) : NULL; }
API uint8_t TBufferedDiCtrl_getStreaming(Ctrl *c) { return pget(&c->o, "Streaming", 0) != 0; }
API ErrorCode TBufferedDiCtrl_setStreaming(Ctrl *c, uint8_t v)
{
    if (c->state == StateRunning) return ErrorFuncBusy;
    pset(&c->o, "Streaming", v != 0);
    return Success;
}

/* reads count bytes in the order they were sampled, waiting up to timeout ms (-1: while running) */
API ErrorCode TBufferedDiCtrl_GetData(Ctrl *c, int count, uint8_t *buf, int timeout,
                                      int *returned, double *startTime, int *markCount, void *marks)
{
    (void)marks;
    Bfd *b = c->ext;
    if (returned) *returned = 0;
    if (markCount) *markCount = 0;
    if (startTime) *startTime = 0;
    if (!b || !b->buf) return ErrorFuncNotInited;
    if (count < 0 || count > b->cap) return ErrorParamOutOfRange;
    if (!buf && count) return ErrorBufferIsNull;
    double end = now_sec() + timeout / 1000.0;
    while (b->avail < count && c->state == StateRunning && (timeout < 0 || now_sec() < end)) sleep_ms(1);
    lock();
    int n = b->avail < count ? b->avail : count;
    for (int i = 0; i < n; i++) { buf[i] = b->buf[b->rd]; b->rd = (b->rd + 1) % b->cap; }
    b->avail -= n;
    unlock();
    if (returned) *returned = n;
    if (n == count) return Success;
    return c->state == StateRunning ? WarningFuncTimeout : WarningFuncStopped;
}

/* ---- TBufferedDoCtrl ---- */
API ErrorCode TBufferedDoCtrl_Prepare(Ctrl *c) { return bfd_prepare(c); }
API ErrorCode TBufferedDoCtrl_Start(Ctrl *c) { return bfd_start(c, bdo_worker); }
API ErrorCode TBufferedDoCtrl_RunOnce(Ctrl *c) { return bfd_run_once(c, bdo_worker); }
/* action 0 keeps the buffer for another start; any other also releases it (the control goes idle) */
API ErrorCode TBufferedDoCtrl_Stop(Ctrl *c, int action)
{
    ErrorCode e = bfd_stop_run(c);
    if (e == Success && action != 0) bfd_release(c);
    return e;
}
API void TBufferedDoCtrl_Release(Ctrl *c) { if (c) bfd_release(c); }
API uint8_t TBufferedDoCtrl_GetBufferStatus(Ctrl *c, int *count, int *offset) { return bfd_status(c, count, offset); }
API void *TBufferedDoCtrl_getBuffer(Ctrl *c) { Bfd *b = c->ext; return b ? b->buf : NULL; }
API int TBufferedDoCtrl_getBufferCapacity(Ctrl *c) { Bfd *b = c->ext; return b ? b->cap : 0; }
API Obj *TBufferedDoCtrl_getScanPort(Ctrl *c) { return scan_port(c); }
API Obj *TBufferedDoCtrl_getConvertClock(Ctrl *c) { return cnvt_clock(c); }
API Obj *TBufferedDoCtrl_getTrigger(Ctrl *c, int t) { return t == 0 ? trigger(c) : NULL; }

API ErrorCode TBufferedDoCtrl_SetData(Ctrl *c, int count, const uint8_t *buf)
{
    Bfd *b = c->ext;
    if (!b || !b->buf) return ErrorFuncNotInited;
    if (c->state == StateRunning) return ErrorFuncBusy;
    if (count < 0 || count > b->cap) return ErrorParamOutOfRange;
    if (!buf && count) return ErrorBufferIsNull;
    lock();
    memcpy(b->buf, buf, count);
    b->count = count;
    unlock();
    return Success;
}
