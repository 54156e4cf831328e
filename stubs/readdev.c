/* Stand-in for the USB printer behind readdev.dll: the device whose ids are a and b answers
   from the file $READDEV_DIR/a_b, its first line the status reply, its second the drum reply.
   No file: DEVICE_ERROR and an empty drum reply. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static char reply[1024];

static const char *read_line(const char *a, const char *b, int index, const char *absent)
{
    char path[4096];
    const char *dir = getenv("READDEV_DIR");
    snprintf(path, sizeof path, "%s/%s_%s", dir ? dir : ".", a, b);
    FILE *f = fopen(path, "r");
    if (!f) return absent;
    reply[0] = 0;
    for (int i = 0; i <= index; i++)
        if (!fgets(reply, sizeof reply, f)) reply[0] = 0;
    fclose(f);
    reply[strcspn(reply, "\r\n")] = 0;
    return reply;
}

const char *SYDALIA_get_status(const char *a, const char *b, const char *query) { return read_line(a, b, 0, "DEVICE_ERROR"); }

const char *SYDALIA_get_drum(const char *a, const char *b, const char *query) { return read_line(a, b, 1, ""); }
