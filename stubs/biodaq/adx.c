/*
 * adx.c - STAND-IN (see biodaq.h): the low-level "BioDaq.dll" entry points of part 001
 * (AdxDevice*, AdxProperty*, AdxEvent*, AdxAi*, AdxAo*, AdxDi*, AdxDo*, counters) over the same two
 * simulated devices and the same wiring. A device handle is an AdxDev; each has one module of each
 * type (AI, AO, DIO, counter), an AdxMod whose properties are answered from the model and stored
 * per module when written. Device and module events are Mono wait handles (see ev_new).
 */
#include "biodaq.h"
#include <dlfcn.h>

/* ModuleType, AccessMode and PropertyId numbers as the managed enums give them */
enum { MOD_DEVICE = 2, MOD_AI = 3, MOD_AO = 4, MOD_DIO = 5, MOD_CNTR = 6 };
enum {
    CFG_Number = 0, CFG_Description = 1, CFG_DeviceBoardID = 3, CFG_DeviceBoardVersion = 4,
    CFG_DeviceDllVersion = 5, CFG_DeviceDriverVersion = 6, CFG_DeviceHotResetPreventable = 7,
    CFG_DeviceLoadingTimeInit = 9, CFG_DeviceLocation = 10, CFG_DevicePrivateRegionLength = 11,
    CFG_DeviceProductID = 12, CFG_DeviceSupportedEvents = 13, CFG_DeviceSupportedTerminalBoardTypes = 14,
    CFG_DeviceTerminalBoardType = 15, CFG_ChannelCount = 18, CFG_ConvertClockRatePerChannel = 23,
    CFG_DiScanPortCount = 34, CFG_DiScanPortStart = 35, CFG_DoScanPortCount = 53, CFG_DoScanPortStart = 54,
    CFG_FeatureChannelNumberMax = 70, CFG_FeatureConvertClockRateRange = 73, CFG_FeatureDataSize = 76,
    CFG_FeatureOsDelayCountRange = 115, CFG_FeaturePoHiPeriodRange = 118, CFG_FeaturePoLoPeriodRange = 119,
    CFG_FeaturePortsCount = 120, CFG_FeatureResolutionInBit = 122, CFG_FeatureTmrFrequencyRange = 129,
    CFG_FeatureVrgTypes = 139, CFG_OsDelayCountOfCounters = 144, CFG_PoHiPeriodOfCounters = 145,
    CFG_PoLoPeriodOfCounters = 146, CFG_ScanChannelCount = 147, CFG_ScanChannelStart = 148,
    CFG_TmrFrequencyOfCounters = 153, CFG_VrgTypeOfChannels = 167, PROP_COUNT = 169
};
#define WRITABLE 1   /* PropertyAttribute.Writable */

typedef struct AdxDev AdxDev;
typedef struct Ivl { int32_t type; double min, max; } Ivl;   /* MathInterval */

/* a wait handle the managed side can wait on; see ev_new */
typedef struct Ev { int id; void *handle; void *domain; } Ev;

/* a snap armed on a DI line interrupt: ports or counters start..start+count-1 */
typedef struct Snap { int on, start, count; uint8_t port[DI_PORTS]; int32_t load[CNTR_CH], hold[CNTR_CH]; } Snap;
#define CMP_MAX 256

typedef struct AdxMod {
    int type;
    AdxDev *dev;
    double val[PROP_COUNT][AI_CH];  /* written values */
    uint8_t set[PROP_COUNT];        /* 1 once written */
    int status[1024];               /* last status of each event id (AdxEventGetLastStatus) */
    Ev ev[1024];                    /* wait handle of each event id */
    /* a buffered operation; DIO: buf[0] DI, buf[1] DO */
    void *buf[2]; int count[2]; int flags; volatile int run; pthread_t worker; int hasWorker;
    int64_t base[CNTR_CH];          /* counter: edges at start */
    int cmode[CNTR_CH];             /* counter: what each counter does (0 idle, 1 one-shot ...) */
    Snap snap[DI_PORTS * 8];        /* DIO, counter: snaps on DiintOfChannel0 + line */
    int32_t cmp[CNTR_CH][CMP_MAX]; int ncmp[CNTR_CH], cmpNext[CNTR_CH];   /* counter: compare values */
} AdxMod;

struct AdxDev {
    int mode;
    Dev *d;
    AdxMod mods[4];                 /* AI, AO, DIO, counter */
    Ev ev[3];                       /* EvtDeviceRemoved .. EvtPropertyChanged */
    AdxDev *next;
};

static AdxDev *g_open;
static int g_loadingInit[DEV_COUNT];   /* CFG_DeviceLoadingTimeInit of each device */

/* ---- handles: only live ones are accepted ---- */
static AdxDev *dev_of(void *h)
{
    lock();
    AdxDev *r = NULL;
    for (AdxDev *a = g_open; a && !r; a = a->next)
        if ((void *)a == h) r = a;
    unlock();
    return r;
}

static AdxMod *mod_of(void *h, int type)
{
    lock();
    AdxMod *r = NULL;
    for (AdxDev *a = g_open; a && !r; a = a->next)
        for (int i = 0; i < 4; i++)
            if ((void *)&a->mods[i] == h && (type == 0 || a->mods[i].type == type)) r = &a->mods[i];
    unlock();
    return r;
}

/* ---- events: a Mono wait handle (an AutoResetEvent the stand-in makes through the embedding API) */
typedef void *(*mono_fn)();
static mono_fn m_domain_get, m_thread_attach, m_corlib, m_class_from_name, m_object_new, m_method,
    m_invoke, m_gchandle_new, m_unbox, m_get_root_domain;

static int mono_ok(void)
{
    static int ok = -1;
    if (ok >= 0) return ok;
#define M(v, n) v = (mono_fn)dlsym(RTLD_DEFAULT, n)
    M(m_get_root_domain, "mono_get_root_domain"); M(m_domain_get, "mono_domain_get"); M(m_thread_attach, "mono_thread_attach");
    M(m_corlib, "mono_get_corlib"); M(m_class_from_name, "mono_class_from_name");
    M(m_object_new, "mono_object_new"); M(m_method, "mono_class_get_method_from_name");
    M(m_invoke, "mono_runtime_invoke"); M(m_gchandle_new, "mono_gchandle_new"); M(m_unbox, "mono_object_unbox");
#undef M
    ok = m_get_root_domain && m_domain_get && m_thread_attach && m_corlib && m_class_from_name && m_object_new &&
         m_method && m_invoke && m_gchandle_new && m_unbox;
    return ok;
}

/* the calling thread's application domain; a thread the runtime does not know joins dom */
static void *ev_domain(void *dom)
{
    void *cur = m_domain_get();
    if (cur) return cur;
    return m_thread_attach(dom ? dom : m_get_root_domain()) ? m_domain_get() : NULL;
}

static void *ev_call(void *obj, const char *name, int nargs, void **args)
{
    void *cls = m_class_from_name(m_corlib(), "System.Threading", "EventWaitHandle");
    void *mth = m_method(cls, name, nargs);
    return mth ? m_invoke(mth, obj, args, NULL) : NULL;
}

static void ev_new(Ev *e, int id)
{
    e->id = id;
    if (e->handle || !mono_ok()) return;
    void *dom = ev_domain(NULL);
    e->domain = dom;
    void *cls = m_class_from_name(m_corlib(), "System.Threading", "AutoResetEvent");
    void *obj = m_object_new(dom, cls);
    int initial = 0;
    void *args[1] = { &initial };
    void *ctor = m_method(cls, ".ctor", 1);
    m_invoke(ctor, obj, args, NULL);
    m_gchandle_new(obj, 1);                        /* kept for the device's lifetime */
    e->handle = obj;
}

static void ev_set(Ev *e)
{
    if (e->handle && ev_domain(e->domain)) ev_call(e->handle, "Set", 0, NULL);
}

/* the native handle (WaitHandle.Handle) of an event */
static void *ev_native(Ev *e)
{
    void *cls = m_class_from_name(m_corlib(), "System.Threading", "WaitHandle");
    void *get = m_method(cls, "get_Handle", 0);
    void *boxed = m_invoke(get, e->handle, NULL, NULL);
    return boxed ? *(void **)m_unbox(boxed) : NULL;
}

/* ---- devices ---- */
API ErrorCode AdxDeviceOpen(int number, int mode, void **handle)
{
    if (handle) *handle = NULL;
    if (!handle) return ErrorBufferIsNull;
    if (number < 0 || number >= DEV_COUNT) return ErrorDeviceNotExist;
    AdxDev *a = calloc(1, sizeof *a);
    a->mode = mode;
    a->d = &g_devs[number];
    for (int i = 0; i < 4; i++) { a->mods[i].type = MOD_AI + i; a->mods[i].dev = a; }
    lock();
    a->next = g_open;
    g_open = a;
    unlock();
    *handle = a;
    return Success;
}

static void mod_stop(AdxMod *m)
{
    m->run = 0;
    if (m->hasWorker) { pthread_join(m->worker, NULL); m->hasWorker = 0; }
}

API ErrorCode AdxDeviceClose(void *h)
{
    AdxDev *a = dev_of(h);
    if (!a) return ErrorHandleNotValid;
    lock();
    for (AdxDev **p = &g_open; *p; p = &(*p)->next)
        if (*p == a) { *p = a->next; break; }
    unlock();
    for (int i = 0; i < 4; i++) { mod_stop(&a->mods[i]); free(a->mods[i].buf[0]); free(a->mods[i].buf[1]); }
    free(a);   /* the Mono events stay with their GC handles */
    return Success;
}

/* state: what to reset, as bits: 1 the digital outputs, 2 the analog outputs (0: both) */
API ErrorCode AdxDeviceReset(void *h, int state)
{
    AdxDev *a = dev_of(h);
    if (!a) return ErrorHandleNotValid;
    if (state == 0) state = 3;
    if (state & 1) for (int p = 0; p < DO_PORTS; p++) dev_write_do(a->d, p, 0);
    if (state & 2) { lock(); for (int k = 0; k < AO_CH; k++) a->d->ao[k] = 0; unlock(); }
    return Success;
}

API ErrorCode AdxDeviceGetModuleHandle(void *h, int type, int index, void **module)
{
    if (module) *module = NULL;
    AdxDev *a = dev_of(h);
    if (!a) return ErrorHandleNotValid;
    if (type < MOD_AI || type > MOD_CNTR) return ErrorFuncNotSpted;
    if (index != 0) return ErrorParamOutOfRange;   /* one module of each type */
    *module = &a->mods[type - MOD_AI];
    return Success;
}

API ErrorCode AdxDeviceRefreshProperties(void *h) { return dev_of(h) ? Success : ErrorHandleNotValid; }

/* no window system here */
API ErrorCode AdxDeviceShowConfigDialogBox(void *h, void *parent, void *rect, int src, int modal, void **dlg)
{
    (void)parent; (void)rect; (void)src; (void)modal;
    if (dlg) *dlg = NULL;
    return dev_of(h) ? ErrorFuncNotSpted : ErrorHandleNotValid;
}

static ErrorCode dev_region(void *h, uint8_t *mem, int size, int offset, int length, uint8_t *data, int write)
{
    if (!dev_of(h)) return ErrorHandleNotValid;
    if (!data) return ErrorBufferIsNull;
    if (offset < 0 || length < 0 || offset + length > size) return ErrorParamOutOfRange;
    lock();
    if (write) memcpy(mem + offset, data, length); else memcpy(data, mem + offset, length);
    unlock();
    return Success;
}

#define D(h) (dev_of(h) ? ((AdxDev *)(h))->d : &g_devs[0])
API ErrorCode AdxDeviceReadPorts(void *h, int start, int length, uint8_t *data)
{ return dev_region(h, D(h)->regs[0], 256, start, length, data, 0); }
API ErrorCode AdxDeviceWritePorts(void *h, int start, int length, uint8_t *data)
{ return dev_region(h, D(h)->regs[0], 256, start, length, data, 1); }
API ErrorCode AdxDevicePrivateRegionRead(void *h, int signature, int length, uint8_t *data)
{ (void)signature; return dev_region(h, D(h)->priv, sizeof g_devs[0].priv, 0, length, data, 0); }
API ErrorCode AdxDevicePrivateRegionWrite(void *h, int signature, int length, uint8_t *data)
{ (void)signature; return dev_region(h, D(h)->priv, sizeof g_devs[0].priv, 0, length, data, 1); }

/* ---- properties ---- */
enum { P_INT = 1, P_DBL, P_IVL, P_STR };
typedef struct PDesc { int id, type, kind, count, attr; double def; Ivl range; } PDesc;
/* each property of the model: module type, value kind, element count, attribute, default, valid range */
static const PDesc g_props[] = {
    { CFG_Number, MOD_DEVICE, P_INT, 1, 0, 0, {0} },
    { CFG_Description, MOD_DEVICE, P_STR, DESC_LEN, 0, 0, {0} },
    { CFG_DeviceBoardID, MOD_DEVICE, P_INT, 1, WRITABLE, 0, {0, 0, 15} },
    { CFG_DeviceBoardVersion, MOD_DEVICE, P_STR, 32, 0, 0, {0} },
    { CFG_DeviceDllVersion, MOD_DEVICE, P_STR, 32, 0, 0, {0} },
    { CFG_DeviceDriverVersion, MOD_DEVICE, P_STR, 32, 0, 0, {0} },
    { CFG_DeviceHotResetPreventable, MOD_DEVICE, P_INT, 1, 0, 0, {0} },
    { CFG_DeviceLoadingTimeInit, MOD_DEVICE, P_INT, 1, WRITABLE, 0, {0, 0, 1} },
    { CFG_DeviceLocation, MOD_DEVICE, P_STR, 32, 0, 0, {0} },
    { CFG_DevicePrivateRegionLength, MOD_DEVICE, P_INT, 1, 0, 0, {0} },
    { CFG_DeviceProductID, MOD_DEVICE, P_INT, 1, 0, 0, {0} },
    { CFG_DeviceSupportedEvents, MOD_DEVICE, P_INT, 3, 0, 0, {0} },
    { CFG_DeviceSupportedTerminalBoardTypes, MOD_DEVICE, P_INT, 1, 0, 0, {0} },
    { CFG_DeviceTerminalBoardType, MOD_DEVICE, P_INT, 1, WRITABLE, 0, {0, 0, 0} },
    { CFG_ChannelCount, MOD_AI, P_INT, 1, 0, AI_CH, {0} },
    { CFG_FeatureChannelNumberMax, MOD_AI, P_INT, 1, 0, AI_CH - 1, {0} },
    { CFG_FeatureResolutionInBit, MOD_AI, P_INT, 1, 0, AI_RAW_BITS, {0} },
    { CFG_FeatureDataSize, MOD_AI, P_INT, 1, 0, 2, {0} },
    { CFG_FeatureVrgTypes, MOD_AI, P_INT, 4, 0, 0, {0} },
    { CFG_VrgTypeOfChannels, MOD_AI, P_INT, AI_CH, WRITABLE, 3, {0, 3, 6} },
    { CFG_ScanChannelStart, MOD_AI, P_INT, 1, WRITABLE, 0, {0, 0, AI_CH - 1} },
    { CFG_ScanChannelCount, MOD_AI, P_INT, 1, WRITABLE, 1, {0, 1, AI_CH} },
    { CFG_FeatureConvertClockRateRange, MOD_AI, P_IVL, 1, 0, 0, {0, 1, 100000} },
    { CFG_ConvertClockRatePerChannel, MOD_AI, P_DBL, 1, WRITABLE, 1000, {0, 1, 100000} },
    { CFG_ChannelCount, MOD_AO, P_INT, 1, 0, AO_CH, {0} },
    { CFG_FeatureChannelNumberMax, MOD_AO, P_INT, 1, 0, AO_CH - 1, {0} },
    { CFG_FeatureResolutionInBit, MOD_AO, P_INT, 1, 0, AO_RAW_BITS, {0} },
    { CFG_FeatureDataSize, MOD_AO, P_INT, 1, 0, 2, {0} },
    { CFG_FeatureVrgTypes, MOD_AO, P_INT, 4, 0, 0, {0} },
    { CFG_VrgTypeOfChannels, MOD_AO, P_INT, AO_CH, WRITABLE, 3, {0, 3, 6} },
    { CFG_ScanChannelStart, MOD_AO, P_INT, 1, WRITABLE, 0, {0, 0, AO_CH - 1} },
    { CFG_ScanChannelCount, MOD_AO, P_INT, 1, WRITABLE, 1, {0, 1, AO_CH} },
    { CFG_FeaturePortsCount, MOD_DIO, P_INT, 1, 0, DI_PORTS, {0} },
    { CFG_DiScanPortStart, MOD_DIO, P_INT, 1, WRITABLE, 0, {0, 0, DI_PORTS - 1} },
    { CFG_DiScanPortCount, MOD_DIO, P_INT, 1, WRITABLE, 1, {0, 1, DI_PORTS} },
    { CFG_DoScanPortStart, MOD_DIO, P_INT, 1, WRITABLE, 0, {0, 0, DO_PORTS - 1} },
    { CFG_DoScanPortCount, MOD_DIO, P_INT, 1, WRITABLE, 1, {0, 1, DO_PORTS} },
    { CFG_ChannelCount, MOD_CNTR, P_INT, 1, 0, CNTR_CH, {0} },
    { CFG_FeatureTmrFrequencyRange, MOD_CNTR, P_IVL, 1, 0, 0, {0, 0.1, 1e6} },
    { CFG_TmrFrequencyOfCounters, MOD_CNTR, P_DBL, CNTR_CH, WRITABLE, 1000, {0, 0.1, 1e6} },
    { CFG_FeaturePoHiPeriodRange, MOD_CNTR, P_IVL, 1, 0, 0, {0, 1e-6, 10} },
    { CFG_FeaturePoLoPeriodRange, MOD_CNTR, P_IVL, 1, 0, 0, {0, 1e-6, 10} },
    { CFG_PoHiPeriodOfCounters, MOD_CNTR, P_DBL, CNTR_CH, WRITABLE, 0.001, {0, 1e-6, 10} },
    { CFG_PoLoPeriodOfCounters, MOD_CNTR, P_DBL, CNTR_CH, WRITABLE, 0.001, {0, 1e-6, 10} },
    /* one-shot delay: counts of the stand-in's 1 kHz clock */
    { CFG_FeatureOsDelayCountRange, MOD_CNTR, P_IVL, 1, 0, 0, {0, 2, 65535} },
    { CFG_OsDelayCountOfCounters, MOD_CNTR, P_INT, CNTR_CH, WRITABLE, 100, {0, 2, 65535} },
};

static const PDesc *pdesc(int type, int id)
{
    for (size_t i = 0; i < sizeof g_props / sizeof g_props[0]; i++)
        if (g_props[i].type == type && g_props[i].id == id) return &g_props[i];
    return NULL;
}

static int esize(int kind) { return kind == P_INT ? 4 : kind == P_DBL ? 8 : kind == P_IVL ? (int)sizeof(Ivl) : 2; }

/* the module's value i of property p: written, or from the model */
static double pval(AdxMod *m, AdxDev *a, const PDesc *p, int i)
{
    Dev *d = a->d;
    switch (p->id) {
    case CFG_Number: return d->number;
    case CFG_DeviceBoardID: return d->boardId;
    case CFG_DeviceTerminalBoardType: return d->terminalBoard;
    case CFG_DeviceLoadingTimeInit: return g_loadingInit[d->number];
    case CFG_DevicePrivateRegionLength: return sizeof d->priv;
    case CFG_DeviceSupportedEvents: return EvtDeviceRemoved + i;
    case CFG_FeatureVrgTypes: return 3 + i;
    }
    return m && m->set[p->id] ? m->val[p->id][i] : p->def;
}

static void pstr(AdxDev *a, int id, char16_t *out, int n)
{
    wchar_t w[DESC_LEN];
    if (id == CFG_Description) wcscpy(w, a->d->desc);
    else if (id == CFG_DeviceBoardVersion) wcscpy(w, L"1.0");
    else if (id == CFG_DeviceLocation) swprintf(w, DESC_LEN, L"simulated slot %d", a->d->number);
    else wcscpy(w, L"1.0 stand-in");
    int i = 0;
    for (; w[i] && i < n - 1; i++) out[i] = (char16_t)w[i];
    out[i] = 0;
}

/* the handle of a device or of one of its modules */
static AdxMod *prop_target(void *h, AdxDev **dev)
{
    AdxMod *m = mod_of(h, 0);
    *dev = m ? m->dev : dev_of(h);
    return m;
}

static int plen(AdxDev *a, const PDesc *p)
{
    if (p->kind != P_STR) return p->count * esize(p->kind);
    char16_t s[DESC_LEN];
    pstr(a, p->id, s, DESC_LEN);
    int n = 0;
    while (s[n]) n++;
    return (n + 1) * 2;
}

API ErrorCode AdxPropertyRead(void *h, int id, int size, void *buffer, int *dataLength, int *attribute)
{
    AdxDev *a;
    AdxMod *m = prop_target(h, &a);
    if (!a) return ErrorHandleNotValid;
    const PDesc *p = pdesc(m ? m->type : MOD_DEVICE, id);
    if (!p) return ErrorPropNotSpted;
    int len = plen(a, p);
    if (dataLength) *dataLength = len;
    if (attribute) *attribute = p->attr;
    if (!buffer) return size == 0 ? Success : ErrorBufferIsNull;
    if (p->kind == P_STR) {
        if (size < len) return ErrorBufferTooSmall;
        pstr(a, p->id, buffer, len / 2);
        return Success;
    }
    int n = size / esize(p->kind);
    if (n < 1) return ErrorBufferTooSmall;
    if (n > p->count) n = p->count;
    lock();
    for (int i = 0; i < n; i++) {
        if (p->kind == P_INT) ((int32_t *)buffer)[i] = (int32_t)pval(m, a, p, i);
        else if (p->kind == P_DBL) ((double *)buffer)[i] = pval(m, a, p, i);
        else ((Ivl *)buffer)[i] = p->range;
    }
    unlock();
    return Success;
}

API ErrorCode AdxPropertyWrite(void *h, int id, int length, void *buffer, int notifyNow)
{
    AdxDev *a;
    AdxMod *m = prop_target(h, &a);
    if (!a) return ErrorHandleNotValid;
    const PDesc *p = pdesc(m ? m->type : MOD_DEVICE, id);
    if (!p) return ErrorPropNotSpted;
    if (!(p->attr & WRITABLE)) return ErrorPropReadOnly;
    if (!buffer) return ErrorBufferIsNull;
    int n = length / esize(p->kind);
    if (n < 1 || n > p->count) return ErrorParamOutOfRange;
    double v[AI_CH];
    for (int i = 0; i < n; i++) {
        v[i] = p->kind == P_INT ? ((int32_t *)buffer)[i] : ((double *)buffer)[i];
        if (v[i] < p->range.min || v[i] > p->range.max) return ErrorPropValueOutOfRange;
    }
    lock();
    if (p->id == CFG_DeviceBoardID) a->d->boardId = (int)v[0];
    else if (p->id == CFG_DeviceTerminalBoardType) a->d->terminalBoard = (int)v[0];
    else if (p->id == CFG_DeviceLoadingTimeInit) g_loadingInit[a->d->number] = (int)v[0];
    else {
        if (!m->set[p->id]) for (int i = 0; i < p->count; i++) m->val[p->id][i] = p->def;
        for (int i = 0; i < n; i++) m->val[p->id][i] = v[i];
        m->set[p->id] = 1;
    }
    unlock();
    if (notifyNow) {
        /* every open handle of this device sees its property change */
        Ev *list[64]; int n = 0;
        lock();
        for (AdxDev *o = g_open; o && n < 64; o = o->next)
            if (o->d == a->d) list[n++] = &o->ev[EvtPropertyChanged];
        unlock();
        for (int i = 0; i < n; i++) ev_set(list[i]);
    }
    return Success;
}

/* ---- events ---- */
API ErrorCode AdxEventGetHandle(void *h, int id, void **handle)
{
    if (handle) *handle = NULL;
    AdxDev *a = dev_of(h);
    AdxMod *m = a ? NULL : mod_of(h, 0);
    if (!a && !m) return ErrorHandleNotValid;
    if (a ? id < EvtDeviceRemoved || id > EvtPropertyChanged : id <= EvtPropertyChanged || id >= 1024) return ErrorEventNotSpted;
    if (!mono_ok()) return ErrorFuncNotSpted;
    Ev *e = a ? &a->ev[id] : &m->ev[id];
    ev_new(e, id);
    *handle = e->handle ? ev_native(e) : NULL;
    return *handle ? Success : ErrorFuncNotSpted;
}

/* sets the module's status of event id; the caller sets the returned wait handle (ev_set) outside the lock */
static Ev *mod_raise(AdxMod *m, int id, int status)
{
    m->status[id] = status;
    return &m->ev[id];
}

API ErrorCode AdxEventGetLastStatus(void *h, int id, int32_t *l, int32_t *r)
{
    AdxMod *m = mod_of(h, 0);
    if (!m) return dev_of(h) ? Success : ErrorHandleNotValid;
    if (id < 0 || id >= 1024) return ErrorEventNotSpted;
    if (l) *l = m->status[id];
    if (r) *r = 0;
    return Success;
}

API ErrorCode AdxEventClearFlag(void *h, int id, int l, int r)
{
    (void)l; (void)r;
    AdxMod *m = mod_of(h, 0);
    if (!m) return dev_of(h) ? Success : ErrorHandleNotValid;
    if (id < 0 || id >= 1024) return ErrorEventNotSpted;
    m->status[id] = 0;
    return Success;
}

/* ---- analog: raw codes scale linearly over the channel's value range ---- */
static const VrgInfo *ch_vrg(AdxMod *m, int ch)
{
    const PDesc *p = pdesc(m->type, CFG_VrgTypeOfChannels);
    return vrg_find((int)pval(m, m->dev, p, ch));
}

static uint16_t to_raw(const VrgInfo *v, double x, int bits)
{
    double full = (1 << bits) - 1;
    double c = (x - v->lo) / (v->hi - v->lo) * full + 0.5;
    return (uint16_t)(c < 0 ? 0 : c > full ? full : c);
}

static double from_raw(const VrgInfo *v, unsigned raw, int bits)
{
    return v->lo + raw * (v->hi - v->lo) / ((1 << bits) - 1);
}

API ErrorCode AdxAiReadSamples(void *h, int chStart, int chCount, uint16_t *raw, double *scaled)
{
    AdxMod *m = mod_of(h, MOD_AI);
    if (!m) return ErrorHandleNotValid;
    if (!raw && !scaled) return ErrorBufferIsNull;
    if (chStart < 0 || chStart >= AI_CH || chCount < 1 || chCount > AI_CH) return ErrorParamOutOfRange;
    for (int i = 0; i < chCount; i++) {
        int ch = (chStart + i) % AI_CH;
        const VrgInfo *v = ch_vrg(m, ch);
        lock();
        double x = wire_volts(m->dev->d, ch);
        unlock();
        if (x < v->lo) x = v->lo;
        if (x > v->hi) x = v->hi;
        uint16_t c = to_raw(v, x, AI_RAW_BITS);
        if (raw) raw[i] = c;
        if (scaled) scaled[i] = from_raw(v, c, AI_RAW_BITS);
    }
    return Success;
}

API ErrorCode AdxAoWriteSamples(void *h, int chStart, int chCount, uint16_t *raw, double *scaled)
{
    AdxMod *m = mod_of(h, MOD_AO);
    if (!m) return ErrorHandleNotValid;
    if (!raw && !scaled) return ErrorBufferIsNull;
    if (chStart < 0 || chStart >= AO_CH || chCount < 1 || chCount > AO_CH) return ErrorParamOutOfRange;
    for (int i = 0; i < chCount; i++) {
        int ch = (chStart + i) % AO_CH;
        const VrgInfo *v = ch_vrg(m, ch);
        double x;
        if (scaled) {
            x = scaled[i];
            if (x < v->lo || x > v->hi) return ErrorParamOutOfRange;
        } else {
            if (raw[i] > (1 << AO_RAW_BITS) - 1) return ErrorParamOutOfRange;
            x = from_raw(v, raw[i], AO_RAW_BITS);
        }
        lock();
        m->dev->d->ao[ch] = x;
        unlock();
    }
    return Success;
}

/* ---- buffered operations: one worker per module ---- */
static int iprop(AdxMod *m, int id) { return (int)pval(m, m->dev, pdesc(m->type, id), 0); }

/* moves one sample (index i of the buffer) between the buffer and the wiring */
static void bfd_step(AdxMod *m, int i)
{
    Dev *d = m->dev->d;
    void *buf = m->buf[m->flags >> 1];
    if (m->type == MOD_AI) {
        int ch = iprop(m, CFG_ScanChannelStart) + i % iprop(m, CFG_ScanChannelCount);
        const VrgInfo *v = ch_vrg(m, ch % AI_CH);
        lock();
        double x = wire_volts(d, ch % AI_CH);
        unlock();
        ((uint16_t *)buf)[i] = to_raw(v, x < v->lo ? v->lo : x > v->hi ? v->hi : x, AI_RAW_BITS);
    } else if (m->type == MOD_AO) {
        int ch = (iprop(m, CFG_ScanChannelStart) + i % iprop(m, CFG_ScanChannelCount)) % AO_CH;
        double x = from_raw(ch_vrg(m, ch), ((uint16_t *)buf)[i] & 0xFFF, AO_RAW_BITS);
        lock();
        d->ao[ch] = x;
        unlock();
    } else {
        /* DIO: flags >= 2 marks buffered DO, else buffered DI */
        if (m->flags & 2) {
            int p = (iprop(m, CFG_DoScanPortStart) + i % iprop(m, CFG_DoScanPortCount)) % DO_PORTS;
            dev_write_do(d, p, ((uint8_t *)buf)[i]);
        } else {
            int p = (iprop(m, CFG_DiScanPortStart) + i % iprop(m, CFG_DiScanPortCount)) % DI_PORTS;
            lock();
            ((uint8_t *)buf)[i] = d->doPort[p];
            unlock();
        }
    }
}

static int ev_ready(AdxMod *m)
{
    return m->type == MOD_AI ? EvtBufferedAiDataReady : m->type == MOD_AO ? EvtBufferedAoDataTransmitted
         : (m->flags & 2) ? EvtBufferedDoDataTransmitted : EvtBufferedDiDataReady;
}

static int ev_stopped(AdxMod *m)
{
    return m->type == MOD_AI ? EvtBufferedAiStopped : m->type == MOD_AO ? EvtBufferedAoStopped
         : (m->flags & 2) ? EvtBufferedDoStopped : EvtBufferedDiStopped;
}

/* one pass over the buffer, or passes until stopped */
static void *bfd_worker(void *arg)
{
    AdxMod *m = arg;
    do {
        for (int i = 0; i < m->count[m->flags >> 1] && m->run; i++) bfd_step(m, i);
        ev_set(mod_raise(m, ev_ready(m), m->count[m->flags >> 1]));
        if (!(m->flags & 1)) sleep_ms(10);
    } while (m->run && !(m->flags & 1));
    ev_set(mod_raise(m, ev_stopped(m), 1));
    return NULL;
}

/* d: 1 the DO buffer of a DIO module, else 0 */
static ErrorCode bfd_prepare(void *h, int type, int d, int count, int size, void **data)
{
    if (data) *data = NULL;
    AdxMod *m = mod_of(h, type);
    if (!m) return ErrorHandleNotValid;
    if (!data) return ErrorBufferIsNull;
    if (count < 1) return ErrorParamOutOfRange;
    mod_stop(m);
    free(m->buf[d]);
    m->buf[d] = calloc(count, size);
    m->count[d] = count;
    *data = m->buf[d];
    return Success;
}

/* flags: 1 once, 2 buffered DO; async runs it on the worker */
static ErrorCode bfd_run(void *h, int type, int flags, int async)
{
    AdxMod *m = mod_of(h, type);
    if (!m) return ErrorHandleNotValid;
    if (!m->buf[flags >> 1]) return ErrorFuncNotInited;
    mod_stop(m);
    m->flags = flags;
    m->run = 1;
    if (!async) { bfd_worker(m); m->run = 0; return Success; }
    m->hasWorker = pthread_create(&m->worker, NULL, bfd_worker, m) == 0;
    return Success;
}

static ErrorCode bfd_stop(void *h, int type)
{
    AdxMod *m = mod_of(h, type);
    if (!m) return ErrorHandleNotValid;
    mod_stop(m);
    return Success;
}

static ErrorCode bfd_release(void *h, int type, int d)
{
    AdxMod *m = mod_of(h, type);
    if (!m) return ErrorHandleNotValid;
    mod_stop(m);
    free(m->buf[d]);
    m->buf[d] = NULL;
    m->count[d] = 0;
    return Success;
}

API ErrorCode AdxBufferedAiPrepare(void *h, int n, void **d) { return bfd_prepare(h, MOD_AI, 0, n, 2, d); }
API ErrorCode AdxBufferedAiRunOnce(void *h, int async) { return bfd_run(h, MOD_AI, 1, async); }
API ErrorCode AdxBufferedAiRun(void *h) { return bfd_run(h, MOD_AI, 0, 1); }
API ErrorCode AdxBufferedAiStop(void *h) { return bfd_stop(h, MOD_AI); }
API ErrorCode AdxBufferedAiRelease(void *h) { return bfd_release(h, MOD_AI, 0); }
API ErrorCode AdxBufferedAoPrepare(void *h, int n, void **d) { return bfd_prepare(h, MOD_AO, 0, n, 2, d); }
API ErrorCode AdxBufferedAoRunOnce(void *h, int async) { return bfd_run(h, MOD_AO, 1, async); }
API ErrorCode AdxBufferedAoRun(void *h) { return bfd_run(h, MOD_AO, 0, 1); }
/* action 0 keeps the buffer for another run, any other releases it */
API ErrorCode AdxBufferedAoStop(void *h, int action) { return action ? bfd_release(h, MOD_AO, 0) : bfd_stop(h, MOD_AO); }
API ErrorCode AdxBufferedAoRelease(void *h) { return bfd_release(h, MOD_AO, 0); }
API ErrorCode AdxBufferedDiPrepare(void *h, int n, void **d) { return bfd_prepare(h, MOD_DIO, 0, n, 1, d); }
API ErrorCode AdxBufferedDiRunOnce(void *h, int async) { return bfd_run(h, MOD_DIO, 1, async); }
API ErrorCode AdxBufferedDiRun(void *h) { return bfd_run(h, MOD_DIO, 0, 1); }
API ErrorCode AdxBufferedDiStop(void *h) { return bfd_stop(h, MOD_DIO); }
API ErrorCode AdxBufferedDiRelease(void *h) { return bfd_release(h, MOD_DIO, 0); }
API ErrorCode AdxBufferedDoPrepare(void *h, int n, void **d) { return bfd_prepare(h, MOD_DIO, 1, n, 1, d); }
API ErrorCode AdxBufferedDoRunOnce(void *h, int async) { return bfd_run(h, MOD_DIO, 3, async); }
API ErrorCode AdxBufferedDoRun(void *h) { return bfd_run(h, MOD_DIO, 2, 1); }
API ErrorCode AdxBufferedDoStop(void *h, int action) { return action ? bfd_release(h, MOD_DIO, 1) : bfd_stop(h, MOD_DIO); }
API ErrorCode AdxBufferedDoRelease(void *h) { return bfd_release(h, MOD_DIO, 1); }

/* raw samples of the scan channels, chOffset: the scan position of the first one */
API ErrorCode AdxBufferedAiScaleData(void *h, uint16_t *raw, double *scaled, int count, int *chOffset)
{
    AdxMod *m = mod_of(h, MOD_AI);
    if (!m) return ErrorHandleNotValid;
    if (!raw || !scaled || !chOffset) return ErrorBufferIsNull;
    int start = iprop(m, CFG_ScanChannelStart), n = iprop(m, CFG_ScanChannelCount);
    for (int i = 0; i < count; i++) {
        int pos = (*chOffset + i) % n;
        scaled[i] = from_raw(ch_vrg(m, (start + pos) % AI_CH), raw[i], AI_RAW_BITS);
    }
    *chOffset = (*chOffset + count) % n;
    return Success;
}

API ErrorCode AdxBufferedAoScaleData(void *h, double *scaled, uint16_t *raw, int count, int *chOffset)
{
    AdxMod *m = mod_of(h, MOD_AO);
    if (!m) return ErrorHandleNotValid;
    if (!raw || !scaled || !chOffset) return ErrorBufferIsNull;
    int start = iprop(m, CFG_ScanChannelStart), n = iprop(m, CFG_ScanChannelCount);
    for (int i = 0; i < count; i++) {
        const VrgInfo *v = ch_vrg(m, (start + (*chOffset + i) % n) % AO_CH);
        if (scaled[i] < v->lo || scaled[i] > v->hi) return ErrorParamOutOfRange;
        raw[i] = to_raw(v, scaled[i], AO_RAW_BITS);
    }
    *chOffset = (*chOffset + count) % n;
    return Success;
}

/* ---- digital ---- */
#define PORTS_OK(s, n, max) ((s) >= 0 && (n) >= 1 && (s) + (n) <= (max))
API ErrorCode AdxDiReadPorts(void *h, int start, int count, uint8_t *buf)
{
    AdxMod *m = mod_of(h, MOD_DIO);
    if (!m) return ErrorHandleNotValid;
    if (!buf) return ErrorBufferIsNull;
    if (!PORTS_OK(start, count, DI_PORTS)) return ErrorParamOutOfRange;
    lock();
    for (int i = 0; i < count; i++) buf[i] = m->dev->d->doPort[start + i];
    unlock();
    return Success;
}

API ErrorCode AdxDiReadBit(void *h, int port, int bit, uint8_t *buf)
{
    uint8_t v;
    if (bit < 0 || bit > 7) return mod_of(h, MOD_DIO) ? ErrorParamOutOfRange : ErrorHandleNotValid;
    ErrorCode e = AdxDiReadPorts(h, port, 1, &v);
    if (e == Success) { if (!buf) return ErrorBufferIsNull; *buf = (v >> bit) & 1; }
    return e;
}

API ErrorCode AdxDoWritePorts(void *h, int start, int count, uint8_t *buf)
{
    AdxMod *m = mod_of(h, MOD_DIO);
    if (!m) return ErrorHandleNotValid;
    if (!buf) return ErrorBufferIsNull;
    if (!PORTS_OK(start, count, DO_PORTS)) return ErrorParamOutOfRange;
    for (int i = 0; i < count; i++) dev_write_do(m->dev->d, start + i, buf[i]);
    return Success;
}

API ErrorCode AdxDoReadBackPorts(void *h, int start, int count, uint8_t *buf)
{
    AdxMod *m = mod_of(h, MOD_DIO);
    if (!m) return ErrorHandleNotValid;
    if (!buf) return ErrorBufferIsNull;
    if (!PORTS_OK(start, count, DO_PORTS)) return ErrorParamOutOfRange;
    lock();
    for (int i = 0; i < count; i++) buf[i] = m->dev->d->doPort[start + i];
    unlock();
    return Success;
}

API ErrorCode AdxDoWriteBit(void *h, int port, int bit, uint8_t data)
{
    AdxMod *m = mod_of(h, MOD_DIO);
    if (!m) return ErrorHandleNotValid;
    if (!PORTS_OK(port, 1, DO_PORTS) || bit < 0 || bit > 7) return ErrorParamOutOfRange;
    lock();
    uint8_t v = m->dev->d->doPort[port];
    unlock();
    dev_write_do(m->dev->d, port, (data & 1) ? (v | 1 << bit) : (v & ~(1 << bit)));
    return Success;
}

API ErrorCode AdxDoReadBackBit(void *h, int port, int bit, uint8_t *buf)
{
    uint8_t v;
    if (bit < 0 || bit > 7) return mod_of(h, MOD_DIO) ? ErrorParamOutOfRange : ErrorHandleNotValid;
    ErrorCode e = AdxDoReadBackPorts(h, port, 1, &v);
    if (e == Success) { if (!buf) return ErrorBufferIsNull; *buf = (v >> bit) & 1; }
    return e;
}

/* ---- counters: edges on DO port 0 bit k count on counter k; what counter k puts out is what
 *      the meters read on it ---- */
enum { C_IDLE, C_EVENT, C_ONESHOT, C_TIMER, C_FREQ, C_PWMIN, C_PWMOUT, C_UPDOWN };

static AdxMod *cntr_range(void *h, int start, int count, ErrorCode *err)
{
    AdxMod *m = mod_of(h, MOD_CNTR);
    *err = !m ? ErrorHandleNotValid : !PORTS_OK(start, count, CNTR_CH) ? ErrorParamOutOfRange : Success;
    return *err == Success ? m : NULL;
}

typedef struct Shot { AdxMod *m; int k; int ms; } Shot;

/* a one-shot puts out its pulse after its delay: the EvtCtrOneShot status of the counter is set */
static void *oneshot_worker(void *arg)
{
    Shot *s = arg;
    sleep_ms(s->ms);
    lock();
    Ev *e = s->m->cmode[s->k] == C_ONESHOT ? mod_raise(s->m, EvtCtrOneShot + s->k, s->m->status[EvtCtrOneShot + s->k] + 1) : NULL;
    unlock();
    if (e) ev_set(e);
    free(s);
    return NULL;
}

static ErrorCode cntr_start(void *h, int start, int count, int mode)
{
    ErrorCode e;
    AdxMod *m = cntr_range(h, start, count, &e);
    if (!m) return e;
    Dev *d = m->dev->d;
    for (int k = start; k < start + count; k++) {
        lock();
        m->cmode[k] = mode;
        m->base[k] = d->edges[k];
        if (mode == C_TIMER) {
            d->outFreq[k] = pval(m, m->dev, pdesc(MOD_CNTR, CFG_TmrFrequencyOfCounters), k);
            d->outHi[k] = d->outLo[k] = 0.5 / d->outFreq[k];
        }
        if (mode == C_PWMOUT) {
            d->outHi[k] = pval(m, m->dev, pdesc(MOD_CNTR, CFG_PoHiPeriodOfCounters), k);
            d->outLo[k] = pval(m, m->dev, pdesc(MOD_CNTR, CFG_PoLoPeriodOfCounters), k);
            d->outFreq[k] = 1 / (d->outHi[k] + d->outLo[k]);
        }
        unlock();
        if (mode == C_ONESHOT) {
            Shot *s = malloc(sizeof *s);
            *s = (Shot){ m, k, (int)pval(m, m->dev, pdesc(MOD_CNTR, CFG_OsDelayCountOfCounters), k) };
            pthread_t t;
            if (pthread_create(&t, NULL, oneshot_worker, s) == 0) pthread_detach(t); else free(s);
        }
    }
    return Success;
}

API ErrorCode AdxCounterReset(void *h, int start, int count)
{
    ErrorCode e;
    AdxMod *m = cntr_range(h, start, count, &e);
    if (!m) return e;
    lock();
    for (int k = start; k < start + count; k++) {
        m->dev->d->outFreq[k] = m->dev->d->outHi[k] = m->dev->d->outLo[k] = 0;   /* its output stops */
        m->cmode[k] = C_IDLE;
    }
    unlock();
    return Success;
}

API ErrorCode AdxEventCountStart(void *h, int s, int n) { return cntr_start(h, s, n, C_EVENT); }
API ErrorCode AdxOneShotStart(void *h, int s, int n) { return cntr_start(h, s, n, C_ONESHOT); }
API ErrorCode AdxTimerPulseStart(void *h, int s, int n) { return cntr_start(h, s, n, C_TIMER); }
API ErrorCode AdxFrequencyMeasureStart(void *h, int s, int n) { return cntr_start(h, s, n, C_FREQ); }
API ErrorCode AdxPwmInStart(void *h, int s, int n) { return cntr_start(h, s, n, C_PWMIN); }
API ErrorCode AdxPwmOutStart(void *h, int s, int n) { return cntr_start(h, s, n, C_PWMOUT); }

API ErrorCode AdxUpDownCountStart(void *h, int s, int n, int reset)
{
    ErrorCode e;
    AdxMod *m = cntr_range(h, s, n, &e);
    if (!m) return e;
    int64_t keep[CNTR_CH];
    for (int k = s; k < s + n; k++) keep[k] = m->base[k];
    e = cntr_start(h, s, n, C_UPDOWN);
    if (!reset) for (int k = s; k < s + n; k++) m->base[k] = keep[k];
    return e;
}

API ErrorCode AdxUpDownCountValueReset(void *h, int s, int n)
{
    ErrorCode e;
    AdxMod *m = cntr_range(h, s, n, &e);
    if (!m) return e;
    lock();
    for (int k = s; k < s + n; k++) m->base[k] = m->dev->d->edges[k];
    unlock();
    return Success;
}

/* counts since the start of counters s..s+n-1 in the given mode */
static ErrorCode cntr_counts(void *h, int s, int n, int32_t *out, int mode)
{
    ErrorCode e;
    AdxMod *m = cntr_range(h, s, n, &e);
    if (!m) return e;
    if (!out) return ErrorBufferIsNull;
    lock();
    for (int k = s; k < s + n; k++) if (m->cmode[k] != mode) { unlock(); return ErrorFuncNotInited; }
    for (int k = s; k < s + n; k++) out[k - s] = (int32_t)(m->dev->d->edges[k] - m->base[k]);
    unlock();
    return Success;
}

API ErrorCode AdxEventCountRead(void *h, int s, int n, int32_t *v) { return cntr_counts(h, s, n, v, C_EVENT); }
API ErrorCode AdxUpDownCountRead(void *h, int s, int n, int32_t *v) { return cntr_counts(h, s, n, v, C_UPDOWN); }

API ErrorCode AdxFrequencyMeasureRead(void *h, int s, int n, double *f)
{
    ErrorCode e;
    AdxMod *m = cntr_range(h, s, n, &e);
    if (!m) return e;
    if (!f) return ErrorBufferIsNull;
    lock();
    for (int k = s; k < s + n; k++) f[k - s] = m->cmode[k] == C_FREQ ? m->dev->d->outFreq[k] : 0;
    unlock();
    return Success;
}

API ErrorCode AdxPwmInRead(void *h, int s, int n, double *hi, double *lo)
{
    ErrorCode e;
    AdxMod *m = cntr_range(h, s, n, &e);
    if (!m) return e;
    if (!hi || !lo) return ErrorBufferIsNull;
    lock();
    for (int k = s; k < s + n; k++) {
        hi[k - s] = m->cmode[k] == C_PWMIN ? m->dev->d->outHi[k] : 0;
        lo[k - s] = m->cmode[k] == C_PWMIN ? m->dev->d->outLo[k] : 0;
    }
    unlock();
    return Success;
}

/* ---- snaps and compares: a rising edge on DI line ch (DO port ch / 8, bit ch % 8) raises the snaps
 *      armed on DiintOfChannel0 + ch; an up-down count reaching its next compare value raises
 *      EvtUdCounter + counter. The status counts the events since the flag was cleared. ---- */
static void adx_on_do_write(Dev *d, int port, uint8_t before, uint8_t after)
{
    Ev *ev[64]; int n = 0;
    lock();
    for (AdxDev *a = g_open; a; a = a->next) {
        if (a->d != d) continue;
        for (int b = 0; b < 8; b++)
            for (AdxMod *m = &a->mods[MOD_DIO - MOD_AI]; m <= &a->mods[MOD_CNTR - MOD_AI]; m++) {
                Snap *s = &m->snap[port * 8 + b];
                if (!s->on || (before >> b & 1) || !(after >> b & 1)) continue;
                for (int i = 0; i < s->count; i++)
                    if (m->type == MOD_DIO) s->port[i] = d->doPort[s->start + i];
                    else s->hold[i] = (int32_t)(d->edges[s->start + i] - m->base[s->start + i]);
                int id = DiintOfChannel0 + port * 8 + b;
                if (n < 64) ev[n++] = mod_raise(m, id, m->status[id] + 1);
            }
        AdxMod *c = &a->mods[MOD_CNTR - MOD_AI];
        for (int k = 0; k < CNTR_CH && port == 0; k++)
            while (c->cmode[k] == C_UPDOWN && c->cmpNext[k] < c->ncmp[k] && d->edges[k] - c->base[k] >= c->cmp[k][c->cmpNext[k]]) {
                c->cmpNext[k]++;
                if (n < 64) ev[n++] = mod_raise(c, EvtUdCounter + k, c->status[EvtUdCounter + k] + 1);
            }
    }
    unlock();
    for (int i = 0; i < n; i++) ev_set(ev[i]);
}
__attribute__((constructor)) static void adx_init(void) { on_do_write(adx_on_do_write); }

/* DIO: a snaps the DI ports; counter: a (load) keeps the counts at the start, b (hold) those at the edge */
static ErrorCode snap_start(void *h, int type, int id, int start, int count, int max, void **a, void **b)
{
    if (a) *a = NULL;
    if (b) *b = NULL;
    AdxMod *m = mod_of(h, type);
    if (!m) return ErrorHandleNotValid;
    if (!a || (type == MOD_CNTR && !b)) return ErrorBufferIsNull;
    if (!PORTS_OK(start, count, max)) return ErrorParamOutOfRange;
    if (id < DiintOfChannel0 || id >= DiintOfChannel0 + DI_PORTS * 8) return ErrorParamNotSpted;
    Snap *s = &m->snap[id - DiintOfChannel0];
    lock();
    *s = (Snap){ 1, start, count };
    for (int i = 0; i < count && type == MOD_CNTR; i++) s->load[i] = (int32_t)(m->dev->d->edges[start + i] - m->base[start + i]);
    unlock();
    *a = type == MOD_DIO ? (void *)s->port : (void *)s->load;
    if (b) *b = s->hold;
    return Success;
}

static ErrorCode snap_stop(void *h, int type, int id)
{
    AdxMod *m = mod_of(h, type);
    if (!m) return ErrorHandleNotValid;
    if (id < DiintOfChannel0 || id >= DiintOfChannel0 + DI_PORTS * 8) return ErrorParamNotSpted;
    m->snap[id - DiintOfChannel0].on = 0;
    return Success;
}

API ErrorCode AdxDiSnapStart(void *h, int id, int s, int n, void **buf) { return snap_start(h, MOD_DIO, id, s, n, DI_PORTS, buf, NULL); }
API ErrorCode AdxDiSnapStop(void *h, int id) { return snap_stop(h, MOD_DIO, id); }
API ErrorCode AdxCounterSnapStart(void *h, int id, int s, int n, void **load, void **hold)
{ return snap_start(h, MOD_CNTR, id, s, n, CNTR_CH, load, hold); }
API ErrorCode AdxCounterSnapStop(void *h, int id) { return snap_stop(h, MOD_CNTR, id); }

/* the compare values of counter k: a table, or count values start + i * inc */
static ErrorCode cmp_set(void *h, int k, int count, const int32_t *table, int start, int inc)
{
    AdxMod *m = mod_of(h, MOD_CNTR);
    if (!m) return ErrorHandleNotValid;
    if (k < 0 || k >= CNTR_CH || count < 0 || count > CMP_MAX) return ErrorParamOutOfRange;
    lock();
    for (int i = 0; i < count; i++) m->cmp[k][i] = table ? table[i] : start + i * inc;
    m->ncmp[k] = count;
    m->cmpNext[k] = 0;
    unlock();
    return Success;
}

API ErrorCode AdxCounterCompareSetTable(void *h, int k, int n, int32_t *t) { return t ? cmp_set(h, k, n, t, 0, 0) : ErrorBufferIsNull; }
API ErrorCode AdxCounterCompareSetInterval(void *h, int k, int s, int inc, int n) { return cmp_set(h, k, n, NULL, s, inc); }
API ErrorCode AdxCounterCompareClear(void *h, int k) { return cmp_set(h, k, 0, NULL, 0, 0); }
