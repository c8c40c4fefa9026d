/* Stand-in for the Windows INI profile functions that the parts reach through DllImport:
 * kernel32's GetPrivateProfileString(A)/WritePrivateProfileString(A) (001, 010) and the
 * functions of readIni.dll (003). Mono maps those library names to this one through a <dllmap>
 * in the calling assembly's .config. Files are read and written byte for byte; section and key
 * names match without regard to ASCII case, as on Windows. */
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef struct { char **line; int n; } Ini;

static char *trim(char *s)
{
    char *e;
    while (*s == ' ' || *s == '\t') s++;
    e = s + strlen(s);
    while (e > s && (e[-1] == ' ' || e[-1] == '\t' || e[-1] == '\r' || e[-1] == '\n')) *--e = 0;
    return s;
}

static Ini load(const char *file)
{
    Ini ini = { NULL, 0 };
    char buf[65536];
    FILE *f = fopen(file, "rb");
    if (!f) return ini;
    while (fgets(buf, sizeof buf, f)) {
        ini.line = realloc(ini.line, (ini.n + 1) * sizeof(char *));
        ini.line[ini.n++] = strdup(trim(buf));
    }
    fclose(f);
    return ini;
}

static void release(Ini *ini)
{
    for (int i = 0; i < ini->n; i++) free(ini->line[i]);
    free(ini->line);
}

static int save(const char *file, Ini *ini)
{
    FILE *f = fopen(file, "wb");
    if (!f) return 0;
    for (int i = 0; i < ini->n; i++)
        if (ini->line[i]) fprintf(f, "%s\r\n", ini->line[i]);
    fclose(f);
    return 1;
}

/* The section name of a "[name]" line, copied into out; 0 for other lines. */
static int header(const char *line, char *out, size_t size)
{
    size_t len;
    if (!line || line[0] != '[' || !strchr(line, ']')) return 0;
    len = strchr(line, ']') - line - 1;
    if (len >= size) len = size - 1;
    memcpy(out, line + 1, len);
    out[len] = 0;
    strcpy(out, trim(out));
    return 1;
}

/* Index of the header line of the section, or -1. */
static int find_section(Ini *ini, const char *sec)
{
    char name[4096];
    for (int i = 0; i < ini->n; i++)
        if (header(ini->line[i], name, sizeof name) && strcasecmp(name, sec) == 0) return i;
    return -1;
}

static int section_end(Ini *ini, int start)
{
    char name[4096];
    int i = start + 1;
    while (i < ini->n && !header(ini->line[i], name, sizeof name)) i++;
    return i;
}

/* The key of a "key=value" line, copied into out, and its value; NULL for other lines. */
static const char *entry(const char *line, char *out, size_t size)
{
    const char *eq = line ? strchr(line, '=') : NULL;
    size_t len;
    if (!eq || line[0] == ';' || line[0] == '[') return NULL;
    len = eq - line < (long)size ? (size_t)(eq - line) : size - 1;
    memcpy(out, line, len);
    out[len] = 0;
    strcpy(out, trim(out));
    eq++;
    while (*eq == ' ' || *eq == '\t') eq++;
    return eq;
}

static int find_key(Ini *ini, int sec, const char *key, const char **val)
{
    char name[4096];
    int end = section_end(ini, sec);
    for (int i = sec + 1; i < end; i++) {
        const char *v = entry(ini->line[i], name, sizeof name);
        if (v && strcasecmp(name, key) == 0) {
            if (val) *val = v;
            return i;
        }
    }
    return -1;
}

/* Appends s and its NUL to a list buffer of the profile API; returns the new length or -1 when
 * it no longer fits (one more NUL must still close the list). */
static long add_to_list(char *ret, unsigned int size, long len, const char *s)
{
    size_t l = strlen(s);
    if (len + l + 2 > size) return -1;
    memcpy(ret + len, s, l + 1);
    return len + l + 1;
}

/* The value of a key into ret (def when missing); with key NULL the section's key names, with app
 * NULL the section names, each NUL-terminated, the list closed by another NUL. */
unsigned int GetPrivateProfileStringA(const char *app, const char *key, const char *def, char *ret,
                                      unsigned int size, const char *file)
{
    Ini ini = load(file);
    char name[4096];
    long len = 0, next;
    int sec;
    if (!ret || size == 0) { release(&ini); return 0; }
    if (!app || !key) {
        sec = app ? find_section(&ini, app) : -1;
        if (app && sec >= 0) {
            for (int i = sec + 1; i < section_end(&ini, sec); i++)
                if (entry(ini.line[i], name, sizeof name) && (next = add_to_list(ret, size, len, name)) >= 0) len = next;
        } else if (!app) {
            for (int i = 0; i < ini.n; i++)
                if (header(ini.line[i], name, sizeof name) && (next = add_to_list(ret, size, len, name)) >= 0) len = next;
        }
        ret[len] = 0;
        if (len == 0 && size > 1) ret[1] = 0;
        release(&ini);
        return (unsigned int)len;
    }
    const char *val = def ? def : "";
    sec = find_section(&ini, app);
    if (sec >= 0) find_key(&ini, sec, key, &val);
    len = strlen(val);
    if (len > (long)size - 1) len = size - 1;
    memmove(ret, val, len);
    ret[len] = 0;
    release(&ini);
    return (unsigned int)len;
}

unsigned int GetPrivateProfileString(const char *app, const char *key, const char *def, char *ret,
                                     unsigned int size, const char *file)
{
    return GetPrivateProfileStringA(app, key, def, ret, size, file);
}

/* Sets a key (adding the section and the key when missing); key NULL deletes the section, val
 * NULL deletes the key. */
int WritePrivateProfileStringA(const char *app, const char *key, const char *val, const char *file)
{
    Ini ini = load(file);
    int sec, k, ok;
    if (!app) { release(&ini); return 0; }
    sec = find_section(&ini, app);
    if (!key) {
        if (sec >= 0)
            for (int i = sec, end = section_end(&ini, sec); i < end; i++) { free(ini.line[i]); ini.line[i] = NULL; }
    } else if (!val) {
        if (sec >= 0 && (k = find_key(&ini, sec, key, NULL)) >= 0) { free(ini.line[k]); ini.line[k] = NULL; }
    } else {
        char *line = malloc(strlen(key) + strlen(val) + 2);
        sprintf(line, "%s=%s", key, val);
        if (sec < 0) {
            ini.line = realloc(ini.line, (ini.n + 2) * sizeof(char *));
            ini.line[ini.n] = malloc(strlen(app) + 3);
            sprintf(ini.line[ini.n++], "[%s]", app);
            ini.line[ini.n++] = line;
        } else if ((k = find_key(&ini, sec, key, NULL)) >= 0) {
            free(ini.line[k]);
            ini.line[k] = line;
        } else {
            int end = section_end(&ini, sec);
            while (end > sec + 1 && ini.line[end - 1][0] == 0) end--;  /* before trailing blank lines */
            ini.line = realloc(ini.line, (ini.n + 1) * sizeof(char *));
            memmove(ini.line + end + 1, ini.line + end, (ini.n - end) * sizeof(char *));
            ini.line[end] = line;
            ini.n++;
        }
    }
    ok = save(file, &ini);
    release(&ini);
    return ok;
}

int WritePrivateProfileString(const char *app, const char *key, const char *val, const char *file)
{
    return WritePrivateProfileStringA(app, key, val, file);
}

/* ---- readIni.dll ---- */

/* Converts with iconv into a malloc'd buffer closed by four NULs (enough for any encoding). */
static char *convert(const char *s, size_t len, const char *to, const char *from)
{
    iconv_t cd = iconv_open(to, from);
    size_t cap = len * 4 + 4, left = cap - 4;
    char *out = calloc(cap, 1), *in = (char *)s, *p = out;
    if (cd == (iconv_t)-1) { memcpy(out, s, len); return out; }
    iconv(cd, &in, &len, &p, &left);
    iconv_close(cd);
    return out;
}

static size_t wlen(const uint16_t *w)
{
    size_t n = 0;
    while (w[n]) n++;
    return n;
}

/* A UTF-16 string of the caller as the UTF-8 bytes that the files and the other calls use. */
static char *narrow(const uint16_t *w)
{
    return convert((const char *)w, wlen(w) * 2, "UTF-8", "UTF-16LE");
}

char *Utf8ToGbk(const char *s) { return convert(s, strlen(s), "GBK", "UTF-8"); }

char *GbkToUtf8(const char *s) { return convert(s, strlen(s), "UTF-8", "GBK"); }

void FreeConvertedString(void *p) { free(p); }

/* The section names as an array of count malloc'd strings; FreeSections releases it. */
char **GetAllSections(const char *file, int *count)
{
    Ini ini = load(file);
    char name[4096];
    char **out = malloc((ini.n + 1) * sizeof(char *));
    *count = 0;
    for (int i = 0; i < ini.n; i++)
        if (header(ini.line[i], name, sizeof name)) out[(*count)++] = strdup(name);
    release(&ini);
    return out;
}

void FreeSections(char **sections, int count)
{
    for (int i = 0; i < count; i++) free(sections[i]);
    free(sections);
}

int GetIniKeyCount(const uint16_t *file, const uint16_t *section)
{
    char *f = narrow(file), *s = narrow(section), name[4096];
    Ini ini = load(f);
    int sec = find_section(&ini, s), n = 0;
    if (sec >= 0)
        for (int i = sec + 1; i < section_end(&ini, sec); i++)
            if (entry(ini.line[i], name, sizeof name)) n++;
    release(&ini);
    free(f);
    free(s);
    return n;
}

/* The section's key names, each followed by '\n', into a UTF-16 buffer of size characters. */
void GetIniKeys(const uint16_t *file, const uint16_t *section, uint16_t *buffer, int size)
{
    char *f = narrow(file), *s = narrow(section), name[4096];
    char *list = calloc(1, 1);
    size_t len = 0;
    Ini ini = load(f);
    int sec = find_section(&ini, s);
    if (sec >= 0)
        for (int i = sec + 1; i < section_end(&ini, sec); i++)
            if (entry(ini.line[i], name, sizeof name)) {
                list = realloc(list, len + strlen(name) + 2);
                len += sprintf(list + len, "%s\n", name);
            }
    char *wide = convert(list, len, "UTF-16LE", "UTF-8");
    int n = 0;
    while (n < size - 1 && ((uint16_t *)wide)[n]) { buffer[n] = ((uint16_t *)wide)[n]; n++; }
    if (size > 0) buffer[n] = 0;
    release(&ini);
    free(wide);
    free(list);
    free(f);
    free(s);
}

/* The value of a key as a malloc'd string ("" when missing), released by FreeConvertedString. */
char *GetIniKeyData(const char *file, const char *section, const char *key)
{
    Ini ini = load(file);
    const char *val = "";
    int sec = find_section(&ini, section);
    if (sec >= 0) find_key(&ini, sec, key, &val);
    char *out = strdup(val);
    release(&ini);
    return out;
}

void WriteIniKeyData(const char *file, const char *section, const char *key, const char *val)
{
    WritePrivateProfileStringA(section, key, val, file);
}
