/* Stand-in for d3d9.dll on Linux, built as d3d9.dll.so: the renderer is not rebuilt. A device made
   by StubCreateDevice answers SetMaterial (vtable slot 49) and SetTexture (65) by recording, call
   by call, the material or texture pointer it was given, where the caller (a test) reads it. */
#include <stdlib.h>

typedef struct
{
  void **vtbl;
  int calls;
  void *args[16];
} DEVICE;

static void record(DEVICE *d, void *arg)
{
  if (d->calls < 16)
    d->args[d->calls] = arg;
  d->calls++;
}

static int set_material(DEVICE *d, void *material)
{
  record(d, material);
  return 0;
}

static int set_texture(DEVICE *d, unsigned stage, void *texture)
{
  record(d, texture);
  return 0;
}

static void *device_vtbl[66] = { [49] = (void *) set_material, [65] = (void *) set_texture };

DEVICE *StubCreateDevice(void)
{
  DEVICE *d = calloc(1, sizeof *d);
  d->vtbl = device_vtbl;
  return d;
}
