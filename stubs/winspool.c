/* Stand-in for the Windows print spooler (winspool.drv), which these machines lack, fed by
 * spooler.txt. A failing call sets errno to the Win32 error. */
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef unsigned short U; /* UTF-16 */
typedef unsigned D;
typedef struct { int kind; char *f[8]; } R; /* 1 printer, 2 port, 3 driver, 0 gone, 4 server, 5 Xcv */
typedef struct { R *r; FILE *job; } H;
static R r[64], server = {4, {0}}, monitor = {5, {0}};
static int nr = -1, jobs;
static D bits;
static char dir[256], drivers[300];
/* By kind and level: a digit points at that field, w is a zero DWORD, n 8 zero bytes */
static const char *layouts[3][9] = {
    {0, "w203", "n0n1234nnnnnnwwwwwwww", 0, "0nw", "01www"},
    {0, "0", "012ww"},
    {0, "0", "w01234", "w012345n67", 0, "w01234www", "w012345n67nnnnnnn", 0, "w012345n67nnnnnnnnnnnwnnn"}};

static int fail(int e) { errno = e; return 0; }

static void load(void) {
    char s[1024], *t, *p, *e = getenv("WINSPOOL_DIR");
    if (nr >= 0) return;
    snprintf(dir, sizeof dir, "%s", e ? e : ".");
    snprintf(drivers, sizeof drivers, "%s/drivers", dir);
    snprintf(s, sizeof s, "%s/spooler.txt", dir);
    FILE *f = fopen(s, "r");
    for (nr = 0; f && nr < 64 && fgets(s, sizeof s, f); nr += r[nr].kind > 0) {
        s[strcspn(s, "\r\n")] = 0;
        t = strdup(s);
        p = strsep(&t, "|");
        r[nr].kind = !strcmp(p, "printer") ? 1 : !strcmp(p, "port") ? 2 : !strcmp(p, "driver") ? 3 : 0;
        for (int i = 0; i < 8; i++) r[nr].f[i] = (p = strsep(&t, "|")) ? p : "";
    }
    if (f) fclose(f);
}

static char *narrow(const U *s, char *o) {
    int i = 0;
    for (; s && s[i] && i < 255; i++) o[i] = (char)s[i];
    o[i] = 0;
    return o;
}

static D wide(U *o, const char *s) {
    D n = strlen(s) + 1;
    for (D i = 0; o && i < n; i++) o[i] = (unsigned char)s[i];
    return n * 2;
}

static R *find(int kind, const char *name) {
    for (int i = 0; i < nr; i++)
        if (r[i].kind == kind && !strcmp(r[i].f[0], name)) return &r[i];
    return 0;
}

static int enumerate(int kind, D level, char *b, D size, D *need, D *ret) {
    const char *l = level < 9 ? layouts[kind - 1][level] : 0, *c;
    load();
    *ret = 0;
    if (!l) return fail(124);
    for (int write = 0; write < 2; write++) {
        D f = 0, s = 0, n = 0;
        if (write) memset(b, 0, size);
        for (int i = 0; i < nr; i++, f = (f + 7) & ~7) {
            if (r[i].kind != kind) continue;
            for (c = l, n++; *c; f += *c++ == 'w' ? 4 : 8) {
                if (*c != 'w') f = (f + 7) & ~7;
                if (*c > '9') continue;
                s += wide(0, r[i].f[*c - '0']);
                if (write) wide(*(U **)(b + f) = (U *)(b + size - s), r[i].f[*c - '0']);
            }
        }
        if ((*need = f + s) > size) return fail(122);
        *ret = n;
    }
    return 1;
}

int EnumPrintersW(D, U *, D level, char *b, D size, D *need, D *ret) { return enumerate(1, level, b, size, need, ret); }

int EnumPortsW(U *, D level, char *b, D size, D *need, D *ret) { return enumerate(2, level, b, size, need, ret); }

int EnumPrinterDriversW(U *, U *, D level, char *b, D size, D *need, D *ret) { return enumerate(3, level, b, size, need, ret); }

int GetPrinterDriverDirectoryW(U *, U *, int, U *b, int size, int *need) {
    load();
    if ((*need = wide(0, drivers)) > size) return fail(122);
    wide(b, drivers);
    return 1;
}

int OpenPrinterW(U *name, H **h, void *) {
    char n[256];
    load();
    R *p = !name ? &server : !strncmp(narrow(name, n), ",Xcv", 4) ? &monitor : find(1, n);
    if (!(*h = p ? calloc(1, sizeof(H)) : 0)) return fail(1801);
    (*h)->r = p;
    return 1;
}

int OpenPrinter2W(U *name, H **h, void *, void *) { return OpenPrinterW(name, h, 0); }

int ClosePrinter(H *h) { if (h->job) fclose(h->job); free(h); return 1; }

int DeletePrinter(H *h) { return h->r->kind != 1 ? fail(6) : (h->r->kind = 0, bits |= 0x4, 1); }

D *FindFirstPrinterChangeNotification(H *, D filter, D, void *) {
    D *n = malloc(sizeof *n);
    *n = filter;
    bits = 0;
    return n;
}

int FindNextPrinterChangeNotification(D *n, D *changed, void *options, D **info) {
    *changed = bits & *n;
    bits &= ~*n;
    if ((*info = options ? calloc(3, 4) : 0)) **info = 2;
    return 1;
}

int FreePrinterNotifyInfo(void *info) { free(info); return 1; }

int FindClosePrinterChangeNotification(D *n) { free(n); return 1; }

int XcvDataW(H *h, U *data, U *in, D, char *out, D outsize, D *need, D *status) {
    char c[256], p[256];
    R *port = find(2, narrow(in, p));
    if (h->r->kind != 5) return fail(6);
    narrow(data, c);
    *need = *status = 0;
    int add = !strcmp(c, "AddPort"), del = !strcmp(c, "DeletePort");
    if (!strcmp(c, "PortExists") && (*need = 4) <= outsize) *(D *)out = port != 0;
    else if (!strcmp(c, "MonitorUI") && (*need = wide(0, "localui.dll")) <= outsize) wide((U *)out, "localui.dll");
    else if (*need) *status = 122;
    else if (add && !port && nr < 64) r[nr++] = (R){2, {strdup(p), "Local Port", ""}}, bits |= 0x100000;
    else if (del && port) port->kind = 0, bits |= 0x400000;
    else *status = add ? (port ? 183 : 8) : del ? 1796 : 1;
    return 1;
}

int StartDocPrinterW(H *h, D, U **) {
    char path[600];
    if (h->r->kind != 1 || h->job) return fail(6);
    snprintf(path, sizeof path, "%s/%s-%d.prn", dir, h->r->f[0], ++jobs);
    if (!(h->job = fopen(path, "wb"))) return 0;
    bits |= 0x100;
    return jobs;
}

static int inJob(H *h) { return h->job ? 1 : fail(6); }

int StartPagePrinter(H *h) { return inJob(h); }

int EndPagePrinter(H *h) { return inJob(h); }

int WritePrinter(H *h, void *b, D count, D *written) {
    *written = 0;
    if (!inJob(h)) return 0;
    *written = fwrite(b, 1, count, h->job);
    bits |= 0x800;
    return 1;
}

int EndDocPrinter(H *h) {
    if (!inJob(h)) return 0;
    fclose(h->job);
    h->job = 0;
    bits |= 0x200;
    return 1;
}
