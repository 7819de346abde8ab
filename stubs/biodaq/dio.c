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

/* ---- TDioPort ---- */
API int TDioPort_getPort(Obj *p) { return p->index; }
API int TDioPort_getDirection(Obj *p) { return is_di(p->ctrl) ? 0x00 : 0xFF; }   /* Input / Output */
API ErrorCode TDioPort_setDirection(Obj *p, int v)
{
    return v == TDioPort_getDirection(p) ? Success : ErrorPropReadOnly;  /* ports are not programmable */
}
API uint8_t TDioPort_getDiInversePort(Obj *p) { return (uint8_t)pget(p, "DiInverse", 0); }
API ErrorCode TDioPort_setDiInversePort(Obj *p, uint8_t v) { pset(p, "DiInverse", v); return Success; }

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

__attribute__((constructor)) static void dio_init(void) { g_on_do_write = dio_on_do_write; }
