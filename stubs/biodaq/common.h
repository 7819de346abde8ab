/*
 * common.h - STAND-IN (see biodaq.h): the sub-objects that buffered controls of several categories
 * share (scan channel, convert clock, triggers), implemented in common.c.
 */
#ifndef BIODAQ_COMMON_H
#define BIODAQ_COMMON_H
#include "biodaq.h"

#ifndef ErrorPropValueNotSpted
#define ErrorPropValueNotSpted ((ErrorCode)0xE000000e)
#endif

/* the control's scan channel / convert clock / trigger i, made once and kept with the control */
Obj *scan_channel(Ctrl *c);
Obj *convert_clock(Ctrl *c);
Obj *trigger_obj(Ctrl *c, int i);
#define TRIGGER_MAX 4

/* the scan channel's settings as the worker uses them */
int scan_start(Ctrl *c);
int scan_count(Ctrl *c);
int scan_samples(Ctrl *c);
int scan_interval(Ctrl *c);
double clock_rate(Ctrl *c);

#endif
