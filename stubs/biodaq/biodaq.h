/*
 * biodaq.h - STAND-IN for the native data-acquisition driver ("biodaq" / "BioDaq.dll") and its
 * boards. The real driver and hardware can't be had here; this plain C library exports the entry
 * points that the managed library calls and simulates two installed devices of one model:
 *   numbers 0 and 1, each with 8 analog inputs, 2 analog outputs, 2 digital input ports,
 *   2 digital output ports and 4 counters.
 * Wiring (every read is computed from an earlier write):
 *   AO channel k drives AI channel k (other AI channels read 0 V); DO port p drives DI port p;
 *   each rising edge written on DO port 0 bit k counts on counter k; what a counter channel puts
 *   out (timer pulse, PWM) is what the meters read on that channel.
 * Settings are kept per native object and read back as written.
 * Strings: wchar_t is UTF-32 on Linux, which is what the managed side marshals on Unix.
 */
#ifndef BIODAQ_H
#define BIODAQ_H

#define _GNU_SOURCE
#include <pthread.h>
#include <uchar.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <wchar.h>

#define API __attribute__((visibility("default")))

typedef int32_t ErrorCode;
/* error codes, as the managed ErrorCode enum gives them */
#define Success                   0
#define WarningFuncStopped        ((ErrorCode)0xA0000007)
#define WarningFuncTimeout        ((ErrorCode)0xA0000008)
#define ErrorHandleNotValid       ((ErrorCode)0xE0000000)
#define ErrorParamOutOfRange      ((ErrorCode)0xE0000001)
#define ErrorParamNotSpted        ((ErrorCode)0xE0000002)
#define ErrorParamFmtUnexpted     ((ErrorCode)0xE0000003)
#define ErrorBufferIsNull         ((ErrorCode)0xE0000005)
#define ErrorBufferTooSmall       ((ErrorCode)0xE0000006)
#define ErrorFuncNotSpted         ((ErrorCode)0xE0000008)
#define ErrorEventNotSpted        ((ErrorCode)0xE0000009)
#define ErrorPropNotSpted         ((ErrorCode)0xE000000a)
#define ErrorPropReadOnly         ((ErrorCode)0xE000000b)
#define ErrorPropValueOutOfRange  ((ErrorCode)0xE000000d)
#define ErrorPropValueNotSpted    ((ErrorCode)0xE000000e)
#define ErrorDeviceNotOpened      ((ErrorCode)0xE0000014)
#define ErrorDeviceNotExist       ((ErrorCode)0xE0000015)
#define ErrorDeviceUnrecognized   ((ErrorCode)0xE0000016)
#define ErrorFuncNotInited        ((ErrorCode)0xE0000018)
#define ErrorFuncBusy             ((ErrorCode)0xE0000019)
#define ErrorFileOpenFailed       ((ErrorCode)0xE0000028)
#define ErrorEdgeNotFound         ((ErrorCode)0xe000002c)

/* EventId values, as the managed EventId enum gives them */
#define EvtDeviceRemoved                     0
#define EvtDeviceReconnected                 1
#define EvtPropertyChanged                   2
#define EvtBufferedAiDataReady               3
#define EvtBufferedAiOverrun                 4
#define EvtBufferedAiCacheOverflow           5
#define EvtBufferedAiStopped                 6
#define EvtBufferedAiBurnOut                 7
#define EvtBufferedAiTimeStampOverrun        8
#define EvtBufferedAiTimeStampCacheOverflow  9
#define EvtBufferedAiMarkOverrun             10
#define EvtBufferedAoDataTransmitted         11
#define EvtBufferedAoUnderrun                12
#define EvtBufferedAoCacheEmptied            13
#define EvtBufferedAoTransStopped            14
#define EvtBufferedAoStopped                 15
#define EvtBufferedDiDataReady               16
#define EvtBufferedDiOverrun                 17
#define EvtBufferedDiCacheOverflow           18
#define EvtBufferedDiStopped                 19
#define EvtBufferedDoDataTransmitted         20
#define EvtBufferedDoUnderrun                21
#define EvtBufferedDoCacheEmptied            22
#define EvtBufferedDoTransStopped            23
#define EvtBufferedDoStopped                 24
#define EvtCntrStopped                       32
#define EvtCiDataReady                       40
#define EvtCiOverrun                         48
#define EvtCiCacheOverflow                   56
#define EvtCoDataTransmitted                 64
#define EvtCoUnderrun                        72
#define EvtCoCacheEmptied                    80
#define EvtCoTransStopped                    88
#define EvtCtrOneShot                        96
#define EvtCtrPwmInOverflow                  104
#define EvtUdCounter                         112
#define EVT_TMR_CNT0_OVERFLOW                128
#define EvtDiInterrupt                       256
#define EvtDiStatusChange                    512
#define EvtDiPatternMatch                    544
#define DiintOfChannel0                      576

/* ControlState */
#define StateUninited  (-1)
#define StateIdle      0
#define StateReady     1
#define StateRunning   2
#define StateStopped   3

/* the model: see the top comment */
#define DEV_COUNT   2
#define AI_CH       8
#define AO_CH       2
#define DI_PORTS    2
#define DO_PORTS    2
#define CNTR_CH     4
#define DESC_LEN    64
#define AI_RAW_BITS 16           /* raw codes span 0 .. 0xFFFF over the value range */
#define AO_RAW_BITS 12           /* raw codes span 0 .. 0xFFF over the value range */

typedef struct HwValue { wchar_t name[64]; int size; unsigned char data[8]; } HwValue;

typedef struct Dev {
    int number;
    wchar_t desc[DESC_LEN];
    int boardId;
    int terminalBoard;
    double ao[AO_CH];                 /* volts that AO channel k drives onto AI channel k */
    uint8_t doPort[DO_PORTS];         /* DO port p drives DI port p */
    int64_t edges[CNTR_CH];           /* rising edges seen on DO port 0 bit k, counted on counter k */
    double outFreq[CNTR_CH];          /* frequency counter k puts out (0: none) */
    double outHi[CNTR_CH], outLo[CNTR_CH];  /* pulse widths (s) counter k puts out */
    uint8_t regs[4][256];             /* register spaces */
    uint8_t priv[256];                /* private region */
    HwValue hw[16]; int nhw;          /* hardware-specific values */
} Dev;

extern Dev g_devs[DEV_COUNT];
extern pthread_mutex_t g_lock;       /* guards all device and object state */
void lock(void);
void unlock(void);

/* ---- generic native object: a property store read back as written ---- */
typedef struct Prop { char name[40]; double v; } Prop;
#define MAXPROP 64

struct Ctrl;
typedef struct Obj {
    int kind;                 /* K_* below, or a category's own value */
    struct Ctrl *ctrl;        /* owning control; NULL for a lone object */
    int index;                /* channel / port / item index */
    int nprops;
    Prop props[MAXPROP];
} Obj;

enum { K_CTRL = 1, K_DEVCTRL, K_FEATURES, K_ITEM, K_FIRMWARE };

double pget(Obj *o, const char *name, double def);
void pset(Obj *o, const char *name, double v);
int phas(Obj *o, const char *name);

/* ---- events: handlers registered through *_addEventHandler ---- */
typedef void (*EvFn)(void *sender, void *args, void *user);
typedef struct Handler { int id; EvFn fn; void *user; } Handler;
#define MAXHANDLER 64

/* ---- a control (TDaqCtrlBase_Create) or a device control (TDeviceCtrl_Create) ---- */
#define MAXSUB 24
typedef struct Sub { char name[24]; int count; Obj *objs; } Sub;

typedef struct Ctrl {
    Obj o;                    /* the control's own settings */
    int scenario;             /* Scenario bit; 0 for a device control */
    int devnum;               /* selected device, -1 when none */
    int mode, modidx;
    int state;                /* ControlState */
    Handler h[MAXHANDLER]; int nh;
    Sub subs[MAXSUB]; int nsubs;
    struct Ctrl *devctrl;     /* device control handed out by getDevice */
    /* a buffered operation's worker */
    pthread_t worker; int hasWorker; volatile int run;
    void *ext;                /* a category's own data */
    void (*freeExt)(struct Ctrl *);
    void (*stop)(struct Ctrl *); /* stops the category's work (Cleanup, deselect, Dispose) */
    struct Ctrl *next;        /* all live controls */
} Ctrl;

extern Ctrl *g_ctrls;

Dev *ctrl_dev(Ctrl *c);                           /* selected device, NULL when none */
Obj *ctrl_sub(Ctrl *c, const char *name, int count); /* named array of count objects, made once */
void ctrl_fire(Ctrl *c, int id, void *args);      /* calls every handler registered for id */
int ctrl_has_handler(Ctrl *c, int id);
void ctrl_add_handler(Ctrl *c, int id, void *fn, void *user);
void ctrl_remove_handler(Ctrl *c, int id, void *fn, void *user);
void ctrl_join(Ctrl *c);                          /* ends and joins the worker thread */
void ctrl_finish(Ctrl *c);                        /* waits for a one-pass worker to end by itself, then joins it */
void ctrl_start(Ctrl *c, void *(*fn)(void *));    /* runs fn(c) on the worker thread */

/* ---- TArray: len items of size bytes; getItem returns the address of item i ---- */
typedef struct TArray { int len; int size; char *data; int own; } TArray;
TArray *arr_new(int len, int size);
TArray *arr_ints(int n, const int *v);
TArray *arr_objs(Obj *objs, int n);               /* items are the objects themselves */

/* ---- strings ---- */
void wput(void *dst, int nchars, const wchar_t *s);   /* copies and NUL-terminates */
int  wlen0(const void *s);                            /* length of a NUL-terminated input, 0 for NULL */

/* ---- value ranges of the stand-in (AdxGetValueRangeInformation); raw codes scale linearly ---- */
enum { UNIT_VOLT = 1, UNIT_CELSIUS = 2 };   /* ValueUnit numbers of the stand-in */
typedef struct VrgInfo { int vrg; double lo, hi; int unit; const wchar_t *desc; } VrgInfo;
extern const VrgInfo g_vrgs[];
const VrgInfo *vrg_find(int vrg);

/* ---- the setting objects that buffered controls share (common.c) ---- */
#define SIG_AI0         16    /* signal drop 16 + k: AI channel k (a trigger source) */
#define TRIG_ACT_START  1     /* trigger action: start */
int TScanChannel_getChannelStart(Obj *o);
int TScanChannel_getChannelCount(Obj *o);
int TScanChannel_getIntervalCount(Obj *o);
int TScanChannel_getSamples(Obj *o);
double TConvertClock_getRate(Obj *o);
int TTrigger_getSource(Obj *o);
int TTrigger_getEdge(Obj *o);
int TTrigger_getAction(Obj *o);
int TTrigger_getDelayCount(Obj *o);
double TTrigger_getLevel(Obj *o);
/* waits, while go(arg), until the volts on AI channel src - SIG_AI0 cross level on edge (1 rising,
 * 2 falling): 1 once crossed, 0 when go(arg) ended the wait */
int trigger_crossed(Dev *d, int src, int edge, double level, int (*go)(void *), void *arg);
/* the same for a trigger object: 0 at once when it is no start trigger on an AI channel */
int trigger_wait(Dev *d, Obj *t, int (*go)(void *), void *arg);
int ctrl_running(void *c);                            /* a control's worker goes on: c->run */

/* ---- wiring ---- */
void dev_write_do(Dev *d, int port, uint8_t value);   /* DO port write: edges count on counters */
void on_do_write(void (*fn)(Dev *d, int port, uint8_t before, uint8_t after));   /* fn runs after each DO port write (two at most) */
double wire_volts(Dev *d, int ch);                    /* AI channel ch: what AO channel ch drives, else 0 */
double now_sec(void);
void sleep_ms(int ms);

#endif
