/* Stand-in for Windows' winspool.drv (print spooler), loaded by Mono as libwinspool.drv.so.
   EnumPortsA (level 2) lists the lines of $SPOOL_DIR/ports; DeletePrinterDriver removes a
   line from $SPOOL_DIR/drivers, refusing while a queue in $SPOOL_DIR/printers uses it. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct { char *pPortName; char *pMonitorName; char *pDescription; unsigned int fPortType; unsigned int Reserved; } PORT_INFO_2;

static FILE *spool_open(const char *name, const char *mode)
{
    char path[4096];
    const char *dir = getenv("SPOOL_DIR");
    snprintf(path, sizeof path, "%s/%s", dir ? dir : ".", name);
    return fopen(path, mode);
}

static void chomp(char *s) { s[strcspn(s, "\r\n")] = 0; }

int EnumPortsA(const char *name, int level, unsigned char *buf, int cbBuf, int *needed, int *returned)
{
    char lines[256][256];
    int n = 0, size = 0, i;
    FILE *f = spool_open("ports", "r");
    while (f && n < 256 && fgets(lines[n], sizeof lines[n], f)) {
        chomp(lines[n]);
        if (lines[n][0]) size += strlen(lines[n++]) + 1;
    }
    if (f) fclose(f);
    *needed = n * sizeof(PORT_INFO_2) + size;
    *returned = 0;
    if (level != 2 || buf == NULL || cbBuf < *needed) return 0;
    char *strings = (char *)buf + n * sizeof(PORT_INFO_2);
    for (i = 0; i < n; i++) {
        PORT_INFO_2 *p = (PORT_INFO_2 *)buf + i;
        strcpy(strings, lines[i]);
        p->pPortName = strings;
        p->pMonitorName = NULL;
        p->pDescription = NULL;
        p->fPortType = 3;
        p->Reserved = 0;
        strings += strlen(lines[i]) + 1;
    }
    *returned = n;
    return 1;
}

int DeletePrinterDriver(const char *server, const char *environment, const char *driver)
{
    char line[1024], kept[256][256];
    int n = 0, found = 0, i;
    if (driver == NULL) return 0;
    FILE *f = spool_open("printers", "r");
    while (f && fgets(line, sizeof line, f)) {
        char *d = strchr(line, '|'), *e;
        if (d && (e = strchr(++d, '|')) && (size_t)(e - d) == strlen(driver) && strncmp(d, driver, e - d) == 0) {
            fclose(f);
            return 0;
        }
    }
    if (f) fclose(f);
    f = spool_open("drivers", "r");
    while (f && n < 256 && fgets(kept[n], sizeof kept[n], f)) {
        chomp(kept[n]);
        if (strcmp(kept[n], driver) == 0) found = 1; else n++;
    }
    if (f) fclose(f);
    if (!found) return 0;
    f = spool_open("drivers", "w");
    for (i = 0; f && i < n; i++) fprintf(f, "%s\n", kept[i]);
    if (f) fclose(f);
    return 1;
}
