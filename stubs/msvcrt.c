/* Stand-in for msvcrt.dll on Linux, built as msvcrt.dll.so. Only C++ new and delete live here,
   exported under their MSVC names by msvcrt.ld; memcpy, memset, rand and the math functions
   resolve from the C library and libm that this file links. */
#include <stdlib.h>

void *msvcrt_new(unsigned int size)
{
  return malloc(size ? size : 1);
}

void msvcrt_delete(void *p)
{
  free(p);
}
