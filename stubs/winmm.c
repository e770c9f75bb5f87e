/* Stand-in for Winmm.dll on Linux, built as Winmm.dll.so: the mmio calls the wave reader makes,
   reading RIFF files for real through stdio. A handle is an index into a small table of open
   files, plus one, so a null, closed or unknown handle is recognised and refused. */
#include <stdint.h>
#include <stdio.h>

#define MMSYSERR_INVALHANDLE 5
#define MMIOERR_CANNOTSEEK 259
#define MMIOERR_CHUNKNOTFOUND 265
#define MMIO_FINDCHUNK 16
#define MMIO_FINDRIFF 32
#define FOURCC_RIFF 0x46464952 /* 'RIFF' */
#define FOURCC_LIST 0x5453494c /* 'LIST' */

typedef struct
{
  uint32_t ckid, cksize, fccType, dwDataOffset, dwFlags;
} MMCKINFO;

static FILE *files[16];

static FILE *file_of(void *h)
{
  intptr_t i = (intptr_t) h - 1;
  return i >= 0 && i < 16 ? files[i] : NULL;
}

void *mmioOpenA(const char *name, void *info, unsigned flags)
{
  FILE *f = fopen(name, "rb");
  if (!f)
    return NULL;
  for (intptr_t i = 0; i < 16; i++)
    if (!files[i])
    {
      files[i] = f;
      return (void *) (i + 1);
    }
  fclose(f);
  return NULL;
}

unsigned mmioClose(void *h, unsigned flags)
{
  FILE *f = file_of(h);
  if (!f)
    return MMSYSERR_INVALHANDLE;
  fclose(f);
  files[(intptr_t) h - 1] = NULL;
  return 0;
}

int mmioSeek(void *h, int offset, int origin)
{
  FILE *f = file_of(h);
  return f && fseek(f, offset, origin) == 0 ? (int) ftell(f) : -1;
}

int mmioRead(void *h, char *buf, int count)
{
  FILE *f = file_of(h);
  if (!f || count < 0)
    return -1;
  size_t n = fread(buf, 1, (size_t) count, f);
  return ferror(f) ? -1 : (int) n;
}

/* Reads the chunk header at the current position, and the form type of RIFF and LIST chunks;
   0 when it does not fit before end (-1: no parent) or the file ends. */
static int read_chunk(FILE *f, MMCKINFO *ck, long end)
{
  long at = ftell(f);
  if (end >= 0 && at + 8 > end)
    return 0;
  if (fread(ck, 4, 2, f) != 2)
    return 0;
  ck->dwDataOffset = (uint32_t) at + 8;
  ck->fccType = 0;
  ck->dwFlags = 0;
  if (ck->ckid == FOURCC_RIFF || ck->ckid == FOURCC_LIST)
    return fread(&ck->fccType, 4, 1, f) == 1;
  return 1;
}

unsigned mmioDescend(void *h, MMCKINFO *ck, const MMCKINFO *parent, unsigned flags)
{
  FILE *f = file_of(h);
  if (!f)
    return MMSYSERR_INVALHANDLE;
  long end = parent ? (long) parent->dwDataOffset + parent->cksize : -1;
  MMCKINFO found;
  while (read_chunk(f, &found, end))
  {
    if ((flags & MMIO_FINDCHUNK) ? found.ckid == ck->ckid
        : (flags & MMIO_FINDRIFF) ? found.ckid == FOURCC_RIFF && found.fccType == ck->fccType
        : 1)
    {
      *ck = found;
      return 0;
    }
    /* Not the one asked for: skip its data and pad byte. */
    if (fseek(f, (long) found.dwDataOffset + found.cksize + (found.cksize & 1), SEEK_SET) != 0)
      break;
  }
  return MMIOERR_CHUNKNOTFOUND;
}

unsigned mmioAscend(void *h, MMCKINFO *ck, unsigned flags)
{
  FILE *f = file_of(h);
  if (!f)
    return MMSYSERR_INVALHANDLE;
  return fseek(f, (long) ck->dwDataOffset + ck->cksize + (ck->cksize & 1), SEEK_SET) == 0 ? 0 : MMIOERR_CANNOTSEEK;
}
