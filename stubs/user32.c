/*
 * Stand-in for user32.dll under Mono: a plain replacement for a display adapter and its
 * monitors, not the real one. It serves the display configuration API (GetDisplayConfigBufferSizes,
 * QueryDisplayConfig, SetDisplayConfig, DisplayConfigGetDeviceInfo) and the GDI display settings
 * (EnumDisplayDevicesW, EnumDisplaySettingsW, ChangeDisplaySettingsExW) with Windows' signatures
 * and layouts. The connectors come from the machine description named by STUB_MACHINE; the live
 * configuration is kept in the state file beside it (the description's name + ".state"), so a
 * switch made by one process is seen by the next.
 *
 * Description lines (other lines are the BIOS stand-in's):
 *   adapter PATH           adapter device path
 *   sources N              desktops (sources) the adapter has, default 2
 *   drives N               targets it can drive at once, default 2
 *   target ID TECH CONNECTED WIDTH HEIGHT HZ MANUFACTURER PRODUCT NAME
 *                          a connector: TECH is internal, lvds, hd15, dvi, hdmi or dp; CONNECTED
 *                          1 or 0; the monitor's preferred mode, EDID ids (hex) and name
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_SUCCESS 0
#define ERROR_GEN_FAILURE 31
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NOT_FOUND 1168

#define QDC_ALL_PATHS 0x1
#define QDC_ONLY_ACTIVE_PATHS 0x2
#define QDC_DATABASE_CURRENT 0x4
#define SDC_TOPOLOGY_INTERNAL 0x1
#define SDC_TOPOLOGY_CLONE 0x2
#define SDC_TOPOLOGY_EXTEND 0x4
#define SDC_TOPOLOGY_EXTERNAL 0x8
#define SDC_USE_SUPPLIED_DISPLAY_CONFIG 0x20
#define SDC_VALIDATE 0x40
#define SDC_APPLY 0x80
#define SDC_ALLOW_CHANGES 0x400
#define PATH_ACTIVE 0x1
#define IDX_INVALID 0xFFFFFFFFu
#define TECH_INTERNAL 0x80000000u

typedef struct { uint32_t LowPart; int32_t HighPart; } LUID;
typedef struct { uint32_t Numerator, Denominator; } RATIONAL;
typedef struct { LUID adapterId; uint32_t id, modeInfoIdx, statusFlags; } PATH_SOURCE;
typedef struct {
    LUID adapterId; uint32_t id, modeInfoIdx, outputTechnology, rotation, scaling;
    RATIONAL refreshRate; uint32_t scanLineOrdering; int32_t targetAvailable; uint32_t statusFlags;
} PATH_TARGET;
typedef struct { PATH_SOURCE sourceInfo; PATH_TARGET targetInfo; uint32_t flags; } PATH_INFO;
typedef struct {
    uint64_t pixelRate; RATIONAL hSyncFreq, vSyncFreq; uint32_t activeX, activeY, totalX, totalY;
    uint32_t videoStandard, scanLineOrdering;
} SIGNAL;
typedef struct { uint32_t width, height, pixelFormat; int32_t x, y; } SOURCE_MODE;
typedef struct {
    uint32_t infoType, id; LUID adapterId;
    union { SIGNAL targetMode; SOURCE_MODE sourceMode; } u;
} MODE_INFO;
typedef struct { uint32_t type, size; LUID adapterId; uint32_t id; } INFO_HEADER;
typedef struct {
    INFO_HEADER header; uint32_t flags, outputTechnology; uint16_t edidManufactureId, edidProductCodeId;
    uint32_t connectorInstance; uint16_t monitorFriendlyDeviceName[64], monitorDevicePath[128];
} TARGET_NAME;
typedef struct { INFO_HEADER header; uint16_t adapterDevicePath[128]; } ADAPTER_NAME;
typedef struct { INFO_HEADER header; uint16_t viewGdiDeviceName[32]; } SOURCE_NAME;
typedef struct { INFO_HEADER header; uint32_t width, height; SIGNAL targetMode; } PREFERRED_MODE;
typedef struct {
    uint32_t cb; uint16_t DeviceName[32], DeviceString[128]; uint32_t StateFlags;
    uint16_t DeviceID[128], DeviceKey[128];
} DISPLAY_DEVICEW;
typedef struct {
    uint16_t dmDeviceName[32]; uint16_t dmSpecVersion, dmDriverVersion, dmSize, dmDriverExtra;
    uint32_t dmFields; int32_t dmPositionX, dmPositionY; uint32_t dmDisplayOrientation, dmDisplayFixedOutput;
    int16_t dmColor, dmDuplex, dmYResolution, dmTTOption, dmCollate; uint16_t dmFormName[32];
    uint16_t dmLogPixels; uint32_t dmBitsPerPel, dmPelsWidth, dmPelsHeight, dmDisplayFlags, dmDisplayFrequency;
    uint32_t rest[8];
} DEVMODEW;

typedef struct {
    uint32_t id, tech; int connected; uint32_t width, height, hz, manufacturer, product; char name[64];
} Target;
typedef struct { uint32_t source, target, width, height, hz, rotation, scaling; int32_t x, y; } Active;
typedef struct {
    char adapter[128]; uint32_t sources, drives; int ntargets; Target targets[16];
    uint32_t topology; int nactive; Active active[16];
} Machine;

static const LUID ADAPTER = { 0x1234, 0 };
static char state_path[4200];

static int is_internal(uint32_t tech) { return tech == TECH_INTERNAL || tech == 6 || tech == 11; }

static uint32_t tech_value(const char *s)
{
    if (!strcmp(s, "internal")) return TECH_INTERNAL;
    if (!strcmp(s, "lvds")) return 6;
    if (!strcmp(s, "hd15")) return 0;
    if (!strcmp(s, "dvi")) return 4;
    if (!strcmp(s, "hdmi")) return 5;
    if (!strcmp(s, "dp")) return 10;
    return 0xFFFFFFFFu;
}

static Target *find_target(Machine *m, uint32_t id)
{
    for (int i = 0; i < m->ntargets; i++) if (m->targets[i].id == id) return &m->targets[i];
    return NULL;
}

/* The topology a set of active paths makes. */
static uint32_t topology_of(Machine *m, Active *a, int n)
{
    if (n == 1) return is_internal(find_target(m, a[0].target)->tech) ? SDC_TOPOLOGY_INTERNAL : SDC_TOPOLOGY_EXTERNAL;
    for (int i = 1; i < n; i++) if (a[i].source != a[0].source) return SDC_TOPOLOGY_EXTEND;
    return SDC_TOPOLOGY_CLONE;
}

static int topology_config(Machine *m, uint32_t topology, Active *a, int *n);

static int load(Machine *m)
{
    const char *path = getenv("STUB_MACHINE");
    FILE *f = path ? fopen(path, "r") : NULL;
    if (!f) return 0;
    memset(m, 0, sizeof *m);
    m->sources = m->drives = 2;
    char line[1024];
    while (fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        Target t;
        char tech[32];
        int used = 0;
        if (!strncmp(line, "adapter ", 8)) snprintf(m->adapter, sizeof m->adapter, "%.127s", line + 8);
        else if (!strncmp(line, "sources ", 8)) m->sources = strtoul(line + 8, NULL, 10);
        else if (!strncmp(line, "drives ", 7)) m->drives = strtoul(line + 7, NULL, 10);
        else if (m->ntargets < 16 && sscanf(line, "target %u %31s %d %u %u %u %x %x %n", &t.id, tech, &t.connected,
                                             &t.width, &t.height, &t.hz, &t.manufacturer, &t.product, &used) == 8) {
            t.tech = tech_value(tech);
            snprintf(t.name, sizeof t.name, "%.63s", line + used);
            m->targets[m->ntargets++] = t;
        }
    }
    fclose(f);
    snprintf(state_path, sizeof state_path, "%s.state", path);
    f = fopen(state_path, "r");
    if (f) {
        Active a;
        while (fgets(line, sizeof line, f)) {
            if (sscanf(line, "topology %u", &m->topology) == 1) continue;
            if (m->nactive < 16 && sscanf(line, "path %u %u %d %d %u %u %u %u %u", &a.source, &a.target, &a.x, &a.y,
                                          &a.width, &a.height, &a.hz, &a.rotation, &a.scaling) == 9
                && find_target(m, a.target)) /* a target the description no longer has is unplugged */
                m->active[m->nactive++] = a;
        }
        fclose(f);
    } else if (topology_config(m, SDC_TOPOLOGY_INTERNAL, m->active, &m->nactive) != ERROR_SUCCESS) {
        topology_config(m, SDC_TOPOLOGY_EXTERNAL, m->active, &m->nactive);
    }
    if (m->nactive) m->topology = topology_of(m, m->active, m->nactive);
    return 1;
}

static void save(Machine *m, Active *a, int n)
{
    FILE *f = fopen(state_path, "w");
    if (!f) return;
    fprintf(f, "topology %u\n", topology_of(m, a, n));
    for (int i = 0; i < n; i++)
        fprintf(f, "path %u %u %d %d %u %u %u %u %u\n", a[i].source, a[i].target, a[i].x, a[i].y, a[i].width,
                a[i].height, a[i].hz, a[i].rotation, a[i].scaling);
    fclose(f);
}

static Active make_active(Target *t, uint32_t source)
{
    Active a = { source, t->id, t->width, t->height, t->hz, 1, 1, 0, 0 };
    return a;
}

/* The layout of one of the four topologies: the connected targets, internal panel first. */
static int topology_config(Machine *m, uint32_t topology, Active *a, int *n)
{
    Target *order[16];
    int c = 0, internal = 0;
    for (int pass = 0; pass < 2; pass++)
        for (int i = 0; i < m->ntargets; i++)
            if (m->targets[i].connected && is_internal(m->targets[i].tech) == !pass) {
                order[c++] = &m->targets[i];
                if (!pass) internal++;
            }
    *n = 0;
    switch (topology) {
    case SDC_TOPOLOGY_INTERNAL:
        if (!internal) return ERROR_GEN_FAILURE;
        a[(*n)++] = make_active(order[0], 0);
        return ERROR_SUCCESS;
    case SDC_TOPOLOGY_EXTERNAL:
        if (c == internal) return ERROR_GEN_FAILURE;
        a[(*n)++] = make_active(order[internal], 0);
        return ERROR_SUCCESS;
    case SDC_TOPOLOGY_CLONE:
    case SDC_TOPOLOGY_EXTEND:
        if (c < 2 || m->drives < 2 || (topology == SDC_TOPOLOGY_EXTEND && m->sources < 2)) return ERROR_GEN_FAILURE;
        a[0] = make_active(order[0], 0);
        a[1] = make_active(order[1], topology == SDC_TOPOLOGY_EXTEND ? 1 : 0);
        if (topology == SDC_TOPOLOGY_EXTEND) {
            a[1].x = (int32_t)a[0].width;
        } else {
            a[0].width = a[1].width = a[0].width < a[1].width ? a[0].width : a[1].width;
            a[0].height = a[1].height = a[0].height < a[1].height ? a[0].height : a[1].height;
        }
        *n = 2;
        return ERROR_SUCCESS;
    }
    return ERROR_INVALID_PARAMETER;
}

/* Checks a supplied set of paths and modes and turns it into active paths. */
static int supplied_config(Machine *m, uint32_t np, const PATH_INFO *paths, uint32_t nm, const MODE_INFO *modes,
                           uint32_t flags, Active *a, int *n)
{
    int auto_position = 0;
    uint32_t used_sources = 0;
    *n = 0;
    if (!paths || np == 0 || np > 16) return ERROR_INVALID_PARAMETER;
    for (uint32_t i = 0; i < np; i++) {
        const PATH_INFO *p = &paths[i];
        if (!(p->flags & PATH_ACTIVE)) continue;
        Target *t = find_target(m, p->targetInfo.id);
        if (!t || p->sourceInfo.id >= m->sources) return ERROR_INVALID_PARAMETER;
        if (!t->connected) return ERROR_GEN_FAILURE;
        for (int k = 0; k < *n; k++) if (a[k].target == t->id) return ERROR_INVALID_PARAMETER;
        if ((uint32_t)*n >= m->drives) return ERROR_GEN_FAILURE;
        Active x = make_active(t, p->sourceInfo.id);
        if (p->targetInfo.refreshRate.Denominator)
            x.hz = (p->targetInfo.refreshRate.Numerator + p->targetInfo.refreshRate.Denominator / 2) / p->targetInfo.refreshRate.Denominator;
        x.rotation = p->targetInfo.rotation;
        x.scaling = p->targetInfo.scaling;
        uint32_t idx = p->sourceInfo.modeInfoIdx;
        if (idx != IDX_INVALID) {
            if (!modes || idx >= nm || modes[idx].infoType != 1 || modes[idx].id != x.source) return ERROR_INVALID_PARAMETER;
            x.width = modes[idx].u.sourceMode.width;
            x.height = modes[idx].u.sourceMode.height;
            x.x = modes[idx].u.sourceMode.x;
            x.y = modes[idx].u.sourceMode.y;
            if (x.width > t->width || x.height > t->height) return ERROR_GEN_FAILURE;
        } else if (!(flags & SDC_ALLOW_CHANGES)) {
            return ERROR_INVALID_PARAMETER;
        } else {
            auto_position = 1;
        }
        used_sources |= 1u << x.source;
        a[(*n)++] = x;
    }
    if (*n == 0) return ERROR_INVALID_PARAMETER;
    /* A source shown on several targets takes the smallest size among them; without given modes,
       the sources are laid out left to right in source order. */
    for (int i = 0; i < *n; i++)
        for (int k = 0; k < *n; k++)
            if (a[k].source == a[i].source) {
                if (a[k].width < a[i].width) a[i].width = a[k].width;
                if (a[k].height < a[i].height) a[i].height = a[k].height;
            }
    if (auto_position) {
        int32_t x = 0;
        for (uint32_t s = 0; s < m->sources; s++) {
            if (!(used_sources & (1u << s))) continue;
            uint32_t w = 0;
            for (int i = 0; i < *n; i++) if (a[i].source == s) { a[i].x = x; a[i].y = 0; w = a[i].width; }
            x += (int32_t)w;
        }
    }
    return ERROR_SUCCESS;
}

static SIGNAL signal_of(uint32_t width, uint32_t height, uint32_t hz)
{
    uint32_t tx = width + width / 8, ty = height + height / 24;
    SIGNAL s = { (uint64_t)tx * ty * hz, { tx * hz, 1 }, { hz, 1 }, width, height, tx, ty, 255, 1 };
    return s;
}

static void wcopy(uint16_t *to, int size, const char *from)
{
    int i = 0;
    for (; from[i] && i < size - 1; i++) to[i] = (uint8_t)from[i];
    to[i] = 0;
}

static int wequal(const uint16_t *a, const char *b)
{
    for (; *b; a++, b++) if (*a != (uint8_t)*b) return 0;
    return *a == 0;
}

static PATH_INFO path_of(Machine *m, Target *t, uint32_t source, Active *a)
{
    PATH_INFO p;
    memset(&p, 0, sizeof p);
    p.sourceInfo.adapterId = p.targetInfo.adapterId = ADAPTER;
    p.sourceInfo.id = source;
    p.sourceInfo.modeInfoIdx = p.targetInfo.modeInfoIdx = IDX_INVALID;
    p.targetInfo.id = t->id;
    p.targetInfo.outputTechnology = t->tech;
    p.targetInfo.rotation = a ? a->rotation : 1;
    p.targetInfo.scaling = a ? a->scaling : 1;
    p.targetInfo.refreshRate.Numerator = a ? a->hz : 0;
    p.targetInfo.refreshRate.Denominator = a ? 1 : 0;
    p.targetInfo.scanLineOrdering = a ? 1 : 0;
    p.targetInfo.targetAvailable = t->connected;
    p.flags = a ? PATH_ACTIVE : 0;
    return p;
}

static void counts(Machine *m, uint32_t flags, uint32_t *np, uint32_t *nm)
{
    int sources = 0;
    for (int i = 0; i < m->nactive; i++) {
        int first = 1;
        for (int k = 0; k < i; k++) if (m->active[k].source == m->active[i].source) first = 0;
        sources += first;
    }
    *np = (flags & QDC_ALL_PATHS) ? (uint32_t)m->ntargets * m->sources : (uint32_t)m->nactive;
    *nm = (uint32_t)(sources + m->nactive);
}

int32_t GetDisplayConfigBufferSizes(uint32_t flags, uint32_t *np, uint32_t *nm)
{
    Machine m;
    if (!np || !nm || !(flags & (QDC_ALL_PATHS | QDC_ONLY_ACTIVE_PATHS | QDC_DATABASE_CURRENT))) return ERROR_INVALID_PARAMETER;
    if (!load(&m)) return ERROR_NOT_FOUND;
    counts(&m, flags, np, nm);
    return ERROR_SUCCESS;
}

int32_t QueryDisplayConfig(uint32_t flags, uint32_t *np, PATH_INFO *paths, uint32_t *nm, MODE_INFO *modes,
                           uint32_t *topology)
{
    Machine m;
    uint32_t need_p, need_m;
    if (!np || !nm || !paths || !modes || !(flags & (QDC_ALL_PATHS | QDC_ONLY_ACTIVE_PATHS | QDC_DATABASE_CURRENT))
        || (!topology) != !(flags & QDC_DATABASE_CURRENT))
        return ERROR_INVALID_PARAMETER;
    if (!load(&m)) return ERROR_NOT_FOUND;
    counts(&m, flags, &need_p, &need_m);
    if (*np < need_p || *nm < need_m) return ERROR_INSUFFICIENT_BUFFER;
    uint32_t ip = 0, im = 0;
    for (int i = 0; i < m.nactive; i++) {
        Active *a = &m.active[i];
        PATH_INFO p = path_of(&m, find_target(&m, a->target), a->source, a);
        for (uint32_t k = 0; k < im; k++)
            if (modes[k].infoType == 1 && modes[k].id == a->source) p.sourceInfo.modeInfoIdx = k;
        if (p.sourceInfo.modeInfoIdx == IDX_INVALID) {
            MODE_INFO s;
            memset(&s, 0, sizeof s);
            s.infoType = 1; s.id = a->source; s.adapterId = ADAPTER;
            SOURCE_MODE sm = { a->width, a->height, 4, a->x, a->y };
            s.u.sourceMode = sm;
            p.sourceInfo.modeInfoIdx = im;
            modes[im++] = s;
        }
        MODE_INFO t;
        memset(&t, 0, sizeof t);
        t.infoType = 2; t.id = a->target; t.adapterId = ADAPTER;
        t.u.targetMode = signal_of(a->width, a->height, a->hz);
        p.targetInfo.modeInfoIdx = im;
        modes[im++] = t;
        paths[ip++] = p;
    }
    if (flags & QDC_ALL_PATHS)
        for (int i = 0; i < m.ntargets; i++)
            for (uint32_t s = 0; s < m.sources; s++) {
                int active = 0;
                for (int k = 0; k < m.nactive; k++)
                    if (m.active[k].target == m.targets[i].id && m.active[k].source == s) active = 1;
                if (!active) paths[ip++] = path_of(&m, &m.targets[i], s, NULL);
            }
    *np = ip;
    *nm = im;
    if (topology) *topology = m.topology;
    return ERROR_SUCCESS;
}

int32_t SetDisplayConfig(uint32_t np, PATH_INFO *paths, uint32_t nm, MODE_INFO *modes, uint32_t flags)
{
    Machine m;
    Active a[16];
    int n = 0, ret;
    uint32_t topology = flags & 0xF;
    if (!(flags & (SDC_APPLY | SDC_VALIDATE))) return ERROR_INVALID_PARAMETER;
    if (!load(&m)) return ERROR_NOT_FOUND;
    if (flags & SDC_USE_SUPPLIED_DISPLAY_CONFIG) {
        if (topology) return ERROR_INVALID_PARAMETER;
        ret = supplied_config(&m, np, paths, nm, modes, flags, a, &n);
    } else {
        if (np || paths || nm || modes || (topology & (topology - 1)) || !topology) return ERROR_INVALID_PARAMETER;
        ret = topology_config(&m, topology, a, &n);
    }
    if (ret == ERROR_SUCCESS && (flags & SDC_APPLY)) save(&m, a, n);
    return ret;
}

int32_t DisplayConfigGetDeviceInfo(INFO_HEADER *h)
{
    Machine m;
    if (!h) return ERROR_INVALID_PARAMETER;
    if (!load(&m)) return ERROR_NOT_FOUND;
    if (h->adapterId.LowPart != ADAPTER.LowPart || h->adapterId.HighPart != ADAPTER.HighPart) return ERROR_INVALID_PARAMETER;
    switch (h->type) {
    case 1: {
        SOURCE_NAME *s = (SOURCE_NAME *)h;
        char name[32];
        if (h->size != sizeof *s || h->id >= m.sources) return ERROR_INVALID_PARAMETER;
        snprintf(name, sizeof name, "\\\\.\\DISPLAY%u", h->id + 1);
        wcopy(s->viewGdiDeviceName, 32, name);
        return ERROR_SUCCESS;
    }
    case 2: {
        TARGET_NAME *t = (TARGET_NAME *)h;
        Target *x = find_target(&m, h->id);
        char path[64];
        if (h->size != sizeof *t || !x) return ERROR_INVALID_PARAMETER;
        t->flags = x->connected ? 0x5 : 0;
        t->outputTechnology = x->tech;
        t->edidManufactureId = x->connected ? (uint16_t)x->manufacturer : 0;
        t->edidProductCodeId = x->connected ? (uint16_t)x->product : 0;
        t->connectorInstance = 1;
        wcopy(t->monitorFriendlyDeviceName, 64, x->connected ? x->name : "");
        snprintf(path, sizeof path, "\\\\?\\DISPLAY#STB%04X#%u", x->product, x->id);
        wcopy(t->monitorDevicePath, 128, x->connected ? path : "");
        return ERROR_SUCCESS;
    }
    case 3: {
        PREFERRED_MODE *p = (PREFERRED_MODE *)h;
        Target *x = find_target(&m, h->id);
        if (h->size != sizeof *p || !x) return ERROR_INVALID_PARAMETER;
        if (!x->connected) return ERROR_GEN_FAILURE;
        p->width = x->width;
        p->height = x->height;
        p->targetMode = signal_of(x->width, x->height, x->hz);
        return ERROR_SUCCESS;
    }
    case 4: {
        ADAPTER_NAME *a = (ADAPTER_NAME *)h;
        if (h->size != sizeof *a) return ERROR_INVALID_PARAMETER;
        wcopy(a->adapterDevicePath, 128, m.adapter);
        return ERROR_SUCCESS;
    }
    }
    return ERROR_INVALID_PARAMETER;
}

/* GDI: source n is \\.\DISPLAYn+1; the primary is the source at (0,0). Changes made with
   CDS_NORESET wait in this process until ChangeDisplaySettingsExW(NULL, NULL, ...). */
#define DISPLAY_DEVICE_ATTACHED_TO_DESKTOP 0x1
#define DISPLAY_DEVICE_PRIMARY_DEVICE 0x4
#define ENUM_CURRENT_SETTINGS 0xFFFFFFFFu
#define DM_POSITION 0x20
#define DM_BITSPERPEL 0x40000
#define DM_PELSWIDTH 0x80000
#define DM_PELSHEIGHT 0x100000
#define DM_DISPLAYFREQUENCY 0x400000
#define CDS_NORESET 0x10000000
#define DISP_CHANGE_SUCCESSFUL 0
#define DISP_CHANGE_FAILED (-1)
#define DISP_CHANGE_BADMODE (-2)
#define DISP_CHANGE_BADPARAM (-5)

static Machine pending;
static int has_pending;

static int source_of(const uint16_t *name, Machine *m)
{
    char want[32];
    for (uint32_t s = 0; s < m->sources; s++) {
        snprintf(want, sizeof want, "\\\\.\\DISPLAY%u", s + 1);
        if (name && wequal(name, want)) return (int)s;
    }
    return -1;
}

static Active *active_source(Machine *m, uint32_t source)
{
    for (int i = 0; i < m->nactive; i++) if (m->active[i].source == source) return &m->active[i];
    return NULL;
}

int32_t EnumDisplayDevicesW(const uint16_t *device, uint32_t index, DISPLAY_DEVICEW *dd, uint32_t flags)
{
    Machine m;
    char name[32];
    if (device || !dd || dd->cb < sizeof *dd || !load(&m) || index >= m.sources) return 0;
    Active *a = active_source(&m, index);
    snprintf(name, sizeof name, "\\\\.\\DISPLAY%u", index + 1);
    wcopy(dd->DeviceName, 32, name);
    wcopy(dd->DeviceString, 128, "Display adapter stand-in");
    wcopy(dd->DeviceID, 128, m.adapter);
    wcopy(dd->DeviceKey, 128, "");
    dd->StateFlags = a ? DISPLAY_DEVICE_ATTACHED_TO_DESKTOP | (a->x == 0 && a->y == 0 ? DISPLAY_DEVICE_PRIMARY_DEVICE : 0) : 0;
    return 1;
}

int32_t EnumDisplaySettingsW(const uint16_t *device, uint32_t mode, DEVMODEW *dm)
{
    Machine m;
    if (!dm || mode != ENUM_CURRENT_SETTINGS || !load(&m)) return 0;
    int s = source_of(device, &m);
    Active *a = s < 0 ? NULL : active_source(&m, (uint32_t)s);
    if (!a) return 0;
    dm->dmFields = DM_POSITION | DM_BITSPERPEL | DM_PELSWIDTH | DM_PELSHEIGHT | DM_DISPLAYFREQUENCY;
    dm->dmPositionX = a->x;
    dm->dmPositionY = a->y;
    dm->dmBitsPerPel = 32;
    dm->dmPelsWidth = a->width;
    dm->dmPelsHeight = a->height;
    dm->dmDisplayFrequency = a->hz;
    return 1;
}

int32_t ChangeDisplaySettingsExW(const uint16_t *device, DEVMODEW *dm, void *hwnd, uint32_t flags, void *param)
{
    if (!device && !dm) {
        if (!has_pending) return DISP_CHANGE_SUCCESSFUL;
        save(&pending, pending.active, pending.nactive);
        has_pending = 0;
        return DISP_CHANGE_SUCCESSFUL;
    }
    if (!dm) return DISP_CHANGE_BADPARAM;
    if (!has_pending && !load(&pending)) return DISP_CHANGE_FAILED;
    int s = source_of(device, &pending);
    Active *a = s < 0 ? NULL : active_source(&pending, (uint32_t)s);
    if (!a) return DISP_CHANGE_BADPARAM;
    for (int i = 0; i < pending.nactive; i++) {
        Active *x = &pending.active[i];
        if (x->source != (uint32_t)s) continue;
        Target *t = find_target(&pending, x->target);
        if (((dm->dmFields & DM_PELSWIDTH) && dm->dmPelsWidth > t->width)
            || ((dm->dmFields & DM_PELSHEIGHT) && dm->dmPelsHeight > t->height)) {
            has_pending = 0;
            return DISP_CHANGE_BADMODE;
        }
    }
    for (int i = 0; i < pending.nactive; i++) {
        Active *x = &pending.active[i];
        if (x->source != (uint32_t)s) continue;
        if (dm->dmFields & DM_PELSWIDTH) x->width = dm->dmPelsWidth;
        if (dm->dmFields & DM_PELSHEIGHT) x->height = dm->dmPelsHeight;
        if (dm->dmFields & DM_DISPLAYFREQUENCY) x->hz = dm->dmDisplayFrequency;
        if (dm->dmFields & DM_POSITION) { x->x = dm->dmPositionX; x->y = dm->dmPositionY; }
    }
    has_pending = 1;
    if (!(flags & CDS_NORESET)) {
        save(&pending, pending.active, pending.nactive);
        has_pending = 0;
    }
    return DISP_CHANGE_SUCCESSFUL;
}
