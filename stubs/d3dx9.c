/* Stand-in for d3dx9_43.dll on Linux, built as d3dx9_43.dll.so. The matrix functions do the real
   math, with D3DX's row vectors (v' = v * M, translation in elements 12 to 14). The renderer is not
   rebuilt: textures and the progressive mesh are plain stand-ins that record what they are asked,
   and StubCreatePMesh makes a mesh for the caller that plays the host's part (a test). */
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct
{
  float m[16];
} MATRIX;

static MATRIX *identity(MATRIX *out)
{
  memset(out, 0, sizeof *out);
  out->m[0] = out->m[5] = out->m[10] = out->m[15] = 1.0f;
  return out;
}

MATRIX *D3DXMatrixMultiply(MATRIX *out, const MATRIX *m1, const MATRIX *m2)
{
  MATRIX r;
  for (int i = 0; i < 4; i++)
    for (int j = 0; j < 4; j++)
    {
      r.m[i * 4 + j] = 0.0f;
      for (int k = 0; k < 4; k++)
        r.m[i * 4 + j] += m1->m[i * 4 + k] * m2->m[k * 4 + j];
    }
  *out = r;
  return out;
}

MATRIX *D3DXMatrixTranslation(MATRIX *out, float x, float y, float z)
{
  identity(out);
  out->m[12] = x;
  out->m[13] = y;
  out->m[14] = z;
  return out;
}

MATRIX *D3DXMatrixScaling(MATRIX *out, float x, float y, float z)
{
  identity(out);
  out->m[0] = x;
  out->m[5] = y;
  out->m[10] = z;
  return out;
}

/* Rotation about one axis: the two axes it turns are rows and columns a and b. */
static MATRIX *rotation(MATRIX *out, float angle, int a, int b)
{
  float c = cosf(angle), s = sinf(angle);
  identity(out);
  out->m[a * 4 + a] = c;
  out->m[a * 4 + b] = s;
  out->m[b * 4 + a] = -s;
  out->m[b * 4 + b] = c;
  return out;
}

MATRIX *D3DXMatrixRotationX(MATRIX *out, float angle) { return rotation(out, angle, 1, 2); }
MATRIX *D3DXMatrixRotationY(MATRIX *out, float angle) { return rotation(out, angle, 2, 0); }
MATRIX *D3DXMatrixRotationZ(MATRIX *out, float angle) { return rotation(out, angle, 0, 1); }

/* Roll about Z first, then pitch about X, then yaw about Y. */
MATRIX *D3DXMatrixRotationYawPitchRoll(MATRIX *out, float yaw, float pitch, float roll)
{
  MATRIX r;
  D3DXMatrixRotationZ(out, roll);
  D3DXMatrixMultiply(out, out, D3DXMatrixRotationX(&r, pitch));
  return D3DXMatrixMultiply(out, out, D3DXMatrixRotationY(&r, yaw));
}

/* Texture: slot 2 of its vtable, Release, frees it. */
typedef struct
{
  void **vtbl;
} TEXTURE;

static int textures_alive;

static unsigned texture_release(TEXTURE *t)
{
  free(t);
  textures_alive--;
  return 0;
}

static void *texture_vtbl[3] = { NULL, NULL, (void *) texture_release };

int D3DXCreateTextureFromFileExA(void *device, const char *file, unsigned width, unsigned height,
  unsigned mips, unsigned usage, int format, int pool, unsigned filter, unsigned mip_filter,
  unsigned color_key, void *info, void *palette, TEXTURE **texture)
{
  FILE *f = fopen(file, "rb");
  if (!f)
    return (int) 0x88760B59; /* D3DXERR_INVALIDDATA */
  fclose(f);
  TEXTURE *t = malloc(sizeof *t);
  t->vtbl = texture_vtbl;
  textures_alive++;
  *texture = t;
  return 0;
}

/* How many textures are made and not yet released. */
int StubTexturesAlive(void)
{
  return textures_alive;
}

/* Progressive mesh: Release 2, DrawSubset 3, SetNumFaces 26. Each draw records the subset and the
   value of the caller's counter (clock) at that moment, so the order against other calls shows. */
typedef struct
{
  void **vtbl;
  int *clock;
  int released;
  unsigned faces;
  int drawn;
  int subset[8];
  int at[8];
} PMESH;

static unsigned mesh_release(PMESH *m)
{
  m->released++;
  return 0;
}

static int mesh_draw_subset(PMESH *m, unsigned subset)
{
  if (m->drawn < 8)
  {
    m->subset[m->drawn] = (int) subset;
    m->at[m->drawn] = m->clock ? *m->clock : 0;
  }
  m->drawn++;
  return 0;
}

static int mesh_set_num_faces(PMESH *m, unsigned faces)
{
  m->faces = faces;
  return 0;
}

static void *mesh_vtbl[27] = { [2] = (void *) mesh_release, [3] = (void *) mesh_draw_subset,
  [26] = (void *) mesh_set_num_faces };

PMESH *StubCreatePMesh(int *clock)
{
  PMESH *m = calloc(1, sizeof *m);
  m->vtbl = mesh_vtbl;
  m->clock = clock;
  return m;
}
