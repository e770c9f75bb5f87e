/* Stand-in for WS2_32.dll on Linux, built as WS2_32.dll.so. Only closesocket lives here; shutdown
   and recv take the same arguments and give the same results in the C library, which this file
   links, so they resolve from it. */
#include <unistd.h>

int closesocket(unsigned int s)
{
  return close((int) s);
}
