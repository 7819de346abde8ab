/*
 * core.c - STAND-IN for the native driver (see biodaq.h): the two simulated devices, the native
 * object model shared by every control, TArray, the base control (TDaqCtrlBase_*), the device
 * control (TDeviceCtrl_*), the driver helpers (Adx*) that the 002 part calls, and firmware.
 */
#include "biodaq.h"
#include <stdio.h>
#include <time.h>
#include <unistd.h>

Dev g_devs[DEV_COUNT];
pthread_mutex_t g_lock = PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP;
Ctrl *g_ctrls;
static void (*g_do_hooks[2])(Dev *d, int port, uint8_t before, uint8_t after);   /* dio.c, adx.c */

void lock(void) { pthread_mutex_lock(&g_lock); }
void unlock(void) { pthread_mutex_unlock(&g_lock); }

double now_sec(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec + ts.tv_nsec / 1e9;
}

void sleep_ms(int ms) { usleep(ms * 1000); }

__attribute__((constructor)) static void init_devices(void)
{
    for (int i = 0; i < DEV_COUNT; i++) {
        Dev *d = &g_devs[i];
        d->number = i;
        swprintf(d->desc, DESC_LEN, L"DemoDevice,BID#%d", i);
        d->boardId = i;
    }
}

/* ---- property store ---- */
static Prop *pfind(Obj *o, const char *name)
{
    if (!o) return NULL;
    for (int i = 0; i < o->nprops; i++)
        if (strcmp(o->props[i].name, name) == 0) return &o->props[i];
    return NULL;
}

double pget(Obj *o, const char *name, double def)
{
    lock();
    Prop *p = pfind(o, name);
    double v = p ? p->v : def;
    unlock();
    return v;
}

void pset(Obj *o, const char *name, double v)
{
    lock();
    Prop *p = pfind(o, name);
    if (!p && o->nprops < MAXPROP) {
        p = &o->props[o->nprops++];
        snprintf(p->name, sizeof p->name, "%s", name);
    }
    if (p) p->v = v;
    unlock();
}

int phas(Obj *o, const char *name)
{
    lock();
    int r = pfind(o, name) != NULL;
    unlock();
    return r;
}

/* ---- strings ---- */
void wput(void *dst, int nchars, const wchar_t *s)
{
    if (!dst || nchars <= 0) return;
    wchar_t *w = dst;
    int i = 0;
    for (; s && s[i] && i < nchars - 1; i++) w[i] = s[i];
    w[i] = 0;
}

int wlen0(const void *s) { return s ? (int)wcslen((const wchar_t *)s) : 0; }

/* ---- TArray ---- */
TArray *arr_new(int len, int size)
{
    TArray *a = calloc(1, sizeof *a);
    a->len = len;
    a->size = size;
    a->data = calloc(len > 0 ? len : 1, size);
    a->own = 1;
    return a;
}

TArray *arr_ints(int n, const int *v)
{
    TArray *a = arr_new(n, sizeof(int));
    memcpy(a->data, v, n * sizeof(int));
    return a;
}

TArray *arr_objs(Obj *objs, int n)
{
    TArray *a = calloc(1, sizeof *a);
    a->len = n;
    a->size = sizeof(Obj);
    a->data = (char *)objs;
    return a;
}

API void TArray_Dispose(TArray *a)
{
    if (!a) return;
    if (a->own) free(a->data);
    free(a);
}
API int TArray_getLength(TArray *a) { return a ? a->len : 0; }
API void *TArray_getItem(TArray *a, int i)
{
    if (!a || i < 0 || i >= a->len) return NULL;
    return a->data + (size_t)i * a->size;
}

/* ---- controls ---- */
Dev *ctrl_dev(Ctrl *c)
{
    return (c && c->devnum >= 0 && c->devnum < DEV_COUNT) ? &g_devs[c->devnum] : NULL;
}

Obj *ctrl_sub(Ctrl *c, const char *name, int count)
{
    lock();
    for (int i = 0; i < c->nsubs; i++)
        if (strcmp(c->subs[i].name, name) == 0) { unlock(); return c->subs[i].objs; }
    Sub *s = &c->subs[c->nsubs++];
    snprintf(s->name, sizeof s->name, "%s", name);
    s->count = count;
    s->objs = calloc(count > 0 ? count : 1, sizeof(Obj));
    for (int i = 0; i < count; i++) {
        s->objs[i].kind = K_ITEM;
        s->objs[i].ctrl = c;
        s->objs[i].index = i;
    }
    unlock();
    return s->objs;
}

void ctrl_add_handler(Ctrl *c, int id, void *fn, void *user)
{
    lock();
    if (c && c->nh < MAXHANDLER) c->h[c->nh++] = (Handler){ id, (EvFn)fn, user };
    unlock();
}

void ctrl_remove_handler(Ctrl *c, int id, void *fn, void *user)
{
    lock();
    for (int i = 0; c && i < c->nh; i++) {
        if (c->h[i].id == id && c->h[i].fn == (EvFn)fn && c->h[i].user == user) {
            c->h[i] = c->h[--c->nh];
            break;
        }
    }
    unlock();
}

int ctrl_has_handler(Ctrl *c, int id)
{
    lock();
    int r = 0;
    for (int i = 0; c && i < c->nh; i++) r |= c->h[i].id == id;
    unlock();
    return r;
}

void ctrl_fire(Ctrl *c, int id, void *args)
{
    Handler h[MAXHANDLER];
    int n = 0;
    lock();
    for (int i = 0; i < c->nh; i++)
        if (c->h[i].id == id) h[n++] = c->h[i];
    unlock();
    /* called outside the lock: a handler may call back into the driver */
    for (int i = 0; i < n; i++) h[i].fn(c, args, h[i].user);
}

void ctrl_join(Ctrl *c)
{
    if (c->hasWorker) {
        c->run = 0;
        if (!pthread_equal(c->worker, pthread_self())) pthread_join(c->worker, NULL);
        else pthread_detach(c->worker);
        c->hasWorker = 0;
    }
}

void ctrl_finish(Ctrl *c)
{
    while (c->state == StateRunning) sleep_ms(1);   /* the pass ends by itself */
    ctrl_join(c);
}

void ctrl_start(Ctrl *c, void *(*fn)(void *))
{
    ctrl_join(c);
    c->run = 1;
    c->hasWorker = pthread_create(&c->worker, NULL, fn, c) == 0;
}

static Ctrl *ctrl_new(int scenario)
{
    Ctrl *c = calloc(1, sizeof *c);
    c->o.kind = scenario ? K_CTRL : K_DEVCTRL;
    c->o.ctrl = c;
    c->scenario = scenario;
    c->devnum = -1;
    c->state = StateUninited;
    lock();
    c->next = g_ctrls;
    g_ctrls = c;
    unlock();
    return c;
}

static void ctrl_free(Ctrl *c)
{
    lock();
    for (Ctrl **p = &g_ctrls; *p; p = &(*p)->next)
        if (*p == c) { *p = c->next; break; }
    unlock();
    for (int i = 0; i < c->nsubs; i++) free(c->subs[i].objs);
    free(c);
}

/* the device a number or a description names; -1 when there is none */
static int find_device(int number, const wchar_t *desc)
{
    if (number >= 0) return number < DEV_COUNT ? number : -1;
    for (int i = 0; desc && desc[0] && i < DEV_COUNT; i++)
        if (wcscmp(g_devs[i].desc, desc) == 0) return i;
    return -1;
}

/* DeviceInformation as the managed side lays it out on Unix (DeviceInformationUTF32) */
typedef struct DevInfo { int32_t number, modidx, mode; wchar_t desc[DESC_LEN]; } DevInfo;
/* DeviceTreeNode, UTF-32 layout */
typedef struct DevNode { int32_t number; int32_t modules[8]; wchar_t desc[DESC_LEN]; } DevNode;

static void ctrl_deselect(Ctrl *c)
{
    if (c->stop) c->stop(c);
    ctrl_join(c);
    c->devnum = -1;
    c->state = StateUninited;
    if (c->devctrl) c->devctrl->devnum = -1;
}

/* ---- TDaqCtrlBase ---- */
API Ctrl *TDaqCtrlBase_Create(int scenario) { return ctrl_new(scenario); }

API void TDaqCtrlBase_Dispose(Ctrl *c)
{
    if (!c) return;
    ctrl_deselect(c);
    if (c->freeExt) c->freeExt(c);
    ctrl_free(c);
}

API void TDaqCtrlBase_Cleanup(Ctrl *c) { if (c) ctrl_deselect(c); }

API void TDaqCtrlBase_addEventHandler(Ctrl *c, int id, void *fn, void *user) { ctrl_add_handler(c, id, fn, user); }
API void TDaqCtrlBase_removeEventHandler(Ctrl *c, int id, void *fn, void *user) { ctrl_remove_handler(c, id, fn, user); }

API ErrorCode TDaqCtrlBase_setSelectedDevice(Ctrl *c, DevInfo *x)
{
    if (!c) return ErrorHandleNotValid;
    if (!x) return ErrorBufferIsNull;
    int n = find_device(x->number, x->desc);
    ctrl_deselect(c);
    if (n < 0) return ErrorDeviceNotExist;
    c->devnum = n;
    c->mode = x->mode;
    c->modidx = x->modidx;
    c->state = StateIdle;
    if (c->devctrl) { c->devctrl->devnum = n; c->devctrl->mode = x->mode; }
    return Success;
}

API void TDaqCtrlBase_getSelectedDevice(Ctrl *c, DevInfo *x)
{
    memset(x, 0, sizeof *x);
    x->number = c ? c->devnum : -1;
    Dev *d = ctrl_dev(c);
    if (d) {
        x->mode = c->mode;
        x->modidx = c->modidx;
        wput(x->desc, DESC_LEN, d->desc);
    }
}

API int TDaqCtrlBase_getState(Ctrl *c) { return c ? c->state : StateUninited; }

static TArray *device_nodes(void)
{
    TArray *a = arr_new(DEV_COUNT, sizeof(DevNode));
    for (int i = 0; i < DEV_COUNT; i++) {
        DevNode *n = (DevNode *)TArray_getItem(a, i);
        n->number = g_devs[i].number;
        for (int m = 0; m < 8; m++) n->modules[m] = m == 0 ? 0 : -1;
        wput(n->desc, DESC_LEN, g_devs[i].desc);
    }
    return a;
}

/* every device of the model supports every scenario */
API TArray *TDaqCtrlBase_getSupportedDevices(Ctrl *c) { (void)c; return device_nodes(); }

API TArray *TDaqCtrlBase_getSupportedModes(Ctrl *c)
{
    static const int modes[] = { 0, 1, 2, 3 };   /* read, write, write with reset, write shared */
    return ctrl_dev(c) ? arr_ints(4, modes) : arr_new(0, sizeof(int));
}

static Ctrl *devctrl_new(int number, int mode);

/* the control's own device object: number -1 until a device is selected, then following the selection */
API Ctrl *TDaqCtrlBase_getDevice(Ctrl *c)
{
    if (!c) return NULL;
    if (!c->devctrl) c->devctrl = devctrl_new(c->devnum, c->mode);
    return c->devctrl;
}

API void *TDaqCtrlBase_getModule(Ctrl *c) { return ctrl_dev(c) ? (void *)c : NULL; }

/* A profile of the stand-in is a text file of "name=value" lines, each stored as a setting of
 * the control; it loads onto the selected device and never selects one. */
API ErrorCode TDaqCtrlBase_LoadProfile(Ctrl *c, const void *fileName)
{
    if (!c) return ErrorHandleNotValid;
    if (!ctrl_dev(c)) return ErrorFuncNotInited;
    char path[1024];
    if (!fileName || wcstombs(path, fileName, sizeof path) == (size_t)-1) return ErrorFileOpenFailed;
    FILE *f = fopen(path, "r");
    if (!f) return ErrorFileOpenFailed;
    char line[256], name[64];
    double v;
    while (fgets(line, sizeof line, f))
        if (sscanf(line, " %63[^= ] = %lf", name, &v) == 2) pset(&c->o, name, v);
    fclose(f);
    return Success;
}

/* the stand-in's own managed edge: the only one it lists and accepts */
static const wchar_t *EDGE_NAME = L"biodaq-standin";

API ErrorCode TDaqCtrlBase_Login(Ctrl *c, const void *edge, const void *account, const void *password, int timeout)
{
    (void)account; (void)password; (void)timeout;
    if (!c) return ErrorHandleNotValid;
    if (!edge || wcscmp(edge, EDGE_NAME) != 0) return ErrorEdgeNotFound;
    pset(&c->o, "LoggedIn", 1);
    return Success;
}

API ErrorCode TDaqCtrlBase_Logout(Ctrl *c)
{
    if (!c) return ErrorHandleNotValid;
    pset(&c->o, "LoggedIn", 0);
    return Success;
}

/* ---- TDeviceCtrl ---- */
static Ctrl *devctrl_new(int number, int mode)
{
    Ctrl *c = ctrl_new(0);
    c->devnum = number;
    c->mode = mode;
    c->state = StateIdle;
    return c;
}

API Ctrl *TDeviceCtrl_Create(int number, const void *desc, int mode)
{
    int n = find_device(number, desc);
    return n < 0 ? NULL : devctrl_new(n, mode);
}

API Ctrl *TDeviceCtrl_CreateEx(int number, const void *desc, int mode, const void *srv,
                               const void *account, const void *password, int timeout)
{
    (void)account; (void)password; (void)timeout;
    if (srv && wlen0(srv) && wcscmp(srv, EDGE_NAME) != 0) return NULL;
    return TDeviceCtrl_Create(number, desc, mode);
}

API void TDeviceCtrl_Dispose(Ctrl *c)
{
    if (!c) return;
    lock();
    for (Ctrl *o = g_ctrls; o; o = o->next)
        if (o->devctrl == c) o->devctrl = NULL;
    unlock();
    ctrl_free(c);
}

API TArray *TDeviceCtrl_getInstalledDevices(void) { return device_nodes(); }

API void TDeviceCtrl_addEventHandler(Ctrl *c, int id, void *fn, void *user) { ctrl_add_handler(c, id, fn, user); }
API void TDeviceCtrl_removeEventHandler(Ctrl *c, int id, void *fn, void *user) { ctrl_remove_handler(c, id, fn, user); }

/* raises the property-changed event on every device control of device d */
static void device_changed(Dev *d)
{
    int id = EvtPropertyChanged;
    Ctrl *list[64];
    int n = 0;
    lock();
    for (Ctrl *o = g_ctrls; o && n < 64; o = o->next)
        if (o->scenario == 0 && o->devnum == d->number) list[n++] = o;
    unlock();
    for (int i = 0; i < n; i++) {
        int32_t args = id;
        ctrl_fire(list[i], id, &args);
    }
}

#define DEV_OR(c, err) Dev *d = ctrl_dev(c); if (!d) return err

API ErrorCode TDeviceCtrl_Refresh(Ctrl *c) { DEV_OR(c, ErrorHandleNotValid); (void)d; return Success; }

static ErrorCode region(uint8_t *mem, int size, int offset, int length, uint8_t *data, int write)
{
    if (!data) return ErrorBufferIsNull;
    if (offset < 0 || length < 0 || offset + length > size) return ErrorParamOutOfRange;
    lock();
    if (write) memcpy(mem + offset, data, length);
    else memcpy(data, mem + offset, length);
    unlock();
    return Success;
}

API ErrorCode TDeviceCtrl_ReadRegister(Ctrl *c, int space, int offset, int length, uint8_t *data)
{
    DEV_OR(c, ErrorHandleNotValid);
    if (space < 0 || space >= 4) return ErrorParamOutOfRange;
    return region(d->regs[space], 256, offset, length, data, 0);
}

API ErrorCode TDeviceCtrl_WriteRegister(Ctrl *c, int space, int offset, int length, uint8_t *data)
{
    DEV_OR(c, ErrorHandleNotValid);
    if (space < 0 || space >= 4) return ErrorParamOutOfRange;
    return region(d->regs[space], 256, offset, length, data, 1);
}

API ErrorCode TDeviceCtrl_ReadPrivateRegion(Ctrl *c, int signature, int length, uint8_t *data)
{
    DEV_OR(c, ErrorHandleNotValid);
    (void)signature;
    return region(d->priv, sizeof d->priv, 0, length, data, 0);
}

API ErrorCode TDeviceCtrl_WritePrivateRegion(Ctrl *c, int signature, int length, uint8_t *data)
{
    DEV_OR(c, ErrorHandleNotValid);
    (void)signature;
    return region(d->priv, sizeof d->priv, 0, length, data, 1);
}

API int TDeviceCtrl_getPrivateRegionLength(Ctrl *c) { DEV_OR(c, 0); return sizeof d->priv; }
API int TDeviceCtrl_getDeviceNumber(Ctrl *c) { DEV_OR(c, -1); return d->number; }
API int TDeviceCtrl_getAccessMode(Ctrl *c) { return c ? c->mode : 0; }
API int TDeviceCtrl_getProductId(Ctrl *c) { DEV_OR(c, 0); return 0; /* ProductId.BD_DEMO */ }
API int TDeviceCtrl_getBoardId(Ctrl *c) { DEV_OR(c, -1); return d->boardId; }
API int TDeviceCtrl_getHotResetPreventable(Ctrl *c) { DEV_OR(c, 0); return 0; }

API ErrorCode TDeviceCtrl_setBoardId(Ctrl *c, int v)
{
    DEV_OR(c, ErrorHandleNotValid);
    if (v < 0 || v > 15) return ErrorPropValueOutOfRange;
    d->boardId = v;
    swprintf(d->desc, DESC_LEN, L"DemoDevice,BID#%d", v);
    device_changed(d);
    return Success;
}

API void TDeviceCtrl_getDescription(Ctrl *c, int length, void *utfx)
{
    Dev *d = ctrl_dev(c);
    wput(utfx, length, d ? d->desc : L"");
}

API ErrorCode TDeviceCtrl_setDescription(Ctrl *c, int length, const wchar_t *s)
{
    DEV_OR(c, ErrorHandleNotValid);
    if (!s || length <= 0) return ErrorParamOutOfRange;
    lock();
    int n = length < DESC_LEN - 1 ? length : DESC_LEN - 1;
    wmemcpy(d->desc, s, n);
    d->desc[n] = 0;
    unlock();
    device_changed(d);
    return Success;
}

API void TDeviceCtrl_getBoardVersion(Ctrl *c, int length, void *utfx) { (void)c; wput(utfx, length, L"1.0"); }
API void TDeviceCtrl_getDriverVersion(Ctrl *c, int length, void *utfx) { (void)c; wput(utfx, length, L"1.0 stand-in"); }
API void TDeviceCtrl_getDllVersion(Ctrl *c, int length, void *utfx) { (void)c; wput(utfx, length, L"1.0 stand-in"); }

API void TDeviceCtrl_getLocation(Ctrl *c, int length, void *utfx)
{
    wchar_t loc[32];
    Dev *d = ctrl_dev(c);
    swprintf(loc, 32, L"simulated slot %d", d ? d->number : -1);
    wput(utfx, length, loc);
}

API TArray *TDeviceCtrl_getBaseAddresses(Ctrl *c)
{
    DEV_OR(c, NULL);
    TArray *a = arr_new(1, sizeof(int64_t));
    *(int64_t *)a->data = 0x1000 * (d->number + 1);
    return a;
}

API TArray *TDeviceCtrl_getInterrupts(Ctrl *c)
{
    DEV_OR(c, NULL);
    int irq = 10 + d->number;
    return arr_ints(1, &irq);
}

API TArray *TDeviceCtrl_getSupportedTerminalBoard(Ctrl *c)
{
    DEV_OR(c, NULL);
    (void)d;
    int boards[] = { 0 };
    return arr_ints(1, boards);
}

API int TDeviceCtrl_getTerminalBoard(Ctrl *c) { DEV_OR(c, 0); return d->terminalBoard; }

API ErrorCode TDeviceCtrl_setTerminalBoard(Ctrl *c, int v)
{
    DEV_OR(c, ErrorHandleNotValid);
    if (v != 0) return ErrorPropValueOutOfRange;   /* only the board the device lists */
    d->terminalBoard = v;
    return Success;
}

API ErrorCode TDeviceCtrl_setLocateEnabled(Ctrl *c, int v) { DEV_OR(c, ErrorHandleNotValid); pset(&c->o, "Locate", v); return Success; }

API int TDeviceCtrl_getSupportedScenarios(Ctrl *c)
{
    DEV_OR(c, 0);
    (void)d;
    return 0x7FFFFF;   /* every Scenario bit: the model supports every kind of control */
}

API TArray *TDeviceCtrl_getSupportedEvents(Ctrl *c)
{
    DEV_OR(c, NULL);
    (void)d;
    int id = EvtPropertyChanged;
    return arr_ints(1, &id);
}

API Ctrl *TDeviceCtrl_getDevice(Ctrl *c) { return c; }

static HwValue *hw_find(Dev *d, const wchar_t *name, int add)
{
    for (int i = 0; i < d->nhw; i++)
        if (wcscmp(d->hw[i].name, name) == 0) return &d->hw[i];
    if (!add || d->nhw >= 16) return NULL;
    HwValue *h = &d->hw[d->nhw++];
    wput(h->name, 64, name);
    return h;
}

API ErrorCode TDeviceCtrl_getHwSpecific(Ctrl *c, const wchar_t *name, int *size, void *buffer)
{
    DEV_OR(c, ErrorHandleNotValid);
    if (!name || !size) return ErrorBufferIsNull;
    lock();
    HwValue *h = hw_find(d, name, 0);
    ErrorCode err = Success;
    if (!h) err = ErrorPropNotSpted;
    else if (*size < h->size) { *size = h->size; err = ErrorBufferTooSmall; }
    else { memcpy(buffer, h->data, h->size); *size = h->size; }
    unlock();
    return err;
}

API ErrorCode TDeviceCtrl_setHwSpecific(Ctrl *c, const wchar_t *name, int size, void *buffer)
{
    DEV_OR(c, ErrorHandleNotValid);
    if (!name || !buffer) return ErrorBufferIsNull;
    if (size <= 0 || size > 8) return ErrorParamOutOfRange;
    lock();
    HwValue *h = hw_find(d, name, 1);
    if (h) { h->size = size; memcpy(h->data, buffer, size); }
    unlock();
    return h ? Success : ErrorBufferTooSmall;
}

/* a relative time counts from the last SynchronizeTimebase on the stand-in's own clock (now_sec) */
API ErrorCode TDeviceCtrl_SynchronizeTimebase(Ctrl *c) { DEV_OR(c, ErrorHandleNotValid); (void)d; pset(&c->o, "Timebase", now_sec()); return Success; }
API double TDeviceCtrl_CalculateAbsoluteTime(Ctrl *c, double relativeTime) { return c ? pget(&c->o, "Timebase", 0) + relativeTime : 0; }

/* the model has no fusion types, programmable signals or real-time signal endpoints */
API TArray *TDeviceCtrl_getSupportedFusionTypes(Ctrl *c) { (void)c; return arr_new(0, sizeof(int)); }
API TArray *TDeviceCtrl_getProgrammableSignals(Ctrl *c) { (void)c; return arr_new(0, sizeof(int)); }
API ErrorCode TDeviceCtrl_getProgrammableSignalsDirection(Ctrl *c, int length, int32_t *dir) { (void)c; (void)dir; return length > 0 ? ErrorParamOutOfRange : Success; }
API ErrorCode TDeviceCtrl_setProgrammableSignalsDirection(Ctrl *c, int length, int32_t *dir) { (void)c; (void)dir; return length > 0 ? ErrorPropValueOutOfRange : Success; }
API TArray *TDeviceCtrl_getRtSignalEndpoints(Ctrl *c) { (void)c; return arr_new(0, sizeof(int)); }
API TArray *TDeviceCtrl_getRtEndpointXSupportedSources(Ctrl *c, int rep) { (void)c; (void)rep; return arr_new(0, sizeof(int)); }
API int TDeviceCtrl_getRtEndpointXSource(Ctrl *c, int rep) { (void)c; (void)rep; return 0; /* SigInvalid */ }
API ErrorCode TDeviceCtrl_setRtEndpointXSource(Ctrl *c, int rep, int source) { (void)c; (void)rep; (void)source; return ErrorPropValueOutOfRange; }

/* the signal noise filter takes the block time range of the DI noise filter (dio.c NOSFLT_MAX) */
API double TDeviceCtrl_getSignalNoiseFilterBlockTime(Ctrl *c) { return c ? pget(&c->o, "SignalNoiseFilterBlockTime", 0) : 0; }
API ErrorCode TDeviceCtrl_setSignalNoiseFilterBlockTime(Ctrl *c, double v)
{
    DEV_OR(c, ErrorHandleNotValid);
    (void)d;
    if (v < 0 || v > 100) return ErrorPropValueOutOfRange;
    pset(&c->o, "SignalNoiseFilterBlockTime", v);
    return Success;
}

/* ---- wiring ---- */
void dev_write_do(Dev *d, int port, uint8_t value)
{
    lock();
    uint8_t before = d->doPort[port];
    d->doPort[port] = value;
    if (port == 0)
        for (int k = 0; k < CNTR_CH; k++)
            if (!(before & (1 << k)) && (value & (1 << k))) d->edges[k]++;
    unlock();
    for (int i = 0; i < 2 && g_do_hooks[i]; i++) g_do_hooks[i](d, port, before, value);
}

void on_do_write(void (*fn)(Dev *d, int port, uint8_t before, uint8_t after))
{
    for (int i = 0; i < 2; i++)
        if (!g_do_hooks[i]) { g_do_hooks[i] = fn; return; }
}

/* ---- firmware (TFirmware_*): one firmware image per device ---- */
typedef struct Firmware {
    Obj o;
    char16_t desc[64], notice[64], title[64], onDevice[32], onFile[32];
    volatile int progress;
    pthread_t worker; int hasWorker;
} Firmware;

static void u16put(char16_t *dst, int n, const char *s)
{
    int i = 0;
    for (; s[i] && i < n - 1; i++) dst[i] = (char16_t)(unsigned char)s[i];
    dst[i] = 0;
}

static Firmware g_fw[DEV_COUNT];

API TArray *TFirmwareCtrl_getFirmwares(Ctrl *c)
{
    Dev *d = ctrl_dev(c);
    if (!d) return arr_new(0, sizeof(Firmware));
    Firmware *f = &g_fw[d->number];
    if (!f->o.kind) {
        f->o.kind = K_FIRMWARE;
        u16put(f->desc, 64, "DemoDevice firmware");
        u16put(f->notice, 64, "");
        u16put(f->title, 64, "");         /* the stand-in's firmware asks for no activation */
        u16put(f->onDevice, 32, "1.0");
        u16put(f->onFile, 32, "");
        f->progress = 0;
    }
    TArray *a = calloc(1, sizeof *a);
    a->len = 1;
    a->size = sizeof(Firmware);
    a->data = (char *)f;
    return a;
}

API char16_t *TFirmware_getDescription(Firmware *f) { return f->desc; }
API char16_t *TFirmware_getNotice(Firmware *f) { return f->notice; }
API char16_t *TFirmware_getActivationTitle(Firmware *f) { return f->title; }
API char16_t *TFirmware_getVersionOnDevice(Firmware *f) { return f->onDevice; }
API char16_t *TFirmware_getVersionOnFile(Firmware *f) { return f->onFile; }
API int TFirmware_getOverwriteProgressing(Firmware *f) { return f->progress; }

/* A firmware file of the stand-in is a text file whose first line is "version <text>". */
API ErrorCode TFirmware_LoadFwFile(Firmware *f, const void *path)
{
    char p[1024], line[64], ver[32];
    if (!path || wcstombs(p, path, sizeof p) == (size_t)-1) return ErrorFileOpenFailed;
    FILE *fp = fopen(p, "r");
    if (!fp) return ErrorFileOpenFailed;
    int ok = fgets(line, sizeof line, fp) && sscanf(line, "version %31s", ver) == 1;
    fclose(fp);
    if (!ok) return ErrorParamFmtUnexpted;
    u16put(f->onFile, 32, ver);
    return Success;
}

static void *overwrite_worker(void *arg)
{
    Firmware *f = arg;
    while (f->progress < 90 && f->hasWorker) {
        sleep_ms(5);
        f->progress += 10;
    }
    /* progress reaches 100 only once the new version is in place */
    if (f->hasWorker) { memcpy(f->onDevice, f->onFile, sizeof f->onDevice); __sync_synchronize(); f->progress = 100; }
    return NULL;
}

/* action: 1 normal (only a different version is written), 2 mandatory, -1 abort */
API ErrorCode TFirmware_Overwrite(Firmware *f, int action, const void *code)
{
    (void)code;
    if (action == -1) {
        if (f->hasWorker) { f->hasWorker = 0; pthread_join(f->worker, NULL); }
        return Success;
    }
    if (action != 1 && action != 2) return ErrorParamOutOfRange;
    if (!f->onFile[0]) return ErrorFuncNotInited;
    if (f->hasWorker) { if (f->progress < 100) return ErrorFuncBusy; pthread_join(f->worker, NULL); f->hasWorker = 0; }
    f->progress = 0;
    if (action == 1 && memcmp(f->onFile, f->onDevice, sizeof f->onFile) == 0) {
        f->progress = 100;
        return Success;
    }
    f->hasWorker = 1;
    if (pthread_create(&f->worker, NULL, overwrite_worker, f) != 0) { f->hasWorker = 0; return ErrorFuncBusy; }
    return Success;
}

/* ---- driver helpers (Adx*) of the 002 part ---- */

/* The stand-in's value ranges. The managed ValueRange enum names 1 and 2 (thermocouples); the
 * voltage ranges that the simulated channels use are the stand-in's own numbers 3 to 6. */
const VrgInfo g_vrgs[] = {
    { 1, -210, 1200, UNIT_CELSIUS, L"Thermocouple J (-210 to 1200 C)" },
    { 2, -250, 1300, UNIT_CELSIUS, L"Thermocouple N (-250 to 1300 C)" },
    { 3, -10, 10, UNIT_VOLT, L"+/-10 V" },
    { 4, -5, 5, UNIT_VOLT, L"+/-5 V" },
    { 5, 0, 10, UNIT_VOLT, L"0 to 10 V" },
    { 6, 0, 5, UNIT_VOLT, L"0 to 5 V" },
    { 0, 0, 0, 0, NULL }
};

const VrgInfo *vrg_find(int vrg)
{
    for (const VrgInfo *v = g_vrgs; v->desc; v++)
        if (v->vrg == vrg) return v;
    return NULL;
}

API ErrorCode AdxDeviceGetLinkageInfo(int parent, int index, int *number, void *desc, int *subCount)
{
    if (number) *number = -1;
    if (subCount) *subCount = 0;
    if (parent != -1 || index < 0 || index >= DEV_COUNT) return ErrorParamOutOfRange;
    if (number) *number = g_devs[index].number;
    wput(desc, DESC_LEN, g_devs[index].desc);
    return Success;
}

typedef struct MathInterval { int32_t type; double min, max; } MathInterval;

/* bufferSize: bytes of the description buffer */
API ErrorCode AdxGetValueRangeInformation(int vrg, int bufferSize, void *desc, MathInterval *range, int *unit)
{
    const VrgInfo *v = vrg_find(vrg);
    if (!v) return ErrorParamOutOfRange;
    if (bufferSize < (int)((wcslen(v->desc) + 1) * sizeof(wchar_t))) return ErrorBufferTooSmall;
    wput(desc, bufferSize / sizeof(wchar_t), v->desc);
    if (range) { range->type = 0; range->min = v->lo; range->max = v->hi; }
    if (unit) *unit = v->unit;
    return Success;
}

/* a signal drop of the stand-in is wired to terminal pin n */
API ErrorCode AdxGetSignalConnectionInformation(int sig, int bufferSize, void *desc, int *position)
{
    if (sig <= 0) return ErrorParamOutOfRange;   /* SigInvalid */
    wchar_t text[64];
    swprintf(text, 64, L"signal %d, terminal pin %d", sig, sig);
    if (bufferSize < (int)((wcslen(text) + 1) * sizeof(wchar_t))) return ErrorBufferTooSmall;
    wput(desc, bufferSize / sizeof(wchar_t), text);
    if (position) *position = sig;
    return Success;
}

/* An enum value's text: a value range's description, or "<type> <value>" for any other type. */
API ErrorCode AdxEnumToString(const wchar_t *type, int value, int length, void *text)
{
    if (!type || !text) return ErrorBufferIsNull;
    wchar_t buf[256];
    const VrgInfo *v = wcscmp(type, L"ValueRange") == 0 ? vrg_find(value) : NULL;
    if (v) swprintf(buf, 256, L"%ls", v->desc);
    else swprintf(buf, 256, L"%ls %d", type, value);
    if (length <= (int)wcslen(buf)) return ErrorBufferTooSmall;
    wput(text, length, buf);
    return Success;
}

API ErrorCode AdxStringToEnum(const wchar_t *type, const wchar_t *text, int *value)
{
    if (!type || !text || !value) return ErrorBufferIsNull;
    if (wcscmp(type, L"ValueRange") == 0)
        for (const VrgInfo *v = g_vrgs; v->desc; v++)
            if (wcscmp(v->desc, text) == 0) { *value = v->vrg; return Success; }
    size_t n = wcslen(type);
    wchar_t *end;
    if (wcsncmp(text, type, n) != 0 || text[n] != L' ') return ErrorParamFmtUnexpted;
    long v = wcstol(text + n + 1, &end, 10);
    if (end == text + n + 1 || *end) return ErrorParamFmtUnexpted;
    *value = (int)v;
    return Success;
}

/* degreeType: the stand-in's scales 0 Celsius, 1 Fahrenheit, 2 Rankine, 3 Kelvin */
API double AdxTranslateTemperatureScale(int degreeType, double celsius)
{
    switch (degreeType) {
    case 1: return celsius * 9 / 5 + 32;
    case 2: return (celsius + 273.15) * 9 / 5;
    case 3: return celsius + 273.15;
    default: return celsius;
    }
}

/* the stand-in loads no drivers, so none is idle */
API void AdxUnloadIdleDrivers(void) {}

/* EthManagedEdge, UTF-32 layout: three strings of 256 characters */
typedef struct Edge { wchar_t name[256], account[256], access[256]; } Edge;

API ErrorCode AdxQueryActiveManagedEdge(int *count, Edge *edges)
{
    if (!count) return ErrorBufferIsNull;
    if (*count < 1) { *count = 1; return ErrorBufferTooSmall; }
    *count = 1;
    memset(edges, 0, sizeof *edges);
    wput(edges->name, 256, EDGE_NAME);
    wput(edges->account, 256, L"");
    wput(edges->access, 256, L"ReadWrite");
    return Success;
}
