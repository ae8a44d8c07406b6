/*
 * Replacement for the few kernel32.dll calls the engine makes (FileLib/INI.cs and ScreenLib/HPTimer.cs),
 * so that they run unchanged under Mono on Linux. Mono maps kernel32.dll here through a dllmap in the
 * assemblies' .config files. Strings are UTF-16 as Windows' W functions take them; the returned text is
 * written into the caller's buffer, which under Mono is the managed string's own characters.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <ctype.h>
#include <time.h>

typedef uint16_t wchar;

/* UTF-16 to UTF-8 (plain ASCII is all that the ini files and paths carry; others are kept as '?'). */
static void narrow(const wchar *in, char *out, size_t size)
{
    size_t n = 0;
    for (; in && *in && n + 1 < size; in++)
        out[n++] = *in < 128 ? (char)*in : '?';
    out[n] = 0;
}

static char *trim(char *s)
{
    char *e;
    while (*s && isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

/* Finds key in [section] of file; copies its value into value (size bytes). Returns 1 when found. */
static int lookup(const wchar *wsection, const wchar *wkey, const wchar *wfile, char *value, size_t size)
{
    char section[256], key[256], path[4096], line[4096];
    int insection = 0, found = 0;
    FILE *f;
    char *p;

    narrow(wsection, section, sizeof section);
    narrow(wkey, key, sizeof key);
    narrow(wfile, path, sizeof path);
    for (p = path; *p; p++)
        if (*p == '\\') *p = '/';
    f = fopen(path, "r");
    if (!f) return 0;
    while (!found && fgets(line, sizeof line, f)) {
        char *s = trim(line), *eq;
        if (*s == ';' || *s == '#' || *s == 0) continue;
        if (*s == '[') {
            char *end = strchr(s, ']');
            if (end) *end = 0;
            insection = strcasecmp(trim(s + 1), section) == 0;
            continue;
        }
        if (!insection || !(eq = strchr(s, '='))) continue;
        *eq = 0;
        if (strcasecmp(trim(s), key) == 0) {
            char *v = trim(eq + 1);
            size_t len = strlen(v);
            if (len >= 2 && (v[0] == '"' || v[0] == '\'') && v[len - 1] == v[0]) {
                v[len - 1] = 0;
                v++;
            }
            snprintf(value, size, "%s", v);
            found = 1;
        }
    }
    fclose(f);
    return found;
}

int GetPrivateProfileStringW(const wchar *section, const wchar *key, const wchar *def,
                             wchar *ret, int size, const wchar *file)
{
    char value[4096];
    int n = 0;
    if (!ret || size <= 0) return 0;
    if (!lookup(section, key, file, value, sizeof value)) {
        narrow(def, value, sizeof value);
        trim(value);
    }
    for (; value[n] && n < size - 1; n++)
        ret[n] = (unsigned char)value[n];
    ret[n] = 0;
    return n;
}

int GetPrivateProfileIntW(const wchar *section, const wchar *key, int def, const wchar *file)
{
    char value[4096];
    if (!lookup(section, key, file, value, sizeof value)) return def;
    return (int)strtol(value, NULL, 10);
}

int QueryPerformanceFrequency(int64_t *frequency)
{
    *frequency = 1000000000;
    return 1;
}

int QueryPerformanceCounter(int64_t *count)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    *count = (int64_t)t.tv_sec * 1000000000 + t.tv_nsec;
    return 1;
}
