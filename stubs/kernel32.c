/* Stand-in for the one kernel32 function the setup calls: OutputDebugString, written to
   standard error. Mono loads it through the dllmap in the setup's .exe.config. */
#include <stdio.h>

void OutputDebugString(const char *s) { fprintf(stderr, "%s\n", s ? s : ""); }
