/*
 * Stand-in for the Windows API functions the product P/Invokes, for Mono on Linux (mapped by the dllmap in
 * Evtalor.dll.config):
 *   advapi32: the registry functions of RegistryKeyEx (RegOpenKeyEx, RegCreateKeyEx, RegQueryValueEx, RegSetValueEx,
 *             RegEnumKeyEx, RegEnumValue, RegDeleteValue, RegDeleteKey, RegDeleteKeyEx, RegCloseKey) and the service
 *             control functions (OpenSCManager, OpenService, CreateService, DeleteService, QueryServiceStatus,
 *             QueryServiceConfig, ChangeServiceConfig, ChangeServiceConfig2 (description), StartService, ControlService,
 *             CloseServiceHandle);
 *   kernel32: FormatMessage (system messages of Win32 error codes) and GetPrivateProfileSection (INI files);
 *   psapi:    EmptyWorkingSet (returns freed heap memory to the system).
 *
 * Registry keys are kept in the same store and format as Mono's own Microsoft.Win32.Registry, so both see the same
 * registry: HKEY_CURRENT_USER under $HOME/.mono/registry/CurrentUser, the other hives under $MONO_REGISTRY_PATH
 * (default /etc/mono/registry)/<HiveName>; a key is a directory named by the lower-cased key name, its values are in
 * values.xml (<values><value name=".." type="string|expand|int|qword|bytearray|string-array">..</value></values>).
 * The 32-bit view of HKLM\SOFTWARE (KEY_WOW64_32KEY) is HKLM\SOFTWARE\Wow6432Node, as on 64-bit Windows.
 * Services are keys under HKLM\SYSTEM\CurrentControlSet\Services (ImagePath, DisplayName, Start, Type, ErrorControl,
 * ObjectName); a started service is a process run from its ImagePath (".exe" files through mono), whose process id is
 * kept in the key's volatile "pid" file beside values.xml.
 */
#define _GNU_SOURCE
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>
#include <errno.h>
#include <dirent.h>
#include <signal.h>
#include <unistd.h>
#include <malloc.h>
#include <sys/stat.h>
#include <sys/types.h>
#include <sys/wait.h>
#include <fcntl.h>

typedef uint16_t WCHAR;
typedef uint32_t DWORD;

#define ERROR_SUCCESS 0
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_PARAMETER 87
#define ERROR_MORE_DATA 234
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_SERVICE_ALREADY_RUNNING 1056
#define ERROR_SERVICE_DOES_NOT_EXIST 1060
#define ERROR_SERVICE_NOT_ACTIVE 1062
#define ERROR_SERVICE_EXISTS 1073

#define REG_SZ 1
#define REG_EXPAND_SZ 2
#define REG_BINARY 3
#define REG_DWORD 4
#define REG_MULTI_SZ 7
#define REG_QWORD 11

#define KEY_WOW64_64KEY 0x100
#define KEY_WOW64_32KEY 0x200

/* ---------------------------------------------------------------- text helpers */

static size_t wlen(const WCHAR *s) { size_t n = 0; if (s) while (s[n]) n++; return n; }

/* UTF-16 (n units) to a new UTF-8 string. */
static char *w2u(const WCHAR *s, size_t n)
{
    char *out = malloc(n * 3 + 1), *p = out;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000) {
            c = 0x10000 + ((c - 0xD800) << 10) + (s[i + 1] - 0xDC00); i++;
        }
        if (c < 0x80) *p++ = (char)c;
        else if (c < 0x800) { *p++ = 0xC0 | (c >> 6); *p++ = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { *p++ = 0xE0 | (c >> 12); *p++ = 0x80 | ((c >> 6) & 0x3F); *p++ = 0x80 | (c & 0x3F); }
        else { *p++ = 0xF0 | (c >> 18); *p++ = 0x80 | ((c >> 12) & 0x3F); *p++ = 0x80 | ((c >> 6) & 0x3F); *p++ = 0x80 | (c & 0x3F); }
    }
    *p = 0;
    return out;
}

/* UTF-8 to UTF-16 into out (room for cap units); returns the number of units the whole text needs. */
static size_t u2w(const char *s, WCHAR *out, size_t cap)
{
    size_t n = 0;
    const unsigned char *p = (const unsigned char *)s;
    while (*p) {
        uint32_t c = *p++;
        if (c >= 0xF0 && p[0] && p[1] && p[2]) { c = ((c & 7) << 18) | ((p[0] & 0x3F) << 12) | ((p[1] & 0x3F) << 6) | (p[2] & 0x3F); p += 3; }
        else if (c >= 0xE0 && p[0] && p[1]) { c = ((c & 15) << 12) | ((p[0] & 0x3F) << 6) | (p[1] & 0x3F); p += 2; }
        else if (c >= 0xC0 && p[0]) { c = ((c & 31) << 6) | (p[0] & 0x3F); p += 1; }
        if (c >= 0x10000) {
            if (n + 1 < cap && out) { out[n] = 0xD800 + ((c - 0x10000) >> 10); out[n + 1] = 0xDC00 + ((c - 0x10000) & 0x3FF); }
            n += 2;
        } else {
            if (n < cap && out) out[n] = (WCHAR)c;
            n++;
        }
    }
    return n;
}

typedef struct { char *s; size_t len, cap; } buf_t;

static void bput(buf_t *b, const char *s, size_t n)
{
    if (b->len + n + 1 > b->cap) { b->cap = (b->len + n + 1) * 2; b->s = realloc(b->s, b->cap); }
    memcpy(b->s + b->len, s, n); b->len += n; b->s[b->len] = 0;
}
static void bputs(buf_t *b, const char *s) { bput(b, s, strlen(s)); }

static void bput_escaped(buf_t *b, const char *s)
{
    for (; *s; s++) {
        switch (*s) {
        case '<': bputs(b, "&lt;"); break;
        case '>': bputs(b, "&gt;"); break;
        case '&': bputs(b, "&amp;"); break;
        case '"': bputs(b, "&quot;"); break;
        case '\'': bputs(b, "&apos;"); break;
        default: bput(b, s, 1);
        }
    }
}

/* Decodes XML entities of s[0..n) into a new string. */
static char *xml_unescape(const char *s, size_t n)
{
    buf_t b = { 0 };
    bput(&b, "", 0);
    for (size_t i = 0; i < n; i++) {
        if (s[i] == '&') {
            const char *semi = memchr(s + i, ';', n - i);
            if (semi) {
                size_t len = semi - (s + i) + 1;
                char ent[16] = { 0 };
                if (len < sizeof ent) memcpy(ent, s + i, len);
                const char *rep = NULL;
                char num[8];
                if (!strcmp(ent, "&lt;")) rep = "<";
                else if (!strcmp(ent, "&gt;")) rep = ">";
                else if (!strcmp(ent, "&amp;")) rep = "&";
                else if (!strcmp(ent, "&quot;")) rep = "\"";
                else if (!strcmp(ent, "&apos;")) rep = "'";
                else if (ent[1] == '#') {
                    uint32_t c = (ent[2] == 'x' || ent[2] == 'X') ? strtoul(ent + 3, NULL, 16) : strtoul(ent + 2, NULL, 10);
                    WCHAR w[3] = { 0 };
                    if (c >= 0x10000) { w[0] = 0xD800 + ((c - 0x10000) >> 10); w[1] = 0xDC00 + ((c - 0x10000) & 0x3FF); }
                    else w[0] = (WCHAR)c;
                    char *u = w2u(w, wlen(w));
                    snprintf(num, sizeof num, "%s", u); free(u);
                    rep = num;
                }
                if (rep) { bputs(&b, rep); i += len - 1; continue; }
            }
        }
        bput(&b, s + i, 1);
    }
    return b.s;
}

static const char B64[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";

static void b64_encode(buf_t *b, const unsigned char *d, size_t n)
{
    for (size_t i = 0; i < n; i += 3) {
        uint32_t v = d[i] << 16 | (i + 1 < n ? d[i + 1] << 8 : 0) | (i + 2 < n ? d[i + 2] : 0);
        char q[4] = { B64[v >> 18], B64[(v >> 12) & 63], i + 1 < n ? B64[(v >> 6) & 63] : '=', i + 2 < n ? B64[v & 63] : '=' };
        bput(b, q, 4);
    }
}

static unsigned char *b64_decode(const char *s, size_t *outlen)
{
    size_t n = strlen(s), o = 0;
    unsigned char *out = malloc(n * 3 / 4 + 3);
    uint32_t v = 0; int bits = 0;
    for (size_t i = 0; i < n; i++) {
        const char *p = strchr(B64, s[i]);
        if (!p || !s[i]) continue;
        v = (v << 6) | (uint32_t)(p - B64); bits += 6;
        if (bits >= 8) { bits -= 8; out[o++] = (v >> bits) & 0xFF; }
    }
    *outlen = o;
    return out;
}

/* ---------------------------------------------------------------- keys */

typedef struct {
    int hive;      /* index into HIVES */
    char *path;    /* lower-cased key path below the hive, '/'-separated, no leading or trailing '/' */
} regkey_t;

static const struct { uintptr_t handle; const char *dir; } HIVES[] = {
    { 0x80000000u, "ClassesRoot" }, { 0x80000001u, "CurrentUser" }, { 0x80000002u, "LocalMachine" },
    { 0x80000003u, "Users" }, { 0x80000005u, "CurrentConfig" }
};
#define HIVE_HKCU 1
#define HIVE_HKLM 2

static regkey_t PREDEFINED[5];

static regkey_t *get_key(uintptr_t h)
{
    for (int i = 0; i < 5; i++)
        if (HIVES[i].handle == h) { PREDEFINED[i].hive = i; PREDEFINED[i].path = ""; return &PREDEFINED[i]; }
    if (h < 0x10000) return NULL;
    return (regkey_t *)h;
}

static int is_predefined(regkey_t *k) { return k >= PREDEFINED && k < PREDEFINED + 5; }

static char *hive_dir(int hive)
{
    char *out;
    if (hive == HIVE_HKCU) {
        const char *home = getenv("HOME");
        if (asprintf(&out, "%s/.mono/registry/%s", home ? home : "/tmp", HIVES[hive].dir) < 0) return NULL;
    } else {
        const char *store = getenv("MONO_REGISTRY_PATH");
        if (asprintf(&out, "%s/%s", store ? store : "/etc/mono/registry", HIVES[hive].dir) < 0) return NULL;
    }
    return out;
}

/* Joins base and sub (a Windows key name) into a normalised lower-case path; applies the WOW64 32-bit view. */
static char *join_path(int hive, const char *base, const WCHAR *sub, int sam)
{
    char *s = sub ? w2u(sub, wlen(sub)) : strdup("");
    buf_t b = { 0 };
    bput(&b, "", 0);
    const char *parts[2] = { base, s };
    for (int p = 0; p < 2; p++) {
        for (const char *c = parts[p]; *c; c++) {
            char ch = (*c == '\\') ? '/' : (char)tolower((unsigned char)*c);
            if (ch == '/' && (b.len == 0 || b.s[b.len - 1] == '/')) continue;
            bput(&b, &ch, 1);
        }
        if (b.len && b.s[b.len - 1] != '/') bput(&b, "/", 1);
    }
    while (b.len && b.s[b.len - 1] == '/') b.s[--b.len] = 0;
    free(s);

    int view32 = (sam & KEY_WOW64_32KEY) || (sizeof(void *) == 4 && !(sam & KEY_WOW64_64KEY));
    if (hive == HIVE_HKLM && view32 && (strcmp(b.s, "software") == 0 || strncmp(b.s, "software/", 9) == 0)
        && strncmp(b.s, "software/wow6432node", 20) != 0) {
        char *r;
        if (asprintf(&r, "software/wow6432node%s", b.s + 8) < 0) r = NULL;
        free(b.s);
        return r;
    }
    return b.s;
}

static char *key_dir(int hive, const char *path)
{
    char *h = hive_dir(hive), *out;
    if (asprintf(&out, "%s%s%s", h, *path ? "/" : "", path) < 0) out = NULL;
    free(h);
    return out;
}

static int dir_exists(const char *d) { struct stat st; return stat(d, &st) == 0 && S_ISDIR(st.st_mode); }

static int mkdirs(const char *d)
{
    char *t = strdup(d);
    for (char *p = t + 1; *p; p++)
        if (*p == '/') { *p = 0; if (mkdir(t, 0755) != 0 && errno != EEXIST) { free(t); return -1; } *p = '/'; }
    int r = (mkdir(t, 0755) == 0 || errno == EEXIST) ? 0 : -1;
    free(t);
    return r;
}

static int errno_to_win32(void) { return (errno == EACCES || errno == EPERM || errno == EROFS) ? ERROR_ACCESS_DENIED : ERROR_FILE_NOT_FOUND; }

static regkey_t *new_key(int hive, char *path) { regkey_t *k = malloc(sizeof *k); k->hive = hive; k->path = path; return k; }

/* ---------------------------------------------------------------- values.xml */

typedef struct {
    char *name;
    DWORD type;
    unsigned char *data;   /* registry data as Windows returns it (strings UTF-16LE with terminator) */
    DWORD size;
} value_t;

typedef struct { value_t *v; int n; } values_t;

static void free_values(values_t *vs)
{
    for (int i = 0; i < vs->n; i++) { free(vs->v[i].name); free(vs->v[i].data); }
    free(vs->v); vs->v = NULL; vs->n = 0;
}

static unsigned char *utf8_to_regstring(const char *s, DWORD *size)
{
    size_t n = u2w(s, NULL, 0);
    WCHAR *w = calloc(n + 1, sizeof(WCHAR));
    u2w(s, w, n);
    *size = (DWORD)((n + 1) * sizeof(WCHAR));
    return (unsigned char *)w;
}

static char *attr(const char *tag, size_t taglen, const char *name)
{
    char pat[32];
    snprintf(pat, sizeof pat, "%s=\"", name);
    const char *p = memmem(tag, taglen, pat, strlen(pat));
    if (!p) return NULL;
    p += strlen(pat);
    const char *e = memchr(p, '"', tag + taglen - p);
    return e ? xml_unescape(p, e - p) : NULL;
}

static void load_values(const char *dir, values_t *vs)
{
    vs->v = NULL; vs->n = 0;
    char *file;
    if (asprintf(&file, "%s/values.xml", dir) < 0) return;
    FILE *f = fopen(file, "rb");
    free(file);
    if (!f) return;
    buf_t b = { 0 };
    char chunk[4096]; size_t r;
    bput(&b, "", 0);
    while ((r = fread(chunk, 1, sizeof chunk, f)) > 0) bput(&b, chunk, r);
    fclose(f);

    const char *p = b.s;
    while ((p = strstr(p, "<value")) != NULL) {
        if (p[6] != ' ' && p[6] != '\n' && p[6] != '\t' && p[6] != '\r') { p += 6; continue; }
        const char *gt = strchr(p, '>');
        if (!gt) break;
        size_t taglen = gt - p;
        int empty = gt[-1] == '/';
        char *name = attr(p, taglen, "name"), *type = attr(p, taglen, "type");
        const char *content = gt + 1, *end = content;
        if (!empty) { end = strstr(content, "</value>"); if (!end) { free(name); free(type); break; } }
        value_t v = { name ? name : strdup(""), 0, NULL, 0 };
        char *text = xml_unescape(content, end - content);
        if (type && !strcmp(type, "string")) { v.type = REG_SZ; v.data = utf8_to_regstring(text, &v.size); }
        else if (type && !strcmp(type, "expand")) { v.type = REG_EXPAND_SZ; v.data = utf8_to_regstring(text, &v.size); }
        else if (type && !strcmp(type, "int")) { int32_t d = (int32_t)strtol(text, NULL, 10); v.type = REG_DWORD; v.size = 4; v.data = malloc(4); memcpy(v.data, &d, 4); }
        else if (type && !strcmp(type, "qword")) { int64_t d = strtoll(text, NULL, 10); v.type = REG_QWORD; v.size = 8; v.data = malloc(8); memcpy(v.data, &d, 8); }
        else if (type && !strcmp(type, "bytearray")) { size_t n; v.type = REG_BINARY; v.data = b64_decode(text, &n); v.size = (DWORD)n; }
        else if (type && !strcmp(type, "string-array")) {
            buf_t w = { 0 };
            const char *q = content;
            while (q < end && (q = strstr(q, "<string")) != NULL && q < end) {
                const char *sgt = strchr(q, '>');
                char *item;
                if (sgt[-1] == '/') { item = strdup(""); q = sgt + 1; }
                else { const char *se = strstr(sgt, "</string>"); item = xml_unescape(sgt + 1, se - sgt - 1); q = se + 9; }
                DWORD isz; unsigned char *iw = utf8_to_regstring(item, &isz);
                bput(&w, (char *)iw, isz); free(iw); free(item);
            }
            WCHAR zero = 0;
            bput(&w, (char *)&zero, 2);
            v.type = REG_MULTI_SZ; v.data = (unsigned char *)w.s; v.size = (DWORD)w.len;
        }
        free(text); free(type);
        if (v.type) { vs->v = realloc(vs->v, (vs->n + 1) * sizeof(value_t)); vs->v[vs->n++] = v; }
        else { free(v.name); free(v.data); }
        p = empty ? gt + 1 : end + 8;
    }
    free(b.s);
}

/* UTF-16LE registry string data to UTF-8, dropping trailing terminators. */
static char *regstring_to_utf8(const unsigned char *d, DWORD size)
{
    size_t n = size / 2;
    const WCHAR *w = (const WCHAR *)d;
    while (n && w[n - 1] == 0) n--;
    return w2u(w, n);
}

static int tmp_counter;

static int save_values(const char *dir, values_t *vs)
{
    buf_t b = { 0 };
    bputs(&b, "<values>\n");
    for (int i = 0; i < vs->n; i++) {
        value_t *v = &vs->v[i];
        static const char *names[] = { [REG_SZ] = "string", [REG_EXPAND_SZ] = "expand", [REG_BINARY] = "bytearray",
                                       [REG_DWORD] = "int", [REG_MULTI_SZ] = "string-array", [REG_QWORD] = "qword" };
        bputs(&b, "<value name=\""); bput_escaped(&b, v->name); bputs(&b, "\"\ntype=\""); bputs(&b, names[v->type]); bputs(&b, "\"");
        char num[32];
        if (v->type == REG_SZ || v->type == REG_EXPAND_SZ) {
            char *s = regstring_to_utf8(v->data, v->size);
            bputs(&b, ">"); bput_escaped(&b, s); free(s);
        } else if (v->type == REG_DWORD) {
            int32_t d; memcpy(&d, v->data, 4); snprintf(num, sizeof num, ">%d", d); bputs(&b, num);
        } else if (v->type == REG_QWORD) {
            int64_t d; memcpy(&d, v->data, 8); snprintf(num, sizeof num, ">%lld", (long long)d); bputs(&b, num);
        } else if (v->type == REG_BINARY) {
            if (v->size == 0) { bputs(&b, "/>\n"); continue; }
            bputs(&b, ">"); b64_encode(&b, v->data, v->size);
        } else if (v->type == REG_MULTI_SZ) {
            bputs(&b, ">\n");
            const WCHAR *w = (const WCHAR *)v->data;
            size_t n = v->size / 2, start = 0;
            for (size_t j = 0; j < n; j++) {
                if (w[j] == 0) {
                    if (j == start) break;
                    char *s = w2u(w + start, j - start);
                    bputs(&b, "<string>"); bput_escaped(&b, s); bputs(&b, "</string>\n"); free(s);
                    start = j + 1;
                }
            }
        }
        bputs(&b, "</value>\n");
    }
    bputs(&b, "</values>\n");

    char *file, *tmp;
    if (asprintf(&file, "%s/values.xml", dir) < 0 || asprintf(&tmp, "%s/values.xml.%d.%d", dir, (int)getpid(), __sync_fetch_and_add(&tmp_counter, 1)) < 0) { free(b.s); return ERROR_ACCESS_DENIED; }
    int rc = ERROR_SUCCESS;
    FILE *f = fopen(tmp, "wb");
    if (!f || fwrite(b.s, 1, b.len, f) != b.len) rc = errno_to_win32();
    if (f && fclose(f) != 0) rc = errno_to_win32();
    if (rc == ERROR_SUCCESS && rename(tmp, file) != 0) rc = errno_to_win32();
    if (rc != ERROR_SUCCESS) unlink(tmp);
    free(file); free(tmp); free(b.s);
    return rc;
}

static int find_value(values_t *vs, const char *name)
{
    for (int i = 0; i < vs->n; i++)
        if (strcasecmp(vs->v[i].name, name) == 0) return i;
    return -1;
}

/* ---------------------------------------------------------------- advapi32: registry */

int RegOpenKeyExW(uintptr_t hKey, const WCHAR *subKey, DWORD options, int samDesired, uintptr_t *result)
{
    (void)options;
    regkey_t *k = get_key(hKey);
    if (!k) return ERROR_INVALID_HANDLE;
    char *path = join_path(k->hive, k->path, subKey, samDesired);
    char *dir = key_dir(k->hive, path);
    int ok = dir_exists(dir);
    free(dir);
    if (!ok) { free(path); *result = 0; return ERROR_FILE_NOT_FOUND; }
    *result = (uintptr_t)new_key(k->hive, path);
    return ERROR_SUCCESS;
}

int RegCreateKeyExW(uintptr_t hKey, const WCHAR *subKey, DWORD reserved, const WCHAR *cls, DWORD options, int samDesired,
                    void *security, uintptr_t *result, int *disposition)
{
    (void)reserved; (void)cls; (void)options; (void)security;
    regkey_t *k = get_key(hKey);
    if (!k) return ERROR_INVALID_HANDLE;
    char *path = join_path(k->hive, k->path, subKey, samDesired);
    char *dir = key_dir(k->hive, path);
    int existed = dir_exists(dir);
    int rc = existed || mkdirs(dir) == 0 ? ERROR_SUCCESS : errno_to_win32();
    free(dir);
    if (rc != ERROR_SUCCESS) { free(path); return rc; }
    if (disposition) *disposition = existed ? 2 : 1;   /* REG_OPENED_EXISTING_KEY : REG_CREATED_NEW_KEY */
    *result = (uintptr_t)new_key(k->hive, path);
    return ERROR_SUCCESS;
}

int RegCloseKey(uintptr_t hKey)
{
    regkey_t *k = get_key(hKey);
    if (!k) return ERROR_INVALID_HANDLE;
    if (!is_predefined(k)) { free(k->path); free(k); }
    return ERROR_SUCCESS;
}

int RegQueryValueExW(uintptr_t hKey, const WCHAR *valueName, intptr_t reserved, DWORD *type, unsigned char *data, DWORD *cbData)
{
    (void)reserved;
    regkey_t *k = get_key(hKey);
    if (!k) return ERROR_INVALID_HANDLE;
    char *dir = key_dir(k->hive, k->path), *name = valueName ? w2u(valueName, wlen(valueName)) : strdup("");
    values_t vs;
    load_values(dir, &vs);
    int i = find_value(&vs, name), rc = ERROR_SUCCESS;
    if (i < 0) rc = ERROR_FILE_NOT_FOUND;
    else {
        value_t *v = &vs.v[i];
        if (type) *type = v->type;
        if (data) {
            if (!cbData || *cbData < v->size) rc = ERROR_MORE_DATA;
            else memcpy(data, v->data, v->size);
        }
        if (cbData) *cbData = v->size;
    }
    free_values(&vs); free(dir); free(name);
    return rc;
}

int RegSetValueExW(uintptr_t hKey, const WCHAR *valueName, uintptr_t reserved, DWORD type, const unsigned char *data, DWORD cbData)
{
    (void)reserved;
    regkey_t *k = get_key(hKey);
    if (!k) return ERROR_INVALID_HANDLE;
    if (type != REG_SZ && type != REG_EXPAND_SZ && type != REG_BINARY && type != REG_DWORD && type != REG_MULTI_SZ && type != REG_QWORD)
        return ERROR_INVALID_PARAMETER;
    if ((type == REG_DWORD && cbData != 4) || (type == REG_QWORD && cbData != 8)) return ERROR_INVALID_PARAMETER;
    char *dir = key_dir(k->hive, k->path), *name = valueName ? w2u(valueName, wlen(valueName)) : strdup("");
    values_t vs;
    load_values(dir, &vs);
    int i = find_value(&vs, name);
    if (i < 0) {
        vs.v = realloc(vs.v, (vs.n + 1) * sizeof(value_t));
        i = vs.n++;
        vs.v[i].name = name;
        vs.v[i].data = NULL;
    } else free(name);
    value_t *v = &vs.v[i];
    free(v->data);
    v->type = type;
    v->size = cbData;
    v->data = malloc(cbData ? cbData : 1);
    if (cbData) memcpy(v->data, data, cbData);
    int rc = dir_exists(dir) ? save_values(dir, &vs) : ERROR_FILE_NOT_FOUND;
    free_values(&vs); free(dir);
    return rc;
}

int RegDeleteValueW(uintptr_t hKey, const WCHAR *valueName)
{
    regkey_t *k = get_key(hKey);
    if (!k) return ERROR_INVALID_HANDLE;
    char *dir = key_dir(k->hive, k->path), *name = valueName ? w2u(valueName, wlen(valueName)) : strdup("");
    values_t vs;
    load_values(dir, &vs);
    int i = find_value(&vs, name), rc = ERROR_FILE_NOT_FOUND;
    if (i >= 0) {
        free(vs.v[i].name); free(vs.v[i].data);
        memmove(&vs.v[i], &vs.v[i + 1], (vs.n - i - 1) * sizeof(value_t));
        vs.n--;
        rc = save_values(dir, &vs);
    }
    free_values(&vs); free(dir); free(name);
    return rc;
}

static int cmpstr(const void *a, const void *b) { return strcmp(*(char *const *)a, *(char *const *)b); }

/* Sorted names of the sub-keys of dir. */
static char **subkeys(const char *dir, int *count)
{
    *count = 0;
    DIR *d = opendir(dir);
    if (!d) return NULL;
    char **names = NULL;
    struct dirent *e;
    while ((e = readdir(d)) != NULL) {
        if (e->d_name[0] == '.' && (!e->d_name[1] || (e->d_name[1] == '.' && !e->d_name[2]))) continue;
        char *full;
        if (asprintf(&full, "%s/%s", dir, e->d_name) < 0) continue;
        if (dir_exists(full)) { names = realloc(names, (*count + 1) * sizeof(char *)); names[(*count)++] = strdup(e->d_name); }
        free(full);
    }
    closedir(d);
    qsort(names, *count, sizeof(char *), cmpstr);
    return names;
}

static void free_names(char **names, int n) { for (int i = 0; i < n; i++) free(names[i]); free(names); }

/* Copies a UTF-8 name to a UTF-16 buffer whose size (in characters, with the terminator) is *cch. */
static int copy_name(const char *name, WCHAR *out, DWORD *cch)
{
    size_t n = u2w(name, NULL, 0);
    if (!cch || n + 1 > *cch) { if (cch) *cch = (DWORD)(n + 1); return ERROR_MORE_DATA; }
    if (out) { u2w(name, out, n); out[n] = 0; }
    *cch = (DWORD)n;
    return ERROR_SUCCESS;
}

int RegEnumKeyExW(uintptr_t hKey, DWORD index, WCHAR *name, DWORD *cchName, void *reserved, WCHAR *cls, DWORD *cchClass, void *lastWrite)
{
    (void)reserved; (void)cls; (void)cchClass; (void)lastWrite;
    regkey_t *k = get_key(hKey);
    if (!k) return ERROR_INVALID_HANDLE;
    char *dir = key_dir(k->hive, k->path);
    int n;
    char **names = subkeys(dir, &n);
    int rc = (int)index < n ? copy_name(names[index], name, cchName) : ERROR_NO_MORE_ITEMS;
    free_names(names, n); free(dir);
    return rc;
}

int RegEnumValueW(uintptr_t hKey, DWORD index, WCHAR *name, DWORD *cchName, void *reserved, DWORD *type, unsigned char *data, DWORD *cbData)
{
    (void)reserved;
    regkey_t *k = get_key(hKey);
    if (!k) return ERROR_INVALID_HANDLE;
    char *dir = key_dir(k->hive, k->path);
    values_t vs;
    load_values(dir, &vs);
    int rc = ERROR_NO_MORE_ITEMS;
    if ((int)index < vs.n) {
        value_t *v = &vs.v[index];
        rc = copy_name(v->name, name, cchName);
        if (rc == ERROR_SUCCESS) {
            if (type) *type = v->type;
            if (data) { if (!cbData || *cbData < v->size) rc = ERROR_MORE_DATA; else memcpy(data, v->data, v->size); }
            if (cbData) *cbData = v->size;
        }
    }
    free_values(&vs); free(dir);
    return rc;
}

int RegDeleteKeyExW(uintptr_t hKey, const WCHAR *subKey, int samDesired, DWORD reserved)
{
    (void)reserved;
    regkey_t *k = get_key(hKey);
    if (!k) return ERROR_INVALID_HANDLE;
    if (!subKey || !*subKey) return ERROR_INVALID_PARAMETER;
    char *path = join_path(k->hive, k->path, subKey, samDesired);
    char *dir = key_dir(k->hive, path);
    int rc = ERROR_SUCCESS, n;
    if (!dir_exists(dir)) rc = ERROR_FILE_NOT_FOUND;
    else {
        char **names = subkeys(dir, &n);
        free_names(names, n);
        if (n > 0) rc = ERROR_ACCESS_DENIED;   /* a key with sub-keys cannot be deleted */
        else {
            DIR *d = opendir(dir);
            struct dirent *e;
            while (d && (e = readdir(d)) != NULL) {
                if (!strncmp(e->d_name, "values.xml", 10) || !strcmp(e->d_name, "pid")) {
                    char *f;
                    if (asprintf(&f, "%s/%s", dir, e->d_name) >= 0) { unlink(f); free(f); }
                }
            }
            if (d) closedir(d);
            if (rmdir(dir) != 0) rc = errno_to_win32();
        }
    }
    free(dir); free(path);
    return rc;
}

int RegDeleteKeyW(uintptr_t hKey, const WCHAR *subKey)
{
    return RegDeleteKeyExW(hKey, subKey, 0, 0);
}

/* ---------------------------------------------------------------- advapi32: services */

#define SERVICES_KEY "system/currentcontrolset/services"
#define SERVICE_STOPPED 1
#define SERVICE_RUNNING 4
#define SERVICE_CONTROL_STOP 1
#define SERVICE_NO_CHANGE 0xFFFFFFFFu

typedef struct { uint32_t magic; char *name; } svc_t;   /* service handle; the manager handle has name NULL */
#define SVC_MAGIC 0x53564348u

typedef struct {
    DWORD dwServiceType, dwCurrentState, dwControlsAccepted, dwWin32ExitCode, dwServiceSpecificExitCode, dwCheckPoint, dwWaitHint;
} SERVICE_STATUS;

typedef struct {
    DWORD dwServiceType, dwStartType, dwErrorControl;
    WCHAR *lpBinaryPathName, *lpLoadOrderGroup;
    DWORD dwTagId;
    WCHAR *lpDependencies, *lpServiceStartName, *lpDisplayName;
} QUERY_SERVICE_CONFIGW;

/* Failure: the Win32 error code goes to errno, where Mono reads it for Marshal.GetLastWin32Error (SetLastError). */
static int fail(int e) { errno = e; return 0; }

static char *service_dir(const char *name)
{
    char *lower = strdup(name), *path, *dir;
    for (char *p = lower; *p; p++) *p = (char)tolower((unsigned char)*p);
    if (asprintf(&path, SERVICES_KEY "/%s", lower) < 0) path = NULL;
    dir = key_dir(HIVE_HKLM, path);
    free(lower); free(path);
    return dir;
}

static svc_t *get_svc(uintptr_t h) { svc_t *s = (svc_t *)h; return (h >= 0x10000 && s->magic == SVC_MAGIC) ? s : NULL; }

uintptr_t OpenSCManagerW(const WCHAR *machine, const WCHAR *database, DWORD access)
{
    (void)database; (void)access;
    if (machine && *machine) return fail(ERROR_ACCESS_DENIED);
    svc_t *s = calloc(1, sizeof *s);
    s->magic = SVC_MAGIC;
    return (uintptr_t)s;
}

uintptr_t OpenServiceW(uintptr_t manager, const WCHAR *serviceName, DWORD access)
{
    (void)access;
    if (!get_svc(manager) || !serviceName) return fail(ERROR_INVALID_HANDLE);
    char *name = w2u(serviceName, wlen(serviceName)), *dir = service_dir(name);
    int ok = dir_exists(dir);
    free(dir);
    if (!ok) { free(name); return fail(ERROR_SERVICE_DOES_NOT_EXIST); }
    svc_t *s = calloc(1, sizeof *s);
    s->magic = SVC_MAGIC; s->name = name;
    return (uintptr_t)s;
}

int CloseServiceHandle(uintptr_t h)
{
    svc_t *s = get_svc(h);
    if (!s) return fail(ERROR_INVALID_HANDLE);
    s->magic = 0; free(s->name); free(s);
    return 1;
}

static void set_value(const char *dir, const char *name, DWORD type, const unsigned char *data, DWORD size)
{
    values_t vs;
    load_values(dir, &vs);
    int i = find_value(&vs, name);
    if (i < 0) { vs.v = realloc(vs.v, (vs.n + 1) * sizeof(value_t)); i = vs.n++; vs.v[i].name = strdup(name); vs.v[i].data = NULL; }
    free(vs.v[i].data);
    vs.v[i].type = type; vs.v[i].size = size; vs.v[i].data = malloc(size ? size : 1); memcpy(vs.v[i].data, data, size);
    save_values(dir, &vs);
    free_values(&vs);
}

static void set_string(const char *dir, const char *name, DWORD type, const WCHAR *s)
{
    if (!s) return;
    set_value(dir, name, type, (const unsigned char *)s, (DWORD)((wlen(s) + 1) * 2));
}

static void set_dword(const char *dir, const char *name, DWORD d) { if (d != SERVICE_NO_CHANGE) set_value(dir, name, REG_DWORD, (unsigned char *)&d, 4); }

uintptr_t CreateServiceW(uintptr_t manager, const WCHAR *serviceName, const WCHAR *displayName, DWORD access, DWORD serviceType,
                         DWORD startType, DWORD errorControl, const WCHAR *binaryPath, const WCHAR *loadOrderGroup, DWORD *tagId,
                         const WCHAR *dependencies, const WCHAR *startName, const WCHAR *password)
{
    (void)loadOrderGroup; (void)tagId; (void)dependencies; (void)password;
    if (!get_svc(manager) || !serviceName) return fail(ERROR_INVALID_HANDLE);
    char *name = w2u(serviceName, wlen(serviceName)), *dir = service_dir(name);
    if (dir_exists(dir)) { free(dir); free(name); return fail(ERROR_SERVICE_EXISTS); }
    if (mkdirs(dir) != 0) { free(dir); free(name); return fail(ERROR_ACCESS_DENIED); }
    set_dword(dir, "Type", serviceType);
    set_dword(dir, "Start", startType);
    set_dword(dir, "ErrorControl", errorControl);
    set_string(dir, "ImagePath", REG_EXPAND_SZ, binaryPath);
    set_string(dir, "DisplayName", REG_SZ, displayName ? displayName : serviceName);
    static const WCHAR localSystem[] = { 'L','o','c','a','l','S','y','s','t','e','m',0 };
    set_string(dir, "ObjectName", REG_SZ, startName ? startName : localSystem);
    free(dir);
    svc_t *s = calloc(1, sizeof *s);
    s->magic = SVC_MAGIC; s->name = name;
    (void)access;
    return (uintptr_t)s;
}

int ChangeServiceConfigW(uintptr_t h, DWORD serviceType, DWORD startType, DWORD errorControl, const WCHAR *binaryPath,
                         const WCHAR *loadOrderGroup, DWORD *tagId, const WCHAR *dependencies, const WCHAR *startName,
                         const WCHAR *password, const WCHAR *displayName)
{
    (void)loadOrderGroup; (void)tagId; (void)dependencies; (void)password;
    svc_t *s = get_svc(h);
    if (!s || !s->name) return fail(ERROR_INVALID_HANDLE);
    char *dir = service_dir(s->name);
    set_dword(dir, "Type", serviceType);
    set_dword(dir, "Start", startType);
    set_dword(dir, "ErrorControl", errorControl);
    set_string(dir, "ImagePath", REG_EXPAND_SZ, binaryPath);
    set_string(dir, "ObjectName", REG_SZ, startName);
    set_string(dir, "DisplayName", REG_SZ, displayName);
    free(dir);
    return 1;
}

static char *get_string(const char *dir, const char *name)
{
    values_t vs;
    load_values(dir, &vs);
    int i = find_value(&vs, name);
    char *s = (i >= 0 && (vs.v[i].type == REG_SZ || vs.v[i].type == REG_EXPAND_SZ)) ? regstring_to_utf8(vs.v[i].data, vs.v[i].size) : NULL;
    free_values(&vs);
    return s;
}

static DWORD get_dword(const char *dir, const char *name, DWORD dflt)
{
    values_t vs;
    load_values(dir, &vs);
    int i = find_value(&vs, name);
    DWORD d = dflt;
    if (i >= 0 && vs.v[i].type == REG_DWORD) memcpy(&d, vs.v[i].data, 4);
    free_values(&vs);
    return d;
}

/* The process id of the running service, or 0. */
static pid_t service_pid(const char *dir)
{
    char *file;
    if (asprintf(&file, "%s/pid", dir) < 0) return 0;
    FILE *f = fopen(file, "r");
    long pid = 0;
    if (f) { if (fscanf(f, "%ld", &pid) != 1) pid = 0; fclose(f); }
    if (pid > 0) {
        waitpid((pid_t)pid, NULL, WNOHANG);     /* reap it if it was started by this process and has ended */
        if (kill((pid_t)pid, 0) != 0 && errno == ESRCH) { unlink(file); pid = 0; }
    }
    free(file);
    return (pid_t)pid;
}

int QueryServiceStatus(uintptr_t h, SERVICE_STATUS *status)
{
    svc_t *s = get_svc(h);
    if (!s || !s->name || !status) return fail(ERROR_INVALID_HANDLE);
    char *dir = service_dir(s->name);
    memset(status, 0, sizeof *status);
    status->dwServiceType = get_dword(dir, "Type", 0x10);
    status->dwCurrentState = service_pid(dir) ? SERVICE_RUNNING : SERVICE_STOPPED;
    status->dwControlsAccepted = status->dwCurrentState == SERVICE_RUNNING ? 1 : 0;
    free(dir);
    return 1;
}

/* Copies a UTF-8 string into the string area of a QUERY_SERVICE_CONFIGW buffer. */
static WCHAR *put_config_string(const char *s, unsigned char **area, unsigned char *end, DWORD *needed)
{
    size_t n = u2w(s ? s : "", NULL, 0) + 1;
    *needed += (DWORD)(n * 2);
    if (*area + n * 2 > end) return NULL;
    WCHAR *w = (WCHAR *)*area;
    u2w(s ? s : "", w, n); w[n - 1] = 0;
    *area += n * 2;
    return w;
}

int QueryServiceConfigW(uintptr_t h, QUERY_SERVICE_CONFIGW *config, DWORD bufSize, DWORD *bytesNeeded)
{
    svc_t *s = get_svc(h);
    if (!s || !s->name) return fail(ERROR_INVALID_HANDLE);
    char *dir = service_dir(s->name);
    char *image = get_string(dir, "ImagePath"), *display = get_string(dir, "DisplayName"), *account = get_string(dir, "ObjectName");
    QUERY_SERVICE_CONFIGW c = { 0 };
    c.dwServiceType = get_dword(dir, "Type", 0x10);
    c.dwStartType = get_dword(dir, "Start", 3);
    c.dwErrorControl = get_dword(dir, "ErrorControl", 1);
    unsigned char *base = (unsigned char *)config, *end = base + bufSize, *area = base + sizeof c;
    DWORD needed = sizeof c;
    if (!config || bufSize < sizeof c) area = end = NULL;
    c.lpBinaryPathName = put_config_string(image, &area, end, &needed);
    c.lpLoadOrderGroup = put_config_string("", &area, end, &needed);
    c.lpDependencies = put_config_string("", &area, end, &needed);
    c.lpServiceStartName = put_config_string(account, &area, end, &needed);
    c.lpDisplayName = put_config_string(display ? display : s->name, &area, end, &needed);
    free(image); free(display); free(account); free(dir);
    if (bytesNeeded) *bytesNeeded = needed;
    if (!config || bufSize < needed) return fail(122);   /* ERROR_INSUFFICIENT_BUFFER */
    memcpy(config, &c, sizeof c);
    return 1;
}

int StartServiceW(uintptr_t h, DWORD argc, const WCHAR **argv)
{
    svc_t *s = get_svc(h);
    if (!s || !s->name) return fail(ERROR_INVALID_HANDLE);
    char *dir = service_dir(s->name);
    if (service_pid(dir)) { free(dir); return fail(ERROR_SERVICE_ALREADY_RUNNING); }
    char *image = get_string(dir, "ImagePath");
    if (!image || !*image) { free(dir); free(image); return fail(ERROR_FILE_NOT_FOUND); }
    /* The image path may be quoted and followed by arguments: "C:\path\svc.exe" /arg */
    char *prog = image, *args = NULL;
    if (*prog == '"') { prog++; char *q = strchr(prog, '"'); if (q) { *q = 0; args = q + 1; } }
    else {
        char *sp = strcasestr(prog, ".exe ");
        if (sp) { sp[4] = 0; args = sp + 5; }
        else if ((sp = strchr(prog, ' ')) != NULL) { *sp = 0; args = sp + 1; }
    }
    char *argvs[64]; int n = 0;
    size_t plen = strlen(prog);
    if (plen > 4 && strcasecmp(prog + plen - 4, ".exe") == 0) argvs[n++] = "mono";
    argvs[n++] = prog;
    for (char *t = args ? strtok(args, " ") : NULL; t && n < 48; t = strtok(NULL, " ")) argvs[n++] = t;
    char *converted[16]; int nc = 0;
    for (DWORD i = 0; i < argc && n < 62 && nc < 16; i++) argvs[n++] = converted[nc++] = w2u(argv[i], wlen(argv[i]));
    argvs[n] = NULL;
    pid_t pid = fork();
    if (pid == 0) {
        setsid();
        int devnull = open("/dev/null", O_RDWR);   /* a service has no console: it keeps none of the caller's */
        if (devnull >= 0) { dup2(devnull, 0); dup2(devnull, 1); dup2(devnull, 2); }
        execvp(argvs[0], argvs);
        _exit(127);
    }
    for (int i = 0; i < nc; i++) free(converted[i]);
    int rc = 1;
    if (pid < 0) rc = fail(ERROR_ACCESS_DENIED);
    else {
        char *file;
        if (asprintf(&file, "%s/pid", dir) >= 0) { FILE *f = fopen(file, "w"); if (f) { fprintf(f, "%d\n", (int)pid); fclose(f); } free(file); }
    }
    free(image); free(dir);
    return rc;
}

int ControlService(uintptr_t h, DWORD control, SERVICE_STATUS *status)
{
    svc_t *s = get_svc(h);
    if (!s || !s->name) return fail(ERROR_INVALID_HANDLE);
    char *dir = service_dir(s->name);
    pid_t pid = service_pid(dir);
    int rc = 1;
    if (control != SERVICE_CONTROL_STOP) rc = fail(ERROR_INVALID_PARAMETER);
    else if (!pid) rc = fail(ERROR_SERVICE_NOT_ACTIVE);
    else {
        kill(pid, SIGTERM);
        for (int i = 0; i < 100 && kill(pid, 0) == 0; i++) { waitpid(pid, NULL, WNOHANG); usleep(50000); }
        service_pid(dir);
    }
    free(dir);
    if (status) QueryServiceStatus(h, status);
    return rc;
}

int DeleteService(uintptr_t h)
{
    svc_t *s = get_svc(h);
    if (!s || !s->name) return fail(ERROR_INVALID_HANDLE);
    WCHAR *wname = calloc(strlen(s->name) + sizeof(SERVICES_KEY) + 2, sizeof(WCHAR));
    char *path;
    if (asprintf(&path, SERVICES_KEY "/%s", s->name) < 0) { free(wname); return fail(ERROR_ACCESS_DENIED); }
    u2w(path, wname, strlen(path));
    free(path);
    int rc = RegDeleteKeyExW(0x80000002u, wname, KEY_WOW64_64KEY, 0);
    free(wname);
    return rc == ERROR_SUCCESS ? 1 : fail(rc == ERROR_FILE_NOT_FOUND ? ERROR_SERVICE_DOES_NOT_EXIST : rc);
}

#define SERVICE_CONFIG_DESCRIPTION 1

/* SERVICE_CONFIG_DESCRIPTION only: info points to { WCHAR *lpDescription }, kept as the key's "Description" value. */
int ChangeServiceConfig2W(uintptr_t h, DWORD infoLevel, void *info)
{
    static const WCHAR empty[] = { 0 };
    svc_t *s = get_svc(h);
    if (!s || !s->name) return fail(ERROR_INVALID_HANDLE);
    if (infoLevel != SERVICE_CONFIG_DESCRIPTION || !info) return fail(ERROR_INVALID_PARAMETER);
    const WCHAR *text = *(const WCHAR **)info;
    char *dir = service_dir(s->name);
    set_string(dir, "Description", REG_SZ, text ? text : empty);
    free(dir);
    return 1;
}

/* ---------------------------------------------------------------- kernel32 */

static const struct { DWORD code; const char *text; } MESSAGES[] = {
    { 0, "The operation completed successfully." }, { 1, "Incorrect function." },
    { 2, "The system cannot find the file specified." }, { 3, "The system cannot find the path specified." },
    { 5, "Access is denied." }, { 6, "The handle is invalid." },
    { 8, "Not enough memory resources are available to process this command." },
    { 32, "The process cannot access the file because it is being used by another process." },
    { 53, "The network path was not found." }, { 87, "The parameter is incorrect." },
    { 122, "The data area passed to a system call is too small." },
    { 183, "Cannot create a file when that file already exists." }, { 234, "More data is available." },
    { 259, "No more data is available." },
    { 1018, "Illegal operation attempted on a registry key that has been marked for deletion." },
    { 1056, "An instance of the service is already running." },
    { 1060, "The specified service does not exist as an installed service." },
    { 1062, "The service has not been started." }, { 1072, "The specified service has been marked for deletion." },
    { 1073, "The specified service already exists." }, { 1326, "The user name or password is incorrect." },
};

#define FORMAT_MESSAGE_FROM_SYSTEM 0x1000

/* The system message for a Win32 error code (FORMAT_MESSAGE_FROM_SYSTEM only), ending in CR LF as on Windows. */
DWORD FormatMessage(DWORD flags, void *source, DWORD messageId, DWORD languageId, char *buffer, DWORD size, void *arguments)
{
    (void)source; (void)languageId; (void)arguments;
    if (!(flags & FORMAT_MESSAGE_FROM_SYSTEM) || !buffer) return fail(ERROR_INVALID_PARAMETER);
    for (size_t i = 0; i < sizeof MESSAGES / sizeof MESSAGES[0]; i++) {
        if (MESSAGES[i].code == messageId) {
            int n = snprintf(buffer, size, "%s\r\n", MESSAGES[i].text);
            if (n < 0 || (DWORD)n >= size) return fail(122);
            return (DWORD)n;
        }
    }
    return fail(317);   /* ERROR_MR_MID_NOT_FOUND */
}
DWORD FormatMessageA(DWORD f, void *s, DWORD m, DWORD l, char *b, DWORD n, void *a) { return FormatMessage(f, s, m, l, b, n, a); }

/*
 * All "key=value" lines of [section] of an INI file, each followed by a NUL and the whole by a second NUL; returns the
 * number of characters written without the final NUL (size - 2 when the buffer was too small). Strings are UTF-8 (Mono
 * marshals CharSet.Auto as UTF-8); a file starting with a UTF-16 byte order mark is read as UTF-16.
 */
DWORD GetPrivateProfileSection(const char *appName, char *out, DWORD size, const char *fileName)
{
    if (!out || size < 2) return 0;
    out[0] = out[1] = 0;
    FILE *f = fileName ? fopen(fileName, "rb") : NULL;
    if (!f || !appName) { if (f) fclose(f); return 0; }
    buf_t raw = { 0 };
    char chunk[4096]; size_t r;
    bput(&raw, "", 0);
    while ((r = fread(chunk, 1, sizeof chunk, f)) > 0) bput(&raw, chunk, r);
    fclose(f);
    char *text = raw.s;
    if (raw.len >= 2 && (unsigned char)raw.s[0] == 0xFF && (unsigned char)raw.s[1] == 0xFE) {
        text = w2u((WCHAR *)(raw.s + 2), (raw.len - 2) / 2);
        free(raw.s);
    } else if (raw.len >= 3 && !memcmp(raw.s, "\xEF\xBB\xBF", 3)) {
        memmove(raw.s, raw.s + 3, raw.len - 2);
    }

    DWORD pos = 0;
    int in_section = 0, truncated = 0;
    for (char *line = strtok(text, "\r\n"); line; line = strtok(NULL, "\r\n")) {
        while (*line == ' ' || *line == '\t') line++;
        char *e = line + strlen(line);
        while (e > line && (e[-1] == ' ' || e[-1] == '\t')) *--e = 0;
        if (*line == '[') {
            char *close = strchr(line, ']');
            if (close) { *close = 0; in_section = strcasecmp(line + 1, appName) == 0; }
            continue;
        }
        if (!in_section || !*line || *line == ';') continue;
        size_t n = strlen(line);
        if (pos + n + 2 > size) { truncated = 1; break; }
        memcpy(out + pos, line, n + 1);
        pos += (DWORD)n + 1;
    }
    free(text);
    if (truncated) { out[size - 2] = out[size - 1] = 0; return size - 2; }
    out[pos] = 0;
    return pos;
}
DWORD GetPrivateProfileSectionA(const char *a, char *o, DWORD n, const char *f) { return GetPrivateProfileSection(a, o, n, f); }

/* ---------------------------------------------------------------- psapi */

/* Releases the process's free heap memory to the system (the Linux counterpart of trimming the working set). */
int EmptyWorkingSet(void *process)
{
    (void)process;
    malloc_trim(0);
    return 1;
}
