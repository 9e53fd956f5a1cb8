/*
 * Stand-in for kernel32.dll under Mono: a plain replacement for the BIOS interface device
 * (CreateFileW / DeviceIoControl / CloseHandle), answering register calls from the machine
 * description named by the environment variable STUB_MACHINE. Not the real device.
 *
 * Description lines (hex numbers, '#' starts a comment):
 *   mem ADDR B0 B1 ...     bytes of BIOS memory from ADDR
 *   text ADDR STRING       ASCII text in BIOS memory from ADDR
 *   ec REG VALUE           EC config register
 *   hotkey CAPABLE FLAGS   display hotkey function (absent: the function fails)
 *   ports W0 .. W15        digital port words: group, type, plug, priority x 4 (absent: fails)
 *   i2c SLAVE VALUE        byte the EC's I2C transfer returns from SLAVE
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define HCI_GET 0xF300u
#define HCI_SET 0xF400u
#define HCI_MEMORY 0x60u
#define HCI_EC_CONFIG 0x61u
#define HCI_DISPLAY_HOTKEY 0x68u
#define HCI_DIGITAL_PORT 0x69u
#define HCI_FAIL 0x8000u
#define IOCTL_GHCI 0x00222004u

typedef struct { uint32_t eax, ebx, ecx, edx, esi, edi; } GHCI_INTERFACE;

typedef struct {
    uint32_t *addr; uint8_t *val; int nmem, capmem;
    uint8_t ec[256];
    int has_hotkey; uint32_t capable, hotkey;
    int has_ports; uint32_t ports[16];
    int ni2c; uint32_t i2c_slave[16]; uint8_t i2c_val[16];
} Device;

static void put_mem(Device *d, uint32_t addr, uint8_t v)
{
    if (d->nmem == d->capmem) {
        d->capmem = d->capmem ? d->capmem * 2 : 256;
        d->addr = realloc(d->addr, d->capmem * sizeof(uint32_t));
        d->val = realloc(d->val, d->capmem);
    }
    d->addr[d->nmem] = addr;
    d->val[d->nmem++] = v;
}

static uint8_t get_mem(Device *d, uint32_t addr)
{
    for (int i = d->nmem - 1; i >= 0; i--)
        if (d->addr[i] == addr) return d->val[i];
    return 0;
}

static Device *load(const char *path)
{
    FILE *f = fopen(path, "r");
    if (!f) return NULL;
    Device *d = calloc(1, sizeof(Device));
    char line[1024];
    while (fgets(line, sizeof line, f)) {
        char *hash = strchr(line, '#');
        if (hash) *hash = 0;
        line[strcspn(line, "\r\n")] = 0;
        char *rest;
        if (!strncmp(line, "mem ", 4)) {
            uint32_t a = strtoul(line + 4, &rest, 16);
            for (char *end; ; rest = end) {
                unsigned long v = strtoul(rest, &end, 16);
                if (end == rest) break;
                put_mem(d, a++, (uint8_t)v);
            }
        } else if (!strncmp(line, "text ", 5)) {
            uint32_t a = strtoul(line + 5, &rest, 16);
            if (*rest == ' ') rest++;
            for (; *rest; rest++) put_mem(d, a++, (uint8_t)*rest);
        } else if (!strncmp(line, "ec ", 3)) {
            uint32_t r = strtoul(line + 3, &rest, 16);
            d->ec[r & 0xFF] = (uint8_t)strtoul(rest, NULL, 16);
        } else if (!strncmp(line, "hotkey ", 7)) {
            d->has_hotkey = 1;
            d->capable = strtoul(line + 7, &rest, 16);
            d->hotkey = strtoul(rest, NULL, 16);
        } else if (!strncmp(line, "ports ", 6)) {
            d->has_ports = 1;
            rest = line + 6;
            for (int i = 0; i < 16; i++) d->ports[i] = strtoul(rest, &rest, 16);
        } else if (!strncmp(line, "i2c ", 4) && d->ni2c < 16) {
            d->i2c_slave[d->ni2c] = strtoul(line + 4, &rest, 16);
            d->i2c_val[d->ni2c++] = (uint8_t)strtoul(rest, NULL, 16);
        }
    }
    fclose(f);
    return d;
}

/* Writing 1 to 0x82 runs one I2C read from the slave in 0x91: data to 0x9A, status 0x92 to 0x9F. */
static void ec_write(Device *d, uint32_t reg, uint8_t v)
{
    d->ec[reg] = v;
    if (reg == 0x82 && v == 0x01 && (d->ec[0x80] & 0x80)) {
        for (int i = 0; i < d->ni2c; i++) {
            if (d->i2c_slave[i] == d->ec[0x91]) {
                d->ec[0x9A] = d->i2c_val[i];
                d->ec[0x9F] = 0x92;
                d->ec[0x80] = 0x80;
            }
        }
    }
}

static void hci(Device *d, GHCI_INTERFACE *r)
{
    uint32_t ax = r->eax & 0xFFFF;
    if (ax != HCI_GET && ax != HCI_SET) { r->eax = HCI_FAIL; return; }
    switch (r->ebx) {
    case HCI_MEMORY:
        if (ax != HCI_GET) break;
        r->edx = get_mem(d, r->ecx) | get_mem(d, r->ecx + 1) << 8 | get_mem(d, r->ecx + 2) << 16
               | (uint32_t)get_mem(d, r->ecx + 3) << 24;
        r->eax = 0;
        return;
    case HCI_EC_CONFIG:
        if ((r->ecx >> 16) != 1 || (r->ecx & 0xFFFF) > 0xFF) break;
        if (ax == HCI_GET) r->edx = d->ec[r->ecx & 0xFF];
        else ec_write(d, r->ecx & 0xFF, (uint8_t)r->edx);
        r->eax = 0;
        return;
    case HCI_DISPLAY_HOTKEY:
        if (ax != HCI_GET || !d->has_hotkey) break;
        r->ecx = d->capable;
        r->edx = d->hotkey;
        r->eax = 0;
        return;
    case HCI_DIGITAL_PORT:
        if (ax != HCI_GET || !d->has_ports || (r->ecx >> 8) > 3 || (r->ecx & 0xFF) > 3) break;
        r->edx = d->ports[(r->ecx >> 8) * 4 + (r->ecx & 0xFF)];
        r->eax = 0;
        return;
    }
    r->eax = HCI_FAIL;
}

static int is_device_name(const uint16_t *name)
{
    const char *want = "\\\\.\\TVALD";
    for (; *want; want++, name++)
        if (*name != (uint16_t)*want) return 0;
    return *name == 0;
}

void *CreateFileW(const uint16_t *name, uint32_t access, uint32_t share, void *security,
                  uint32_t disposition, uint32_t flags, void *templ)
{
    const char *path = getenv("STUB_MACHINE");
    Device *d = NULL;
    if (name && is_device_name(name) && path) d = load(path);
    return d ? (void *)d : (void *)(intptr_t)-1;
}

int32_t DeviceIoControl(void *handle, uint32_t code, void *in, uint32_t insize, void *out,
                        uint32_t outsize, uint32_t *returned, void *overlapped)
{
    if (!handle || handle == (void *)(intptr_t)-1 || code != IOCTL_GHCI
        || insize < sizeof(GHCI_INTERFACE) || outsize < sizeof(GHCI_INTERFACE))
        return 0;
    GHCI_INTERFACE r;
    memcpy(&r, in, sizeof r);
    hci((Device *)handle, &r);
    memcpy(out, &r, sizeof r);
    if (returned) *returned = sizeof r;
    return 1;
}

int32_t CloseHandle(void *handle)
{
    if (!handle || handle == (void *)(intptr_t)-1) return 0;
    Device *d = handle;
    free(d->addr);
    free(d->val);
    free(d);
    return 1;
}

void *LoadLibraryW(const uint16_t *name)
{
    const char *want = "user32.dll";
    for (; *want; want++, name++) {
        uint16_t c = *name;
        if (c >= 'A' && c <= 'Z') c += 'a' - 'A';
        if (c != (uint16_t)*want) return NULL;
    }
    if (*name) return NULL;
    Dl_info self;
    char path[4096];
    if (dladdr((void *)LoadLibraryW, &self) && self.dli_fname && strrchr(self.dli_fname, '/')) {
        int dir = (int)(strrchr(self.dli_fname, '/') - self.dli_fname);
        snprintf(path, sizeof path, "%.*s/libuser32.so", dir, self.dli_fname);
        void *h = dlopen(path, RTLD_NOW);
        if (h) return h;
    }
    return dlopen("libuser32.so", RTLD_NOW);
}

void *GetProcAddress(void *module, const char *name)
{
    return module ? dlsym(module, name) : NULL;
}

int32_t FreeLibrary(void *module)
{
    return module && dlclose(module) == 0;
}
