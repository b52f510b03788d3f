/* Stand-in for the Windows spooler (winspool.drv), only the calls RawPrinterHelper makes. Built as
 * libwinspool.drv.so beside BelriZo.exe; what is written to a printer is appended to
 * "<printer name>.raw" in the folder named by WINSPOOL_DIR (default: the current folder). */
#include <stdio.h>
#include <stdlib.h>

typedef struct { FILE *file; } printer;

int OpenPrinterA(const char *name, printer **handle, void *defaults)
{
    const char *dir = getenv("WINSPOOL_DIR");
    char path[4096];
    printer *p;
    (void)defaults;
    if (name == NULL || handle == NULL)
        return 0;
    snprintf(path, sizeof path, "%s/%s.raw", dir && *dir ? dir : ".", name);
    p = malloc(sizeof *p);
    if (p == NULL)
        return 0;
    p->file = fopen(path, "ab");
    if (p->file == NULL) {
        free(p);
        return 0;
    }
    *handle = p;
    return 1;
}

/* Returns a job id, never 0 for an open printer. */
int StartDocPrinterA(printer *p, int level, void *docInfo)
{
    (void)level;
    (void)docInfo;
    return p != NULL;
}

int StartPagePrinter(printer *p) { return p != NULL; }

int WritePrinter(printer *p, const void *bytes, unsigned count, unsigned *written)
{
    *written = (unsigned)fwrite(bytes, 1, count, p->file);
    return *written == count;
}

int EndPagePrinter(printer *p) { return fflush(p->file) == 0; }

int EndDocPrinter(printer *p) { return fflush(p->file) == 0; }

int ClosePrinter(printer *p)
{
    int ok = fclose(p->file) == 0;
    free(p);
    return ok;
}
